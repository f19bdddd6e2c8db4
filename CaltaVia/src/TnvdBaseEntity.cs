/*
 * Maps table R_TNVD_BASE as a tree, in which each row may point through PARENT_ID to another row
 * of the same table.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
	/// <summary>
	/// Разделы ТН ВЭД
	/// </summary>
	[Table("R_TNVD_BASE")]
	public class TnvdBaseEntity
	{
		[Key]
		[StringLength(32)]
		[Column("TNVDB_ID")]
		public string Id { get; set; }

		[Required]
		[MaxLength(8)]
		[Column("CODE")]
		public string Code { get; set; }

		[Required]
		[MaxLength(350)]
		[Column("TNVD_NAME")]
		public string Name { get; set; }

		[Column("BEGDATE")]
		public DateTime? Dated { get; set; }

		/// <summary>
		/// ParentId is not required, so a null value marks a top-level row and leaves Parent null.
		/// </summary>
		[StringLength(32)]
		[Column("PARENT_ID")]
		public string ParentId { get; set; }

		/// <summary>
		/// Parent is loaded from the ParentId value of this same table.
		/// </summary>
		[ForeignKey("ParentId")]
		public virtual TnvdBaseEntity Parent { get; set; }
	}
}
