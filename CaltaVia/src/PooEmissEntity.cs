/*
 * Maps POO_EMISS, the emission of one substance by one source, with stored amount and power
 * columns. The substance code, name and type are pulled from OrgPollutant when serializing under
 * the POO_EMISS root. Each nullable number is dropped from the XML when null through its
 * ShouldSerialize method.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace CaltaVia
{
	/// <summary>
	/// Выброс вещества источником
	/// </summary>
	[Table("POO_EMISS")]
	[XmlRoot("POO_EMISS")]
	public class PooEmissEntity
	{
		[Key]
		[StringLength(32)]
		[Column("PE_ID")]
		[XmlIgnore]
		public string Id { get; set; }

		/// <summary>
		/// Код, наименование и тип вещества, как в EMISS_POLLUTANT; пусто без загруженного OrgPollutant.
		/// </summary>
		[NotMapped]
		public int? KDZV
		{
			// Reads the code from AeroPollution only. A pollutant linked through AeroPollution344
			// or Aero2016 alone yields null, and the element is omitted.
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
			// WTYPE is the pollutant's WType, not the WSType that the waste entities use.
			get { return OrgPollutant?.WType; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}
		public bool ShouldSerializeWTYPE() { return WTYPE.HasValue; }

		[Column("PE_VALUE")]
		[XmlElement("PE_VALUE")]
		public decimal? Value { get; set; }
		public bool ShouldSerializeValue() { return Value.HasValue; }

		[Column("PE_POWER")]
		[XmlElement("PE_POWER")]
		public decimal? Power { get; set; }
		public bool ShouldSerializePower() { return Power.HasValue; }

		[Required]
		[StringLength(32)]
		[Column("POO_ID")]
		[XmlIgnore]
		public string PooId { get; set; }

		[ForeignKey("PooId")]
		[XmlIgnore]
		public virtual PooEntity Poo { get; set; }

		[Required]
		[StringLength(32)]
		[Column("POL_ID")]
		[XmlIgnore]
		public string OrgPollutantId { get; set; }

		[ForeignKey("OrgPollutantId")]
		[XmlIgnore]
		public virtual OrgPollutantEntity OrgPollutant { get; set; }
	}
}
