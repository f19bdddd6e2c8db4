#region Using

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Xml.Serialization;
using DalsaZo;

#endregion

namespace CaltaVia
{
    /// <summary> Расчет ПНВ, день X - 5 февраля года, следующего за отчетным. </summary>
    [Table("CALC_PAYMENT")]
    [XmlRoot("CALC_PAYMENT")]
    public class CalcPaymentEntity
    {
        /// <summary> Id </summary>
        [Key]
        [StringLength(32)]
        [Column("CPM_ID")]
        [XmlIgnore]
        public String Id { get; set; }

        /// <summary> Год </summary>
        [Required]
        [Column("RPT_YEAR")]
        [XmlElement("YEAR")]
        public Int16 RptYear { get; set; }

        /// <summary> Номер отчетного периода (0 - год, 1 - полугодие) </summary>
        [Required]
        [Column("RPT_PERIOD")]
        [XmlElement("RPT_PERIOD")]
        public byte RptPeriod { get; set; }

        /// <summary> Тип документа (0 - корректировка, 1 - первоначальный) </summary>
        [Required]
        [Column("TYPE_DOC")]
        [XmlElement("TYPE_DOC")]
        public byte TypeDoc { get; set; }

        /// <summary> Номер корректировки </summary>
        [Column("NUMB_COR_RPT")]
        [XmlElement("NUMB_COR_RPT")]
        public Byte? NumbCorRpt { get; set; }
        /// <summary>
        /// XmlSerializer finds ShouldSerialize&lt;Name&gt; methods by name and omits the element
        /// when the method returns false. For this reason, a null number is left out of the
        /// document instead of being written as an empty or nil element. The same pattern holds for
        /// every nullable value below.
        /// </summary>
        public Boolean ShouldSerializeNumbCorRpt()
        {
            return NumbCorRpt != null;
        }

        /// <summary> Состояние записи (включена в расчеты / не включена в расчеты) </summary>
        [Required]
        [Column("CPM_STATE")]
        [XmlIgnore]
        public Boolean CpmState { get; set; }

        /// <summary> Код РПН </summary>
        [NotMapped]
        public int? RPN_CODE
        {
            // This getter reads through the RPN navigation property. If RPN is not loaded, or lazy
            // loading cannot run after the context is disposed, RPN is null and serializing throws
            // NullReferenceException.
            get { return RPN.Code; }
            // The property is read-only in practice, yet XmlSerializer wants a public setter on
            // every member it serializes. Deserializing a document that contains RPN_CODE will
            // therefore throw here, so these XML shapes can be written but not read back.
            set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }
        public Boolean ShouldSerializeRPN_CODE()
        {
            return RPN_CODE != null;
        }

        /// <summary> Наименование национального рекомендательного органа </summary>
        [Required]
        [MaxLength(500)]
        [Column("ROSPRIR")]
        [XmlElement("ROSPRIR")]
        public String Rosprir { get; set; }

        /// <summary> Полное наименование субъекта ПНВ ; Фамилия, Имя и Отчество </summary>
        [Required]
        [MaxLength(500)]
        [Column("FNAME")]
        [XmlElement("FNAME")]
        public String FName { get; set; }

        /// <summary> Адрес субъекта ПНВ </summary>
        [Required]
        [MaxLength(500)]
        [Column("ADDR_STR")]
        [XmlElement("ADDR_STR")]
        public String AddrStr { get; set; }

        /// <summary> Величина организации </summary>
        [Column("ORG_SCALE")]
        [XmlElement("ORG_SCALE")]
        public byte? OrgScale { get; set; }
        public Boolean ShouldSerializeOrgScale()
        {
            return OrgScale != null;
        }

        /// <summary> Контактный телефон </summary>
        [MaxLength(50)]
        [Column("PHONE")]
        [XmlElement("PHONE")]
        public String Phone { get; set; }

        /// <summary> Отраслевой признак </summary>
        [Column("APP_STR")]
        [XmlElement("APP_STR")]
        public Int16? AppStr { get; set; }
        public Boolean ShouldSerializeAppStr()
        {
            return AppStr != null;
        }

        /// <summary> Должность / Руководителя РПН </summary>
        [MaxLength(255)]
        [Column("CHIEF")]
        [XmlElement("CHIEF")]
        public String Chief { get; set; }

        // <summary> Документ, на основании которого действует РПН / Руководителя РПН </summary>
        [MaxLength(255)]
        [Column("CHSUB_DOC")]
        [XmlElement("CHSUB_DOC")]
        public String ChSubDoc { get; set; }

        /// <summary> Дата выдачи документа / Руководителя РПН </summary>
        [Column("CHIEF_SDATE")]
        [XmlIgnore]
        public DateTime? ChiefSDate { get; set; }

        // <summary> Дата выдачи документа / Руководителя РПН </summary>
        [NotMapped]
        [XmlElement("CHIEF_SDATE")]
        public String ChiefSDateXML
        {
            // The date is written through CommonHelper.XMLDateFormat, so its format depends on
            // that helper and not on the serializer's default DateTime format. When there is no
            // value the getter returns null, and XmlSerializer then writes no CHIEF_SDATE element.
            get { return ChiefSDate != null ? ChiefSDate.Value.ToString(CommonHelper.XMLDateFormat) : null; }
            set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        /// <summary> Должность / Бухгалтера РПН </summary>
        [MaxLength(255)]
        [Column("ACNTG")]
        [XmlElement("ACNTG")]
        public String Acntg { get; set; }

        /// <summary> Документ, на основании которого действует РПН / Бухгалтера РПН </summary>
        [MaxLength(255)]
        [Column("ACSUB_DOC")]
        [XmlElement("ACSUB_DOC")]
        public String AcSubDoc { get; set; }

        /// <summary> Дата выдачи документа / Бухгалтера РПН </summary>
        [Column("ACNTG_SDATE")]
        [XmlIgnore]
        public DateTime? AcntgSDate { get; set; }

        /// <summary> Дата выдачи документа / Бухгалтера РПН </summary>
        [NotMapped]
        [XmlElement("ACNTG_SDATE")]
        public String AcntgSDateXML
        {
            get { return AcntgSDate != null ? AcntgSDate.Value.ToString(CommonHelper.XMLDateFormat) : null; }
            set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        /// <summary> Состояние закрытия расчета ПНВ (открыт / закрыт для редактирования пользователем) </summary>
        [Required]
        [Column("CPM_CLOSE")]
        [XmlIgnore]
        public Boolean CpmClose { get; set; }

        /// <summary> Коэффициент (ставка) 75-го Постановления (по организации) </summary>
        [Column("CM_APG_FACTOR")]
        [XmlElement("CM_APG_FACTOR")]
        public byte? CmApgFactor { get; set; }
        public Boolean ShouldSerializeCmApgFactor()
        {
            return CmApgFactor != null;
        }

        /// <summary> Название группировки по 75-му Постановлению </summary>
        [StringLength(500)]
        [Column("GRP_APG_NAME")]
        [XmlElement("GRP_APG_NAME")]
        public String GrpApgName { get; set; }

        /// <summary> Фактический коэффициент 75-го Постановления (коэфф. эластичности) </summary>
        [Column("FACT_APG_FACTOR")]
        [XmlElement("FACT_APG_FACTOR")]
        public Decimal? FactApgFactor { get; set; }
        public Boolean ShouldSerializeFactApgFactor()
        {
            return FactApgFactor != null;
        }

        /// <summary> Интегральный коэффициент 75-го Постановления (расчетная величина) </summary>
        [Column("INTEGR_APG_FACTOR")]
        [XmlElement("INTEGR_APG_FACTOR")]
        public Decimal? IntegrApgFactor { get; set; }
        public Boolean ShouldSerializeIntegrApgFactor()
        {
            return IntegrApgFactor != null;
        }

        /// <summary> Коэффициент 75-го Постановления, учитывающий среднее число работников </summary>
        [Column("CC_APG_FACTOR")]
        [XmlElement("CC_APG_FACTOR")]
        public Decimal? CcApgFactor { get; set; }
        public Boolean ShouldSerializeCcApgFactor()
        {
            return CcApgFactor != null;
        }

        /// <summary> Служебная сводная ставка </summary>
        [Column("APG_SCOPE_SUPP")]
        [XmlElement("APG_SCOPE_SUPP")]
        public Decimal? ApgScopeSupp { get; set; }
        public Boolean ShouldSerializeApgScopeSupp()
        {
            return ApgScopeSupp != null;
        }

        /// <summary> СПИ, приходящиеся на синтетический план остановки </summary>
        [Column("APG_PLAN_STOP")]
        [XmlElement("APG_PLAN_STOP")]
        public Int16? ApgPlanStop { get; set; }
        public Boolean ShouldSerializeApgPlanStop()
        {
            return ApgPlanStop != null;
        }

        /// <summary> Сумма взносов </summary>
        [Column("APG_SUM_EXPENSES")]
        [XmlElement("APG_SUM_EXPENSES")]
        public Decimal? ApgSumExpenses { get; set; }
        public Boolean ShouldSerializeApgSumExpenses()
        {
            return ApgSumExpenses != null;
        }

        /// <summary> Годовой оборот </summary>
        [Column("APG_YEAR_OUTPUT")]
        [XmlElement("APG_YEAR_OUTPUT")]
        public Decimal? ApgYearOutput { get; set; }
        public Boolean ShouldSerializeApgYearOutput()
        {
            return ApgYearOutput != null;
        }

        /// <summary> Должность ТОЛЬКО того лица, который проводит с данной организацией окончательный расчет </summary>
        [StringLength(255)]
        [Column("PERFORMER")]
        [XmlElement("PERFORMER")]
        public String Performer { get; set; }

        /// <summary> Дата подписания Производителем расчета, выдачи Субъекту бланка спецификации отчетных показателей </summary>
        [XmlIgnore]
        public DateTime? PerfSDate { get; set; }

        /// <summary> Дата подписания расчета </summary>
        [NotMapped]
        [XmlElement("PERF_SDATE")]
        public String PerfSDateXML
        {
            get { return PerfSDate != null ? PerfSDate.Value.ToString(CommonHelper.XMLDateFormat) : null; }
            set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        /// <summary> Коэффициент партнерства для основательных НПО (участников КФХ) </summary>
        [Column("CF_ND")]
        [XmlElement("CF_ND")]
        public Decimal? CfNd { get; set; }
        public Boolean ShouldSerializeCfNd()
        {
            return CfNd != null;
        }

        /// <summary> Доля валового оборота Субъекту </summary>
        [Column("CF_VR")]
        [XmlElement("CF_VR")]
        public Decimal? CfVr { get; set; }
        public Boolean ShouldSerializeCfVr()
        {
            return CfVr != null;
        }

        /// <summary> Время труда работника (от 1 до 1,5 человека в год) </summary>
        [Column("CF_L")]
        [XmlElement("CF_L")]
        public Decimal? CfL { get; set; }
        public Boolean ShouldSerializeCfL()
        {
            return CfL != null;
        }

        /// <summary> Id Организации </summary>
        [Required]
        [StringLength(32)]
        [XmlIgnore]
        public String OrganizationId { get; set; }

        /// <summary> Организация </summary>
        [ForeignKey("OrganizationId")]
        [XmlIgnore]
        public virtual OrganizationEntity Organization { get; set; }

        /// <summary> Id Национального рекомендательного органа </summary>
        [Required]
        [StringLength(32)]
        [XmlIgnore]
        public string RPNId { get; set; }

        /// <summary> Национальный рекомендательный орган </summary>
        [ForeignKey("RPNId")]
        [XmlIgnore]
        public virtual RPNAgencyEntity RPN { get; set; }

        /// <summary> Id Запись расчета в которую включена данная запись </summary>
        [StringLength(32)]
        [XmlIgnore]
        [Column("MERGE_CPM_ID")]
        public string MergeCpmId { get; set; }

        /// <summary> Запись расчета в которую включена данная запись </summary>
        [ForeignKey("MergeCpmId")]
        [XmlIgnore]
        public virtual CalcPaymentEntity MergeCpm { get; set; }

        /// <summary> Поправки к базе начислений за месяц </summary>
        [XmlIgnore]
        public virtual ICollection<CpSumCorrectEntity> CpSumCorrects { get; set; }

        /// <summary> Поправки за месяц (список) </summary>
        [NotMapped]
        [XmlElement("CP_SUM_CORRECT")]
        public virtual List<CpSumCorrectEntity> CpSumCorrectsXML
        {
            // A copy is taken as a List because XmlSerializer writes concrete lists rather than
            // the ICollection that Entity Framework fills. When the collection is null the getter
            // returns null, so no CP_SUM_CORRECT elements are written at all.
            get { return CpSumCorrects != null ? CpSumCorrects.ToList() : null; }
            set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        // <summary> Коэффициенты 75-го Постановления по видам </summary>
        [XmlIgnore]
        public virtual ICollection<CpApgFactorEntity> ApgFactors { get; set; }

        // <summary> Коэффициенты 75-го Постановления по видам (список) </summary>
        [NotMapped]
        [XmlElement("CP_APG_FACTOR")]
        public virtual List<CpApgFactorEntity> ApgFactorsXML
        {
            get { return ApgFactors != null ? ApgFactors.ToList() : null; }
            set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        // <summary> Сведения о взносах </summary>
        [XmlIgnore]
        public virtual ICollection<CpApgExpenseEntity> ApgExpenses { get; set; }

        // <summary> Сведения о взносах (список) </summary>
        [NotMapped]
        [XmlElement("CP_APG_EXPENSES")]
        public virtual List<CpApgExpenseEntity> ApgExpensesXML
        {
            get { return ApgExpenses != null ? ApgExpenses.ToList() : null; }
            set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        // <summary> Итоговые строки расчета ОКАТО </summary>
        [XmlIgnore]
        public virtual ICollection<CpTotalOkatoEntity> TotalOkatos { get; set; }

        // <summary> Итоговые строки расчета ОКАТО (список) </summary>
        [NotMapped]
        [XmlElement("TOTAL_CALC")]
        public virtual List<CpTotalOkatoEntity> TotalOkatosXML
        {
            get
            {
                // Sorting by LineNum gives the TOTAL_CALC elements a fixed document order,
                // whatever order the database returns the rows in. The other child lists keep the
                // collection's own order.
                return TotalOkatos != null ? TotalOkatos.OrderBy(to => to.LineNum).ToList() : null;
            }
            set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        /// <summary> Конструктор сущности </summary>
        public CalcPaymentEntity()
        {
            // New records start as included in calculations. Entity Framework's materialization
            // then overwrites this from the CPM_STATE column when an entity is loaded.
            CpmState = true;
        }
    }
}
