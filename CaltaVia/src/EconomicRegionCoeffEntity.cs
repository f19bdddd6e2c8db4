using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
	/// <summary>
	/// Коэффициенты экономического района
	/// </summary>
	[Table("R_ECOREG_COEFF")]
	public class EconomicRegionCoeffEntity
	{
		// Идентификатор
		[Key]
		[Column("ECOREG_COEFF_ID")]
		[StringLength(32)]
		public string Id { get; set; }
		// Экономический район
		[Column("EREG_ID")]
		[Required]
		[StringLength(32)]
		public string EconomicRegionId { get; set; }
		/// <summary>
		/// The navigation is loaded through EconomicRegionId, so the region must exist before a
		/// coefficient row is saved; Required on the key makes every coefficient belong to one
		/// region.
		/// </summary>
		[ForeignKey("EconomicRegionId")]
		public virtual EconomicRegionEntity EconomicRegion { get; set; }
		// Дата
		[Required]
		[Column("ERC_DATE")]
		public DateTime Date { get; set; }
		// Коэффициент платы за выбросы в атмосферу
		[Required]
		[Column("PAY_AERO")]
		public decimal PayAero { get; set; }
		// Коэффициент платы за размещение отходов
		[Required]
		[Column("PAY_WASTE")]
		public decimal PayWaste { get; set; }
		// Номер приказа
		[Column("ORD_NUM")]
		[MaxLength(255)]
		public string OrdNum { get; set; }
	}
}
