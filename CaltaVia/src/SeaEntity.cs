/*
 * Maps R_SEA, a reference list of seas, each with a required name and a code of up to ten
 * characters.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
	/// <summary>
	/// Моря
	/// </summary>
	[Table("R_SEA")]
	public class SeaEntity
	{
		[Key]
		[StringLength(32)]
		[Column("SEA_ID")]
		public string Id { get; set; }

		[Required]
		[MaxLength(255)]
		[Column("SEA_NAME")]
		public string Name { get; set; }

		[Required]
		[MaxLength(10)]
		[Column("SEA_CODE")]
		public string Code { get; set; }
	}
}
