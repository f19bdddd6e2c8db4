/*
 * Maps RPT_MSP_TR_ORG, an organization that received waste under a small-business report. The
 * name, INN and location are written to XML, while all keys and navigations are ignored.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace CaltaVia
{
	/// <summary>
	/// Организация, которой переданы отходы (отчет МСП)
	/// </summary>
	[Table("RPT_MSP_TR_ORG")]
	public class RptMspTrOrgEntity
	{
		[Key]
		[StringLength(32)]
		[Column("MTO_ID")]
		[XmlIgnore]
		public string Id { get; set; }

		[MaxLength(500)]
		[Column("FNAME")]
		[XmlElement("FNAME")]
		public string FName { get; set; }

		/// <summary>
		/// INN is capped at 12 characters, and nothing here checks its format or digit count.
		/// </summary>
		[MaxLength(12)]
		[Column("INN")]
		[XmlElement("INN")]
		public string Inn { get; set; }

		[MaxLength(500)]
		[Column("LOCATION")]
		[XmlElement("LOCATION")]
		public string Location { get; set; }

		[StringLength(32)]
		[Column("OKATO_ID")]
		[XmlIgnore]
		public string OkatoId { get; set; }

		[ForeignKey("OkatoId")]
		[XmlIgnore]
		public virtual OkatoEntity Okato { get; set; }

		/// <summary>
		/// OrganizationId is optional, so a recipient can be described only by its name, INN and
		/// location, without a registered organization row.
		/// </summary>
		[StringLength(32)]
		[Column("ORG_ID")]
		[XmlIgnore]
		public string OrganizationId { get; set; }

		[ForeignKey("OrganizationId")]
		[XmlIgnore]
		public virtual OrganizationEntity Organization { get; set; }

		[StringLength(32)]
		[Column("DOC_ID")]
		[XmlIgnore]
		public string DocId { get; set; }

		[ForeignKey("DocId")]
		[XmlIgnore]
		public virtual DocEntity Doc { get; set; }

		[Required]
		[StringLength(32)]
		[Column("RPT_ID")]
		[XmlIgnore]
		public string RptMspWasteId { get; set; }

		[ForeignKey("RptMspWasteId")]
		[XmlIgnore]
		public virtual RptMspWasteEntity RptMspWaste { get; set; }
	}
}
