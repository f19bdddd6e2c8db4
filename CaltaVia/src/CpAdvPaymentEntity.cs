using System;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
    /// <summary>
    /// Сведения о выплатах по договору
    /// </summary>
    [Table("CP_ADV_PAYMENTS")]
    public class CpAdvPaymentEntity
    {
        /// <summary>
        /// Идентификатор строки в формате GUID
        /// </summary>
        [Key]
        [StringLength(32)]
        [Column("CAP_ID")]
        [XmlIgnore]
        public string Id { get; set; }

        /// <summary>
        /// Read-only for callers: the getter reads BudgetClassCode.Code, so it fails if the
        /// navigation is not loaded, and the setter always throws. XmlSerializer only emits public
        /// properties that have a setter, so the setter exists just to put KBK in the XML.
        /// </summary>
        [NotMapped]
        public string KBK { get { return BudgetClassCode.Code; } set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); } }
        /// <summary>
        /// Уровень обеспеченности первого года планового периода
        /// </summary>
        [Column("AP_Q1")]
        [XmlElement("AP_Q1")]
        public decimal? Q1 { get; set; }
        /// <summary>
        /// Указывает на необходимость сериализации свойства Q1
        /// </summary>
        public bool ShouldSerializeQ1()
        {
            // XmlSerializer calls this ShouldSerialize pattern; a null Q1 omits the AP_Q1 element
            // instead of writing an empty one. Zero is still written.
            return Q1.HasValue;
        }

        /// <summary>
        /// Уровень обеспеченности второго года планового периода
        /// </summary>
        [Column("AP_Q2")]
        [XmlElement("AP_Q2")]
        public decimal? Q2 { get; set; }

        /// <summary>
        /// Указывает на необходимость сериализации свойства Q2
        /// </summary>
        public bool ShouldSerializeQ2()
        {
            return Q2.HasValue;
        }

        /// <summary>
        /// Уровень обеспеченности третьего года планового периода
        /// </summary>
        [Column("AP_Q3")]
        [XmlElement("AP_Q3")]
        public decimal? Q3 { get; set; }
        /// <summary>
        /// Указывает на необходимость сериализации свойства Q3
        /// </summary>
        public bool ShouldSerializeQ3()
        {
            return Q3.HasValue;
        }

        /// <summary>
        /// Foreign key to CP_TOTAL_OKATO; required, so every payment row belongs to a regional
        /// total.
        /// </summary>
        [Required]
        [StringLength(32)]
        [XmlIgnore]
        public string CpTotalOkatoId { get; set; }
        [ForeignKey("CpTotalOkatoId")]
        [XmlIgnore]
        public virtual CpTotalOkatoEntity CpTotalOkato { get; set; }

        /// <summary>
        /// Required key for the budget classification; KBK reads the Code of this entity.
        /// </summary>
        [Required]
        [StringLength(32)]
        [XmlIgnore]
        public string BudgetClassCodeId { get; set; }
        [ForeignKey("BudgetClassCodeId")]
        [XmlIgnore]
        public virtual BudgetClassCodeEntity BudgetClassCode { get; set; }
    }
}
