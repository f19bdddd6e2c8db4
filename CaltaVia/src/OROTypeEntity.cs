/*
 * Lookup table ORO_TYPES of waste placement object types, with a required name of up to 500
 * characters and an optional code of up to 20.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
	/// <summary>
	/// Типы объектов размещения отходов
	/// </summary>
	[Table("ORO_TYPES")]
	public class OROTypeEntity
	{
		[Key]
		[StringLength(32)]
		[Column("ORO_TYPE_ID")]
		public string Id { get; set; }

		[Required]
		[MaxLength(500)]
		[Column("ORO_TYPE_NAME")]
		public string Name { get; set; }

		[MaxLength(20)]
		[Column("ORO_TYPE_CODE")]
		public string Code { get; set; }
	}
}
