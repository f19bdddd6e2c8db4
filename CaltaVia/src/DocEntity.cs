/*
 * Maps a controlled-document row in ICC_DOC_CTRL and prepares it for XmlSerializer output.
 * DateTime columns are hidden from XML and replaced by string twins formatted with
 * CommonHelper.XMLDateFormat, and a null date produces a null string. IcType is not written
 * itself, but through ShouldSerialize methods it decides whether PERMANENT_FLAG, IS_RECALC and
 * SELF_UTIL appear. Interface-typed navigation collections are ignored for XML. Three of them are
 * re-exposed as List copies under DOC_OBJ, EMISS_POLLUTANT and WASTE_POLLUTANT, and the rest serve
 * only database navigation.
 */
using DalsaZo;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Xml.Serialization;

namespace CaltaVia
{
	/// <summary>
	/// Entity for ICC_DOC_CTRL. DocObjEntity rows point back to it through DocId, and LnkDocId
	/// links one document to another.
	/// </summary>
	[Table("ICC_DOC_CTRL")]
	public class DocEntity
	{
		[Key]
		[StringLength(32)]
		[Column("DOC_ID")]
		public string Id { get; set; }

		/// <summary>
        /// ID типа документа
        /// </summary>
        [Required]
        [StringLength(32)]
        [Column("IC_TYPE")]
        [XmlIgnore]
        public string IcType { get; set; }

        /// <summary>
        /// Номер документа
        /// </summary>
        [Required]
        [MaxLength(50, ErrorMessage = "Длина номера документа должна быть меньше 50.")]
        [Column("DOC_NUMBER")]
        [XmlElement("NUM_DOC")]
        public string Number { get; set; }

        /// <summary>
        /// Дата регистрации документа
        /// </summary>
        [Required]
        [Column("DOC_DATE")]
        [XmlIgnore]
        public DateTime Date { get; set; }

        [NotMapped]
        [XmlElement("DATE_DOC")]
        public string DateXML
        {
            // Date is required and non-nullable, so DATE_DOC is always written, using the pattern
            // from CommonHelper.XMLDateFormat.
            get { var date = Date; return date.ToString(CommonHelper.XMLDateFormat); }
            // The throwing setter keeps the property read/write for XmlSerializer while blocking
            // any assignment, including deserialization. Every string twin below follows the same
            // pattern.
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }
        
        /// <summary>
        /// Дата начала действия документа
        /// </summary>
        [Column("DOC_BEGIN_DATE")]
        [XmlIgnore]
        public DateTime? BeginDate { get; set; }

        [NotMapped]
        [XmlElement("DATE_BEGIN")]
        public string BeginDateXML
        {
            // A null BeginDate yields a null string, and XmlSerializer writes no DATE_BEGIN
            // element for a null string.
            get { return BeginDate.HasValue ? BeginDate.Value.ToString(CommonHelper.XMLDateFormat) : null; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        /// <summary>
        /// Дата окончания действия документа
        /// </summary>
        [Column("DOC_END_DATE")]
        [XmlIgnore]
        public DateTime? EndDate { get; set; }

        [NotMapped]
        [XmlElement("DATE_END")]
        public string EndDateXML
        {
            // Same mapping from EndDate to DATE_END, with no element when EndDate is null.
            get { return EndDate.HasValue ? EndDate.Value.ToString(CommonHelper.XMLDateFormat) : null; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }
        
        /// <summary>
        /// Действует бессрочное
        /// </summary>
        [Required]
        [Column("IS_WRK")]
        [XmlIgnore]
        public bool IsWrk { get; set; }

        /// <summary>
        /// Дата начала действия документа
        /// </summary>
        [Column("DOC_EXT_BDATE")]
        [XmlIgnore]
        public DateTime? ExtBDate { get; set; }

        [NotMapped]
        [XmlElement("DOC_EXT_BDATE")]
        public string ExtBDateXML
        {
            // The XML element takes the same name as the DOC_EXT_BDATE column and is absent when
            // ExtBDate is null.
            get { return ExtBDate.HasValue ? ExtBDate.Value.ToString(CommonHelper.XMLDateFormat) : null; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        /// <summary>
        /// Дата окончания действия документа
        /// </summary>
        [Column("DOC_EXT_EDATE")]
        [XmlIgnore]
        public DateTime? ExtEDate { get; set; }

        [NotMapped]
        [XmlElement("DOC_EXT_EDATE")]
        public string ExtEDateXML
        {
            // Written as DOC_EXT_EDATE when ExtEDate has a value, otherwise omitted.
            get { return ExtEDate.HasValue ? ExtEDate.Value.ToString(CommonHelper.XMLDateFormat) : null; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        /// <summary>
        /// Дата закрытия/аннулирования документа
        /// </summary>
        [Column("DOC_STOP_DATE")]
        [XmlIgnore]
        public DateTime? StopDate { get; set; }

        [NotMapped]
        [XmlElement("DOC_STOP_DATE")]
        public string StopDateXML
        {
            // StopDate is omitted from the XML when null.
            get { return StopDate.HasValue ? StopDate.Value.ToString(CommonHelper.XMLDateFormat) : null; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        /// <summary>
        ///  Наименование заявителя
        /// </summary>
        [MaxLength(250)]
        [Column("ISSUED_NAME")]
        [XmlElement("ISSUED_NAME")]
        public string IssuedName { get; set; }

        /// <summary>
        /// Признак постоянных разрешений
        /// </summary>
        [Column("PERMANENT_FLAG")]
        [XmlElement("PERMANENT_FLAG")]
        public bool Permanent { get; set; }
        /// <summary>
        /// PERMANENT_FLAG is written only when IcType equals "20170". For any other type, even a
        /// true Permanent stays out of the XML.
        /// </summary>
        public bool ShouldSerializePermanent() { return IcType == "20170"; }
        
        /// <summary>
        /// 1 - требуется перерасчет
        /// </summary>
        [Required]
        [Column("IS_RECALC")]
        [XmlElement("IS_RECALC")]
        public bool IsReCalc { get; set; }
        /// <summary>
        /// IS_RECALC is written only for the three listed IcType codes, although IsReCalc is stored
        /// for every document.
        /// </summary>
        public bool ShouldSerializeIsReCalc() { return IcType == "20074" || IcType == "20075" || IcType == "20107"; }

        /// <summary>
        /// Not stored in the database. It is true exactly when IcType is "20191" and is written
        /// under the name SELF_UTIL.
        /// </summary>
        [NotMapped]
        public bool SELF_UTIL 
        { 
            get { return IcType == "20191"; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        /// <summary>
        /// Emits SELF_UTIL for two types. With IcType "20085" it is written as false, with "20191"
        /// as true, and for every other type it is absent.
        /// </summary>
        public bool ShouldSerializeSELF_UTIL() { return (IcType == "20085" || IcType == "20191"); }

        /// <summary>
        /// ID файла
        /// </summary>
        [MaxLength(64)]
        [Column("FILE_ID")]
        [XmlElement("FILE_ID")]
        public string FileId { get; set; }

        /// <summary>
        /// Имя файла
        /// </summary>
        [MaxLength(256)]
        [Column("FILE_NAME")]
        [XmlElement("FILE_NAME")]
        public string FileName { get; set; }

        /// <summary>
        /// ID организации
        /// </summary>
        [Column("ORG_ID")]
        [StringLength(32)]
        [Required]
        [XmlIgnore]
        public string OrganizationId { get; set; }

        /// <summary>
        /// Owning organization, reached through the required OrganizationId and hidden from XML.
        /// </summary>
        [ForeignKey("OrganizationId")]
        [XmlIgnore]
        public virtual OrganizationEntity Organization { get; set; }

        /// <summary>
        /// ID принявшей организации
        /// </summary>
        [Column("REC_ORG_ID")]
        [StringLength(32)]
        [XmlElement("REC_ORG_ID")]
        public string RecOrgId { get; set; }
        
        /// <summary>
        /// Optional second OrganizationEntity link. Only its id reaches the XML, as REC_ORG_ID.
        /// </summary>
        [ForeignKey("RecOrgId")]
        [XmlIgnore]
        public virtual OrganizationEntity RecOrg { get; set; }

        /// <summary>
        /// UID документа-основания (ДЛ/Договор/Приказ)
        /// </summary>
        [Column("LNK_DOC_ID")]
        [StringLength(32)]
        [XmlElement("ID_AGR")]
        public string LnkDocId { get; set; }

        /// <summary>
        /// Self-reference to the base document. Only LnkDocId is written, as ID_AGR, so
        /// serialization does not recurse into the linked document.
        /// </summary>
        [ForeignKey("LnkDocId")]
        [XmlIgnore]
        public virtual DocEntity LnkDoc { get; set; }
        
        #region связанные сущности
        /// <summary>
        /// Has no XML twin, so these rows never appear in the document's XML. The same holds for
        /// the two fact-document collections that follow.
        /// </summary>
        [XmlIgnore]
        public virtual ICollection<CpStatObjEmissFactDocEntity> CpStatObjEmissFactDocs { get; set; }

        [XmlIgnore]
        public virtual ICollection<CpWaterFactDocEntity> CpWaterFactDocs { get; set; }

        [XmlIgnore]
        public virtual ICollection<CpWasteFactDocEntity> CpWasteFactDocs { get; set; }

        [XmlIgnore]
        public virtual ICollection<DocObjEntity> DocObjs { get; set; }

        /// <summary>
        /// Copies DocObjs into a new list on each read, in the collection's enumeration order with
        /// no sorting, and writes each item as a DOC_OBJ element. Null when DocObjs is null.
        /// </summary>
        [NotMapped]
        [XmlElement("DOC_OBJ")]
        public virtual List<DocObjEntity> DocObjsXML
        {
            get
            {
                if (DocObjs != null)
                    return DocObjs.ToList();
                return null;
            }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        [XmlIgnore]
        public virtual ICollection<EmissPollutantEntity> EmissPollutants { get; set; }

        /// <summary>
        /// Document-level EMISS_POLLUTANT list, copied the same way. DocObjEntity carries its own
        /// EMISS_POLLUTANT list of the same entity type.
        /// </summary>
        [NotMapped]
        [XmlElement("EMISS_POLLUTANT")]
        public virtual List<EmissPollutantEntity> EmissPollutantsXML
        {
            get
            {

                if (EmissPollutants != null)
                    return EmissPollutants.ToList();
                return null;
            }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        [XmlIgnore]
        public virtual ICollection<WastePollutantEntity> WastePollutants { get; set; }

        /// <summary>
        /// Document-level WASTE_POLLUTANT list, null when WastePollutants is null.
        /// </summary>
        [NotMapped]
        [XmlElement("WASTE_POLLUTANT")]
        public virtual List<WastePollutantEntity> WastePollutantsXML
        {
            get
            {
                if (WastePollutants != null)
                    return WastePollutants.ToList();
                return null;
            }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        /// <summary>
        /// This collection and the report and waste-payment collections after it serve only
        /// database navigation and are never written to XML.
        /// </summary>
        [XmlIgnore]
        public virtual ICollection<RptTechWasteDocEntity> RptTechWasteDocs { get; set; }

        [XmlIgnore]
        public virtual ICollection<RptMspWasteEntity> RptMspWastes { get; set; }

        [XmlIgnore]
        public virtual ICollection<RptMspTrOrgEntity> RptMspTrOrgs { get; set; }

        [XmlIgnore]
        public virtual ICollection<RptMspTrFactEntity> RptMspTrFacts { get; set; }

        [XmlIgnore]
        public virtual ICollection<RptGoodsUtilFactEntity> RptGoodsUtilFacts { get; set; }

        [XmlIgnore]
        public virtual ICollection<CpWastePaymentEntity> CpWastePayments { get; set; }
        #endregion Связанные сущности
    }
}
