/*
 * Maps table WASTE_TRLIMIT_YEAR, a yearly transfer limit that belongs to a WastePollutantEntity. A
 * row may also be linked to an organization and an object. WastePollutantEntity writes these rows
 * as WASTE_TRLIMIT_YEAR elements.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace CaltaVia
{
	/// <summary>
	/// Лимит передачи отхода на год
	/// </summary>
	[Table("WASTE_TRLIMIT_YEAR")]
	public class WasteTrLimitYearEntity
	{
		[Key]
		[StringLength(32)]
		[Column("WTLY_ID")]
		[XmlIgnore]
		public string Id { get; set; }

		[Required]
		[Column("TRLIM_YEAR")]
		[XmlElement("YEAR")]
		public short TrLimYear { get; set; }

		[Column("LIMIT_TR")]
		[XmlElement("LIMIT_TR")]
		public decimal? LimitTr { get; set; }
		/// <summary>
		/// Leaves LIMIT_TR out of the XML when the limit is null.
		/// </summary>
		public bool ShouldSerializeLimitTr() { return LimitTr.HasValue; }

		[Required]
		[StringLength(32)]
		[Column("WP_ID")]
		[XmlIgnore]
		public string WastePollutantId { get; set; }

		[ForeignKey("WastePollutantId")]
		[XmlIgnore]
		public virtual WastePollutantEntity WastePollutant { get; set; }

		/// <summary>
		/// The organization and the object are written to XML by id only, as ID_ORG and ID_WSO.
		/// Their navigation properties are ignored, and a null id leaves its element out.
		/// </summary>
		[StringLength(32)]
		[Column("ORG_ID")]
		[XmlElement("ID_ORG")]
		public string OrganizationId { get; set; }

		[ForeignKey("OrganizationId")]
		[XmlIgnore]
		public virtual OrganizationEntity Organization { get; set; }

		[StringLength(32)]
		[Column("OBJ_ID")]
		[XmlElement("ID_WSO")]
		public string CObjectId { get; set; }

		[ForeignKey("CObjectId")]
		[XmlIgnore]
		public virtual CObjectEntity CObject { get; set; }
	}
}
