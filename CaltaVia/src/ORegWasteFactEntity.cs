/*
 * Maps one row of OREG_WASTE_FACT, a waste placement recorded for a waste object, and shapes it
 * for XML output under the OREG_WASTE_FACT root. The amount is a stored column. The waste code,
 * non-catalogue name and waste type are read through OrgPollutant, and their setters throw, so
 * they only serve output.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace CaltaVia
{
	/// <summary>
	/// Фактическое размещение отхода на объекте (регистрация)
	/// </summary>
	[Table("OREG_WASTE_FACT")]
	[XmlRoot("OREG_WASTE_FACT")]
	public class ORegWasteFactEntity
	{
		[Key]
		[StringLength(32)]
		[Column("OWSF_ID")]
		[XmlIgnore]
		public string Id { get; set; }

		/// <summary>
		/// Код ФККО, наименование и класс отхода, как в WASTE_POLLUTANT; пусто без загруженного OrgPollutant.
		/// </summary>
		[NotMapped]
		public string WST_CODE
		{
			// Falls back to Waste2002 only when Waste is null. If Waste is loaded but its Code is
			// null, the result stays null and WST_CODE is left out.
			get { return (OrgPollutant?.Waste ?? OrgPollutant?.Waste2002)?.Code; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}

		[NotMapped]
		public string NONE_FKKO_NAME
		{
			get { return OrgPollutant?.NoneFKKOName; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}

		[NotMapped]
		public byte? WSTYPE
		{
			get { return OrgPollutant?.WSType; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}
		/// <summary>
		/// XmlSerializer calls this to drop the WSTYPE element when the pollutant has no type or is
		/// not loaded.
		/// </summary>
		public bool ShouldSerializeWSTYPE() { return WSTYPE.HasValue; }

		[Column("OWSF_RAZM")]
		[XmlElement("OWSF_RAZM")]
		public decimal? Razm { get; set; }
		public bool ShouldSerializeRazm() { return Razm.HasValue; }

		[Required]
		[StringLength(32)]
		[Column("OBJ_ID")]
		[XmlIgnore]
		public string WasteObjectId { get; set; }

		[ForeignKey("WasteObjectId")]
		[XmlIgnore]
		public virtual WasteObjectEntity WasteObject { get; set; }

		[Required]
		[StringLength(32)]
		[XmlIgnore]
		public string OrgPollutantId { get; set; }

		[ForeignKey("OrgPollutantId")]
		[XmlIgnore]
		public virtual OrgPollutantEntity OrgPollutant { get; set; }
	}
}
