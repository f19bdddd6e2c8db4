using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace CaltaVia
{
	/// <summary>
	/// Удельные выбросы организации по видам деятельности
	/// </summary>
	[Table("SPECIFIC_EMISS")]
	[XmlRoot("SPECIFIC_EMISS")]
	public class SpecificEmissEntity
	{
		[Key]
		[StringLength(32)]
		[Column("SE_ID")]
		[XmlIgnore]
		public string Id { get; set; }

		[Column("SE_POO")]
		[XmlElement("SE_POO")]
		public decimal? Poo { get; set; }
		public bool ShouldSerializePoo() { return Poo.HasValue; }

		[Required]
		[StringLength(32)]
		[Column("ORG_ID")]
		[XmlIgnore]
		public string OrganizationId { get; set; }

		[ForeignKey("OrganizationId")]
		[XmlIgnore]
		public virtual OrganizationEntity Organization { get; set; }

		[Required]
		[StringLength(32)]
		[Column("POL_ID")]
		[XmlIgnore]
		public string OrgPollutantId { get; set; }

		[ForeignKey("OrgPollutantId")]
		[XmlIgnore]
		public virtual OrgPollutantEntity OrgPollutant { get; set; }

		[Required]
		[StringLength(32)]
		[Column("OKVED_ID")]
		[XmlIgnore]
		public string OkvedId { get; set; }

		[ForeignKey("OkvedId")]
		[XmlIgnore]
		public virtual OkvedEntity Okved { get; set; }
	}
}
