/*
 * Maps R_PAY_COEFF, the list of coefficients applied to payment rates. Each coefficient has a name
 * and a code of up to 20 characters, and its dated values are kept in PayCoeffValueEntity.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
	/// <summary>
	/// Коэффициенты к ставкам платы
	/// </summary>
	[Table("R_PAY_COEFF")]
	public class PayCoeffEntity
	{
		[Key]
		[StringLength(32)]
		[Column("CF_ID")]
		public string Id { get; set; }

		[Required]
		[MaxLength(255)]
		[Column("CF_NAME")]
		public string Name { get; set; }

		[Required]
		[MaxLength(20)]
		[Column("CF_CODE")]
		public string Code { get; set; }
	}
}
