/*
 * Maps table R_TNVD as a tree of rows that are linked to their parent row through PARENT_ID. A row
 * may also be linked through TNVDB_ID to a TnvdBaseEntity section.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
	/// <summary>
	/// Справочник ТН ВЭД
	/// </summary>
	[Table("R_TNVD")]
	public class TnvdEntity
	{
		[Key]
		[StringLength(32)]
		[Column("TNVD_ID")]
		public string Id { get; set; }

		[MaxLength(32)]
		[Column("CODE")]
		public string Code { get; set; }

		/// <summary>
		/// Name is stored in column TNVD_LVL, not in a column named after the property.
		/// </summary>
		[Required]
		[MaxLength(800)]
		[Column("TNVD_LVL")]
		public string Name { get; set; }

		/// <summary>
		/// TaxRate is nullable, so a row may have no value in TNVD_VAL.
		/// </summary>
		[Column("TNVD_VAL")]
		public int? TaxRate { get; set; }

		[Column("BEGDATE")]
		public DateTime? Dated { get; set; }

		[Required]
		[Column("GROUP_ID")]
		public short GroupId { get; set; }

		[StringLength(32)]
		[Column("PARENT_ID")]
		public string ParentId { get; set; }

		[ForeignKey("ParentId")]
		public virtual TnvdEntity Parent { get; set; }

		/// <summary>
		/// TnvdBaseId is optional, and a null value leaves TnvdBase null.
		/// </summary>
		[StringLength(32)]
		[Column("TNVDB_ID")]
		public string TnvdBaseId { get; set; }

		[ForeignKey("TnvdBaseId")]
		public virtual TnvdBaseEntity TnvdBase { get; set; }
	}
}
