using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace CaltaVia
{
    /// <summary>
    /// One row per pollutant and object. For XML the database keys, the line number and the
    /// background value are excluded, leaving the code, the name and the limits.
    /// </summary>
    [Table("WATER_LIMIT")]
    [XmlRoot("WATER_POLLUTANT")]
    public class WaterLimitEntity
    {
        /// <summary>
        /// Идентификатор записи
        /// </summary>
        [Key]
        [StringLength(32)]
        [Column("WL_ID")]
        [XmlIgnore]
        public string Id { get; set; }

        /// <summary>
        /// Порядковый номер строки в форме 2-тп (водх)
        /// </summary>
        [Required]
        [XmlIgnore]
        [Column("LINE_NUM")]
        public short LineNum { get; set; }

        /// <summary>
        /// КЗВ (NULL = "нет КЗВ")
        /// </summary>
        [NotMapped]
        public int? KZW
        {
            // Reading KZW needs OrgPollutant already loaded; a null navigation throws here,
            // including during XML serialization. A null AquaPollution gives null, which
            // ShouldSerializeKZW turns into an omitted element.
            get { return OrgPollutant.AquaPollution == null ? null : (int?)OrgPollutant.AquaPollution.CodeRfi; }
            // XmlSerializer only writes a read/write public property, so the setter must exist,
            // but it throws if anything assigns it, deserialization included, so this type cannot
            // be read back from XML.
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }   // Некоторые сериализаторы корректно обрабатывают XmlIgnore некоторые нет. Для корректности значений кзв в форме 2-тп в текущей версии БД лишу кзв Set-a.
        }
        /// <summary>
        /// XmlSerializer calls ShouldSerialize&lt;Name&gt; by convention and drops the element when
        /// it returns false, so a missing code yields no KZW element instead of an empty one.
        /// Renaming the property without renaming this method silently breaks the pairing.
        /// </summary>
        public bool ShouldSerializeKZW()
        {
            // This reads the KZW getter again, so it has the same need for a loaded OrgPollutant.
            return KZW.HasValue;
        }
        [NotMapped]
        public string KZW_REFNAME
        {
            // The name is always written, even when it is null, because there is no
            // ShouldSerialize method for it, unlike the numeric fields.
            get { return OrgPollutant.NoneFKKOName; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        /// <summary>
        /// CPDS has no Column or NotMapped attribute, so Entity Framework maps it by convention to
        /// a column named CPDS. CVSS is mapped the same way.
        /// </summary>
        public decimal? CPDS { get; set; }
        public bool ShouldSerializeCPDS()
        {
            return CPDS.HasValue;
        }

        /// <summary>
        /// Годовое допустимое количество выбросов, тонн в год
        /// </summary>
        [Column("PERM_PDS_Y")]
        [XmlElement("MPDS")]
        public decimal? PermPDSY { get; set; }
        /// <summary>
        /// Every nullable limit uses this pattern: null leaves the element out of the XML, while
        /// zero is still written as 0.
        /// </summary>
        public bool ShouldSerializePermPDSY()
        {
            return PermPDSY.HasValue;
        }

        /// <summary>
        /// Норматив на 1-й квартал, тонн в квартал
        /// </summary>
        [Column("PERM_PDS_1Q")]
        [XmlElement("MPDS1")]
        public decimal? PermPDS1Q { get; set; }
        public bool ShouldSerializePermPDS1Q()
        {
            return PermPDS1Q.HasValue;
        }

        /// <summary>
        /// Норматив на 2-й квартал, тонн в квартал
        /// </summary>
        [Column("PERM_PDS_2Q")]
        [XmlElement("MPDS2")]
        public decimal? PermPDS2Q { get; set; }
        public bool ShouldSerializePermPDS2Q()
        {
            return PermPDS2Q.HasValue;
        }

        /// <summary>
        /// Норматив на 3-й квартал, тонн в квартал
        /// </summary>
        [Column("PERM_PDS_3Q")]
        [XmlElement("MPDS3")]
        public decimal? PermPDS3Q { get; set; }
        public bool ShouldSerializePermPDS3Q()
        {
            return PermPDS3Q.HasValue;
        }

        /// <summary>
        /// Норматив на 4-й квартал, тонн в квартал
        /// </summary>
        [Column("PERM_PDS_4Q")]
        [XmlElement("MPDS4")]
        public decimal? PermPDS4Q { get; set; }
        public bool ShouldSerializePermPDS4Q()
        {
            return PermPDS4Q.HasValue;
        }

        public decimal? CVSS { get; set; }
        public bool ShouldSerializeCVSS()
        {
            return CVSS.HasValue;
        }

        /// <summary>
        /// Годовое допустимое количество выбросов, тонн в год
        /// </summary>
        [Column("PERM_VSS_Y")]
        [XmlElement("MVSS")]
        public decimal? PermVSSY { get; set; }
        public bool ShouldSerializePermVSSY()
        {
            return PermVSSY.HasValue;
        }

        /// <summary>
        /// Норматив на 1-й квартал, тонн в квартал
        /// </summary>
        [Column("PERM_VSS_1Q")]
        [XmlElement("MVSS1")]
        public decimal? PermVSS1Q { get; set; }
        public bool ShouldSerializePermVSS1Q()
        {
            return PermVSS1Q.HasValue;
        }

        /// <summary>
        /// Норматив на 2-й квартал, тонн в квартал
        /// </summary>
        [Column("PERM_VSS_2Q")]
        [XmlElement("MVSS2")]
        public decimal? PermVSS2Q { get; set; }
        public bool ShouldSerializePermVSS2Q()
        {
            return PermVSS2Q.HasValue;
        }

        /// <summary>
        /// Норматив на 3-й квартал, тонн в квартал
        /// </summary>
        [Column("PERM_VSS_3Q")]
        [XmlElement("MVSS3")]
        public decimal? PermVSS3Q { get; set; }
        public bool ShouldSerializePermVSS3Q()
        {
            return PermVSS3Q.HasValue;
        }

        /// <summary>
        /// Норматив на 4-й квартал, тонн в квартал
        /// </summary>
        [Column("PERM_VSS_4Q")]
        [XmlElement("MVSS4")]
        public decimal? PermVSS4Q { get; set; }
        public bool ShouldSerializePermVSS4Q()
        {
            return PermVSS4Q.HasValue;
        }

        /// <summary>
        /// Вспомогательное поле: Фоновые концентрации
        /// </summary>
        [Column("MG_FON")]
        [XmlIgnore]
        public decimal? MGFon { get; set; }

        /// <summary>
        /// Вспомогательный атрибут ссылки на загрязняющее вещество
        /// </summary>
        [Required]
        [StringLength(32)]
        [XmlIgnore]
        public string OrgPollutantId { get; set; }

        /// <summary>
        /// Ссылочное свойство на Загрязняющее вещество
        /// </summary>
        [ForeignKey("OrgPollutantId")]
        [XmlIgnore]
        public virtual OrgPollutantEntity OrgPollutant { get; set; }

        /// <summary>
        /// Вспомогательный атрибут ссылки на Обемно-планировочный показтель
        /// </summary>
        [Required]
        [StringLength(32)]
        [XmlIgnore]
        public string DocObjId { get; set; }

        /// <summary>
        /// Ссылочное свойство на Обемно-планировочные показатели
        /// </summary>
        [ForeignKey("DocObjId")]
        [XmlIgnore]
        public virtual DocObjEntity DocObj { get; set; }
    }
}
