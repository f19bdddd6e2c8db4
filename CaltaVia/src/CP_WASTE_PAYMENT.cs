namespace CaltaVia
{
    using DalsaZo;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Linq;
    using System.Xml.Serialization;

    /// <summary>
    /// Расчет платы за отходы
    /// </summary>
    [Table("CP_WASTE_PAYMENT")]
    public class CpWastePaymentEntity
    {
        /// <summary>
        /// Идентификатор расчета
        /// </summary>
        [Key, StringLength(32)]
        [XmlIgnore]
        [Column("WSP_ID")]
        public string Id { get; set; }

        /// <summary>
        /// Порядковый номер
        /// </summary>
        [Required, XmlIgnore]
        [Column("LINE_NUM")]
        public short LineNum { get; set; }

        /// <summary>
        /// Коэффициент при проведении работ по предупреждению или ликвидации
        /// </summary>
        [Required, XmlElement("CF_PA")]
        [Column("CF_PA")]
        public decimal CfPa { get; set; }

        /// <summary>
        /// Поправочный коэффициент, учитывающий количество загрязняющих веществ в составе отхода и их свойства
        /// </summary>
        [Required, XmlElement("CF_WF")]
        [Column("CF_WF")]
        public decimal CfWf { get; set; }

        /// <summary>
        /// Краткое наименование юридического лица, его фамилия, имя и отчество (если имеется) как индивидуального предпринимателя
        /// </summary>
        [Column("SNAME_ORG"), XmlElement("SNAME_ORG"), MaxLength(255)]
        public string OrgSname { get; set; }

        /// <summary>
        /// Наименование объекта размещения отходов
        /// </summary>
        [Column("OBJ_NAME"), XmlElement("NAME_WSO"), MaxLength(500)]
        public string ObjName { get; set; }

        /// <summary>
        /// Учетный номер объекта размещения отходов
        /// </summary>
        [Column("REGNUM_WSO"), XmlElement("REGNUM_WSO"), StringLength(25)]
        public string RegnumWso { get; set; }

        /// <summary>
        /// Адрес места расположения объекта размещения
        /// </summary>
        [Column("LOC_ADDR"), XmlElement("ADDR_WSO"), MaxLength(500)]
        public string LocAddr { get; set; }

        /// <summary>
        /// Признак нахождения источника негативного воздействия в зоне повышенной экологической опасности
        /// </summary>
        [Required, Column("IND_ZONE"), XmlElement("IND_ZONE")]
        public bool IndZone { get; set; }

        /// <summary>
        /// Признак использования при определении ставок специального коэффициента
        /// </summary>
        [Required, Column("IND_SPEC"), XmlElement("IND_SPEC")]
        public bool IndSpec { get; set; }

        /// <summary>
        /// Наименование налогового органа
        /// </summary>
        [Required, Column("FROF"), XmlElement("FROF")]
        public byte FRof { get; set; }

        /// <summary>
        /// Наименование объекта недропользования, объекта размещения отходов
        /// </summary>
        [Column("EO_OBJ_NAME"), XmlElement("EO_OBJ_NAME"), MaxLength(500)]
        public string ObjTerrName { get; set; }

        /// <summary>
        /// Адрес места расположения объекта недропользования, объекта размещения отходов
        /// </summary>
        [Column("EO_LOC_ADDR"), XmlElement("EO_LOC_ADDR"), MaxLength(500)]
        public string ObjTerrLocAddr { get; set; }

        /// <summary>
        /// Сумма 3-й графы таблицы 4
        /// </summary>
        [NotMapped]
        public decimal? TOTALLCOST_LIM
        {
            get
            {
                // Null when the fact collection was never loaded, so the element is left out. An
                // empty but loaded collection sums to 0 and is written as 0.
                return CpWasteFactsXML == null ? (decimal?) null : CpWasteFactsXML.Sum(t => t.TotalLCostLim);
            }
            set
            {
                // XmlSerializer only writes public read/write properties, so the setter must
                // exist. Deserializing a document that carries this element would throw here, so
                // these classes can be written to XML but not read back.
                throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }

        /// <summary>
        /// XmlSerializer calls ShouldSerialize&lt;PropertyName&gt; by convention. Renaming the
        /// property without renaming this method silently brings back empty elements.
        /// </summary>
        public bool ShouldSerializeTOTALLCOST_LIM()
        {
            return TOTALLCOST_LIM.HasValue;
        }

        /// <summary>
        /// Сумма 4-й графы таблицы 4
        /// </summary>
        [NotMapped]
        public decimal? TOTALLCOST_SVLIM
        {
            get
            {
                // Same rule as TOTALLCOST_LIM: null only when the facts are absent, 0 for an empty
                // list. For example, facts of 1.5 and 2.5 give 4.0.
                return CpWasteFactsXML == null ? (decimal?) null : CpWasteFactsXML.Sum(t => t.TotalLCostSVLim);
            }
            set
            {
                throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }

        public bool ShouldSerializeTOTALLCOST_SVLIM()
        {
            return TOTALLCOST_SVLIM.HasValue;
        }

        /// <summary>
        /// Сумма 2-й графы таблицы 4
        /// </summary>
        [NotMapped]
        public decimal? S_WASTE
        {
            get
            {
                // Sums SWaste over the ordered facts. Because CpWasteFactsXML builds a new sorted
                // list on each call, every total re-enumerates the navigation collection.
                return CpWasteFactsXML == null ? (decimal?)null : CpWasteFactsXML.Sum(t => t.SWaste);
            }
            set
            {
                throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }

        public bool ShouldSerializeS_WASTE()
        {
            return S_WASTE.HasValue;
        }

        /// <summary>
        /// Категория гидротехнического сооружения (хвостохранилища, гидроотвала) по отношению к критериям и нормативам безопасности согласно Результатам критериев
        /// </summary>
        [XmlElement("OBJ_CATEGORY"), Column("OBJ_CATEGORY")]
        public byte? ObjCategory { get; set; }

        /// <summary>
        /// A nullable byte with no value would otherwise be written as an empty xsi:nil element.
        /// This method suppresses it instead.
        /// </summary>
        public bool ShouldSerializeObjCategory()
        {
            return ObjCategory.HasValue;
        }

        /// <summary>
        /// Код объекта в государственном кадастре отходов
        /// </summary>
        [XmlIgnore, StringLength(13), Column("OBJ_CODE")]
        public string ObjCode { get; set; }

        [NotMapped]
        public string OBJ_CODE
        {
            get
            {
            	// The stored ObjCode is hidden from XML. Only this transformed value is written,
            	// under the property name OBJ_CODE, because it has no XmlElement attribute.
            	return CommonHelper.GetObjCode(ObjCode);
            }
            set
            {
                throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }

        /// <summary>
        /// Признак отнесения отходов производства и потребления I, II класса опасности к экологическим группам ГОРО
        /// </summary>
        [XmlElement("IN_GRORO"), Column("IN_GRORO")]
        public bool InGroro { get; set; }

        /// <summary>
        /// Признак неэффективности мероприятий по обезвреживанию отходов производства и потребления I - III классов опасности, размещаемых в объектах размещения отходов
        /// </summary>
        [Column("NO_EFFECT"), XmlElement("NO_EFFECT")]
        public bool NoEffect { get; set; }

        /// <summary>
        /// Обоснование признания неэффективности мероприятий по обезвреживанию отходов производства и потребления I - III классов опасности, размещаемых в объектах размещения отходов
        /// </summary>
        [Column("RES_NO_EFFECT"), XmlElement("RES_NO_EFFECT"), MaxLength(500)]
        public string ResNoEffect { get; set; }

        /// <summary>
        /// Вид расчета 0-НВОС, 1-ТКО
        /// </summary>
        [XmlElement("WSP_TKO"), Required, Column("WSP_TKO")]
        public byte WspTko { get; set; }

        /// <summary>
        /// Плановый год отчета год
        /// </summary>
        [NotMapped]
        public short DOC_YEAR
        {
            get
            {
                // This getter dereferences RptMspWaste without a null check. It is only safe
                // because ShouldSerializeDOC_YEAR keeps the serializer from calling it when the
                // report is missing. Direct callers must check RptMspWaste first.
                return RptMspWaste.DocYear;
            }
            set
            {
                throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }

        public bool ShouldSerializeDOC_YEAR()
        {
            // Serializes the year only when a report is linked. This also guards the getter above,
            // which would throw without a report.
            return RptMspWaste != null;
        }

        /// <summary>
        /// Код ТОФК
        /// </summary>
        [NotMapped]
        public string ROSPRIR
        {
            get
            {
                // ROSPRIR, EDOC_ID and RPT_REGNUM have no ShouldSerialize method. When no report
                // is linked they return null, and XmlSerializer omits null reference-type
                // elements.
                return RptMspWaste == null ? null : RptMspWaste.Rosprir;
            }
            set
            {
                throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }

        /// <summary>
        /// ИД отчета в ФГИС ГНВОС
        /// </summary>
        [NotMapped]
        public string EDOC_ID
        {
            get
            {
                return RptMspWaste == null ? null : RptMspWaste.EDocId;
            }
            set
            {
                throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }

        /// <summary>
        /// Регистрационные номер документа, подтверждающего внесение в реестр отчета
        /// </summary>
        [NotMapped]
        public string RPT_REGNUM
        {
            get
            {
                return RptMspWaste == null ? null : RptMspWaste.RptRegNum;
            }
            set
            {
                throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }

        /// <summary>
        /// Дата создания отчета
        /// </summary>
        [NotMapped]
        public string DOC_DATE
        {
            get
            {
                if (RptMspWaste == null)
                {
                    return null;
                }
                // The element is omitted both when no report is linked and when the report has no
                // date. Otherwise the date is formatted with the shared XML date format, not with
                // the serializer's own DateTime handling.
                return RptMspWaste.DocDate == null ? null : ((DateTime)RptMspWaste.DocDate).ToString(CommonHelper.XMLDateFormat);
            }
            set
            {
                throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }

        /// <summary>
        /// Ссылка на ID организации
        /// </summary>
        [StringLength(32)]
        [XmlElement("ID_ORG")]
        public String OrganizationId { get; set; }

        /// <summary>
        /// Свойство навигации на связанную сущность
        /// </summary>
        [ForeignKey("OrganizationId")]
        [XmlIgnore]
        public virtual OrganizationEntity Organization { get; set; }

        /// <summary>
        /// Ссылка на итоги
        /// </summary>
        [Required, StringLength(32)]
        [XmlIgnore]
        public String CpTotalOkatoId { get; set; }

        /// <summary>
        /// Свойство навигации на связанную сущность
        /// </summary>
        [ForeignKey("CpTotalOkatoId")]
        [XmlIgnore]
        public virtual CpTotalOkatoEntity CpTotalOkato { get; set; }

        /// <summary>
        /// Ссылка на ID объекта
        /// </summary>
        [StringLength(32)]
        [XmlElement("ID_WSO")]
        public String CObjectId { get; set; }

        /// <summary>
        /// Свойство навигации на связанную сущность
        /// </summary>
        [ForeignKey("CObjectId")]
        [XmlIgnore]
        public virtual CObjectEntity CObject { get; set; }

        /// <summary>
        /// Ссылка на объект размещения отходов
        /// </summary>
        [StringLength(32)]
        [XmlElement("ID_EO")]
        public String CObjectTerrId { get; set; }

        /// <summary>
        /// Свойство навигации на связанную сущность
        /// </summary>
        [ForeignKey("CObjectTerrId")]
        [XmlIgnore]
        public virtual CObjectEntity CObjectTerr { get; set; }

        /// <summary>
        /// Ссылка на отчет в МСП
        /// </summary>
        [StringLength(32)]
        [XmlElement("MSP_ID")]
        public String RptMspWasteId { get; set; }

        /// <summary>
        /// Свойство навигации на связанную сущность
        /// </summary>
        [ForeignKey("RptMspWasteId")]
        [XmlIgnore]
        public virtual RptMspWasteEntity RptMspWaste { get; set; }

        /// <summary>
        /// Свойство навигации на связанные сущности
        /// </summary>
        [XmlIgnore]
        public virtual ICollection<CpWasteFactEntity> CpWasteFacts { get; set; }

        [XmlElement("WASTE_FACT"), NotMapped]
        public virtual List<CpWasteFactEntity> CpWasteFactsXML
        {
            get
            {
                // Facts are ordered by LineNum so the XML order does not depend on how the
                // database or lazy loading returns them. Duplicate LineNum values keep their
                // enumeration order, because OrderBy is stable.
                return CpWasteFacts == null ? null : CpWasteFacts.OrderBy(t => t.LineNum).ToList();
            }
            set
            {
                throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }

        /// <summary>
        /// Свойство навигации на связанные сущности
        /// </summary>
        [XmlIgnore]
        public virtual ICollection<DocEntity> Lics { get; set; }

        /// <summary>
        /// Only the document IDs are exported, wrapped in DOC_WASTE_ACT items. The full DocEntity
        /// objects never reach the XML.
        /// </summary>
        [XmlElement("DOC_WASTE_ACT"), NotMapped]
        public virtual List<DOC_WASTE_ACT> LicsXML
        {
            get
            {
                // A null Lics omits all DOC_WASTE_ACT elements. An empty Lics also writes none,
                // because each list item is one element.
                return Lics == null ? null : 
                    Lics.Select(t => new DOC_WASTE_ACT { ID_LIC = t.Id }).ToList();
            }
            set
            {
                throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }
    }

    /// <summary>
    /// Классы для сериализации
    /// </summary>
    [NotMapped]
    public class DOC_WASTE_ACT
    {
        /// <summary>
        /// Ссылка на ID лицензии/акциза
        /// </summary>
        public String ID_LIC { get; set; }
    }
}
