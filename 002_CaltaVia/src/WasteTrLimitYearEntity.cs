using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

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
		public string Id { get; set; }

		[Required]
		[Column("TRLIM_YEAR")]
		public short TrLimYear { get; set; }

		[Column("LIMIT_TR")]
		public decimal? LimitTr { get; set; }

		[Required]
		[StringLength(32)]
		[Column("WP_ID")]
		public string WastePollutantId { get; set; }

		[ForeignKey("WastePollutantId")]
		public virtual WastePollutantEntity WastePollutant { get; set; }

		[StringLength(32)]
		[Column("ORG_ID")]
		public string OrganizationId { get; set; }

		[ForeignKey("OrganizationId")]
		public virtual OrganizationEntity Organization { get; set; }

		[StringLength(32)]
		[Column("OBJ_ID")]
		public string CObjectId { get; set; }

		[ForeignKey("CObjectId")]
		public virtual CObjectEntity CObject { get; set; }
	}
}
