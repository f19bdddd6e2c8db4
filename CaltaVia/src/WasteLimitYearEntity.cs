/*
 * Maps table WASTE_LIMIT_YEAR and is also written by XmlSerializer. Database keys and navigation
 * properties are marked XmlIgnore, while the year, the three limits and the object id are written
 * as elements. WastePollutantEntity writes these rows as WASTE_LIMIT_YEAR elements.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace CaltaVia
{
	/// <summary>
	/// Лимит размещения отхода на год
	/// </summary>
	[Table("WASTE_LIMIT_YEAR")]
	public class WasteLimitYearEntity
	{
		[Key]
		[StringLength(32)]
		[Column("WLY_ID")]
		[XmlIgnore]
		public string Id { get; set; }

		[Required]
		[Column("LIM_YEAR")]
		[XmlElement("YEAR")]
		public short LimYear { get; set; }

		[Column("LIMIT_SY")]
		[XmlElement("LIMIT_SY")]
		public decimal? LimitSY { get; set; }
		/// <summary>
		/// XmlSerializer calls ShouldSerialize plus the property name before it writes the
		/// property. Returning false for a null limit leaves LIMIT_SY out of the output, and
		/// LIMIT_SE and LIMIT_TP work the same way.
		/// </summary>
		public bool ShouldSerializeLimitSY() { return LimitSY.HasValue; }

		[Column("LIMIT_SE")]
		[XmlElement("LIMIT_SE")]
		public decimal? LimitSE { get; set; }
		public bool ShouldSerializeLimitSE() { return LimitSE.HasValue; }

		[Column("LIMIT_TP")]
		[XmlElement("LIMIT_TP")]
		public decimal? LimitTP { get; set; }
		public bool ShouldSerializeLimitTP() { return LimitTP.HasValue; }

		[Required]
		[StringLength(32)]
		[Column("WP_ID")]
		[XmlIgnore]
		public string WastePollutantId { get; set; }

		[ForeignKey("WastePollutantId")]
		[XmlIgnore]
		public virtual WastePollutantEntity WastePollutant { get; set; }

		/// <summary>
		/// CObjectId has no Column attribute, so EF maps it by its property name. It is written to
		/// XML as ID_WSO and is left out when null.
		/// </summary>
		[StringLength(32)]
		[XmlElement("ID_WSO")]
		public string CObjectId { get; set; }

		[ForeignKey("CObjectId")]
		[XmlIgnore]
		public virtual CObjectEntity CObject { get; set; }
	}
}
