/*
 * Lookup table R_GAS_CLEAN of gas-cleaning equipment types, with a required type text of up to 255
 * characters and an optional description.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
	/// <summary>
	/// Типы газоочистного оборудования
	/// </summary>
	[Table("R_GAS_CLEAN")]
	public class GasCleanEntity
	{
		[Key]
		[StringLength(32)]
		[Column("GC_ID")]
		public string Id { get; set; }

		[Required]
		[MaxLength(255)]
		[Column("TYPE")]
		public string Type { get; set; }

		[MaxLength(1024)]
		[Column("DESCR")]
		public string Descr { get; set; }
	}
}
