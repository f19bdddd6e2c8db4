/*
 * Maps table R_WASTES_PAY. Each row holds a decimal NormPay together with its Class, IndType, Tko
 * and Date, in a required unit of measure.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
	/// <summary>
	/// Нормативы платы за размещение отходов
	/// </summary>
	[Table("R_WASTES_PAY")]
	public class WastePayEntity
	{
		[Key]
		[StringLength(32)]
		[Column("RWP_ID")]
		public string Id { get; set; }

		[Required]
		[Column("WST_CLASS")]
		public byte Class { get; set; }

		/// <summary>
		/// IndType and NormPay have no Required attribute but are non-nullable value types, so
		/// every row still stores a value for them.
		/// </summary>
		[Column("IND_TYPE")]
		public byte IndType { get; set; }

		[Required]
		[Column("WP_DATE")]
		public DateTime Date { get; set; }

		[Required]
		[Column("WST_TKO")]
		public byte Tko { get; set; }

		[Column("WST_NORM_PAY")]
		public decimal NormPay { get; set; }

		/// <summary>
		/// OrdNum is optional and limited to 255 characters.
		/// </summary>
		[MaxLength(255)]
		[Column("ORD_NUM")]
		public string OrdNum { get; set; }

		[Required]
		[StringLength(32)]
		[Column("UM_ID")]
		public string UnitMeasureId { get; set; }

		[ForeignKey("UnitMeasureId")]
		public virtual UnitMeasureEntity UnitMeasure { get; set; }
	}
}
