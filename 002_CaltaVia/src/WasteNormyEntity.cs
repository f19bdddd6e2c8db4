using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
	/// <summary>
	/// Норматив образования отхода на год
	/// </summary>
	[Table("WASTE_NORMY")]
	public class WasteNormyEntity
	{
		[Key]
		[StringLength(32)]
		[Column("WSN_ID")]
		public string Id { get; set; }

		[Required]
		[Column("WSN_YEAR")]
		public short Year { get; set; }

		[Column("WS_NORMY")]
		public decimal? WsNormy { get; set; }

		[Required]
		[StringLength(32)]
		[Column("WP_ID")]
		public string WastePollutantId { get; set; }

		[ForeignKey("WastePollutantId")]
		public virtual WastePollutantEntity WastePollutant { get; set; }
	}
}
