/*
 * Maps table R_UNIT_MEASURE. UtilEntity and WastePayEntity point to its UM_ID key through required
 * foreign keys.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
	/// <summary>
	/// Единицы измерения (ОКЕИ)
	/// </summary>
	[Table("R_UNIT_MEASURE")]
	public class UnitMeasureEntity
	{
		[Key]
		[StringLength(32)]
		[Column("UM_ID")]
		public string Id { get; set; }

		[Required]
		[MaxLength(255)]
		[Column("UM_NAME")]
		public string Name { get; set; }

		[MaxLength(255)]
		[Column("UM_NOTE")]
		public string Note { get; set; }

		[MaxLength(20)]
		[Column("UM_CODE")]
		public string Code { get; set; }

		/// <summary>
		/// OKEI is a non-nullable int, so every row stores a number for it.
		/// </summary>
		[Required]
		[Column("UM_OKEI")]
		public int OKEI { get; set; }

		/// <summary>
		/// OKEIGroup and OKEISect are bytes, which limits their values to 0..255.
		/// </summary>
		[Required]
		[Column("UM_GROUP_OKEI")]
		public byte OKEIGroup { get; set; }

		[Required]
		[Column("UM_SECT_OKEI")]
		public byte OKEISect { get; set; }
	}
}
