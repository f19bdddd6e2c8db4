/*
 * Maps ORG_POLLUTANT, an organization's own entry for a substance or waste, tying it to one
 * organization and to catalogue rows for air, water or waste. Each catalogue kind has separate
 * optional foreign keys per edition, and other entities read codes and names through these
 * navigations when they serialize. Only the waste type, the non-catalogue name and the waste code
 * are written to XML, and every key and navigation is ignored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace CaltaVia
{
	/// <summary>
	/// Загрязняющее вещество (отход) организации
	/// </summary>
	[Table("ORG_POLLUTANT")]
	public class OrgPollutantEntity
	{
		[Key]
		[StringLength(32)]
		[Column("POL_ID")]
		[XmlIgnore]
		public string Id { get; set; }

		[Required]
		[Column("POL_KIND")]
		[XmlIgnore]
		public byte Kind { get; set; }

		[Column("WSTYPE")]
		[XmlElement("WSTYPE")]
		public byte? WSType { get; set; }
		/// <summary>
		/// Keeps WSTYPE out of the XML when it is null, rather than writing a nil element for the
		/// nullable byte.
		/// </summary>
		public bool ShouldSerializeWSType() { return WSType.HasValue; }

		[Column("WTYPE")]
		[XmlIgnore]
		public byte? WType { get; set; }

		[MaxLength(450)]
		[Column("NONE_FKKO_NAME")]
		[XmlElement("NONE_FKKO_NAME")]
		public string NoneFKKOName { get; set; }

		[MaxLength(450)]
		[Column("FKKO2002_NAME")]
		[XmlIgnore]
		public string FKKO2002Name { get; set; }

		[Column("POL_NDATE")]
		[XmlIgnore]
		public DateTime? NDate { get; set; }

		/// <summary>
		/// Код отхода по ФККО; пусто без загруженного Waste.
		/// </summary>
		[NotMapped]
		[XmlElement("WST_CODE")]
		public string WasteCodeXML
		{
			// Reads only Waste, not Waste2002, so a pollutant linked only to the 2002 catalogue
			// writes no WST_CODE. XmlSerializer leaves a null string element out.
			get { return Waste == null ? null : Waste.Code; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}

		[Required]
		[StringLength(32)]
		[Column("ORG_ID")]
		[XmlIgnore]
		public string OrganizationId { get; set; }

		/// <summary>
		/// OrganizationId is required, so every pollutant entry belongs to exactly one
		/// organization.
		/// </summary>
		[ForeignKey("OrganizationId")]
		[XmlIgnore]
		public virtual OrganizationEntity Organization { get; set; }

		[StringLength(32)]
		[Column("AERO_ID")]
		[XmlIgnore]
		public string AeroPollutionId { get; set; }

		[ForeignKey("AeroPollutionId")]
		[XmlIgnore]
		public virtual AeroPollutionEntity AeroPollution { get; set; }

		[StringLength(32)]
		[Column("AERO344_ID")]
		[XmlIgnore]
		public string AeroPollution344Id { get; set; }

		[ForeignKey("AeroPollution344Id")]
		[XmlIgnore]
		public virtual AeroPollution344Entity AeroPollution344 { get; set; }

		[StringLength(32)]
		[Column("AERO2016_ID")]
		[XmlIgnore]
		public string Aero2016Id { get; set; }

		/// <summary>
		/// Aero2016 and Aqua2016 use the same entity types as the 344 references, so two foreign
		/// keys reach the same table for each kind.
		/// </summary>
		[ForeignKey("Aero2016Id")]
		[XmlIgnore]
		public virtual AeroPollution344Entity Aero2016 { get; set; }

		[StringLength(32)]
		[Column("AQUA_ID")]
		[XmlIgnore]
		public string AquaPollutionId { get; set; }

		[ForeignKey("AquaPollutionId")]
		[XmlIgnore]
		public virtual AquaPollutionEntity AquaPollution { get; set; }

		[StringLength(32)]
		[Column("AQUA344_ID")]
		[XmlIgnore]
		public string AquaPollution344Id { get; set; }

		[ForeignKey("AquaPollution344Id")]
		[XmlIgnore]
		public virtual AquaPollution344Entity AquaPollution344 { get; set; }

		[StringLength(32)]
		[Column("AQUA2016_ID")]
		[XmlIgnore]
		public string Aqua2016Id { get; set; }

		[ForeignKey("Aqua2016Id")]
		[XmlIgnore]
		public virtual AquaPollution344Entity Aqua2016 { get; set; }

		[StringLength(32)]
		[Column("WASTE_ID")]
		[XmlIgnore]
		public string WasteId { get; set; }

		[ForeignKey("WasteId")]
		[XmlIgnore]
		public virtual WasteEntity Waste { get; set; }

		[StringLength(32)]
		[Column("WASTE2002_ID")]
		[XmlIgnore]
		public string WasteId2002 { get; set; }

		[ForeignKey("WasteId2002")]
		[XmlIgnore]
		public virtual WasteEntity Waste2002 { get; set; }

		[XmlIgnore]
		public virtual ICollection<CObjectEntity> CObjects { get; set; }
	}
}
