/*
 * Carries one fact line under an emission row (CpStatObjEmissId), with entered amounts, Calc
 * counterparts and sums. It also carries context from the parent levels: CpTotalOkatoId,
 * CalcPaymentId, CObjectId, RptPeriod and IsCloseCalcPayment. ICpStatObjEmissFactLogic takes it in
 * CreateOrUpdate, Create, Update and RecalcFact.
 */
using System;
using System.Collections.Generic;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    public interface ICpStatObjEmissFactData
    {
        String Id { get; set; }
        Int16 LineNum { get; set; }
        Decimal? PDV { get; set; }
        Decimal? VSV { get; set; }
        Decimal? MOG { get; set; }
        /// <summary>
        /// Rsg1, Rsg2, LimG and Eu each have a Calc twin (Rsg1Calc, Rsg2Calc, LimGCalc, EuCalc);
        /// unlike the others, Eu is non-null.
        /// </summary>
        Decimal? Rsg1 { get; set; }
        Decimal? Rsg2 { get; set; }
        Decimal? LimG { get; set; }
        Decimal Eu { get; set; }
        Decimal? Rsg1Calc { get; set; }
        Decimal? Rsg2Calc { get; set; }
        Decimal? LimGCalc { get; set; }
        Decimal? EuCalc { get; set; }
        Decimal? NPlataPDV { get; set; }
        Decimal? NPlataVSV { get; set; }
        Decimal? CfSp { get; set; }
        /// <summary>
        /// CfFb and SEmiss are non-null decimals, while CfSp and the Sum fields next to them are
        /// nullable.
        /// </summary>
        Decimal CfFb { get; set; }
        Decimal? SumRsg1 { get; set; }
        Decimal? SumRsg2 { get; set; }
        Decimal? SumLimG { get; set; }
        Decimal SEmiss { get; set; }
        String CpStatObjEmissId { get; set; }
        String UnitMeasureId { get; set; }
        String OrgPolId { get; set; }

        int Dp { get; set; }

        /// <summary>
        /// Holds the permit documents for this line; the document links themselves are written
        /// through ICpStatObjEmissFactLogic's Doc methods.
        /// </summary>
        List<ICpFactDocumentData> ListDocumentEmissFact { get; set; }
        
        decimal SumSL { get; set; }
        
        string UnitMeasureName { get; set; }
        
        string CpTotalOkatoId { get; set; }
        string CalcPaymentId { get; set; }
        String AeroPollName { get; set; }
        decimal CfEsEm { get; set; }
        decimal CfPa { get; set; }
        decimal CfUa { get; set; }
        decimal? CfSr { get; set; }
        decimal NPlataSL { get; set; }
        decimal? LIMpssPDV { get; set; }
        decimal? LIMpssVSV { get; set; }
        Int32? AeroPollutantCode { get; set; }
		String CObjectId { get; set; }
		/// <summary>
		/// Flags carried with the fact line; IsChanged and IsCloseCalcPayment are plain bools,
		/// never unset.
		/// </summary>
		bool IsCloseCalcPayment { get; set; }
		
		int RptPeriod { get; set; }
		
		bool IsChanged { get; set; }
		
		/// <summary>
		/// CalcMode is a byte, limited to 0–255.
		/// </summary>
		byte CalcMode { get; set; }
		
		string NoneSPBName { get; set; }
    }
}
