/*
 * Maps one fuel row of vehicle emissions to table CP_VEHICLES_EMISS_FACT and writes the same
 * object to XML. The six decimal amounts are both columns and XML elements under the same names,
 * while keys and foreign-key ids stay out of the XML. Fuel code, fuel name and unit code are read
 * from the Fuel and UnitMeasure navigations, so they appear in the XML only when those are loaded.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace CaltaVia
{
	/// <summary>
	/// Выбросы автотранспорта по видам топлива
	/// </summary>
	[Table("CP_VEHICLES_EMISS_FACT")]
	public class CpVehiclesEmissFactEntity
	{
		[Key]
		[StringLength(32)]
		[Column("VEF_ID")]
		[XmlIgnore]
		public string Id { get; set; }

		[Required]
		[Column("LINE_NUM")]
		[XmlIgnore]
		public short LineNum { get; set; }

		/// <summary>
		/// Код и наименование топлива, как в POO_FUEL; пусто без загруженного Fuel.
		/// </summary>
		[NotMapped]
		public string FUEL_CODE
		{
			// With no XmlElement attribute the element takes the property's own name; a null Fuel
			// gives null, and XmlSerializer then writes no element.
			get { return Fuel?.Code; }
			// XmlSerializer writes only public read-write properties, so the setter exists;
			// reading XML that contains FUEL_CODE calls it and throws.
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}

		[NotMapped]
		public string FUEL_NAME
		{
			get { return Fuel?.Name; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}

		/// <summary>
		/// Единица измерения, как EI в RPT_CALC_UTIL_FACT; пусто без загруженной UnitMeasure.
		/// </summary>
		[NotMapped]
		public string EI
		{
			get { return UnitMeasure?.Code; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}

		/// <summary>
		/// Required non-nullable decimals are always written to XML, as 0 when never set.
		/// </summary>
		[Required]
		[Column("RASX")]
		[XmlElement("RASX")]
		public decimal Rasx { get; set; }

		[Required]
		[Column("NPLATA_FU")]
		[XmlElement("NPLATA_FU")]
		public decimal NPlataFu { get; set; }

		[Required]
		[Column("CF_FB")]
		[XmlElement("CF_FB")]
		public decimal CfFb { get; set; }

		[Required]
		[Column("CF_PA")]
		[XmlElement("CF_PA")]
		public decimal CfPa { get; set; }

		[Required]
		[Column("CF_UA")]
		[XmlElement("CF_UA")]
		public decimal CfUa { get; set; }

		[Required]
		[Column("S_VEMISS")]
		[XmlElement("S_VEMISS")]
		public decimal SVEmiss { get; set; }

		[Required]
		[StringLength(32)]
		[Column("VCE_ID")]
		[XmlIgnore]
		public string CpVehiclesEmissId { get; set; }

		[ForeignKey("CpVehiclesEmissId")]
		[XmlIgnore]
		public virtual CpVehiclesEmissEntity CpVehiclesEmiss { get; set; }

		[Required]
		[StringLength(32)]
		[Column("FUEL_ID")]
		[XmlIgnore]
		public string FuelId { get; set; }

		[ForeignKey("FuelId")]
		[XmlIgnore]
		public virtual FuelEntity Fuel { get; set; }

		/// <summary>
		/// UnitMeasureId is not Required, so it can be null, and EI is then omitted from the XML.
		/// </summary>
		[StringLength(32)]
		[Column("UM_ID")]
		[XmlIgnore]
		public string UnitMeasureId { get; set; }

		[ForeignKey("UnitMeasureId")]
		[XmlIgnore]
		public virtual UnitMeasureEntity UnitMeasure { get; set; }
	}
}
