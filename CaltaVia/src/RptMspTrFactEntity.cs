/*
 * Maps RPT_MSP_TR_FACT, a transfer of waste recorded in the small-business report. It is linked to
 * the waste line it belongs to and, optionally, to the receiving organization and a document. Only
 * the transfer type and the three amounts go to XML, and the amounts are left out when null.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace CaltaVia
{
	/// <summary>
	/// Передача отхода организации (отчет МСП)
	/// </summary>
	[Table("RPT_MSP_TR_FACT")]
	public class RptMspTrFactEntity
	{
		[Key]
		[StringLength(32)]
		[Column("RMTF_ID")]
		[XmlIgnore]
		public string Id { get; set; }

		/// <summary>
		/// Type is a required byte, so RMTF_TRTYPE is always written, as 0 if unset.
		/// </summary>
		[Required]
		[Column("RMTF_TRTYPE")]
		[XmlElement("RMTF_TRTYPE")]
		public byte Type { get; set; }

		[Column("RMTF_TOTAL")]
		[XmlElement("RMTF_TOTAL")]
		public decimal? Total { get; set; }
		public bool ShouldSerializeTotal() { return Total.HasValue; }

		[Column("RMTF_APR")]
		[XmlElement("RMTF_APR")]
		public decimal? Apr { get; set; }
		public bool ShouldSerializeApr() { return Apr.HasValue; }

		[Column("RMTF_WAPR")]
		[XmlElement("RMTF_WAPR")]
		public decimal? WApr { get; set; }
		public bool ShouldSerializeWApr() { return WApr.HasValue; }

		[Required]
		[StringLength(32)]
		[Column("RMF_ID")]
		[XmlIgnore]
		public string RptMspWasteFactId { get; set; }

		[ForeignKey("RptMspWasteFactId")]
		[XmlIgnore]
		public virtual RptMspWasteFactEntity RptMspWasteFact { get; set; }

		/// <summary>
		/// MTO_ID is the key of RptMspTrOrgEntity, the entry for the receiving organization.
		/// </summary>
		[StringLength(32)]
		[Column("MTO_ID")]
		[XmlIgnore]
		public string RptMspTrOrgId { get; set; }

		[ForeignKey("RptMspTrOrgId")]
		[XmlIgnore]
		public virtual RptMspTrOrgEntity RptMspTrOrg { get; set; }

		[StringLength(32)]
		[Column("DOC_ID")]
		[XmlIgnore]
		public string DocId { get; set; }

		[ForeignKey("DocId")]
		[XmlIgnore]
		public virtual DocEntity Doc { get; set; }
	}
}
