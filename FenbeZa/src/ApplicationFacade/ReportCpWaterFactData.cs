/*
 * Holds one water fact line of a payment calculation as a plain data object implementing
 * ICpWaterFact, with no logic. Callers fill and read the properties, and related rows are linked
 * by string ids such as CpWaterPaymentId, CalcPaymentId and CpTotalOkatoId.
 */
using System;
using System.Collections.Generic;
using FenbeZa.BusinessLayer.BusinessLogic;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    public class ReportCpWaterFactData : ICpWaterFact
    {
        #region Реализации свойств по шаблону
        public String Id { get; set; }

        public Int16 LineNum { get; set; }

        /// <summary>
        /// The nullable decimals here can be left unset and stay null. The non-nullable ones, such
        /// as NPlataPDS, CfFb and SWater, read as 0 when unset.
        /// </summary>
        public Decimal? PDS { get; set; }

        public Decimal? VSS { get; set; }

        public Decimal? SBG { get; set; }

        public Decimal? PDSG { get; set; }

        public Decimal? LimG { get; set; }

        public Decimal? SVLimG { get; set; }

        public Decimal NPlataPDS { get; set; }

        public Decimal NPlataVSS { get; set; }

        public Decimal? MgFon { get; set; }

        public Decimal? CfSp { get; set; }

        public Decimal? CfSs { get; set; }

        public Decimal CfFb { get; set; }

        public Decimal CfPi { get; set; }

        public Decimal? SPDS { get; set; }

        public Decimal? SLim { get; set; }

        public Decimal? SSvLim { get; set; }

        public Decimal SWater { get; set; }

        public String CpWaterPaymentId { get; set; }

        public string OrgPolId { get; set; }

        public String CpTotalOkatoId { get; set; }

        public String CalcPaymentId { get; set; }

        public String WaterPollutantName { get; set; }

        public Decimal CfEsWt { get; set; }

        public Decimal CfPa { get; set; }

        public Decimal? CfSr { get; set; }

        public Decimal Eu { get; set; }

        public Int32 Dp { get; set; }

        /// <summary>
        /// The list is null until a caller assigns one; nothing in this class creates it.
        /// </summary>
        public List<ICpFactDocumentData> ListDocumentWaterFact { get; set; }

        public Decimal? LIMpssPDV { get; set; }

        public Decimal? LIMpssVSV { get; set; }

        public Decimal NPlataSL { get; set; }

        public Decimal SumSL { get; set; }

        public Boolean IsCloseCalcPayment { get; set; }

        /// <summary>
        /// Организация
        /// </summary>
        public string OrganizationId { get; set; }

        /// <summary>
        /// Ссылка на объект
        /// </summary>
        public string CObjectId { get; set; }

        public Int32 RptPeriod { get; set; }

        public Int32? WaterPollutantCode { get; set; }

        /// <summary>
        /// PDSGCalc, LimGCalc, SVLimGCalc and EuCalc are separate slots next to PDSG, LimG, SVLimG
        /// and Eu, and this class does not keep them in step.
        /// </summary>
        public Decimal? PDSGCalc { get; set; }

        public Decimal? LimGCalc { get; set; }

        public Decimal? SVLimGCalc { get; set; }

        public Decimal? EuCalc { get; set; }

        /// <summary>
        /// CalcMode is a byte, so it takes values from 0 to 255 and reads 0 when unset.
        /// </summary>
        public Byte CalcMode { get; set; }

        public String NoneRFIName { get; set; }

        public String PolNameOrgPollution { get; set; }
        #endregion

    }
}
