using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
	/// <summary>
	/// Экономические районы
	/// </summary>
	[Table("R_ECONOMIC_REGION")]
	public class EconomicRegionEntity
	{
		// Идентификатор
		[Key]
		[Column("EREG_ID")]
		[StringLength(32)]
		public string Id { get; set; }
		// Наименование экономического района
		[Required]
		[Column("ER_NAME")]
		[MaxLength(255)]
		public string Name { get; set; }
	}
}
