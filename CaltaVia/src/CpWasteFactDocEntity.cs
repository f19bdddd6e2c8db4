/*
 * Links a waste placement row to one supporting document and carries that document's placement
 * limit into the XML.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace CaltaVia
{
	/// <summary>
	/// Документ-основание размещения отхода в расчете платы
	/// </summary>
	[Table("DOC_WASTE_FACT")]
	public class CpWasteFactDocEntity
	{
		[Column("RAZM_LIMIT")]
		[XmlElement("RAZM_LIMIT")]
		public decimal? RazmLimit { get; set; }
		public bool ShouldSerializeRazmLimit() { return RazmLimit.HasValue; }

		/// <summary>
		/// The key is the pair (CpWasteFactId, DocId) in that column order, so a document can be
		/// linked to a given row only once.
		/// </summary>
		[Key]
		[StringLength(32)]
		[Column(Order = 0)]
		[XmlIgnore]
		public string CpWasteFactId { get; set; }

		[ForeignKey("CpWasteFactId")]
		[XmlIgnore]
		public virtual CpWasteFactEntity CpWasteFact { get; set; }

		[Key]
		[StringLength(32)]
		[Column(Order = 1)]
		[XmlElement("ID_WSD")]
		public string DocId { get; set; }

		[ForeignKey("DocId")]
		[XmlIgnore]
		public virtual DocEntity Doc { get; set; }
	}
}
