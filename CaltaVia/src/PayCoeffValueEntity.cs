/*
 * Maps R_PAY_COEFF_VALUE, which holds dated values of a coefficient. Each row belongs to one
 * PayCoeffEntity through the required CF_ID key.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
	/// <summary>
	/// Значения коэффициентов к ставкам платы
	/// </summary>
	[Table("R_PAY_COEFF_VALUE")]
	public class PayCoeffValueEntity
	{
		[Key]
		[StringLength(32)]
		[Column("PAY_COEFF_VAL_ID")]
		public string Id { get; set; }

		/// <summary>
		/// Several rows can share one coefficient, so Date tells which value applies. Nothing here
		/// enforces unique dates.
		/// </summary>
		[Required]
		[Column("CF_DATE")]
		public DateTime Date { get; set; }

		[Required]
		[Column("CF_VALUE")]
		public decimal Value { get; set; }

		[MaxLength(255)]
		[Column("ORD_NUM")]
		public string OrdNum { get; set; }

		[Required]
		[StringLength(32)]
		[Column("CF_ID")]
		public string PayCoeffId { get; set; }

		[ForeignKey("PayCoeffId")]
		public virtual PayCoeffEntity PayCoeff { get; set; }
	}
}
