using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace CaltaVia
{
	/// <summary>
	/// Критерии классификации объектов
	/// </summary>
	[Table("R_OBJCAT_CLASSIF_CRITERIA")]
	public class ObjCatClassifCriteriaEntity
	{
		/// <summary>
		/// Guid - идентификатор
		/// </summary>
		[Key]
		[Column("OCC_ID")]
		[StringLength(32)]
		[XmlElement("OCC_ID")]
		public string Id { get; set; }

		/// <summary>
		/// Критерии классификации объекта
		/// </summary>
		[Required]
		[Column("CRITERIA_DESCR")]
		[MaxLength(1024)]
		[XmlIgnore]
		public string Descr { get; set; }

		/// <summary>
		/// Категория объекта
		/// </summary>
		[Required]
		[Column("OBJ_CATEGORY")]
		[XmlIgnore]
		public byte Category { get; set; }

		/// <summary>
		/// Ссылка на родительский критерий
		/// </summary>
		[Column("PARENT_ID")]
		[StringLength(32)]
		[XmlIgnore]
		public string ParentId { get; set; }
		/// <summary>
		/// Criteria form a tree through ParentId; a null ParentId marks a root, and nothing here
		/// stops a criterion from pointing to itself.
		/// </summary>
		[ForeignKey("ParentId")]
		[XmlIgnore]
		public virtual ObjCatClassifCriteriaEntity Parent { get; set; }

		/// <summary>
		/// Only OCC_ID is written to XML, so a serialized criterion carries its identifier and none
		/// of its description, category, parent or objects.
		/// </summary>
		[XmlIgnore]
		public virtual ICollection<CObjectEntity> CObjects { get; set; }
	}
}
