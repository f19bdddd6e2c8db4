/*
 * Maps SPECIFIC_EMISS, a specific emission figure of an organization for one substance and one
 * OKVED activity, serialized under the SPECIFIC_EMISS root. The stored value is SE_POO. The
 * activity code and name and the substance code, name and type are read from the linked
 * OkvedEntity and OrgPollutantEntity and cannot be assigned.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace CaltaVia
{
	/// <summary>
	/// Удельные выбросы организации по видам деятельности
	/// </summary>
	[Table("SPECIFIC_EMISS")]
	[XmlRoot("SPECIFIC_EMISS")]
	public class SpecificEmissEntity
	{
		[Key]
		[StringLength(32)]
		[Column("SE_ID")]
		[XmlIgnore]
		public string Id { get; set; }

		[NotMapped]
		public string OKVED_CODE
		{
			get { return Okved?.Code; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}

		[NotMapped]
		public string OKVED_NAME
		{
			// OKVED_NAME is taken from the activity's Note column, since OkvedEntity has no Name
			// property.
			get { return Okved?.Note; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}

		/// <summary>
		/// Код, наименование и тип вещества, как в EMISS_POLLUTANT; пусто без загруженного OrgPollutant.
		/// </summary>
		[NotMapped]
		public int? KDZV
		{
			// Only AeroPollution is read, so a pollutant tied solely to AeroPollution344 or
			// Aero2016 writes no KDZV.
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
			get { return OrgPollutant?.WType; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}
		public bool ShouldSerializeWTYPE() { return WTYPE.HasValue; }

		[Column("SE_POO")]
		[XmlElement("SE_POO")]
		public decimal? Poo { get; set; }
		public bool ShouldSerializePoo() { return Poo.HasValue; }

		[Required]
		[StringLength(32)]
		[Column("ORG_ID")]
		[XmlIgnore]
		public string OrganizationId { get; set; }

		[ForeignKey("OrganizationId")]
		[XmlIgnore]
		public virtual OrganizationEntity Organization { get; set; }

		[Required]
		[StringLength(32)]
		[Column("POL_ID")]
		[XmlIgnore]
		public string OrgPollutantId { get; set; }

		[ForeignKey("OrgPollutantId")]
		[XmlIgnore]
		public virtual OrgPollutantEntity OrgPollutant { get; set; }

		/// <summary>
		/// OkvedId is required, so each row names an activity, even though OKVED_CODE is null until
		/// Okved is loaded.
		/// </summary>
		[Required]
		[StringLength(32)]
		[Column("OKVED_ID")]
		[XmlIgnore]
		public string OkvedId { get; set; }

		[ForeignKey("OkvedId")]
		[XmlIgnore]
		public virtual OkvedEntity Okved { get; set; }
	}
}
