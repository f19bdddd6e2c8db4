using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
	/// <summary>
	/// Таблица нормативов платы за выброс топлив
	/// </summary>
	[Table("R_FUEL_PAY")]
	public class FuelPayEntity
	{
		// Идентификатор
		[Key]
		[Column("FUEL_PAY_ID")]
		[StringLength(32)]
		public string Id { get; set; }
		// ТОПЛИВО:
		[Column("FUEL_ID")]
		[Required]
		[StringLength(32)]
		public string FuelId { get; set; }
		/// <summary>
		/// A fee rate is kept per fuel and per date, and lookups by date pick the rate in force;
		/// the fuel must exist before the rate is saved.
		/// </summary>
		[ForeignKey("FuelId")]
		public virtual FuelEntity Fuel { get; set; }
		// Дата
		[Required]
		[Column("FP_DATE")]
		public DateTime Date { get; set; }
		// Ед. изм. :
		[Column("UM_ID")]
		[Required]
		[StringLength(32)]
		public string UnitMeasureId { get; set; }
		/// <summary>
		/// NormPay is stated per this unit of measure, so a quantity has to be in the same unit
		/// before it is multiplied by the rate.
		/// </summary>
		[ForeignKey("UnitMeasureId")]
		public virtual UnitMeasureEntity UnitMeasure { get; set; }
		// Норматив платы за выброс топлива
		[Column("FP_NORM_PAY")]
		public decimal NormPay { get; set; }
		// Номер приказа :
		[Column("ORD_NUM")]
		[MaxLength(255)]
		public string OrdNum { get; set; }
	}
}
