using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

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
		public string Id { get; set; }

		[Required]
		[Column("LIM_YEAR")]
		public short LimYear { get; set; }

		[Column("LIMIT_SY")]
		public decimal? LimitSY { get; set; }

		[Column("LIMIT_SE")]
		public decimal? LimitSE { get; set; }

		[Column("LIMIT_TP")]
		public decimal? LimitTP { get; set; }

		[Required]
		[StringLength(32)]
		[Column("WP_ID")]
		public string WastePollutantId { get; set; }

		[ForeignKey("WastePollutantId")]
		public virtual WastePollutantEntity WastePollutant { get; set; }

		[StringLength(32)]
		public string CObjectId { get; set; }

		[ForeignKey("CObjectId")]
		public virtual CObjectEntity CObject { get; set; }
	}
}
