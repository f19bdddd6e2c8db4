using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
    /// <summary>
    /// Report row that is both an Entity Framework entity and the XML root element. Navigation
    /// collections are marked XmlIgnore and are written through the list properties ending in "XML"
    /// instead, so the database mapping and the XML shape can differ.
    /// </summary>
    [Table("RPT_MSP_WASTE")]
    [XmlRoot("RPT_MSP_WASTE")]
    public class RptMspWasteEntity : BaseRptEntity
    {
        /// <summary>
        /// Краткое наименование юридического лица
        /// </summary>
        [MaxLength(255)]
        [Column("FIRM_NAME")]
        [XmlElement("FIRM_NAME")]
        public string FirmName { get; set; }

        #region Ссылка на разрешение
        /// <summary>
        /// Идентификатор разрешения
        /// </summary>
        [Column("DOC_ID")]
        [StringLength(32)]
        [XmlIgnore]
        public string DocId { get; set; }

        /// <summary>
        /// Разрешение, которое включено в отчет
        /// </summary>
        [ForeignKey("DocId")]
        [XmlIgnore]
        public virtual DocEntity Doc { get; set; }
        #endregion

        /// <summary>
        /// Идентификатор лицензии, которой принадлежит разрешение
        /// </summary>
        [NotMapped]
        public string ID_LIC
        {
            // Returns null when the permit is not loaded or not set. Reading it on a detached
            // entity whose Doc was never loaded gives null rather than throwing.
            get
            {
                return (Doc == null) ? null : Doc.Id;
            }
            // XmlSerializer only writes public read/write properties, so a setter must exist. It
            // throws, which means deserializing XML that contains ID_LIC fails; this property is
            // one-way, entity to XML.
            set
            {
                throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }

        #region отходы ФККО
        /// <summary>
        /// Коллекция ФККО (для сериализации в XML)
        /// </summary>
        [XmlIgnore]
        public virtual ICollection<RptMspWasteFactEntity> RptMspWasteFacts { get; set; }

        /// <summary>
        /// NotMapped keeps Entity Framework from creating a column, and XmlElement without a
        /// wrapper writes each item as its own RPT_MSP_WASTE_FACT element directly under the root.
        /// </summary>
        [NotMapped]
        [XmlElement("RPT_MSP_WASTE_FACT")]
        public virtual List<RptMspWasteFactEntity> RptMspWasteFactsXML
        {
            // Sorted by WSType, then Code, then NoneFKKOName, so the output order does not depend
            // on database load order. A null Code sorts before any non-null code. Each read builds
            // a new list, so adding to the returned list never reaches RptMspWasteFacts.
            get { return (RptMspWasteFacts == null) ? null : RptMspWasteFacts.OrderBy(t => t.WSType).ThenBy(t => t.Code).ThenBy(t => t.NoneFKKOName).ToList(); }
            // Throws on set, so this XML cannot be read back into the entity with XmlSerializer.
            set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }
        #endregion

        #region Транспортировщик
        /// <summary>
        /// Коллекция транспортировщиков (для сериализации в XML)
        /// </summary>
        [XmlIgnore]
        public virtual ICollection<RptMspTrOrgEntity> RptMspTrOrgs { get; set; }

        /// <summary>
        /// Carriers are written as repeated RPT_MSP_TR_ORGS elements, one per carrier, with no
        /// wrapper element.
        /// </summary>
        [NotMapped]
        [XmlElement("RPT_MSP_TR_ORGS")]
        public virtual List<RptMspTrOrgEntity> RptMspTrOrgsXML
        {
            // Unlike the waste facts, no sort is applied, so the element order follows the
            // collection's enumeration order. A null collection writes no elements.
            get { return (RptMspTrOrgs == null) ? null : RptMspTrOrgs.ToList(); }
            // Throws on set, so the property works only for writing XML.
            set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }
        #endregion

    }

    /// <summary>
    /// ФККО, участвующие в отчете по 5-МСП
    /// </summary>
    [Table("RPT_MSP_WASTE_FACT")]
    public class RptMspWasteFactEntity
    {
        /// <summary>
        /// Уникальный идентификатор
        /// </summary>
        [Key]
        [StringLength(32)]
        [Column("RMF_ID")]
        [XmlIgnore]
        public string Id { get; set; }

        /// <summary>
        /// Наименование ФККО
        /// </summary>
        [MaxLength(450)]
        [Column("NONE_FKKO_NAME")]
        [Required]
        [XmlElement("NONE_FKKO_NAME")]
        public string NoneFKKOName { get; set; }

        /// <summary>
        /// Код ФККО
        /// </summary>
        [StringLength(13)]
        [Column("WST_CODE")]
        [XmlElement("WST_CODE")]
        public string Code { get; set; }

        /// <summary>
        /// Тип ФККО
        /// </summary>
        [Required]
        [Column("WSTYPE")]
        [XmlElement("WSTYPE")]
        public byte WSType { get; set; }

        /// <summary>
        /// Образовалось отходов всего (т)
        /// </summary>
        [Column("RMF_WASTE")]
        [XmlElement("RMF_WASTE")]
        public decimal? Waste { get; set; }
        /// <summary>
        /// XmlSerializer checks ShouldSerialize plus the property name. A null amount leaves the
        /// element out entirely instead of writing it as empty or nil, so a missing value and 0
        /// stay distinct in the output. Every nullable amount below follows the same pattern.
        /// Renaming a property without its matching method turns this off silently.
        /// </summary>
        public bool ShouldSerializeWaste() { return Waste.HasValue; }

        /// <summary>
        /// Передано на использование/обезвреживание, всего:
        /// Всего
        /// </summary>
        [Column("RMF_WREC")]
        [XmlElement("RMF_WREC")]
        public decimal? WRec { get; set; }
        public bool ShouldSerializeWRec() { return WRec.HasValue; }

        /// <summary>
        /// Передано на использование/обезвреживание, всего:
        /// В том числе на использование
        /// </summary>
        [Column("RMF_WREC_USE")]
        [XmlElement("RMF_WREC_USE")]
        public decimal? WRecUse { get; set; }
        public bool ShouldSerializeWRecUse() { return WRecUse.HasValue; }

        /// <summary>
        /// Передано на использование/обезвреживание, всего:
        /// В том числе на хранение (до места размещения на объект размещения)
        /// </summary>
        [Column("RMF_WREC_RH")]
        [XmlElement("RMF_WREC_RH")]
        public decimal? WRecRh { get; set; }
        public bool ShouldSerializeWRecRh() { return WRecRh.HasValue; }

        /// <summary>
        /// Передано на использование/обезвреживание, всего:
        /// В том числе на обработку
        /// </summary>
        [Column("RMF_WREC_ST")]
        [XmlElement("RMF_WREC_ST")]
        public decimal? WRecSt { get; set; }
        public bool ShouldSerializeWRecSt() { return WRecSt.HasValue; }

        /// <summary>
        /// Передано на использование/обезвреживание, всего:
        /// В том числе на обезвреживание
        /// </summary>
        [Column("RMF_WREC_BU")]
        [XmlElement("RMF_WREC_BU")]
        public decimal? WRecBu { get; set; }
        public bool ShouldSerializeWRecBu() { return WRecBu.HasValue; }

        /// <summary>
        /// Утилизировано собственными силами
        /// </summary>
        [Column("RMF_WUSE")]
        [XmlElement("RMF_WUSE")]
        public decimal? WUse { get; set; }
        public bool ShouldSerializeWUse() { return WUse.HasValue; }

        /// <summary>
        /// Обработано собственными силами
        /// </summary>
        [Column("RMF_WRH")]
        [XmlElement("RMF_WRH")]
        public decimal? Wrh { get; set; }
        public bool ShouldSerializeWrh() { return Wrh.HasValue; }

        /// <summary>
        /// Обезврежено для передачи сторонним организациям, всего
        /// Всего
        /// </summary>
        [Column("RMF_OOBU")]
        [XmlElement("RMF_OOBU")]
        public decimal? Oobu { get; set; }
        public bool ShouldSerializeOobu() { return Oobu.HasValue; }

        /// <summary>
        /// Обезврежено для передачи сторонним организациям, всего
        /// В том числе в другие субьекты
        /// </summary>
        [Column("RMF_OOBU_OW")]
        [XmlElement("RMF_OOBU_OW")]
        public decimal? OobuOw { get; set; }
        public bool ShouldSerializeOobuOw() { return OobuOw.HasValue; }

        /// <summary>
        /// Обезврежено для передачи сторонним организациям, всего
        /// В том числе в пределах субьекта
        /// </summary>
        [Column("RMF_OOBU_TW")]
        [XmlElement("RMF_OOBU_TW")]
        public decimal? OobuTw { get; set; }
        public bool ShouldSerializeOobuTw() { return OobuTw.HasValue; }

        /// <summary>
        /// Обработано для передачи сторонним организациям, всего
        /// Всего
        /// </summary>
        [Column("RMF_OOST")]
        [XmlElement("RMF_OOST")]
        public decimal? Oost { get; set; }
        public bool ShouldSerializeOost() { return Oost.HasValue; }

        /// <summary>
        /// Обработано для передачи сторонним организациям, всего
        /// В том числе в другие субъекты
        /// </summary>
        [Column("RMF_OOST_OW")]
        [XmlElement("RMF_OOST_OW")]
        public decimal? OostOw { get; set; }
        public bool ShouldSerializeOostOw() { return OostOw.HasValue; }

        /// <summary>
        /// Обработано для передачи сторонним организациям, всего
        /// В том числе в пределах субъекта
        /// </summary>
        [Column("RMF_OOST_TW")]
        [XmlElement("RMF_OOST_TW")]
        public decimal? OostTw { get; set; }
        public bool ShouldSerializeOostTw() { return OostTw.HasValue; }

        /// <summary>
        /// Накоплено
        /// </summary>
        [Column("RMF_ACCUM_WASTE")]
        [XmlElement("RMF_ACCUM_WASTE")]
        public decimal? AccumWaste { get; set; }
        public bool ShouldSerializeAccumWaste() { return AccumWaste.HasValue; }

        /// <summary>
        /// Захоронено
        /// </summary>
        [Column("RMF_BP_ACCUM_WASTE")]
        [XmlElement("RMF_BP_ACCUM_WASTE")]
        public decimal? BpAccumWaste { get; set; }
        public bool ShouldSerializeBpAccumWaste() { return BpAccumWaste.HasValue; }

        #region Ссылка на вложенный в XML отчет
        /// <summary>
        /// Идентификатор отчета, куда входит ФККО
        /// </summary>
        [Column("RPT_ID")]
        [Required]
        [StringLength(32)]
        [XmlIgnore]
        public string RptMspWasteId { get; set; }

        /// <summary>
        /// Отчет, куда входит ФККО
        /// </summary>
        [ForeignKey("RptMspWasteId")]
        [XmlIgnore]
        public virtual RptMspWasteEntity RptMspWaste { get; set; }
        #endregion

        #region Классификация отхода по ФККО
        /// <summary>
        /// Идентификатор классификация отхода по ФККО
        /// </summary>
        [Required]
        [StringLength(32)]
        [XmlIgnore]
        public string OrgPollutantId { get; set; }

        /// <summary>
        /// Классификация отхода по ФККО
        /// </summary>
        [ForeignKey("OrgPollutantId")]
        [XmlIgnore]
        public virtual OrgPollutantEntity OrgPollutant { get; set; }
        #endregion

        #region Перемещения отходов
        /// <summary>
        /// Коллекция перемещений (для сериализации в XML)
        /// </summary>
        [XmlIgnore]
        public virtual ICollection<RptMspTrFactEntity> RptMspTrFacts { get; set; }

        /// <summary>
        /// Список перемещений для MSP5
        /// </summary>
        [NotMapped]
        [XmlElement("RPT_MSP_TR_FACTS")]
        public virtual List<RptMspTrFactEntity> RptMspTrFactsXML
        {
            // Movements of one waste class are written as repeated RPT_MSP_TR_FACTS elements
            // inside that class's RPT_MSP_WASTE_FACT element. Each read makes a new copy.
            get { return (RptMspTrFacts == null) ? null : RptMspTrFacts.ToList(); }
            // Throws on set, so the property works only for writing XML.
            set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }
        #endregion
    }
}
