/*
 * Maps table R_WASTES, the waste catalogue whose rows WasteConvEntity links to by their string
 * key.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
	/// <summary>
	/// Справочник отходов (ФККО)
	/// </summary>
	[Table("R_WASTES")]
	public class WasteEntity
	{
		[Key]
		[StringLength(32)]
		[Column("WASTE_ID")]
		public string Id { get; set; }

		[Required]
		[MaxLength(300)]
		[Column("WST_NAME")]
		public string Name { get; set; }

		[Required]
		[MaxLength(13)]
		[Column("WST_CODE")]
		public string Code { get; set; }

		/// <summary>
		/// Source and Tko are required bytes, so their values range from 0 to 255.
		/// </summary>
		[Required]
		[Column("WST_SOURCE")]
		public byte Source { get; set; }

		/// <summary>
		/// StartDate is a non-nullable DateTime, so every row has a start date. StopDate may be
		/// null, which leaves the entry with no end date.
		/// </summary>
		[Required]
		[Column("WST_START_DATE")]
		public DateTime StartDate { get; set; }

		[Column("WST_STOP_DATE")]
		public DateTime? StopDate { get; set; }

		[Required]
		[Column("WST_TKO")]
		public byte Tko { get; set; }
	}
}
