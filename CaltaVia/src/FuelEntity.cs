using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
	/// <summary>
	/// Топлива
	/// </summary>
	[Table("R_FUEL")]
	public class FuelEntity
	{
		// Идентификатор
		[Key]
		[Column("FUEL_ID")]
		[StringLength(32)]
		public string Id { get; set; }
		// Наименование
		[Required]
		[Column("FUEL_NAME")]
		[MaxLength(255)]
		public string Name { get; set; }
		// Код
		[Required]
		[Column("FUEL_CODE")]
		[StringLength(3)]
		public string Code { get; set; }
	}
}
