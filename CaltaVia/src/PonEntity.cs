/*
 * Maps PON, a mobile emission source of an organization, and serializes it under the PON root.
 * Unlike most entities here, its own Id is exported as PON_ID. The linked emission object is
 * exported by key as ID_EO rather than as a nested element.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace CaltaVia
{
	/// <summary>
	/// Передвижной источник выбросов организации
	/// </summary>
	[Table("PON")]
	[XmlRoot("PON")]
	public class PonEntity
	{
		[Key]
		[StringLength(32)]
		[Column("PON_ID")]
		[XmlElement("PON_ID")]
		public string Id { get; set; }

		[MaxLength(1800)]
		[Column("PON_PROCESS")]
		[XmlElement("PON_PROCESS")]
		public string Process { get; set; }

		[Required]
		[MaxLength(255)]
		[Column("PON_NOTE")]
		[XmlElement("PON_NOTE")]
		public string Note { get; set; }

		[Column("PON_VALUE")]
		[XmlElement("PON_VALUE")]
		public decimal? Value { get; set; }
		/// <summary>
		/// Omits PON_VALUE when no value is set.
		/// </summary>
		public bool ShouldSerializeValue() { return Value.HasValue; }

		[Required]
		[StringLength(32)]
		[Column("ORG_ID")]
		[XmlIgnore]
		public string OrganizationId { get; set; }

		[ForeignKey("OrganizationId")]
		[XmlIgnore]
		public virtual OrganizationEntity Organization { get; set; }

		[StringLength(32)]
		[Column("EMISS_OBJ_ID")]
		[XmlElement("ID_EO")]
		public string CObjectId { get; set; }

		[ForeignKey("CObjectId")]
		[XmlIgnore]
		public virtual CObjectEntity CObject { get; set; }
	}
}
