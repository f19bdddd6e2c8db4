/*
 * Maps table WASTE_POLLUTANT and is the root element WASTE_POLLUTANT for XmlSerializer. The waste
 * code, name and type come from the linked OrgPollutantEntity and are copied into read-only XML
 * properties. Yearly limits, transfer limits and norms come from three child collections, and each
 * is exposed through a List copy that is written as repeated elements. Every one of these XML
 * properties throws when assigned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Xml.Serialization;

namespace CaltaVia
{
	/// <summary>
	/// Лимит размещения отхода по документу
	/// </summary>
	[Table("WASTE_POLLUTANT")]
	[XmlRoot("WASTE_POLLUTANT")]
	public class WastePollutantEntity
	{
		[Key]
		[StringLength(32)]
		[Column("WP_ID")]
		[XmlIgnore]
		public string Id { get; set; }

		/// <summary>
		/// LineNum is required and stored in the table but is not written to XML.
		/// </summary>
		[Required]
		[Column("LINE_NUM")]
		[XmlIgnore]
		public short LineNum { get; set; }

		/// <summary>
		/// Код отхода по ФККО (или ФККО 2002); пусто без загруженного OrgPollutant.
		/// </summary>
		[NotMapped]
		[XmlElement("WST_CODE")]
		public string WasteCodeXML
		{
			// Uses Waste first and falls back to Waste2002 when Waste is null. When both are null
			// the result is also null and WST_CODE is left out.
			get { return (OrgPollutant?.Waste ?? OrgPollutant?.Waste2002)?.Code; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}

		[NotMapped]
		[XmlElement("NONE_FKKO_NAME")]
		public string NoneFKKONameXML
		{
			// Null when OrgPollutant is not loaded, and then NONE_FKKO_NAME is left out.
			get { return OrgPollutant?.NoneFKKOName; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}

		[NotMapped]
		[XmlElement("WSTYPE")]
		public byte? WSTypeXML
		{
			// Null when OrgPollutant is null or has no WSType, and then ShouldSerializeWSTypeXML
			// drops the WSTYPE element.
			get { return OrgPollutant?.WSType; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}
		public bool ShouldSerializeWSTypeXML() { return WSTypeXML.HasValue; }

		[Column("WS_NORM_Y")]
		[XmlElement("WS_NORM_Y")]
		public decimal? WsNormY { get; set; }
		public bool ShouldSerializeWsNormY() { return WsNormY.HasValue; }

		/// <summary>
		/// OrgPollutantId, DocId and DocObjId have no Column attribute, so EF maps them by their
		/// property names. Only OrgPollutantId is required.
		/// </summary>
		[Required]
		[StringLength(32)]
		[XmlIgnore]
		public string OrgPollutantId { get; set; }

		[ForeignKey("OrgPollutantId")]
		[XmlIgnore]
		public virtual OrgPollutantEntity OrgPollutant { get; set; }

		[StringLength(32)]
		[XmlIgnore]
		public string DocId { get; set; }

		[ForeignKey("DocId")]
		[XmlIgnore]
		public virtual DocEntity Doc { get; set; }

		[StringLength(32)]
		[XmlIgnore]
		public string DocObjId { get; set; }

		[ForeignKey("DocObjId")]
		[XmlIgnore]
		public virtual DocObjEntity DocObj { get; set; }

		/// <summary>
		/// Each ICollection here carries XmlIgnore because XmlSerializer cannot write
		/// interface-typed members. Each one is paired with a List property that it writes instead.
		/// </summary>
		[XmlIgnore]
		public virtual ICollection<WasteLimitYearEntity> WasteLimitYears { get; set; }

		[NotMapped]
		[XmlElement("WASTE_LIMIT_YEAR")]
		public virtual List<WasteLimitYearEntity> WasteLimitYearsXML
		{
			// Each read builds a new list from WasteLimitYears. When the collection was never set
			// the result is null and WASTE_LIMIT_YEAR is left out.
			get { return WasteLimitYears != null ? WasteLimitYears.ToList() : null; }
			// Assignment throws, so limits are changed only through WasteLimitYears.
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}

		[XmlIgnore]
		public virtual ICollection<WasteTrLimitYearEntity> WasteTrLimitYears { get; set; }

		[NotMapped]
		[XmlElement("WASTE_TRLIMIT_YEAR")]
		public virtual List<WasteTrLimitYearEntity> WasteTrLimitYearsXML
		{
			// Copies WasteTrLimitYears in the same way, and a null collection leaves out
			// WASTE_TRLIMIT_YEAR.
			get { return WasteTrLimitYears != null ? WasteTrLimitYears.ToList() : null; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}

		[XmlIgnore]
		public virtual ICollection<WasteNormyEntity> WasteNormies { get; set; }

		[NotMapped]
		[XmlElement("WASTE_NORMY")]
		public virtual List<WasteNormyEntity> WasteNormiesXML
		{
			// Copies WasteNormies in the same way, and a null collection leaves out WASTE_NORMY.
			get { return WasteNormies != null ? WasteNormies.ToList() : null; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}
	}
}
