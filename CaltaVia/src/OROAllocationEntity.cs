/*
 * Records, for one waste placement object and year, the amount placed there in ORO_ALLOCATION. The
 * year and sum are written to XML, while the unit and object ids are not.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace CaltaVia
{
	/// <summary>
	/// Размещено отходов на ОРО за год
	/// </summary>
	[Table("ORO_ALLOCATION")]
	[XmlRoot("ORO_ALLOCATION")]
	public class OROAllocationEntity
	{
		[Key]
		[StringLength(32)]
		[Column("ORO_ALLOC_ID")]
		[XmlIgnore]
		public string Id { get; set; }

		[Required]
		[Column("ORO_ALLOC_YEAR")]
		[XmlElement("ORO_ALLOC_YEAR")]
		public short Year { get; set; }

		[Required]
		[Column("ORO_ALLOC_SUM")]
		[XmlElement("ORO_ALLOC_SUM")]
		public decimal Sum { get; set; }

		/// <summary>
		/// The unit is required, and its column is ORO_ALLOC_EI, not UM_ID as in the payment
		/// tables.
		/// </summary>
		[Required]
		[StringLength(32)]
		[Column("ORO_ALLOC_EI")]
		[XmlIgnore]
		public string UnitMeasureId { get; set; }

		[ForeignKey("UnitMeasureId")]
		[XmlIgnore]
		public virtual UnitMeasureEntity UnitMeasure { get; set; }

		[Required]
		[StringLength(32)]
		[XmlIgnore]
		public string WasteObjectId { get; set; }

		[ForeignKey("WasteObjectId")]
		[XmlIgnore]
		public virtual WasteObjectEntity WasteObject { get; set; }
	}
}
