namespace CaltaVia
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Linq;
    using System.Xml.Serialization;

    /// <summary>
    /// Объем сброса (отдельного загрязняющего вещества)
    /// </summary>
    [Table("CP_WATER_FACT")]
    public class CpWaterFactEntity
    {
        /// <summary>
        /// Идентификатор
        /// </summary>
        [Key, StringLength(32)]
        [XmlIgnore]
        [Column("WTF_ID")]
        public string Id { get; set; }

        /// <summary>
        /// Порядковый номер
        /// </summary>
        [Required, XmlIgnore]
        [Column("LINE_NUM")]
        public short LineNum { get; set; }

        /// <summary>
        /// КЗW 
        /// </summary>
        [NotMapped]
        public int? KZW
        {
            // Throws NullReferenceException if OrgPollutant is not loaded. Only a missing
            // AquaPollution is turned into null.
            get { return OrgPollutant.AquaPollution == null ? (int?)null : OrgPollutant.AquaPollution.CodeRfi; }
            set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        /// <summary>
        /// The pollutant code is omitted when the pollutant has no AquaPollution link. NoneRFIName
        /// then carries the name instead.
        /// </summary>
        public bool ShouldSerializeKZW()
        {
            return KZW.HasValue;
        }

        /// <summary>
        /// Расчетный показатель сброса загрязняющего вещества за расчетный период (год), числитель формулы 2.8.2.4 (при наличии)
        /// </summary>
        public decimal? PDS { get; set; }

        public bool ShouldSerializePDS()
        {
            return PDS.HasValue;
        }

        /// <summary>
        /// Нормативный (лимит) показатель сброса загрязняющего вещества за расчетный период (год), знаменатель формулы 2.8.2.4 (при наличии)
        /// </summary>
        public decimal? VSS { get; set; }

        public bool ShouldSerializeVSS()
        {
            return VSS.HasValue;
        }

        /// <summary>
        /// Плановый объем сброса загрязняющего вещества за расчетный квартал, знаменатель формулы 2.8.2.4 (при наличии)
        /// </summary>
        public decimal? SBG { get; set; }

        public bool ShouldSerializeSBG()
        {
            return SBG.HasValue;
        }

        /// <summary>
        /// PDSG
        /// </summary>
        public decimal? PDSG { get; set; }

        public bool ShouldSerializePDSG()
        {
            return PDSG.HasValue;
        }

        /// <summary>
        /// LIMG
        /// </summary>
        [XmlElement(ElementName = "LIMG"), Column("WTF_LIMG")]
        public decimal? LimG { get; set; }

        public bool ShouldSerializeLimG()
        {
            return LimG.HasValue;
        }

        [XmlElement("SVLIMG"), Column("SVLIMG")]
        public decimal? SVLimG { get; set; }

        public bool ShouldSerializeSVLimG()
        {
            return SVLimG.HasValue;
        }

        /// <summary>
        /// NPlataPDS and NPlataVSS are non-nullable, so they are always written, with 0 when unset.
        /// </summary>
        [Required]
        [XmlElement("NPLATA_PDS"), Column("NPLATA_PDS")]
        public decimal NPlataPDS { get; set; }

        [Required]
        [XmlElement("NPLATA_VSS"), Column("NPLATA_VSS")]
        public decimal NPlataVSS { get; set; }

        /// <summary>
        /// Коэффициент кратковременности сброса в пределах ПДС - перерасчет показателя за резмер платы в случае оказания услуг по приему возвратных вод с последующей его очисткой
        /// </summary>
        [XmlElement("CF_SP"), Column("CF_SP")]
        public decimal? CfSp { get; set; }

        public bool ShouldSerializeCfSp()
        {
            return CfSp.HasValue;
        }

        /// <summary>
        /// Коэффициент кратковременности сброса в пределах ВСС - перерасчет показателя за резмер платы в случае оказания услуг по приему возвратных вод с последующей его очисткой
        /// </summary>
        [XmlElement("CF_SS"), Column("CF_SS")]
        public decimal? CfSs { get; set; }

        public bool ShouldSerializeCfSs()
        {
            return CfSs.HasValue;
        }

        /// <summary>
        /// Коэффициент, учитывающий категорию водного объекта
        /// </summary>
        [Required, XmlElement("CF_FB"), Column("CF_FB")]
        public decimal CfFb { get; set; }

        /// <summary>
        /// Сумма 5-й графы согласно таблице 4 приложения 1 к Расчету платы для ЗВ данного типа 
        /// </summary>
        public decimal? SPDS { get; set; }

        public bool ShouldSerializeSPDS()
        {
            return SPDS.HasValue;
        }

        /// <summary>
        /// Сумма 7-й графы согласно таблице 4 приложения 1 к Расчету платы для ЗВ данного типа
        /// </summary>
        [XmlElement("SLIM")]
        public decimal? SLim { get; set; }

        public bool ShouldSerializeSLim()
        {
            return SLim.HasValue;
        }

        /// <summary>
        /// Сумма 8-й графы согласно таблице 4 приложения 1 к Расчету платы для ЗВ данного типа 
        /// </summary>
        [XmlElement("SSVLIM"), Column("SSVLIM")]
        public decimal? SSvLim { get; set; }

        public bool ShouldSerializeSSvLim()
        {
            return SSvLim.HasValue;
        }

        /// <summary>
        /// Фактический объем сброса
        /// </summary>
        [Required]
        [XmlElement("S_WATER"), Column("S_WATER")]
        public decimal SWater { get; set; }

        /// <summary>
        /// Наименование загрязняющего вещества
        /// </summary>
        [XmlElement("KZW_REFNAME"), Column("NONE_RFI_NAME"), MaxLength(450)]
        public string NoneRFIName { get; set; }

        /// <summary>
        /// Вариант расчета платы
        /// </summary>
        [XmlIgnore, Required, Column("CALC_MODE")]
        public byte CalcMode { get; set; }

        /// <summary>
        /// Коэффициент кратковременности сброса в пределах ПДС
        /// </summary>
        [XmlElement("CF_SR"), Column("CF_SR")]
        public decimal? CfSr { get; set; }

        public bool ShouldSerializeCfSr()
        {
            return CfSr.HasValue;
        }

        /// <summary>
        /// Потери воды при транспортировке электрическая и (или) тепловая энергия (аварийного)
        /// </summary>
        [XmlElement("EU"), Column("EU")]
        public decimal? Eu { get; set; }

        public bool ShouldSerializeEu()
        {
            return Eu.HasValue;
        }

        /// <summary>
        /// Ссылка на ID платы за соответствующий расчетный период (год)
        /// </summary>
        [Required, StringLength(32)]
        [XmlIgnore]
        public String CpWaterPaymentId { get; set; }

        /// <summary>
        /// Свойство навигации на связанную сущность
        /// </summary>
        [ForeignKey("CpWaterPaymentId")]
        [XmlIgnore]
        public virtual CpWaterPaymentEntity CpWaterPayment { get; set; }

        /// <summary>
        /// Ссылка на ID выпуска
        /// </summary>
        [Required, StringLength(32)]
        [XmlIgnore]
        public String OrgPollutantId { get; set; }

        /// <summary>
        /// Свойство навигации на связанную сущность
        /// </summary>
        [ForeignKey("OrgPollutantId")]
        [XmlIgnore]
        public virtual OrgPollutantEntity OrgPollutant { get; set; }

        /// <summary>
        /// Свойство навигации на связанные сущности
        /// </summary>
        [XmlIgnore]
        public virtual ICollection<CpWaterFactDocEntity> CpWaterFactDocs { get; set; }

        [XmlElement("DOC_WATER_FACT"), NotMapped]
        public virtual List<CpWaterFactDocEntity> CpWaterFactDocsXML
        {
            get
            {
                // Unlike the waste-payment lists, an empty collection is mapped to null as well.
                // With no linked documents, no DOC_WATER_FACT elements are written.
                return CpWaterFactDocs == null || CpWaterFactDocs.Count == 0 ? null : CpWaterFactDocs.ToList();
            }
            set
            {
                // Export only. Reading back an XML document that contains DOC_WATER_FACT would
                // throw here.
                throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }
    }
}
