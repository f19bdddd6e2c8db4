using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
	/// <summary>
	/// Типы энергоресурсов
	/// </summary>
	[Table("R_ENTYPES")]
	public class EnTypeEntity
	{
		// Идентификатор
		[Key]
		public int Id { get; set; }
		// Вид
		[Required]
		[Column("TP_KIND")]
		public byte Kind { get; set; }
		// Код
		[Required]
		[Column("TP_CODE")]
		public byte Code { get; set; }
		// Наименование
		[Required]
		[Column("TP_NAME")]
		[MaxLength(255)]
		public string Name { get; set; }
	}
}
