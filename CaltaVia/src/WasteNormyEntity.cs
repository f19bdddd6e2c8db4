/*
 * Maps table WASTE_NORMY, a yearly norm that belongs to a WastePollutantEntity through the
 * required WP_ID key. Only YEAR and WS_NORMY are written to XML.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace CaltaVia
{
	/// <summary>
	/// Норматив образования отхода на год
	/// </summary>
	[Table("WASTE_NORMY")]
	public class WasteNormyEntity
	{
		[Key]
		[StringLength(32)]
		[Column("WSN_ID")]
		[XmlIgnore]
		public string Id { get; set; }

		[Required]
		[Column("WSN_YEAR")]
		[XmlElement("YEAR")]
		public short Year { get; set; }

		[Column("WS_NORMY")]
		[XmlElement("WS_NORMY")]
		public decimal? WsNormy { get; set; }
		/// <summary>
		/// Leaves WS_NORMY out of the XML when the norm is null.
		/// </summary>
		public bool ShouldSerializeWsNormy() { return WsNormy.HasValue; }

		[Required]
		[StringLength(32)]
		[Column("WP_ID")]
		[XmlIgnore]
		public string WastePollutantId { get; set; }

		[ForeignKey("WastePollutantId")]
		[XmlIgnore]
		public virtual WastePollutantEntity WastePollutant { get; set; }
	}
}
