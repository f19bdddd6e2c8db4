/*
 * Maps an emission line of a fee calculation (CP_STATOBJ_EMISS) for Entity Framework and
 * XmlSerializer. Each line hangs under a CpTotalOkato record, may point to a CObject and to that
 * object's parent, and owns its substance facts. The facts are written as STATOBJ_EMISS_FACT
 * elements through a read-only list twin. Object name, code, address and category are stored on
 * the line itself as well as through the CObject link.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Xml.Serialization;

namespace CaltaVia
{
	/// <summary>
	/// Выбросы от стационарных объектов в расчете платы
	/// </summary>
	[Table("CP_STATOBJ_EMISS")]
	public class CpStatObjEmissEntity :ApplicationFacade.ICObjectInfo
	{
		[Key]
		[StringLength(32)]
		[Column("SOE_ID")]
		[XmlIgnore]
		public string Id { get; set; }

		/// <summary>
		/// LineNum and ApgEmiss are stored but kept out of XML.
		/// </summary>
		[Required]
		[Column("LINE_NUM")]
		[XmlIgnore]
		public short LineNum { get; set; }

		[Required]
		[Column("CF_PA")]
		[XmlElement("CF_PA")]
		public decimal CfPa { get; set; }

		[Required]
		[Column("CF_UA")]
		[XmlElement("CF_UA")]
		public decimal CfUa { get; set; }

		[Required]
		[Column("CF_K")]
		[XmlElement("CF_K")]
		public decimal CfK { get; set; }

		[Required]
		[Column("CF_K_I")]
		[XmlElement("CF_K_I")]
		public decimal CfKI { get; set; }

		[Required]
		[Column("APG_EMISS")]
		[XmlIgnore]
		public byte ApgEmiss { get; set; }

		[MaxLength(500)]
		[Column("LOC_ADDR")]
		[XmlElement("LOC_ADDR")]
		public string LocAddr { get; set; }

		[Column("OBJ_ORD_NUMB")]
		[XmlElement("OBJ_ORD_NUMB")]
		public int? ObjOrdNum { get; set; }
		public bool ShouldSerializeObjOrdNum() { return ObjOrdNum.HasValue; }

		[MaxLength(500)]
		[Column("OBJ_NAME")]
		[XmlElement("OBJ_NAME")]
		public string ObjName { get; set; }

		[Column("OBJ_CATEGORY")]
		[XmlElement("OBJ_CATEGORY")]
		public byte? ObjCategory { get; set; }
		public bool ShouldSerializeObjCategory() { return ObjCategory.HasValue; }

		[MaxLength(500)]
		[Column("EO_OBJ_NAME")]
		[XmlElement("EO_OBJ_NAME")]
		public string EoObjName { get; set; }

		[MaxLength(13)]
		[Column("OBJ_CODE")]
		[XmlElement("OBJ_CODE")]
		public string ObjCode { get; set; }

		[MaxLength(500)]
		[Column("EO_LOC_ADDR")]
		[XmlElement("EO_LOC_ADDR")]
		public string ObjLocAddr { get; set; }

		/// <summary>
		/// With no Column attribute, CpTotalOkatoId, CObjectId and CObjectParentId map to columns
		/// named after the properties by Entity Framework convention. Only CpTotalOkatoId is
		/// required, so a line can exist without an object.
		/// </summary>
		[Required]
		[StringLength(32)]
		[XmlIgnore]
		public string CpTotalOkatoId { get; set; }

		[ForeignKey("CpTotalOkatoId")]
		[XmlIgnore]
		public virtual CpTotalOkatoEntity CpTotalOkato { get; set; }

		[StringLength(32)]
		[XmlIgnore]
		public string CObjectId { get; set; }

		[ForeignKey("CObjectId")]
		[XmlIgnore]
		public virtual CObjectEntity CObject { get; set; }

		[StringLength(32)]
		[XmlIgnore]
		public string CObjectParentId { get; set; }

		[ForeignKey("CObjectParentId")]
		[XmlIgnore]
		public virtual CObjectEntity CObjectParent { get; set; }

		[XmlIgnore]
		public virtual ICollection<CpStatObjEmissFactEntity> CpStatObjEmissFacts { get; set; }

		[NotMapped]
		[XmlElement("STATOBJ_EMISS_FACT")]
		public virtual List<CpStatObjEmissFactEntity> CpStatObjEmissFactsXML
		{
			// Null when the facts were never set, which leaves the element out; otherwise a fresh
			// copy of the loaded facts. Setting the property throws, as in CObjectEntity.
			get { return CpStatObjEmissFacts != null ? CpStatObjEmissFacts.ToList() : null; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}
	}
}
