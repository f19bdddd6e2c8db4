/*
 * Maps the R_OKATO reference table of territorial units. Each unit has an OKATO code and name, an
 * optional OKTMO code and name, an optional validity period and an optional economic region.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
	/// <summary>
	/// Справочник ОКАТО/ОКТМО
	/// </summary>
	[Table("R_OKATO")]
	public class OkatoEntity
	{
		[Key]
		[StringLength(32)]
		[Column("ATE_ID")]
		public string Id { get; set; }

		[Required]
		[MaxLength(11)]
		[Column("OKATO_KODE")]
		public string Code { get; set; }

		[Required]
		[MaxLength(500)]
		[Column("ATE_NAME")]
		public string Name { get; set; }

		/// <summary>
		/// Begin and End are both optional, so an open-ended entry has a null End.
		/// </summary>
		[Column("ATE_BEGIN")]
		public DateTime? Begin { get; set; }

		[Column("ATE_END")]
		public DateTime? End { get; set; }

		[MaxLength(11)]
		[Column("OKTMO_CODE")]
		public string OktmoCode { get; set; }

		[MaxLength(500)]
		[Column("OKTMO_NAME")]
		public string OktmoName { get; set; }

		[StringLength(32)]
		[Column("PARENT_ATE_ID")]
		public string ParentId { get; set; }

		/// <summary>
		/// This self-reference through ParentId builds the territorial hierarchy, and a null
		/// ParentId marks a top-level unit.
		/// </summary>
		[ForeignKey("ParentId")]
		public virtual OkatoEntity Parent { get; set; }

		[StringLength(32)]
		[Column("EREG_ID")]
		public string EconomicRegionId { get; set; }

		[ForeignKey("EconomicRegionId")]
		public virtual EconomicRegionEntity EconomicRegion { get; set; }

		public virtual ICollection<RPNAgencyEntity> RPNAgencys { get; set; }
	}
}
