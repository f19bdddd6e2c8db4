/*
 * Entity Framework maps this class to table R_SUBJECT_CODE: a 32-character string key, a required
 * name of up to 255 characters and a required code of up to 10.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
	/// <summary>
	/// Коды субъектов РФ
	/// </summary>
	[Table("R_SUBJECT_CODE")]
	public class SubjectCodeEntity
	{
		/// <summary>
		/// WasteObjectEntity refers to rows by this key through SUBJ_ID.
		/// </summary>
		[Key]
		[StringLength(32)]
		[Column("SUBJ_CODE_ID")]
		public string Id { get; set; }

		[Required]
		[MaxLength(255)]
		[Column("SUBJ_NAME")]
		public string Name { get; set; }

		[Required]
		[MaxLength(10)]
		[Column("SUBJ_CODE")]
		public string Code { get; set; }
	}
}
