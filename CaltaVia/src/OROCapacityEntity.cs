/*
 * Holds the capacity of one waste placement object for one year in ORO_CAPACITY, mirroring the
 * allocation table with its own column names; only the year and capacity reach the XML.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace CaltaVia
{
	/// <summary>
	/// Вместимость ОРО на год
	/// </summary>
	[Table("ORO_CAPACITY")]
	[XmlRoot("ORO_CAPACITY")]
	public class OROCapacityEntity
	{
		[Key]
		[StringLength(32)]
		[Column("ORO_CAP_ID")]
		[XmlIgnore]
		public string Id { get; set; }

		[Required]
		[Column("ORO_CAP_YEAR")]
		[XmlElement("ORO_CAP_YEAR")]
		public short Year { get; set; }

		[Required]
		[Column("ORO_CAP")]
		[XmlElement("ORO_CAP")]
		public decimal Capacity { get; set; }

		[Required]
		[StringLength(32)]
		[Column("ORO_CAP_EI")]
		[XmlIgnore]
		public string UnitMeasureId { get; set; }

		[ForeignKey("UnitMeasureId")]
		[XmlIgnore]
		public virtual UnitMeasureEntity UnitMeasure { get; set; }

		/// <summary>
		/// There is no Column attribute, so this foreign-key column is named WasteObjectId by
		/// convention.
		/// </summary>
		[Required]
		[StringLength(32)]
		[XmlIgnore]
		public string WasteObjectId { get; set; }

		[ForeignKey("WasteObjectId")]
		[XmlIgnore]
		public virtual WasteObjectEntity WasteObject { get; set; }
	}
}
