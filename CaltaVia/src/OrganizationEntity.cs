using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CaltaVia
{
    /// <summary>
    /// Maps one row of ORGANIZATION and is also the XML root ORG_INFO. Computed read-only
    /// projections, marked NotMapped, carry the XML output, while the mapped originals that feed
    /// them are XmlIgnore. This keeps EF columns and report elements apart.
    /// </summary>
    [Table("ORGANIZATION")]
    [XmlRoot("ORG_INFO")]
    public class OrganizationEntity
    {
        /// <summary>
        /// Таблица ЮрЛиц 
        /// </summary>
        [Key]
        [Column("ORG_ID")]
        [StringLength(32)]
        [XmlElement("ID_ORG")]
        public string Id { get; set; }
        /// <summary>
        /// Полное наименование
        /// </summary>
        [Column("FNAME")]
        [XmlElement("FNAME")]
        [Required]
        [MaxLength(500)]
        public string Fname { get; set; }
        /// <summary>
        /// Краткое наименовние
        /// </summary>
        [Column("SNAME")]
        [XmlElement("SNAME")]
        [Required]
        [MaxLength(250)]
        public string Sname { get; set; }
        /// <summary>
        /// Признак индивидуального предпринимателя
        /// </summary>
        [Column("FINDIVID")]
        [XmlElement("FINDIVID")]
        [Required]
        public bool Findivid { get; set; }
        /// <summary>
        /// ИНН
        /// </summary>
        [Column("INN")]
        [XmlElement("INN")]
        [Required]
        [StringLength(12)]
        public string Inn { get; set; }
        /// <summary>
        /// ОГРН
        /// </summary>
        [Column("OGRN")]
        [XmlElement("OGRN")]
        [StringLength(15)]
        public string Ogrn { get; set; }
        /// <summary>
        /// Дата регистрации.
        /// </summary>
        [Column("REG_DATE")]
        [XmlIgnore]
        public DateTime? RegDate { get; set; }

        /// <summary>
        /// XML form of RegDate. It is a string so that the date is written with the shared
        /// XMLDateFormat and not with the serializer's default DateTime format. It is not stored,
        /// because RegDate holds the column.
        /// </summary>
        [NotMapped]
        public string REG_DATE
        {
            // When RegDate is null this returns null, and XmlSerializer then leaves the REG_DATE
            // element out.
            get
            {
                if (RegDate.HasValue)
                    return RegDate.Value.ToString(DalsaZo.CommonHelper.XMLDateFormat);
                else
                    return null;
            }
            // XmlSerializer only writes public read/write properties, so a setter has to exist. It
            // throws, which means deserializing an ORG_INFO document that contains this element
            // fails instead of silently dropping the value.
            set
            {
                throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }

        }
        /// <summary>
        /// КПП
        /// </summary>
        [Column("KPP")]
        [XmlElement("KPP")]
        [StringLength(9)]
        public string Kpp { get; set; }
        /// <summary>
        /// Адрес (код ОКТМО или ОКАТО), место нахождения юридического лица 
        /// </summary>
        [NotMapped]
        public string ADDJ_OKATO
        {
            // OkatoJur is dereferenced with no null check, so serializing needs the OkatoJur
            // navigation loaded (or lazily loadable). OkatoJurId is Required, yet if the
            // navigation is null this still throws NullReferenceException. OktmoCode takes
            // priority, and Code is the fallback when it is null.
            get
            {
                return OkatoJur.OktmoCode ?? OkatoJur.Code;
            }
            // Same as the other projections: the setter exists only so XmlSerializer includes the
            // property, and it throws when reading XML back.
            set
            {
                throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }
        /// <summary>
        /// Адрес (почтовый индекс), место нахождения юридического лица 
        /// </summary>
        [Column("ADDJ_INDEX")]
        [Required]
        [XmlElement("ADDJ_INDEX")]
        [StringLength(6)]
        public string AddjIndex { get; set; }
        /// <summary>
        /// Адрес (полный адрес), место нахождения юридического лица
        /// </summary>
        [Column("ADDR_JUR")]
        [Required]
        [XmlElement("ADDR_JUR")]
        [StringLength(240)]
        public string AddrJur { get; set; }
        /// <summary>
        /// Адрес (улица), место нахождения юридического лица
        /// </summary>
        [Column("ADDJ_STREET")]
        [Required]
        [XmlElement("ADDJ_STREET")]
        [StringLength(128)]
        public string AddjStreet { get; set; }
        /// <summary>
        /// Адрес (код ОКТМО или ОКАТО), фактическое место нахождения юридического лица 
        /// </summary>
        [NotMapped]
        public string ADDF_OKATO
        {
            // Unlike the legal address, the actual address is optional. A missing OkatoPhis yields
            // null and the element is left out. Otherwise OktmoCode is preferred over Code.
            get
            {
                return OkatoPhis != null ? OkatoPhis.OktmoCode ?? OkatoPhis.Code : null;
            }
            set
            {
                throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }
        /// <summary>
        /// Адрес (почтовый индекс), фактическое место нахождения юридического лица 
        /// </summary>
        [Column("ADDF_INDEX")]
        [XmlElement("ADDF_INDEX")]
        [StringLength(6)]
        public string AddfIndex { get; set; }
        /// <summary>
        /// Адрес (полный адрес), фактическое место нахождения юридического лица
        /// </summary>
        [Column("ADDR_FACT")]
        [XmlElement("ADDR_FACT")]
        [StringLength(240)]
        public string AddrFact { get; set; }
        /// <summary>
        /// Адрес (улица), фактическое место нахождения юридического лица
        /// </summary>
        [Column("ADDF_STREET")]
        [XmlElement("ADDF_STREET")]
        [StringLength(128)]
        public string AddfStreet { get; set; }
        /// <summary>
        /// Контактные телефоны 
        /// </summary>
        [Column("PHONE")]
        [XmlElement("PHONE")]
        [MaxLength(50)]
        public string Phone { get; set; }
        /// <summary>
        /// Электронная почта
        /// </summary>
        [Column("EMAIL")]
        [XmlElement("EMAIL")]
        [MaxLength(50)]
        public string Email { get; set; }
        /// <summary>
        /// Факс
        /// </summary>
        [Column("FAX")]
        [XmlElement("FAX")]
        [MaxLength(50)]
        public string Fax { get; set; }
        /// <summary>
        /// Код масштаба организации
        /// </summary>
        [Column("ORG_SCALE")]
        [XmlElement("ORG_SCALE")]
        public byte? OrgScale { get; set; }

        /// <summary>
        /// XmlSerializer looks for the ShouldSerialize&lt;Name&gt; pattern by name. Without it a
        /// null OrgScale would be written as an empty or nil element instead of being left out.
        /// Renaming OrgScale means renaming this method too.
        /// </summary>
        public bool ShouldSerializeOrgScale()
        {
            return this.OrgScale != null;
        }

        /// <summary>
        /// Ф.И.О. руководителя организации (полностью)
        /// </summary>
        [Column("CHIEF")]
        [XmlElement("CHIEF")]
        [MaxLength(255)]
        public string Chief { get; set; }
        /// <summary>
        /// Должность руководителя организации
        /// </summary>
        [Column("CHIEF_POST")]
        [XmlElement("CHIEF_POST")]
        [MaxLength(255)]
        public string ChiefPost { get; set; }
        /// <summary>
        /// Контактные телефоны руководителя организации
        /// </summary>
        [Column("PHONE_CHIEF")]
        [XmlElement("PHONE_CHIEF")]
        [MaxLength(32)]
        public string PhoneChief { get; set; }
        /// <summary>
        /// Документ, на основании которого действует руководитель
        /// </summary>
        [Column("CHSUB_DOC")]
        [XmlElement("CHSUB_DOC")]
        [MaxLength(255)]
        public string ChsubDoc { get; set; }
        /// <summary>
        /// Ф.И.О. гл. бухгалтера
        /// </summary>
        [Column("ACNTG")]
        [XmlElement("ACNTG")]
        [MaxLength(255)]
        public string Acntg { get; set; }
        /// <summary>
        /// Телефон гл. бухгалтера
        /// </summary>
        [Column("PHONE_ACNTG")]
        [XmlElement("PHONE_ACNTG")]
        [MaxLength(32)]
        public string PhoneAcntg { get; set; }
        /// <summary>
        /// Документ, на основании которого действует бухгатер
        /// </summary>
        [Column("ACSUB_DOC")]
        [XmlElement("ACSUB_DOC")]
        [MaxLength(255)]
        public string AcsubDoc { get; set; }
        /// <summary>
        /// Признак обособленного подразделения
        /// </summary>
        [Column("SEP_DIVISION")]
        [Required]
        [XmlElement("SEP_DIV")]
        public bool SepDivision { get; set; }
        /// <summary>
        /// Номер счета в коммерческом банке
        /// </summary>
        [Column("CURR_ACC")]
        [XmlElement("CURR_ACC")]
        [StringLength(20)]
        public string CurrAcc { get; set; }
        /// <summary>
        /// Наименование кредитной организации
        /// </summary>
        [Column("BANK")]
        [XmlElement("BANK")]
        [StringLength(160)]
        public string Bank { get; set; }
        /// <summary>
        /// Банковский идентификационный код (БИК) 
        /// </summary>
        [Column("BIC")]
        [XmlElement("BIC")]
        [StringLength(9)]
        public string Bic { get; set; }
        /// <summary>
        /// Номер корреспондентского счета банка
        /// </summary>
        [Column("KORR_ACC")]
        [XmlElement("KORR_ACC")]
        [StringLength(20)]
        public string KorrAcc { get; set; }
        /// <summary>
        /// Код по ОКПО 
        /// </summary>
        [Column("OKPO")]
        [XmlElement("OKPO")]
        [StringLength(10)]
        public string Okpo { get; set; }
        /// <summary>
        /// Тип водного объекта 1 – река, 2 – озеро, 3 – водохранилище, 4 – море 
        /// </summary>
        [Column("WSIND_TYPE")]
        [XmlIgnore]
        public byte? WsIndType { get; set; }
        /// <summary>
        /// Адрес (код ОКАТО), адрес доставки почты организации 
        /// </summary>
        [NotMapped]
        public string ADDP_OKATO
        {
            // Only Code is used here, never OktmoCode, so the postal address always exports the
            // OKATO code, even when an OKTMO code exists.
            get
            {
                return OkatoPost != null ? OkatoPost.Code : null;
            }
            set
            {
                throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }
        /// <summary>
        /// Адрес (почтовый индекс), адрес доставки почты организации 
        /// </summary>
        [Column("ADDP_INDEX")]
        [XmlElement("ADDP_INDEX")]
        [StringLength(6)]
        public string AddpIndex { get; set; }
        /// <summary>
        /// Адрес (полный адрес), адрес доставки почты организации 
        /// </summary>
        [Column("ADDR_POST")]
        [XmlElement("ADDR_POST")]
        [StringLength(240)]
        public string AddrPost { get; set; }
        /// <summary>
        /// Адрес (улица), адрес доставки почты организации 
        /// </summary>
        [Column("ADDP_STREET")]
        [XmlElement("ADDP_STREET")]
        [StringLength(128)]
        public string AddpStreet { get; set; }
        /// <summary>
        /// ОКОПФ кодовый
        /// </summary>
        [NotMapped]
        public string OKOPF_CODE
        {
            // OKOPF_CODE and OKOPF_NAME both read the same Okopf navigation, and both are null
            // when no legal form is linked.
            get
            {
                return Okopf != null ? Okopf.Code : null;
            }
            set
            {
                throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }
        /// <summary>
        /// ОКОПФ полное наименование
        /// </summary>
        [NotMapped]
        public string OKOPF_NAME
        {
            get
            {
                return Okopf != null ? Okopf.Name : null;
            }
            set
            {
                throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }
        /// <summary>
        ///Регистрационный номер в ЕГРЮЛ/ЕГРИП
        /// </summary>
        [Column("EGRULIP_NUM")]
        [XmlElement("EGRULIP_NUM")]
        [StringLength(32)]
        public string EgrulipNum { get; set; }
        /// <summary>
        /// Дата регистрации в ЕГРЮЛ/ЕГРИП 
        /// </summary>
        [Column("EGRULIP_DATE")]
        [XmlIgnore]
        public DateTime? EgrulipDate { get; set; }

        /// <summary>
        /// Same pattern as REG_DATE: the nullable EgrulipDate is formatted with XMLDateFormat, and
        /// a null value leaves the element out.
        /// </summary>
        [NotMapped]
        public string EGRULIP_DATE
        {
            get
            {
                if (EgrulipDate.HasValue)
                    return EgrulipDate.Value.ToString(DalsaZo.CommonHelper.XMLDateFormat);
                else
                    return null;
            }
            set
            {
                throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }

        }
        /// <summary>
        /// ИСКИ
        /// </summary>
        [Column("ISKI")]
        [XmlElement("ISKI")]
        [StringLength(17)]
        public string Iski { get; set; }
        /// <summary>
        /// Признак объединения ЦПМ. true - объединенные ПМ, false - не объединенные ПМ для ключевых ПМ. 
        /// </summary>
        [Column("MERGE_CPM")]
        [XmlIgnore]
        public bool MergeCpm { get; set; }
        /// <summary>
        /// Признак изготовителя ПНВ
        /// </summary>
        [Column("MANUFACTURER")]
        [XmlElement("MANUFACTURER")]
        public bool Manufacturer { get; set; }
        /// <summary>
        /// Признак привоза ПНВ
        /// </summary>
        [Column("IMPORTER")]
        [XmlElement("IMPORTER")]
        public bool Importer { get; set; }
        /// <summary>
        /// Дата внесения записи
        /// </summary>
        [Column("ENTRY_DATE")]
        [XmlIgnore]
        public DateTime? EntryDate { get; set; }

        /// <summary>
        /// Same pattern as REG_DATE for EntryDate.
        /// </summary>
        [NotMapped]
        public string ENTRY_DATE
        {
            get
            {
                if (EntryDate.HasValue)
                    return EntryDate.Value.ToString(DalsaZo.CommonHelper.XMLDateFormat);
                else
                    return null;
            }
            set
            {
                throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }

        }
        /// <summary>
        /// Место нахождения юридического лица
        /// </summary>
        [Column("OKATO_JUR")]
        [Required]
        [StringLength(32)]
        [XmlIgnore]
        public string OkatoJurId { get; set; }
        /// <summary>
        /// The FK names the scalar OkatoJurId. Because that property is Required, EF treats this
        /// relationship as required. Both properties have to change together.
        /// </summary>
        [ForeignKey("OkatoJurId")]
        [XmlIgnore]
        public virtual OkatoEntity OkatoJur { get; set; }
        /// <summary>
        /// Фактическое место нахождения юридического лица 
        /// </summary>
        [Column("OKATO_PHIS")]
        [StringLength(32)]
        [XmlIgnore]
        public string OkatoPhisId { get; set; }
        /// <summary>
        /// Optional relationship: a null OkatoPhisId is allowed, and ADDF_OKATO handles the null
        /// navigation.
        /// </summary>
        [ForeignKey("OkatoPhisId")]
        [XmlIgnore]
        public virtual OkatoEntity OkatoPhis { get; set; }
        /// <summary>
        /// Адрес доставки почты организации 
        /// </summary>
        [Column("OKATO_POST")]
        [StringLength(32)]
        [XmlIgnore]
        public string OkatoPostId { get; set; }
        /// <summary>
        /// Optional relationship. ADDP_OKATO returns null when it is not set.
        /// </summary>
        [ForeignKey("OkatoPostId")]
        [XmlIgnore]
        public virtual OkatoEntity OkatoPost { get; set; }
        /// <summary>
        /// Обособленное подразделение
        /// </summary>
        [Column("PORG_ID")]
        [StringLength(32)]
        [XmlElement("ID_PORG")]
        public string ParentId { get; set; }
        /// <summary>
        /// Self-reference on the same table. ParentId is exported as ID_PORG, but the Parent object
        /// itself is never serialized, which keeps the XML from recursing.
        /// </summary>
        [ForeignKey("ParentId")]
        [XmlIgnore]
        public virtual OrganizationEntity Parent { get; set; }
        /// <summary>
        /// Объединение, в котором состоит организация 
        /// </summary>
        [Column("UORG_ID")]
        [StringLength(32)]
        [XmlElement("ASSN")]
        public string UnionId { get; set; }
        /// <summary>
        /// Second self-reference. Only UnionId goes to the XML, as ASSN, so the Union graph is not
        /// walked.
        /// </summary>
        [ForeignKey("UnionId")]
        [XmlIgnore]
        public virtual OrganizationEntity Union { get; set; }
        /// <summary>
        /// Организационно правовая форма собственности 
        /// </summary>
        [Column("OKOPF_ID")]
        [StringLength(32)]
        [XmlIgnore]
        public string OkopfId { get; set; }
        /// <summary>
        /// Only reached through the OKOPF_CODE and OKOPF_NAME projections.
        /// </summary>
        [ForeignKey("OkopfId")]
        [XmlIgnore]
        public virtual OkopfEntity Okopf { get; set; }
        /// <summary>
        /// Пользователь, создавший заявку
        /// </summary>
        [Column("USR_ID")]
        [StringLength(32)]
        [XmlIgnore]
        public string UsrId { get; set; }
        /// <summary>
        /// Internal link to the creating user. It is never exported.
        /// </summary>
        [ForeignKey("UsrId")]
        [XmlIgnore]
        public virtual UserListEntity User { get; set; }
        /// <summary>
        /// Виды деятельности организации
        /// </summary>
        [XmlIgnore]
        public virtual ICollection<OrgOkvedEntity> Okveds { get; set; }
        /// <summary>
        /// XmlSerializer cannot write the interface type ICollection, so the collection is copied
        /// into a List for output. The copy is a snapshot taken on each get, and XmlElement writes
        /// each item as a repeated OKVED element with no wrapper. A null Okveds leaves the elements
        /// out.
        /// </summary>
        [NotMapped]
        [XmlElement("OKVED")]
        public virtual List<OrgOkvedEntity> OkvedsXML
        {
            get
            {
                return Okveds != null ? Okveds.ToList() : null;
            }
            set
            {
                throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }
        /// <summary>
        /// The database-side collection. SpecificEmissesXML exposes it to the XML.
        /// </summary>
        [XmlIgnore]
        public virtual ICollection<SpecificEmissEntity> SpecificEmisses { get; set; }
        /// <summary>
        /// Same List snapshot pattern as OkvedsXML. Items become repeated SPECIFIC_EMISS elements.
        /// </summary>
        [NotMapped]
        [XmlElement("SPECIFIC_EMISS")]
        public virtual List<SpecificEmissEntity> SpecificEmissesXML
        {
            get
            {
                return SpecificEmisses != null ? SpecificEmisses.ToList() : null;
            }
            set
            {
                throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }
        /// <summary>
        /// The database-side collection, exported through ProductionValuesXML.
        /// </summary>
        [XmlIgnore]
        public virtual ICollection<ProductionValueEntity> ProductionValues { get; set; }
        /// <summary>
        /// Same List snapshot pattern. Items become repeated PRODUCTION_VALUE elements.
        /// </summary>
        [NotMapped]
        [XmlElement("PRODUCTION_VALUE")]
        public virtual List<ProductionValueEntity> ProductionValuesXML
        {
            get
            {
                return ProductionValues != null ? ProductionValues.ToList() : null;
            }
            set
            {
                throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }
        /// <summary>
        /// The database-side collection, exported through FuelSulfursXML.
        /// </summary>
        [XmlIgnore]
        public virtual ICollection<FuelSulfurEntity> FuelSulfurs { get; set; }
        /// <summary>
        /// Same List snapshot pattern. Items become repeated FUEL_SULFUR elements.
        /// </summary>
        [NotMapped]
        [XmlElement("FUEL_SULFUR")]
        public virtual List<FuelSulfurEntity> FuelSulfursXML
        {
            get
            {
                return FuelSulfurs != null ? FuelSulfurs.ToList() : null;
            }
            set
            {
                throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }
        /// <summary>
        /// Объекты размещения, в которых образуются отходы производства 1 или 2 класса опасности.
        /// </summary>
        [NotMapped]
        [XmlArrayItem("UTIL_OBJ_WASTE")]
        public virtual List<RptObjWasteEntity> RPT_UTIL_WASTE { get; set; }
        /// <summary>
        /// Объекты накопления для первичной подготовки отходов производства 1 – 4 классов опасности.
        /// </summary>
        [NotMapped]
        [XmlArrayItem("COLLECT_OBJ_WASTE")]
        public virtual List<RptObjWasteEntity> RPT_COLLECT_WASTE { get; set; }
    }
}
