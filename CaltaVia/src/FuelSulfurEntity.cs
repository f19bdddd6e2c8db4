/*
 * Stores sulfur content, heat value and WARE for one fuel of one organization in FUEL_SULFUR, with
 * root element FUEL_SULFUR when the object is serialized alone. The three measures are nullable
 * and are left out of the XML when null. The fuel code and name are taken from the loaded Fuel.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace CaltaVia
{
	/// <summary>
	/// Содержание серы и теплота сгорания топлива организации
	/// </summary>
	[Table("FUEL_SULFUR")]
	[XmlRoot("FUEL_SULFUR")]
	public class FuelSulfurEntity
	{
		[Key]
		[StringLength(32)]
		[Column("FS_ID")]
		[XmlIgnore]
		public string Id { get; set; }

		/// <summary>
		/// Код и наименование топлива, как в POO_FUEL; пусто без загруженного Fuel.
		/// </summary>
		[NotMapped]
		public string FUEL_CODE
		{
			get { return Fuel?.Code; }
			// The setter throws; it exists only so that XmlSerializer includes the read-only
			// value, and reading such XML back fails.
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}

		[NotMapped]
		public string FUEL_NAME
		{
			get { return Fuel?.Name; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}

		[Column("SULFUR")]
		[XmlElement("SULFUR")]
		public decimal? Sulfur { get; set; }
		public bool ShouldSerializeSulfur() { return Sulfur.HasValue; }

		[Column("HEAT")]
		[XmlElement("HEAT")]
		public decimal? Heat { get; set; }
		public bool ShouldSerializeHeat() { return Heat.HasValue; }

		[Column("WARE")]
		[XmlElement("WARE")]
		public decimal? Ware { get; set; }
		public bool ShouldSerializeWare() { return Ware.HasValue; }

		/// <summary>
		/// The organization and fuel ids are required but kept out of the XML.
		/// </summary>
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
		[Column("FUEL_ID")]
		[XmlIgnore]
		public string FuelId { get; set; }

		[ForeignKey("FuelId")]
		[XmlIgnore]
		public virtual FuelEntity Fuel { get; set; }
	}
}
