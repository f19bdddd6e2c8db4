/*
 * Abstract Entity Framework entity for the report header in IC_BASE_RPT, which XmlSerializer also
 * writes out as XML. Mapped properties hold the stored values. The upper-case NotMapped properties
 * build the XML form: formatted dates, the agency code, territory codes and the OKVED list.
 * Because those getters read navigation properties (RPN, Okato, RptOkato, Okveds), the related
 * entities must be available at serialization time. Derived report classes add their own data
 * through the protected constructor.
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
    [Table("IC_BASE_RPT")]
    public abstract class BaseRptEntity
    {
        [Key, StringLength(32), Column("RPT_ID"), XmlIgnore]
        public string Id { get; set; }

        [Required, Column("DOC_YEAR"), XmlElement("DOC_YEAR")]
        public short DocYear { get; set; }

        [Required, Column("DOC_PERIOD")]
        [XmlIgnore]
        public byte DocPeriod { get; set; }

        #region - должны быть видны в XML -

        [NotMapped]
        public int? RPN_CODE
        {
            // Reads RPN.Code directly, so RPN must be loaded whenever ShouldSerializeRPN_CODE lets
            // the getter run.
            get { return RPN.Code; }
            // XmlSerializer only writes public read-write properties, so a setter is required; it
            // throws, which means these computed values can be written to XML but never read back
            // from it.
            set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        /// <summary>
        /// XmlSerializer calls ShouldSerializeRPN_CODE to decide whether to emit the element. With
        /// Type 1 it is skipped, and RPN is never touched. With Type 2 and a null code it is
        /// skipped. With Type 2 and code 5 it writes RPN_CODE 5.
        /// </summary>
        public bool ShouldSerializeRPN_CODE()
        {
            return Type != 1 && RPN_CODE.HasValue;
        }

        [Required, MaxLength(500), Column("ROSPRIR")]
        [XmlElement("ROSPRIR")]
        public string Rosprir { get; set; }

        [MaxLength(20), Column("EDOC_ID")]
        [XmlElement("EDOC_ID")]
        public string EDocId { get; set; }

        [MaxLength(20), Column("RPT_REGNUM")]
        [XmlElement("RPT_REGNUM")]
        public string RptRegNum { get; set; }

        [Column("DOC_DATE")]
        [XmlIgnore]
        public DateTime? DocDate { get; set; }

        [NotMapped]
        public string DOC_DATE
        {
            // A null DocDate gives a null string, and XmlSerializer leaves the element out.
            // Otherwise the date is formatted with the shared CommonHelper.XMLDateFormat.
            get { return DocDate.HasValue ? DocDate.Value.ToString(CommonHelper.XMLDateFormat) : null; }
            set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        [Column("RPT_PAGES") , XmlIgnore]
        public int? RptPages { get; set; }

        /// <summary>
        /// приложения: 0-без прил.; 1-тольков формате doc; 2-тольков формате xls; 3-в форматах doc и xls
        /// </summary>
        [Column("APP_STR") , XmlIgnore]
        public short? AppStr { get; set; }

        [Required, MaxLength(500), Column("FNAME"), XmlElement("FNAME")]
        public string FName { get; set; }

        [MaxLength(255), Column("SNAME"), XmlElement("SNAME")]
        public string SName { get; set; }

        [Required, MaxLength(500), Column("ADDR_STR"), XmlElement("ADDR_STR")]
        public string AddrStr { get; set; }

        [MaxLength(500), Column("POST_ADDR"), XmlElement("POST_ADDR")]
        public string PostAddr { get; set; }

        [StringLength(15), Column("OGRN"), XmlElement("OGRN")]
        public string Ogrn { get; set; }

        [StringLength(12), Column("INN"), XmlElement("INN")]
        public string Inn { get; set; }

        [StringLength(9), Column("KPP"), XmlElement("KPP")]
        public string Kpp { get; set; }

        [StringLength(10), Column("OKPO"), XmlElement("OKPO")]
        public string Okpo { get; set; }

        [MaxLength(50), Column("PHONE"), XmlElement("PHONE")]
        public string Phone { get; set; }

        [MaxLength(50), Column("FAX"), XmlElement("FAX")]
        public string Fax { get; set; }

        [MaxLength(50), Column("EMAIL"), XmlElement("EMAIL")]
        public string Email { get; set; }

        [MaxLength(255), Column("CHIEF"), XmlElement("CHIEF")]
        public string Chief { get; set; }

        [MaxLength(255), Column("OFFICIAL"), XmlElement("OFFICIAL")]
        public string Official { get; set; }

        [MaxLength(255), Column("FIO_OFFICIAL"), XmlElement("FIO_OFFICIAL")]
        public string FioOfficial { get; set; }

        [Column("CREATE_DATE"), XmlIgnore]
        public DateTime? CreateDate { get; set; }

        [NotMapped]
        public string CREATE_DATE
        {
            // Same conversion as DOC_DATE: a null CreateDate omits the element, otherwise the
            // shared XML date format is used.
            get { return CreateDate.HasValue ? CreateDate.Value.ToString(CommonHelper.XMLDateFormat) : null; }
            set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        [Required, Column("RPT_CLOSE"), XmlIgnore]
        public bool RptClose { get; set; }

        [Required, Column("MERGE_RPT"), XmlIgnore]
        public bool MergeRpt { get; set; }

        [NotMapped]
        public string OKATO
        {
            // The year picks the code. With DocYear 2013 or earlier, Code is used. From 2014,
            // OktmoCode is used and falls back to Code when it is null, so DocYear 2014 with no
            // OktmoCode still yields Code. A missing Okato yields null.
            get { return Okato == null ? null : (DocYear <= 2013 ? Okato.Code : (Okato.OktmoCode ?? Okato.Code)); }
            set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        [NotMapped]
        public string RPT_OKATO
        {
            // Same year rule as OKATO, applied to the RptOkato navigation.
            get { return RptOkato == null ? null : (DocYear <= 2013 ? RptOkato.Code : (RptOkato.OktmoCode ?? RptOkato.Code)); }
            set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }
        #endregion

        /// <summary>
        /// Read by ShouldSerializeRPN_CODE, where the value 1 suppresses the RPN_CODE element.
        /// </summary>
        [Required, Column("RPT_TYPE") , XmlIgnore]
        public byte Type { get; set; }

        #region реляционные ключи

        
        [Column("RPN_ID"), Required, StringLength(32), XmlIgnore]
        public string RPNId { get; set; }

        
        [ForeignKey("RPNId"), XmlIgnore]
        public virtual RPNAgencyEntity RPN { get; set; }
       
        
        [Column("ORG_ID"), Required, StringLength(32), XmlIgnore]
        public string OrganizationId { get; set; }

        
        [ForeignKey("OrganizationId"), XmlIgnore]
        public virtual OrganizationEntity Organization { get; set; }

        
        [Column("OKATO_ID"), StringLength(32), XmlIgnore]
        public string OkatoId { get; set; }


        [ForeignKey("OkatoId"), XmlIgnore]
        public virtual OkatoEntity Okato { get; set; }

        [Column("RPT_OKATO_ID"), StringLength(32), XmlIgnore]
        public string RptOkatoId { get; set; }

        
        [ForeignKey("RptOkatoId"), XmlIgnore]
        public virtual OkatoEntity RptOkato { get; set; }

        /// <summary>
        /// This is the only relational key written to XML, as ID_EO. It has no Column attribute, so
        /// Entity Framework uses the property name as the column name.
        /// </summary>
        [StringLength(32), XmlElement("ID_EO")]
        public string CObjectId { get; set; }


        [ForeignKey("CObjectId"), XmlIgnore]
        public virtual CObjectEntity CObject { get; set; }
        #endregion реляционные ключи

        [XmlIgnore]
        public virtual ICollection<OkvedEntity> Okveds { get; set; }

        /// <summary>
        /// Copies Okveds into a List because XmlSerializer cannot serialize an interface-typed
        /// collection. Each item becomes an OKVED element, and a null Okveds yields null.
        /// </summary>
        [NotMapped, XmlElement("OKVED")]
        public virtual List<OkvedEntity> OkvedsXML { get { return Okveds != null ? Okveds.ToList() : null; } set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); } }

        /// <summary>
        /// Protected because the class is abstract; only derived report entities create instances.
        /// </summary>
        protected BaseRptEntity()
        {

        }
    }
}
