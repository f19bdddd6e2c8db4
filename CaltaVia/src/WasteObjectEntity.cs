/*
 * Extends CObjectEntity with the columns stored in table WASTE_OBJECT and also serves as a type
 * for XmlSerializer. Most columns are written as elements named after their columns, while foreign
 * keys, navigation properties and mapped collections are marked XmlIgnore. Each nullable value
 * property has a ShouldSerialize method that drops its element when no value is set, and
 * XmlSerializer drops null strings on its own. OREG_WASTE_FACT is the only child list written to
 * XML, and it is built as a copy of ORegWasteFacts.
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
	/// Объект размещения отходов
	/// </summary>
	[Table("WASTE_OBJECT")]
	public class WasteObjectEntity :CObjectEntity
	{
		/// <summary>
		/// MaxLength limits such as 25 here are checked by EF validation when saving, not when XML
		/// is written.
		/// </summary>
		[MaxLength(25)]
		[Column("REGNUM_WSO")]
		[XmlElement("REGNUM_WSO")]
		public string RegNumWSO { get; set; }

		/// <summary>
		/// IndZone and IndSpec are non-nullable bools with no ShouldSerialize method, so they are
		/// always written, as false when never set.
		/// </summary>
		[Required]
		[Column("IND_ZONE")]
		[XmlElement("IND_ZONE")]
		public bool IndZone { get; set; }

		[Required]
		[Column("IND_SPEC")]
		[XmlElement("IND_SPEC")]
		public bool IndSpec { get; set; }

		[MaxLength(50)]
		[Column("GRORO_NUM")]
		[XmlElement("GRORO_NUM")]
		public string GRORONum { get; set; }

		[Column("GRORO_ORDER_NUM")]
		[XmlElement("GRORO_ORDER_NUM")]
		public int? GROROOrderNum { get; set; }
		/// <summary>
		/// XmlSerializer finds this method by its name. It returns false when GROROOrderNum is
		/// null, so GRORO_ORDER_NUM is left out.
		/// </summary>
		public bool ShouldSerializeGROROOrderNum() { return GROROOrderNum.HasValue; }

		[MaxLength(5)]
		[Column("GRORO_DOC_NUM")]
		[XmlElement("GRORO_DOC_NUM")]
		public string GRORODocNum { get; set; }

		/// <summary>
		/// No DataType is given on the XmlElement, so DateTime values such as this one are written
		/// as full date-times that include the time part.
		/// </summary>
		[Column("GRORO_DOC_DATE")]
		[XmlElement("GRORO_DOC_DATE")]
		public DateTime? GRORODocDate { get; set; }
		public bool ShouldSerializeGRORODocDate() { return GRORODocDate.HasValue; }

		[MaxLength(50)]
		[Column("UCH_NUM_ORO")]
		[XmlElement("UCH_NUM_ORO")]
		public string UchNumORO { get; set; }

		[MaxLength(200)]
		[Column("ORO_NAME")]
		[XmlElement("ORO_NAME")]
		public string OROName { get; set; }

		[Column("INV_DATE")]
		[XmlElement("INV_DATE")]
		public DateTime? InvDate { get; set; }
		public bool ShouldSerializeInvDate() { return InvDate.HasValue; }

		[MaxLength(200)]
		[Column("NAS_POINT")]
		[XmlElement("NAS_POINT")]
		public string NasPoint { get; set; }

		/// <summary>
		/// NasPointDir is a nullable byte, so it holds 0..255, and a null value drops its element.
		/// </summary>
		[Column("NAS_POINT_DIR")]
		[XmlElement("NAS_POINT_DIR")]
		public byte? NasPointDir { get; set; }
		public bool ShouldSerializeNasPointDir() { return NasPointDir.HasValue; }

		[Column("NAS_POINT_DIS")]
		[XmlElement("NAS_POINT_DIS")]
		public decimal? NasPointDis { get; set; }
		public bool ShouldSerializeNasPointDis() { return NasPointDis.HasValue; }

		[MaxLength(200)]
		[Column("VOD_OBJ")]
		[XmlElement("VOD_OBJ")]
		public string VodObj { get; set; }

		[Column("VOD_OBJ_DIS")]
		[XmlElement("VOD_OBJ_DIS")]
		public decimal? VodObjDis { get; set; }
		public bool ShouldSerializeVodObjDis() { return VodObjDis.HasValue; }

		[Column("ORO_ORDER")]
		[XmlElement("ORO_ORDER")]
		public byte? OROOrder { get; set; }
		public bool ShouldSerializeOROOrder() { return OROOrder.HasValue; }

		[Column("REC_DATE")]
		[XmlElement("REC_DATE")]
		public DateTime? RecDate { get; set; }
		public bool ShouldSerializeRecDate() { return RecDate.HasValue; }

		[Column("REC_TYPE")]
		[XmlElement("REC_TYPE")]
		public int? RecType { get; set; }
		public bool ShouldSerializeRecType() { return RecType.HasValue; }

		[Column("ORO_AREA")]
		[XmlElement("ORO_AREA")]
		public decimal? OROArea { get; set; }
		public bool ShouldSerializeOROArea() { return OROArea.HasValue; }

		[Column("PRT_SYS")]
		[XmlElement("PRT_SYS")]
		public int? PrtSys { get; set; }
		public bool ShouldSerializePrtSys() { return PrtSys.HasValue; }

		[MaxLength(500)]
		[Column("PROJ_NAME")]
		[XmlElement("PROJ_NAME")]
		public string ProjName { get; set; }

		[MaxLength(50)]
		[Column("PROJ_NUM")]
		[XmlElement("PROJ_NUM")]
		public string ProjNum { get; set; }

		[Column("PROJ_DATE")]
		[XmlElement("PROJ_DATE")]
		public DateTime? ProjDate { get; set; }
		public bool ShouldSerializeProjDate() { return ProjDate.HasValue; }

		[Column("ORO_CAP_SUM_M")]
		[XmlElement("ORO_CAP_SUM_M")]
		public decimal? OROCapSumM { get; set; }
		public bool ShouldSerializeOROCapSumM() { return OROCapSumM.HasValue; }

		[Column("ORO_CAP_SUM_T")]
		[XmlElement("ORO_CAP_SUM_T")]
		public decimal? OROCapSumT { get; set; }
		public bool ShouldSerializeOROCapSumT() { return OROCapSumT.HasValue; }

		[Column("ORO_ALLOC_SUM_M")]
		[XmlElement("ORO_ALLOC_SUM_M")]
		public decimal? OROAllocSumM { get; set; }
		public bool ShouldSerializeOROAllocSumM() { return OROAllocSumM.HasValue; }

		[Column("ORO_ALLOC_SUM_T")]
		[XmlElement("ORO_ALLOC_SUM_T")]
		public decimal? OROAllocSumT { get; set; }
		public bool ShouldSerializeOROAllocSumT() { return OROAllocSumT.HasValue; }

		[Column("MONITOR_KND")]
		[XmlElement("MONITOR_KND")]
		public int? MonitorKnd { get; set; }
		public bool ShouldSerializeMonitorKnd() { return MonitorKnd.HasValue; }

		/// <summary>
		/// IsNvos is required and non-nullable, so every row stores it and every XML output
		/// contains IS_NVOS.
		/// </summary>
		[Required]
		[Column("IS_NVOS")]
		[XmlElement("IS_NVOS")]
		public bool IsNvos { get; set; }

		[MaxLength(300)]
		[Column("LIC_NAME")]
		[XmlElement("LIC_NAME")]
		public string LicName { get; set; }

		[MaxLength(50)]
		[Column("LIC_NUM")]
		[XmlElement("LIC_NUM")]
		public string LicNum { get; set; }

		[Column("LIC_DATE")]
		[XmlElement("LIC_DATE")]
		public DateTime? LicDate { get; set; }
		public bool ShouldSerializeLicDate() { return LicDate.HasValue; }

		/// <summary>
		/// Subject, OROType and LICRPN are stored by key only, and both the keys and the linked
		/// rows are kept out of the XML.
		/// </summary>
		[StringLength(32)]
		[Column("SUBJ_ID")]
		[XmlIgnore]
		public string SubjId { get; set; }

		[ForeignKey("SubjId")]
		[XmlIgnore]
		public virtual SubjectCodeEntity Subject { get; set; }

		[StringLength(32)]
		[Column("ORO_TYPE_ID")]
		[XmlIgnore]
		public string OROTypeId { get; set; }

		[ForeignKey("OROTypeId")]
		[XmlIgnore]
		public virtual OROTypeEntity OROType { get; set; }

		[StringLength(32)]
		[Column("LIC_ORG_ID")]
		[XmlIgnore]
		public string LICRPNId { get; set; }

		[ForeignKey("LICRPNId")]
		[XmlIgnore]
		public virtual RPNAgencyEntity LICRPN { get; set; }

		/// <summary>
		/// XmlSerializer cannot write members typed as interfaces, so these ICollection properties
		/// carry XmlIgnore. ORegWasteFacts reaches the XML through ORegWasteFactsXml.
		/// </summary>
		[XmlIgnore]
		public virtual ICollection<OROCapacityEntity> OROCapacities { get; set; }

		[XmlIgnore]
		public virtual ICollection<OROAllocationEntity> OROAllocations { get; set; }

		[XmlIgnore]
		public virtual ICollection<ORegWasteFactEntity> ORegWasteFacts { get; set; }

		/// <summary>
		/// NotMapped stops EF from treating this list as a second relationship. XmlElement writes
		/// each fact as a repeated OREG_WASTE_FACT element with no wrapping element.
		/// </summary>
		[NotMapped]
		[XmlElement("OREG_WASTE_FACT")]
		public virtual List<ORegWasteFactEntity> ORegWasteFactsXml
		{
			// Each read returns a new list copied from ORegWasteFacts, so changes to the list do
			// not reach the collection. When the collection is null the result is null and no
			// element is written. Reading the virtual collection may start a lazy load.
			get { return ORegWasteFacts != null ? ORegWasteFacts.ToList() : null; }
			// Any assignment throws InvalidOperationException, so the facts can only be changed
			// through ORegWasteFacts.
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}
	}
}
