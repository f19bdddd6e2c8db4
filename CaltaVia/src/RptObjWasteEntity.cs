using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using DalsaZo;

namespace CaltaVia
{
    /// <summary>
    /// Таблица состоящих на учете объектов размещения и обработки отходов
    /// </summary>
    [Table("RPT_OBJ_WASTE")]
    public class RptObjWasteEntity
    {
        /// <summary>
        /// Уникальный идентификатор
        /// </summary>
        [Key]
        [StringLength(32)]
        [Column("ROW_ID")]
        [XmlIgnore]
        public string Id { get; set; }

        #region 5-ОТ, 5-ТО
        /// <summary>
        /// Тип обекта 1-полигон для размещения отходов; 2-объект по использованию и обезвреживанию отходов
        /// </summary>
        [Required]
        [Column("ROW_OBJ_TYPE")]
        [XmlElement("ROW_OBJ_TYPE")]
        public byte Type { get; set; }

        /// <summary>
        /// Наименование объекта
        /// </summary>
        [Required]
        [StringLength(500)]
        [Column("ROW_OBJ_NAME")]
        [XmlElement("ROW_OBJ_NAME")]
        public string Name { get; set; }
        #endregion

        /// <summary>
        /// Модель
        /// </summary>
        [StringLength(250)]
        [Column("ROW_MODEL")]
        [XmlIgnore]
        public string Model { get; set; }

        #region Дата

        /// <summary>
        /// Дата, месяц и год ввода в эксплуатацию 
        /// </summary>
        [Column("MANUFACTURE_DATE")]
        [XmlIgnore]
        public DateTime? ManufactureDate { get; set; }

        /// <summary>
        /// With no XmlElement attribute, the element name is the property name, MANUFACTURE_DATE.
        /// The DateTime column itself is XmlIgnore, so the date goes out only as text in
        /// CommonHelper.XMLDateFormat.
        /// </summary>
        [NotMapped]
        public string MANUFACTURE_DATE
        {
            // A null date returns null, and the element is then omitted.
            get { return (ManufactureDate.HasValue) ? ManufactureDate.Value.ToString(CommonHelper.XMLDateFormat) : null; }
            // Throws on set, so this date cannot be read back from XML.
            set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }
        #endregion

        /// <summary>
        /// Наименование завода-изготовителя
        /// </summary>
        [StringLength(250)]
        [Column("MANUFACTURER")]
        [XmlElement("MANUFACTURER")]
        public string Manufacturer { get; set; }

        /// <summary>
        /// Назначение объекта
        /// </summary>
        [Required]
        [StringLength(500)]
        [Column("ROW_APPOINTMENT")]
        [XmlElement("ROW_APPOINTMENT")]
        public string Appointment { get; set; }

        /// <summary>
        /// Вид используемого метода обезвреживания
        /// </summary>
        [StringLength(250)]
        [Column("ROW_TYPE_RECOVERY")]
        [XmlElement("ROW_TYPE_RECOVERY")]
        public string TypeRecovery { get; set; }

        /// <summary>
        /// Мощность (кВт. ч)
        /// </summary>
        [Column("ROW_POWER")]
        [XmlIgnore]
        public decimal? Power { get; set; }

        /// <summary>
        /// Производительность / Планируемая мощность
        /// </summary>
        [Column("ROW_CAPACITY")]
        [XmlElement("ROW_CAPACITY")]
        public decimal? Capacity { get; set; }
        /// <summary>
        /// Capacity is written only when it has a value.
        /// </summary>
        public bool ShouldSerializeCapacity() { return Capacity.HasValue; }

        /// <summary>
        /// Наличие накопительных емкостей
        /// </summary>
        [Column("ROW_ACCUM")]
        [XmlIgnore]
        public decimal? Accum { get; set; }
        /// <summary>
        /// Accum is XmlIgnore, so this method is never consulted during serialization.
        /// </summary>
        public bool ShouldSerializeAccum() { return Accum.HasValue; }

        #region Адрес 
        /// <summary>
        /// ОКАТО для xml
        /// </summary>
        [NotMapped]
        [XmlElement("OKATO")]
        public string OkatoXml
        {
            // The OKTMO code is preferred. The OKATO code is written only when OktmoCode is null;
            // an empty string still counts as present.
            get
            {
                // Okato is dereferenced without a null check. If the navigation is not loaded when
                // serializing, this throws NullReferenceException. OkatoId is Required, but that
                // does not guarantee Okato is loaded.
                return (Okato.OktmoCode == null) ? Okato.Code : Okato.OktmoCode;
            }
            // Throws on set, so this property works only for writing XML.
            set {         throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");             }
        }

        /// <summary>
        /// местоположение объекта (адрес)
        /// </summary>
        [Required]
        [MaxLength(250)]
        [Column("ROW_LOCATION")]
        [XmlElement("ROW_LOCATION")]
        public string Location { get; set; }

        /// <summary>
        /// Местоположение К.Ш.
        /// </summary>
        [Column("ROW_LAT")]
        [XmlElement("ROW_LAT")]
        public decimal? Lat { get; set; }
        /// <summary>
        /// With no coordinate, ROW_LAT and ROW_LON are left out rather than written as 0.
        /// </summary>
        public bool ShouldSerializeLat() { return Lat.HasValue; }

        /// <summary>
        /// Местоположение  Д.Ш.
        /// </summary>
        [Column("ROW_LON")]
        [XmlElement("ROW_LON")]
        public decimal? Lon { get; set; }
        public bool ShouldSerializeLon() { return Lon.HasValue; }
        #endregion

        /// <summary>
        /// Начальное значение для "срока накопления в месяцах до первого вывоза"
        /// </summary>
        [Column("ACCUM_TERM")]
        [XmlElement("ACCUM_TERM")]
        public short? AccumTerm { get; set; }
        /// <summary>
        /// A null AccumTerm leaves ACCUM_TERM out of the output.
        /// </summary>
        public bool ShouldSerializeAccumTerm() { return AccumTerm.HasValue; }

        #region Ссылка на юридическое лицо
        /// <summary>
        /// Идентификатор юридического лица
        /// </summary>
        [Required]
        [StringLength(32)]
        [XmlIgnore]
        [Column("ORG_ID")]
        public string OrganizationId { get; set; }

        /// <summary>
        /// Юридическое лицо
        /// </summary>
        [ForeignKey("OrganizationId")]
        [XmlIgnore]
        public virtual OrganizationEntity Organization { get; set; }
        #endregion

        #region Ссылка на адрес
        /// <summary>
        /// Идентификатор адреса местоположения объекта
        /// </summary>
        [Required]
        [StringLength(32)]
        [XmlIgnore]
        [Column("OKATO_ID")]
        public string OkatoId { get; set; }

        /// <summary>
        /// Адрес местоположения объекта
        /// </summary>
        [ForeignKey("OkatoId")]
        [XmlIgnore]
        public virtual OkatoEntity Okato { get; set; }
        #endregion

        #region загрязнители (классификация по ФККО)
        /// <summary>
        /// Коллекция загрязнителей. Только ФККО не имеющие категории утилизиции, так как ФККО с категорией утилизации переносятся в соответствующие списки
        /// </summary>
        [XmlIgnore]
        public virtual ICollection<OrgPollutantEntity> OrgPollutants { get; set; }

        /// <summary>
        /// The same OrgPollutants collection is exposed under two element names, and Type chooses
        /// which one is used. Type 1 gives UTIL_WASTE, Type 2 gives COLLECT_WASTE. Any other Type
        /// value writes neither, so the object's wastes are dropped silently.
        /// </summary>
        [NotMapped]
        [XmlElement("UTIL_WASTE")]
        public virtual List<OrgPollutantEntity> UtilWasteXML
        {
            // Returns null unless Type is 1, and a null list writes no UTIL_WASTE elements. This
            // keeps the two lists mutually exclusive.
            get { return (OrgPollutants == null || Type != 1) ? null : OrgPollutants.ToList(); }
            set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        /// <summary>
        /// Counterpart of UtilWasteXML for Type 2. Both properties must keep complementary Type
        /// checks, or each waste would be written twice or not at all.
        /// </summary>
        [NotMapped]
        [XmlElement("COLLECT_WASTE")]
        public virtual List<OrgPollutantEntity> CollectWasteXML
        {
            // Returns null unless Type is 2.
            get { return (OrgPollutants == null || Type != 2) ? null : OrgPollutants.ToList(); }
            set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }
        #endregion
    }
}
