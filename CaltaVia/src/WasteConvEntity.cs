/*
 * Maps table R_WASTE_CONV, in which each row pairs a 2002 waste id with a 2014 waste id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
	/// <summary>
	/// Соответствие кодов ФККО 2002 и 2014
	/// </summary>
	[Table("R_WASTE_CONV")]
	public class WasteConvEntity
	{
		/// <summary>
		/// The two ids form a composite key, so one 2002 id may pair with several 2014 ids and the
		/// reverse. Only the 2014 side has a navigation property.
		/// </summary>
		[Key]
		[StringLength(32)]
		[Column(Order = 0)]
		public string WasteId2002 { get; set; }

		[Key]
		[StringLength(32)]
		[Column(Order = 1)]
		public string WasteId2014 { get; set; }

		[ForeignKey("WasteId2014")]
		public virtual WasteEntity Waste2014 { get; set; }
	}
}
