using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
	/// <summary>
	/// Группы продукции и упаковки
	/// </summary>
	[Table("R_GRP_GOODS_PACK")]
	public class GrpGoodsPackEntity
	{
		// Идентификатор
		[Key]
		[DatabaseGenerated(DatabaseGeneratedOption.None)]
		[Column("GROUP_ID")]
		public short Id { get; set; }
		// Номер группы
		[Required]
		[Column("GRP_NUM")]
		public short Num { get; set; }
		// Наименование
		[Required]
		[Column("GRP_NAME")]
		[MaxLength(250)]
		public string Name { get; set; }
		// Дата начала действия
		[Required]
		[Column("GRP_BEGIN")]
		public DateTime Begin { get; set; }
		// Дата окончания действия
		[Column("GRP_END")]
		public DateTime? End { get; set; }
		// Это упакавка или продукция
		[Required]
		[Column("GRP_PACK")]
		public bool IsPack { get; set; }
	}
}
