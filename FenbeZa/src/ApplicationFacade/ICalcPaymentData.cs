/*
 * Carries the header fields of one calc payment to ICalcPaymentLogic, whose CreateOrUpdate,
 * Create, Update and RecalcApg take it.
 */
using System;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    public interface ICalcPaymentData
    {
        string Id { get; set; }
        string OrganizationId { get; set; }
        string RPNId { get; set; }
        /// <summary>
        /// Int16, so the year must fit in -32768..32767.
        /// </summary>
        Int16 RptYear { get; set; }
        /// <summary>
        /// Non-null byte, 0–255, while TypeDoc and NumbCorRpt are nullable and may be left unset.
        /// </summary>
        Byte RptPeriod { get; set; }
        Byte? TypeDoc { get; set; }
        Byte? NumbCorRpt { get; set; }
        /// <summary>
        /// CpmState and CpmClose are plain Booleans, so they always hold true or false, never an
        /// unset value.
        /// </summary>
        Boolean CpmState { get; set; }
        String Rosprir { get; set; }
        String FName { get; set; }
        String AddrStr { get; set; }
        Byte? OrgScale { get; set; }
        String Phone { get; set; }
        Int16? AppStr { get; set; }
        String Chief { get; set; }
        String ChSubDoc { get; set; }
        DateTime? ChiefSDate { get; set; }
        String Acntg { get; set; }
        String AcSubDoc { get; set; }
        DateTime? AcntgSDate { get; set; }
        Boolean CpmClose { get; set; }
        /// <summary>
        /// CmApgFactor is a nullable byte, unlike FactApgFactor, IntegrApgFactor and CcApgFactor,
        /// which are nullable decimals.
        /// </summary>
        Byte? CmApgFactor { get; set; }
        String GrpApgName { get; set; }
        Decimal? FactApgFactor { get; set; }
        Decimal? IntegrApgFactor { get; set; }
        Decimal? CcApgFactor { get; set; }
        Decimal? ApgScopeSupp { get; set; }
        Int16? ApgPlanStop { get; set; }
        Decimal? ApgSumExpenses { get; set; }
        Decimal? ApgYearOutput { get; set; }
        String Performer { get; set; }
        DateTime? PerfSDate { get; set; }
        Decimal? CfNd { get; set; }
        Decimal? CfVr { get; set; }
        Decimal? CfL { get; set; }
    }
}
