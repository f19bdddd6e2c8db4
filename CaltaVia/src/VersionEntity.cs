using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
	/// <summary>
	/// Версия БД; Valid = 0, пока создание или обновление не завершено
	/// </summary>
	[Table("VERSION")]
	public class VersionEntity
	{
		[Key]
		[Column(Order = 0)]
		[DatabaseGenerated(DatabaseGeneratedOption.None)]
		public int Release { get; set; }

		[Key]
		[Column(Order = 1)]
		[DatabaseGenerated(DatabaseGeneratedOption.None)]
		public int Build { get; set; }

		[Required]
		public bool Valid { get; set; }
	}
}
