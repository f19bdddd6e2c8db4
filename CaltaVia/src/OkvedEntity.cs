using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace CaltaVia
{
	/// <summary>
	/// Справочник ОКВЭД. В XML (ОКВЭД отчета и объекта) пишется только код, как OKVED_CODE в
	/// ОКВЭД организации.
	/// </summary>
	[Table("R_OKVED")]
	public class OkvedEntity
	{
		[Key]
		[StringLength(32)]
		[Column("OKVED_ID")]
		[XmlIgnore]
		public string Id { get; set; }

		[Required]
		[MaxLength(10)]
		[Column("OKVED_CODE")]
		[XmlElement("OKVED_CODE")]
		public string Code { get; set; }

		[Required]
		[MaxLength(1024)]
		[Column("OKVED_NOTE")]
		[XmlIgnore]
		public string Note { get; set; }

		[Column("OKVED_ORDER")]
		[XmlIgnore]
		public int Order { get; set; }

		[StringLength(32)]
		[Column("PARENT_OKVED_ID")]
		[XmlIgnore]
		public string ParentId { get; set; }

		[ForeignKey("ParentId")]
		[XmlIgnore]
		public virtual OkvedEntity Parent { get; set; }
	}
}
