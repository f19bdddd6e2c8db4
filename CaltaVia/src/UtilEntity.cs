/*
 * Maps table R_UTIL. Each row holds a decimal Ratio for a year and a GrpGoodsPackEntity group, in
 * a required unit of measure, and may be linked to an OkpdEntity or a TnvdEntity row.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
	/// <summary>
	/// Нормативы утилизации товаров и упаковки
	/// </summary>
	[Table("R_UTIL")]
	public class UtilEntity
	{
		[Key]
		[StringLength(32)]
		[Column("UTL_ID")]
		public string Id { get; set; }

		[Required]
		[Column("UTL_YEAR")]
		public short Year { get; set; }

		[Required]
		[Column("RATIO")]
		public decimal Ratio { get; set; }

		/// <summary>
		/// GroupId is a short, so this link requires GrpGoodsPackEntity to have a short key.
		/// </summary>
		[Required]
		[Column("GROUP_ID")]
		public short GroupId { get; set; }

		[ForeignKey("GroupId")]
		public virtual GrpGoodsPackEntity GrpGoodsPack { get; set; }

		[Required]
		[StringLength(32)]
		[Column("UM_ID")]
		public string UnitMeasureId { get; set; }

		[ForeignKey("UnitMeasureId")]
		public virtual UnitMeasureEntity UnitMeasure { get; set; }

		/// <summary>
		/// OkpdId and TnvdId are optional, and a null value leaves the matching navigation property
		/// null.
		/// </summary>
		[StringLength(32)]
		[Column("OKPD_ID")]
		public string OkpdId { get; set; }

		[ForeignKey("OkpdId")]
		public virtual OkpdEntity Okpd { get; set; }

		[StringLength(32)]
		[Column("TNVD_ID")]
		public string TnvdId { get; set; }

		[ForeignKey("TnvdId")]
		public virtual TnvdEntity Tnvd { get; set; }
	}
}
