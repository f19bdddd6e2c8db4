/*
 * Maps one row of CP_APG_FACTOR with Entity Framework annotations and doubles as an XML record
 * whose element names match the column names. The numeric values are nullable, and a paired
 * ShouldSerialize method leaves each null value out of the XML. The two bool flags are
 * non-nullable, so they are always written. Each row requires a CalcPaymentEntity and may also
 * refer to a CObjectEntity and an organization. Only the foreign keys of the two optional links
 * appear in the XML. The row's own key and the payment link stay out of it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace CaltaVia
{
    [Table("CP_APG_FACTOR")]         
    public class CpApgFactorEntity
    {
        /// <summary>
        /// Primary key of up to 32 characters; XmlIgnore keeps it out of the output, so a row is
        /// recognised in XML only through its values and the ID_EO/ID_ORG links.
        /// </summary>
        [Key]
        [StringLength(32)]
        [Column("APG_ID")]
        [XmlIgnore]
        public string Id { get; set; }

        [Column("APG_OUTPUT")]
        [XmlElement("APG_OUTPUT")]
        public decimal? Output { get; set; }
        /// <summary>
        /// Every nullable property in this class has a method of this shape. XmlSerializer finds it
        /// by name, so renaming a property without renaming its method makes null values appear as
        /// elements again.
        /// </summary>
        public bool ShouldSerializeOutput()
        {
            return Output != null;
        }

        [Column("APG_BURNING")]
        [XmlElement("APG_BURNING")]
        public decimal? Burning { get; set; }
        public bool ShouldSerializeBurning()
        {
            return Burning != null;
        }

        [Column("APG_SCOPE_SUPP")]
        [XmlElement("APG_SCOPE_SUPP")]
        public decimal? ScopeSupp { get; set; }
        public bool ShouldSerializeScopeSupp()
        {
            return ScopeSupp != null;
        }

        /// <summary>
        /// PlanStop is the only short here; every other nullable value is decimal. A round trip
        /// through XML must keep it within Int16 range, or parsing fails.
        /// </summary>
        [Column("APG_PLAN_STOP")]
        [XmlElement("APG_PLAN_STOP")]
        public short? PlanStop { get; set; }
        public bool ShouldSerializePlanStop()
        {
            return PlanStop != null;
        }

        /// <summary>
        /// A plain bool with no ShouldSerialize method, so APG_INITIAL_DEV is always emitted; false
        /// is written as an element, not omitted.
        /// </summary>
        [Required]
        [Column("APG_INITIAL_DEV")]
        [XmlElement("APG_INITIAL_DEV")]
        public bool InitialDev { get; set; }

        [Column("APG_VC_NONHC")]
        [XmlElement("APG_VC_NONHC")]
        public decimal? VcNonHc { get; set; }
        public bool ShouldSerializeVcNonHc()
        {
            return VcNonHc != null;
        }

        /// <summary>
        /// RegSys behaves like InitialDev: it is stored as a non-null column and always appears in
        /// the XML.
        /// </summary>
        [Required]
        [Column("APG_REG_SYS")]
        [XmlElement("APG_REG_SYS")]
        public bool RegSys { get; set; }

        /// <summary>
        /// This column and its XML element use the FACT_ prefix instead of APG_, so a search for
        /// APG_ column names will not find it.
        /// </summary>
        [Column("FACT_APG_FACTOR")]
        [XmlElement("FACT_APG_FACTOR")]
        public decimal? FactFactor { get; set; }
        public bool ShouldSerializeFactFactor()
        {
            return FactFactor != null;
        }

        [Column("APG_STOTAL")]
        [XmlElement("APG_STOTAL")]
        public decimal? STotal { get; set; }
        public bool ShouldSerializeSTotal()
        {
            return STotal != null;
        }

        [Column("APG_STK")]
        [XmlElement("APG_STK")]
        public decimal? Stk { get; set; }
        public bool ShouldSerializeStk()
        {
            return Stk != null;
        }

        [Column("APG_STOTAL_I")]
        [XmlElement("APG_STOTAL_I")]
        public decimal? STotalI { get; set; }
        public bool ShouldSerializeSTotalI()
        {
            return STotalI != null;
        }

        [Column("APG_STK_I")]
        [XmlElement("APG_STK_I")]
        public decimal? StkI { get; set; }
        public bool ShouldSerializeStkI()
        {
            return StkI != null;
        }

        [Column("APG_BURNING_ZLE")]
        [XmlElement("APG_BURNING_ZLE")]
        public decimal? BurningZle { get; set; }
        public bool ShouldSerializeBurningZle()
        {
            return BurningZle != null;
        }

        [Column("APG_BURNING_ZM")]
        [XmlElement("APG_BURNING_ZM")]
        public decimal? BurningZm { get; set; }
        public bool ShouldSerializeBurningZm()
        {
            return BurningZm != null;
        }

        [Column("APG_DEPL_LEV")]
        [XmlElement("APG_DEPL_LEV")]
        public decimal? DeplLev { get; set; }
        public bool ShouldSerializeDeplLev()
        {
            return DeplLev != null;
        }

        [Column("APG_SUM_EXPENSES")]
        [XmlElement("APG_SUM_EXPENSES")]
        public decimal? SumExpenses { get; set; }
        public bool ShouldSerializeSumExpenses()
        {
            return SumExpenses != null;
        }

        [Column("APG_YEAR_OUTPUT")]
        [XmlElement("APG_YEAR_OUTPUT")]
        public decimal? YearOutput { get; set; }
        public bool ShouldSerializeYearOutput()
        {
            return YearOutput != null;
        }

        /// <summary>
        /// STotalWoRegSys, like the other decimals, follows the omit-on-null rule, so a consumer
        /// must treat a missing element as a null, not as zero.
        /// </summary>
        [Column("APG_STOTAL_WOREG_SYS")]
        [XmlElement("APG_STOTAL_WOREG_SYS")]
        public decimal? STotalWoRegSys { get; set; }
        public bool ShouldSerializeSTotalWoRegSys()
        {
            return STotalWoRegSys != null;
        }

        [Column("APG_USING")]
        [XmlElement("APG_USING")]
        public decimal? Using { get; set; }
        public bool ShouldSerializeUsing()
        {
            return Using != null;
        }

        [Column("APG_TECH_LOSSES")]
        [XmlElement("APG_TECH_LOSSES")]
        public decimal? TechLosses { get; set; }
        public bool ShouldSerializeTechLosses()
        {
            return TechLosses != null;
        }


        /// <summary>
        /// A required foreign key to the owning calculation; XmlIgnore keeps it out of the output,
        /// so the XML record only makes sense inside its parent calculation's document.
        /// </summary>
        [Required]
        [StringLength(32)]
        [XmlIgnore]
        public string CalcPaymentId { get; set; }
        /// <summary>
        /// Virtual lets Entity Framework lazy-load the calculation, and XmlIgnore stops the
        /// serializer from following the link back into the parent object.
        /// </summary>
        [ForeignKey("CalcPaymentId")]
        [XmlIgnore]
        public virtual CalcPaymentEntity CalcPayment { get; set; }

        /// <summary>
        /// An optional link written as ID_EO; a null value leaves the element out.
        /// </summary>
        [StringLength(32)]
        [XmlElement("ID_EO")]
        public string CObjectId { get; set; }
        [ForeignKey("CObjectId")]
        [XmlIgnore]
        public virtual CObjectEntity CObject { get; set; }

        /// <summary>
        /// Optional organization key written as ID_ORG, the same element name CpApgExpenseEntity
        /// uses.
        /// </summary>
        [StringLength(32)]
        [XmlElement("ID_ORG")]
        public string OrganizationId { get; set; }
        [ForeignKey("OrganizationId")]
        [XmlIgnore]
        public virtual OrganizationEntity Organization { get; set; }
    }
}
