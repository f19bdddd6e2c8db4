/*
 * Entity for table R_GRP_OKPD_TNVD_MAP that links one product or packaging group
 * (GrpGoodsPackEntity, required, keyed by a short) to optional OKPD, TN VED and packaging material
 * rows through 32-character string keys.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
	/// <summary>
	/// Карта соответствия групп продукции по кодам ОКПД и ТН ВЭД
	/// </summary>
	[Table("R_GRP_OKPD_TNVD_MAP")]
	public class GrpOkpdTnvdMapEntity
	{
		// Идентификатор
		[Key]
		[Column("GOTM_ID")]
		[StringLength(32)]
		public string Id { get; set; }
		
		// Категория
		[Column("CAT_GOODS_PACK")]
		public byte Category { get; set; }
		
		// Группа
		[Required]
		[Column("GROUP_ID")]
		public short GroupId { get; set; }
		/// <summary>
		/// Binds the required short GroupId to the group's Id, which the database does not
		/// generate.
		/// </summary>
		[ForeignKey("GroupId")]
		public virtual GrpGoodsPackEntity GrpGoodsPack { get; set; }
		
		// ОКПД
		[Column("OKPD_ID")]
		[StringLength(32)]
		public string OkpdId { get; set; }
		/// <summary>
		/// OkpdId is not required, so this link may be empty.
		/// </summary>
		[ForeignKey("OkpdId")]
		public virtual OkpdEntity Okpd { get; set; }
		
		// ТН ВЭД
		[Column("TNVD_ID")]
		[StringLength(32)]
		public string TnvdId { get; set; }
		/// <summary>
		/// TnvdId is also optional.
		/// </summary>
		[ForeignKey("TnvdId")]
		public virtual TnvdEntity Tnvd { get; set; }
		
		// Тип упаковки
		[Column("PM_ID")]
		[StringLength(32)]
		public string PackMaterialId { get; set; }
		/// <summary>
		/// PackMaterialId is optional; when null, no packaging material is linked.
		/// </summary>
		[ForeignKey("PackMaterialId")]
		public virtual PackMaterialEntity PackMaterial { get; set; }
	}
}
