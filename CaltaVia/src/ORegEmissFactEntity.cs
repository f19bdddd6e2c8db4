/*
 * Maps an actual emission of one substance by one emission object to OREG_EMISS_FACT and
 * serializes it under the root OREG_EMISS_FACT. Only MOG and EmissPower are stored here. The
 * substance code, name and type are read through OrgPollutant and written as KDZV, KZW_REFNAME and
 * WTYPE.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace CaltaVia
{
	/// <summary>
	/// Фактический выброс вещества объектом (регистрация)
	/// </summary>
	[Table("OREG_EMISS_FACT")]
	[XmlRoot("OREG_EMISS_FACT")]
	public class ORegEmissFactEntity
	{
		[Key]
		[StringLength(32)]
		[Column("OEF_ID")]
		[XmlIgnore]
		public string Id { get; set; }

		/// <summary>
		/// Код, наименование и тип вещества, как в EMISS_POLLUTANT; пусто без загруженного OrgPollutant.
		/// </summary>
		[NotMapped]
		public int? KDZV
		{
			// A missing OrgPollutant or a missing AeroPollution gives null, and
			// ShouldSerializeKDZV then drops the element.
			get { return OrgPollutant?.AeroPollution?.CodeSpb; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}
		public bool ShouldSerializeKDZV() { return KDZV.HasValue; }

		[NotMapped]
		public string KZW_REFNAME
		{
			get { return OrgPollutant?.NoneFKKOName; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}

		[NotMapped]
		public byte? WTYPE
		{
			// WTYPE is a nullable byte copied from OrgPollutant.WType and omitted when null.
			get { return OrgPollutant?.WType; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}
		public bool ShouldSerializeWTYPE() { return WTYPE.HasValue; }

		[Column("OEF_MOG")]
		[XmlElement("OEF_MOG")]
		public decimal? MOG { get; set; }
		public bool ShouldSerializeMOG() { return MOG.HasValue; }

		[Column("OEF_EMISS_POWER")]
		[XmlElement("OEF_EMISS_POWER")]
		public decimal? EmissPower { get; set; }
		public bool ShouldSerializeEmissPower() { return EmissPower.HasValue; }

		/// <summary>
		/// Both the emission object and the pollutant are required and are kept out of the XML.
		/// </summary>
		[Required]
		[StringLength(32)]
		[Column("OBJ_ID")]
		[XmlIgnore]
		public string EmissObjectId { get; set; }

		[ForeignKey("EmissObjectId")]
		[XmlIgnore]
		public virtual EmissObjectEntity EmissObject { get; set; }

		[Required]
		[StringLength(32)]
		[XmlIgnore]
		public string OrgPollutantId { get; set; }

		[ForeignKey("OrgPollutantId")]
		[XmlIgnore]
		public virtual OrgPollutantEntity OrgPollutant { get; set; }
	}
}
