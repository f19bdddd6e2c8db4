/*
 * Maps one row of OREG_WATER_FACT, a substance discharge recorded for a water object. The
 * discharge amount is stored, while the substance code and name come through OrgPollutant when
 * serializing and cannot be assigned.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace CaltaVia
{
	/// <summary>
	/// Фактический сброс вещества объектом (регистрация)
	/// </summary>
	[Table("OREG_WATER_FACT")]
	[XmlRoot("OREG_WATER_FACT")]
	public class ORegWaterFactEntity
	{
		[Key]
		[StringLength(32)]
		[Column("OWF_ID")]
		[XmlIgnore]
		public string Id { get; set; }

		/// <summary>
		/// Код и наименование вещества, как в WATER_FACT; пусто без загруженного OrgPollutant.
		/// </summary>
		[NotMapped]
		public int? KZW
		{
			// Reads only the AquaPollution reference, so a pollutant linked only through
			// AquaPollution344 or Aqua2016 gives null here.
			get { return OrgPollutant?.AquaPollution?.CodeRfi; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}
		public bool ShouldSerializeKZW() { return KZW.HasValue; }

		[NotMapped]
		public string KZW_REFNAME
		{
			get { return OrgPollutant?.NoneFKKOName; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}

		[Column("OWF_SBG")]
		[XmlElement("OWF_SBG")]
		public decimal? SBG { get; set; }
		/// <summary>
		/// Leaves OWF_SBG out instead of writing an empty element when no amount is recorded.
		/// </summary>
		public bool ShouldSerializeSBG() { return SBG.HasValue; }

		[Required]
		[StringLength(32)]
		[Column("OBJ_ID")]
		[XmlIgnore]
		public string WaterObjectId { get; set; }

		[ForeignKey("WaterObjectId")]
		[XmlIgnore]
		public virtual WaterObjectEntity WaterObject { get; set; }

		[Required]
		[StringLength(32)]
		[XmlIgnore]
		public string OrgPollutantId { get; set; }

		[ForeignKey("OrgPollutantId")]
		[XmlIgnore]
		public virtual OrgPollutantEntity OrgPollutant { get; set; }
	}
}
