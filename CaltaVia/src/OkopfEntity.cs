/*
 * Maps the R_OKOPF table of legal-form codes, each up to five characters long, with an optional
 * start date and stop date.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
	/// <summary>
	/// Справочник ОКОПФ
	/// </summary>
	[Table("R_OKOPF")]
	public class OkopfEntity
	{
		[Key]
		[StringLength(32)]
		[Column("OKOPF_ID")]
		public string Id { get; set; }

		[Required]
		[MaxLength(5)]
		[Column("OKOPF_CODE")]
		public string Code { get; set; }

		[Required]
		[MaxLength(255)]
		[Column("OKOPF_NAME")]
		public string Name { get; set; }

		[Column("OKOPF_START_DATE")]
		public DateTime? StartDate { get; set; }

		[Column("OKOPF_STOP_DATE")]
		public DateTime? StopDate { get; set; }
	}
}
