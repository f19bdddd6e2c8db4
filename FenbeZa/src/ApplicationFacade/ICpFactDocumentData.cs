/*
 * Carries one permit document and the dates, day counts and limit amounts derived for it.
 * ICpStatObjEmissFactData.ListDocumentEmissFact holds these objects, and
 * ICpStatObjEmissLogic.CLLoadDocs takes a list of them. The document's own dates are mostly
 * nullable, while the Report and Calc dates and the counts and amounts are non-null value types
 * that always hold a value.
 */
using System;
using System.Collections.Generic;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    public interface ICpFactDocumentData
    {
        String Id { get; set; }
        String Note { get; set; }
        /// <summary>
        /// Date is required, while BeginDate and EndDate are nullable.
        /// </summary>
        DateTime Date { get; set; }
        String Number { get; set; }
        DateTime? BeginDate { get; set; }
        DateTime? EndDate { get; set; }

        /// <summary>
        /// ExtBDate, ExtEDate and StopDate each have non-null counterparts further down:
        /// CalcDocExtBDate, CalcDocExtEDate and CalcDocStopDate, plus a ByYear variant of each.
        /// </summary>
        DateTime? ExtBDate { get; set; }
        DateTime? ExtEDate { get; set; }
        DateTime? StopDate { get; set; }

        Boolean IsReCalc { get; set; }

        String OrgId { get; set; }

        DateTime ReportBeginDate { get; set; }
        DateTime ReportEndDate { get; set; }

        DateTime ReportExtBeginDate { get; set; }
        DateTime ReportExtEndDate { get; set; }

        /// <summary>
        /// Dpd and DpdDx are whole-number counts, while Epd and EpdDx below are decimals.
        /// </summary>
        Int32 Dpd { get; set; }
        Int32 DpdDx { get; set; }

        DateTime CalcBeginDate { get; set; }
        DateTime CalcEndDate { get; set; }

        Decimal Epd { get; set; }
        Decimal EpdDx { get; set; }

        DateTime CalcBeginDateByYear { get; set; }
        DateTime CalcEndDateByYear { get; set; }

        DateTime CalcDocExtBDate { get; set; }
        DateTime CalcDocExtBDateByYear { get; set; }
        DateTime CalcDocExtEDate { get; set; }
        DateTime CalcDocExtEDateByYear { get; set; }
        DateTime CalcDocStopDate { get; set; }
        DateTime CalcDocStopDateByYear { get; set; }

        /// <summary>
        /// Each PDV_ or VSV_ value comes in a pair, one for each side; the _q and _year suffixes
        /// give separate counts for each.
        /// </summary>
        int PDV_Dpld { get; set; }
        int VSV_Dpld { get; set; }

        int PDV_Dpld_q { get; set; }
        int VSV_Dpld_q { get; set; }

        int PDV_Dpld_year { get; set; }
        int VSV_Dpld_year { get; set; }

        /// <summary>
        /// One flag for each side, matching the ByYear date and _year count fields.
        /// </summary>
        Boolean IsByYearPDV { get; set; }
        Boolean IsByYearVSV { get; set; }

        decimal PDV_LIMp { get; set; }
        decimal VSV_LIMp { get; set; }
        decimal PDV_Dpl { get; set; }
        decimal VSV_Dpl { get; set; }
        decimal PDV_LIMpf { get; set; }
        decimal VSV_LIMpf { get; set; }
        decimal PDV_LIMfk { get; set; }
        decimal VSV_LIMfk { get; set; }
        decimal PDV_LIMps { get; set; }
        decimal VSV_LIMps { get; set; }
        /// <summary>
        /// The non-prefixed LIMp, Dpl, LIMpf, Dpld, LIMfk and LIMps repeat the names of the PDV_
        /// and VSV_ pairs without a side prefix.
        /// </summary>
        decimal PDdf { get; set; }
        decimal VSdf { get; set; }
        decimal SLdf { get; set; }
        decimal LIMp { get; set; }
        decimal Dpl { get; set; }
        decimal LIMpf { get; set; }
        int Dpld { get; set; }
        decimal LIMfk { get; set; }
        decimal LIMps { get; set; }

        /// <summary>
        /// EmissId and OrgPollutionId are lists of ids; ListRptTechWasteDoc holds RptTechWasteDoc
        /// objects.
        /// </summary>
        List<String> EmissId { get; set; }
        List<String> OrgPollutionId { get; set; }
		List<RptTechWasteDoc> ListRptTechWasteDoc { get; set; }
		
        String CobjectTerrId { get; set; }
        /// <summary>
        /// Связь документа с объектом (разрешения на сброс действуют по ней).
        /// </summary>
        String DocObjId { get; set; }
		/// <summary>
		/// ExtBDateTechWastes and ExtEDateTechWastes are lists of nullable dates, so single entries
		/// may be null.
		/// </summary>
		String TechWasteNote { get; set; }
		List<DateTime?> ExtBDateTechWastes { get; set; }
		List<DateTime?> ExtEDateTechWastes { get; set; }
    }
}
