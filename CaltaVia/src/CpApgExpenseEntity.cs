/*
 * Maps one row of the CP_APG_EXPENSES table through Entity Framework data annotations and also
 * serves as an XML record for XmlSerializer. Text columns have length limits. The money columns
 * are nullable decimals, and each has a ShouldSerialize method. Each expense row must point to a
 * CalcPaymentEntity and may point to an organization. Of the key columns, only the organization
 * key is written to XML.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace CaltaVia
{
    [Table("CP_APG_EXPENSES")]         
    public class CpApgExpenseEntity
    {
        /// <summary>
        /// The 32-character string primary key is kept out of the XML, so the XML alone cannot
        /// identify a database row.
        /// </summary>
        [Key]
        [StringLength(32)]
        [Column("DE_ID")]
        [XmlIgnore]
        public string Id { get; set; }

        [StringLength(500)]
        [Column("DE_OBJ_NAME")]
        [XmlElement("DE_OBJ_NAME")]
        public string ObjName { get; set; }

        [StringLength(500)]
        [Column("DE_OBJ_PURPOSE")]
        [XmlElement("DE_OBJ_PURPOSE")]
        public string ObjPurpose { get; set; }

        [StringLength(250)]
        [Column("DE_TYPE_EXPEND")]
        [XmlElement("DE_TYPE_EXPEND")]
        public string Type { get; set; }

        [StringLength(500)]
        [Column("DE_DOC_DETAILS")]
        [XmlElement("DE_DOC_DETAILS")]
        public string DocDetails { get; set; }

        [Column("DE_MASTERED_EXPEND")]
        [XmlElement("DE_MASTERED_EXPEND")]
        public decimal? MasteredExpend { get; set; }
        /// <summary>
        /// XmlSerializer calls ShouldSerialize{Property} before writing an element, so a null
        /// MasteredExpend writes no DE_MASTERED_EXPEND element at all. Sum1 through Sum4 below work
        /// the same way.
        /// </summary>
        public bool ShouldSerializeMasteredExpend()
        {
            return MasteredExpend != null;
        }

        [Column("DE_SUM_EXPENSES1")]
        [XmlElement("DE_SUM_EXPENSES1")]
        public decimal? Sum1 { get; set; }
        public bool ShouldSerializeSum1()
        {
            return Sum1 != null;
        }

        [Column("DE_SUM_EXPENSES2")]
        [XmlElement("DE_SUM_EXPENSES2")]
        public decimal? Sum2 { get; set; }
        public bool ShouldSerializeSum2()
        {
            return Sum2 != null;
        }

        [Column("DE_SUM_EXPENSES3")]
        [XmlElement("DE_SUM_EXPENSES3")]
        public decimal? Sum3 { get; set; }
        public bool ShouldSerializeSum3()
        {
            return Sum3 != null;
        }

        [Column("DE_SUM_EXPENSES4")]
        [XmlElement("DE_SUM_EXPENSES4")]
        public decimal? Sum4 { get; set; }
        public bool ShouldSerializeSum4()
        {
            return Sum4 != null;
        }


        /// <summary>
        /// A required foreign key, so the database rejects an expense row that has no calculation
        /// to belong to; it stays out of the XML.
        /// </summary>
        [Required]
        [StringLength(32)]
        [XmlIgnore]
        public string CalcPaymentId { get; set; }
        [ForeignKey("CalcPaymentId")]
        [XmlIgnore]
        public virtual CalcPaymentEntity CalcPayment { get; set; }

        /// <summary>
        /// An optional foreign key, written to XML as ID_ORG; when it is null, XmlSerializer omits
        /// the element because reference types need no ShouldSerialize method.
        /// </summary>
        [StringLength(32)]
        [XmlElement("ID_ORG")]
        public string OrganizationId { get; set; }
        /// <summary>
        /// The navigation is virtual, so Entity Framework can lazy-load the organization through a
        /// proxy; it is left out of the XML so that serializing does not pull in the related
        /// entity.
        /// </summary>
        [ForeignKey("OrganizationId")]
        [XmlIgnore]
        public virtual OrganizationEntity Organization { get; set; }
    }
}
