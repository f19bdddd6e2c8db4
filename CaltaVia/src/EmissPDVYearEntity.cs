using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace CaltaVia
{
	/// <summary>
	/// Представление данных таблицы EMISS_PDV_YEAR
	/// </summary>
	[Table("EMISS_PDV_YEAR")]
	public class EmissPDVYearEntity
	{
			
		#region Public\protected properties

		/// <summary>
		/// Guid - идентификатор
		/// </summary>
		[Key]
		[Column("PDV_ID")]
		[StringLength(32)]
		[XmlIgnore]
		public string Id { get; set; }

		/// <summary>
		/// Год расчета ПДВ (условный)
		/// </summary>
		[Required]
		[Column("PDV_YEAR")]
		[XmlElement("YEAR")]
		public int PDVYear { get; set; }

		/// <summary>
		/// Масса ПДВ по I варианту, [т/год]
		/// </summary>
		[XmlElement("PDV1")]
		public decimal? EPDV1 { get; set; }
		/// <summary>
		/// The four variant masses have no Column attribute, so Entity Framework maps them by
		/// property name, EPDV1 to EPDV4; renaming a property changes its column.
		/// </summary>
		public bool ShouldSerializeEPDV1(){ 
			return EPDV1.HasValue; 
		}

		/// <summary>
		/// Масса ПДВ по II варианту, [т/год]
		/// </summary>
		[XmlElement("PDV2")]
		public decimal? EPDV2 { get; set; }
		public bool ShouldSerializeEPDV2(){ 
			return EPDV2.HasValue; 
		}

		/// <summary>
		/// Масса ПДВ по III варианту, [т/год]
		/// </summary>
		[XmlElement("PDV3")]
		public decimal? EPDV3 { get; set; }
		public bool ShouldSerializeEPDV3(){ 
			return EPDV3.HasValue; 
		}

		/// <summary>
		/// Масса ПДВ по IV варианту, [т/год]
		/// </summary>
		[XmlElement("PDV4")]
		public decimal? EPDV4 { get; set; }
		public bool ShouldSerializeEPDV4(){ 
			return EPDV4.HasValue; 
		}

		/// <summary>
		/// Масса ПДВ [т/год]
		/// </summary>
		[Column("EPDV_TY")]
		[XmlElement("PDV")]
		public decimal? EPDVTy { get; set; }
		/// <summary>
		/// Only EPDVTy maps to EPDV_TY by explicit name, while it is written to XML as PDV.
		/// </summary>
		public bool ShouldSerializeEPDVTy(){ 
			return EPDVTy.HasValue; 
		}

		/// <summary>
		/// Ссылка на EMISS_POLLUTANT
		/// </summary>
		[Required]
		[StringLength(32)]
		[XmlIgnore]
		public string EmissPollutantId { get; set; }
		/// <summary>
		/// Ссылка на EMISS_POLLUTANT
		/// </summary>
		[ForeignKey("EmissPollutantId")]
		[XmlIgnore]
		public virtual EmissPollutantEntity EmissPollutant { get; set; }

		#endregion
	}
}
