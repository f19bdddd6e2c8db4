/*
 * Links one emission fact to one supporting document in DOC_EMISS_FACT and carries the two
 * optional Rsg amounts for that pair. Only the document id and the Rsg values are written to XML.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace CaltaVia
{
	/// <summary>
	/// Документ-основание выброса вещества в расчете платы
	/// </summary>
	[Table("DOC_EMISS_FACT")]
	public class CpStatObjEmissFactDocEntity
	{
		[Column("RSG1")]
		[XmlElement("RSG1")]
		public decimal? Rsg1 { get; set; }
		public bool ShouldSerializeRsg1() { return Rsg1.HasValue; }

		[Column("RSG2")]
		[XmlElement("RSG2")]
		public decimal? Rsg2 { get; set; }
		public bool ShouldSerializeRsg2() { return Rsg2.HasValue; }

		/// <summary>
		/// The key is the pair (fact id, document id), ordered by Column Order, so a given document
		/// can be linked to a fact only once.
		/// </summary>
		[Key]
		[StringLength(32)]
		[Column(Order = 0)]
		[XmlIgnore]
		public string CpStatObjEmissFactId { get; set; }

		[ForeignKey("CpStatObjEmissFactId")]
		[XmlIgnore]
		public virtual CpStatObjEmissFactEntity CpStatObjEmissFact { get; set; }

		[Key]
		[StringLength(32)]
		[Column(Order = 1)]
		[XmlElement("ID_ED")]
		public string DocId { get; set; }

		[ForeignKey("DocId")]
		[XmlIgnore]
		public virtual DocEntity Doc { get; set; }
	}
}
