using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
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

		[Required]
		[Column("LINE_NUM")]
		[XmlIgnore]
		public short LineNum { get; set; }

		[Column("WS_NORM_Y")]
		[XmlElement("WS_NORM_Y")]
		public decimal? WsNormY { get; set; }
		public bool ShouldSerializeWsNormY() { return WsNormY.HasValue; }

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

		[XmlIgnore]
		public virtual ICollection<WasteLimitYearEntity> WasteLimitYears { get; set; }

		[XmlIgnore]
		public virtual ICollection<WasteTrLimitYearEntity> WasteTrLimitYears { get; set; }

		[XmlIgnore]
		public virtual ICollection<WasteNormyEntity> WasteNormies { get; set; }
	}
}
