namespace CaltaVia
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Xml.Serialization;

    /// <summary>
    /// Объемы сброса загрязняющих веществ по лицензии
    /// </summary>
    [Table("DOC_WATER_FACT")]
    public class CpWaterFactDocEntity
    {
        /// <summary>
        /// Предельно допустимый годовой объем сброса ЗВ
        /// </summary>
        [XmlElement("WTF_LIMG"), Column("WTF_LIMG")]
        public decimal? LimG { get; set; }

        /// <summary>
        /// The limit is written only when present. A zero limit is still written.
        /// </summary>
        public bool ShouldSerializeLimG()
        {
            return LimG.HasValue;
        }

        /// <summary>
        /// Показатели, нормы индивидуального разрешенного объема сброса, иные указанные в уведомлении требования (при наличии)
        /// </summary>
        public decimal? PDSG { get; set; }

        /// <summary>
        /// PDSG has no XmlElement or Column attribute, so the property name is used for both the
        /// XML element and the column.
        /// </summary>
        public bool ShouldSerializePDSG()
        {
            return PDSG.HasValue;
        }

        /// <summary>
        /// Ссылка на ID объема сброса ЗВ
        /// </summary>
        [Key, Column(Order = 0), StringLength(32), XmlIgnore]
        public String CpWaterFactId { get; set; }

        /// <summary>
        /// Свойство навигации на связанную сущность
        /// </summary>
        [ForeignKey("CpWaterFactId")]
        [XmlIgnore]
        public virtual CpWaterFactEntity CpWaterFact { get; set; }

        /// <summary>
        /// Ссылка на ID документа
        /// </summary>
        [Key, Column(Order = 1), StringLength(32), XmlElement("ID_WD")]
        public String DocId { get; set; }

        /// <summary>
        /// Свойство навигации на связанную сущность
        /// </summary>
        [ForeignKey("DocId")]
        [XmlIgnore]
        public virtual DocEntity Doc { get; set; }
    }
}
