/*
 * Maps a payment correction row to the CP_SUM_CORRECT table and to XML, where Kind picks which
 * code and name pair is written. With Kind 1 the KDZV pair is written from
 * OrgPollutant.AeroPollution; with Kind 2 the KZW pair is written from OrgPollutant.AquaPollution;
 * any other Kind writes neither. These derived values read through the OrgPollutant navigation, so
 * it must be loaded before serializing. Their setters throw, so deserializing XML that contains
 * these elements fails.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace CaltaVia
{
    /// <summary>
    /// Корректировка КБК
    /// </summary>
    [Table("CP_SUM_CORRECT")]
    public class CpSumCorrectEntity
    {
        /// <summary>
        /// Идентификатор
        /// </summary>
        [Key]
        [StringLength(32)]
        [Column("CSC_ID")]
        [XmlIgnore]
        public string Id { get; set; }

        /// <summary>
        /// Вид загрязнения
        /// </summary>
        [Required]
        [Column("POL_KIND")]
        [XmlElement("POL_KIND")]
        public byte Kind { get; set; }

        /// <summary>
        /// Вид работ по плате
        /// </summary>
        [Column("WSTYPE")]
        [XmlElement("WSTYPE")]
        public byte? WSType { get; set; }
        /// <summary>
        /// Follows the XmlSerializer ShouldSerialize convention, so WSTYPE is left out of the XML
        /// when WSType is null.
        /// </summary>
        public bool ShouldSerializeWSType()
        {
            return WSType.HasValue;
        }

        /// <summary>
        /// Код
        /// </summary>
        [NotMapped]
        public int? KDZV
        {
            get
            {
                // Needs OrgPollutant and its AeroPollution to be non-null. The serializer reads
                // this only when ShouldSerializeKDZV returns true.
                return OrgPollutant.AeroPollution.CodeSpb;
            }
            set
            {
                throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера");

            }
        }
        /// <summary>
        /// условие сериализации
        /// </summary>
        public bool ShouldSerializeKDZV()
        {
            // The name check runs first and short-circuits, so OrgPollutant is known to be
            // non-null before AeroPollution is read. For example, with Kind 2 this returns false
            // without touching OrgPollutant.
            return ShouldSerializeKDZV_REFNAME() && OrgPollutant.AeroPollution != null;
        }

        /// <summary>
        /// Наименование
        /// </summary>
        [NotMapped]
        public string KDZV_REFNAME
        {
            get
            {
                // The same NoneFKKOName value is written as KDZV_REFNAME and as KZW_REFNAME; Kind
                // only decides which element name carries it.
                return OrgPollutant.NoneFKKOName;
            }
            set
            {
                throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера");

            }
        }

        /// <summary>
        /// условие сериализации
        /// </summary>
        public bool ShouldSerializeKDZV_REFNAME()
        {
            // Also gates KDZV, so with Kind 1 and a loaded pollutant the name is written even when
            // AeroPollution is null and the code is not.
            return Kind == 1 && OrgPollutant != null;
        }



        /// <summary>
        /// Код
        /// </summary>
        [NotMapped]
        public int? KZW
        {
            get
            {
                // Needs OrgPollutant and its AquaPollution to be non-null. The serializer reads
                // this only when ShouldSerializeKZW returns true.
                return OrgPollutant.AquaPollution.CodeRfi;
            }
            set
            {
                throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера");

            }
        }

        /// <summary>
        /// условие сериализации
        /// </summary>
        public bool ShouldSerializeKZW()
        {
            // The Kind 2 check comes first, so AquaPollution is read only once OrgPollutant is
            // known to be present.
            return ShouldSerializeKZW_REFNAME() && OrgPollutant.AquaPollution != null;
        }

        /// <summary>
        /// Наименование
        /// </summary>
        [NotMapped]
        public string KZW_REFNAME
        {
            get
            {
                return OrgPollutant.NoneFKKOName;
            }
            set
            {
                throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера");

            }
        }

        /// <summary>
        /// условие сериализации
        /// </summary>
        public bool ShouldSerializeKZW_REFNAME()
        {
            // Kinds 1 and 2 are exclusive, so at most one of the KDZV and KZW pairs appears in a
            // given record's XML.
            return Kind == 2 && OrgPollutant != null;
        }

        #region Foreign keys

        /// <summary>
        /// Идентификатор расчета
        /// </summary>
        [Required]
        [StringLength(32)]
        [XmlIgnore]
        public string CalcPaymentId { get; set; }
        /// <summary>
        /// Идентификатор расчета
        /// </summary>
        [ForeignKey("CalcPaymentId")]
        [XmlIgnore]
        public virtual CalcPaymentEntity CalcPayment { get; set; }

        /// <summary>
        /// Идентификатор вида загрязнения
        /// </summary>
        [StringLength(32)]
        [XmlIgnore]
        public string OrgPollutantId { get; set; }
        /// <summary>
        /// Идентификатор вида загрязнения
        /// </summary>
        [ForeignKey("OrgPollutantId")]
        [XmlIgnore]
        public virtual OrgPollutantEntity OrgPollutant { get; set; }

        /// <summary>
        /// Идентификатор ЕО
        /// </summary>
        [StringLength(32)]
        [XmlElement("ID_EO")]
        public string CObjectId { get; set; }
        /// <summary>
        /// Идентификатор ЕО
        /// </summary>
        [ForeignKey("CObjectId")]
        [XmlIgnore]
        public virtual CObjectEntity CObject { get; set; }

        #endregion
    }
}
