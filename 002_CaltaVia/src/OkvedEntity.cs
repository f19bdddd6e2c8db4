using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
	/// <summary>
	/// Справочник ОКВЭД
	/// </summary>
	[Table("R_OKVED")]
	public class OkvedEntity
	{
		[Key]
		[StringLength(32)]
		[Column("OKVED_ID")]
		public string Id { get; set; }

		[Required]
		[MaxLength(10)]
		[Column("OKVED_CODE")]
		public string Code { get; set; }

		[Required]
		[MaxLength(1024)]
		[Column("OKVED_NOTE")]
		public string Note { get; set; }

		[Column("OKVED_ORDER")]
		public int Order { get; set; }

		[StringLength(32)]
		[Column("PARENT_OKVED_ID")]
		public string ParentId { get; set; }

		[ForeignKey("ParentId")]
		public virtual OkvedEntity Parent { get; set; }
	}
}
