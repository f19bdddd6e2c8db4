/*
 * Carries stationary-source emission fact rows and loads them either for one calculation section
 * or for all sections of an OKATO total. Row is a single projection expression shared by both
 * queries, so a column added to the row model is filled on load only if it is mapped there. Values
 * it does not map (Eu, the Calc values, NPlataSL, the LIMpss limits, AeroPollutantCode, Dp, SumSL)
 * keep their defaults. Rows are plain auto-properties without change notification; LoadDocuments
 * fills the document list on demand, and IsValid requires only the pollutant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraEditors.DXErrorProvider;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.Shared.Calculate
{
    /// <summary>
    /// Выброс загрязняющего вещества стационарным объектом (строка таблицы раздела и окна факта).
    /// </summary>
    public class CpStatObjEmissFactRowModel : ModelBase, ICpStatObjEmissFactData
    {
        public string Id { get; set; }
        public short LineNum { get; set; }
        public decimal? PDV { get; set; }
        public decimal? VSV { get; set; }
        public decimal? MOG { get; set; }
        public decimal? Rsg1 { get; set; }
        public decimal? Rsg2 { get; set; }
        public decimal? LimG { get; set; }
        public decimal Eu { get; set; }
        public decimal? Rsg1Calc { get; set; }
        public decimal? Rsg2Calc { get; set; }
        public decimal? LimGCalc { get; set; }
        public decimal? EuCalc { get; set; }
        public decimal? NPlataPDV { get; set; }
        public decimal? NPlataVSV { get; set; }
        public decimal? CfSp { get; set; }
        public decimal CfFb { get; set; }
        public decimal? SumRsg1 { get; set; }
        public decimal? SumRsg2 { get; set; }
        public decimal? SumLimG { get; set; }
        public decimal SEmiss { get; set; }
        public string CpStatObjEmissId { get; set; }
        public string UnitMeasureId { get; set; }
        public string OrgPolId { get; set; }
        public int Dp { get; set; }
        public List<ICpFactDocumentData> ListDocumentEmissFact { get; set; }
        public decimal SumSL { get; set; }
        public string UnitMeasureName { get; set; }
        public string CpTotalOkatoId { get; set; }
        public string CalcPaymentId { get; set; }
        public string AeroPollName { get; set; }
        public decimal CfEsEm { get; set; }
        public decimal CfPa { get; set; }
        public decimal CfUa { get; set; }
        public decimal? CfSr { get; set; }
        public decimal NPlataSL { get; set; }
        public decimal? LIMpssPDV { get; set; }
        public decimal? LIMpssVSV { get; set; }
        public int? AeroPollutantCode { get; set; }
        public string CObjectId { get; set; }
        public bool IsCloseCalcPayment { get; set; }
        public int RptPeriod { get; set; }
        public bool IsChanged { get; set; }
        public byte CalcMode { get; set; }
        public string NoneSPBName { get; set; }

        /// <summary>
        /// Документы, учтенные в факте, с принятыми по ним выбросами (связь факта с документом).
        /// </summary>
        public void LoadDocuments()
        {
            // The id is copied into a local so every link comparison in the query uses the same
            // fixed value.
            var factId = Id;
            // For each document, PDdf and VSdf are Rsg1 and Rsg2 of the link row that joins that
            // document to this fact; with no such link, or a null amount, the value becomes 0. The
            // Cast relies on ReportDocumentData implementing ICpFactDocumentData.
            ListDocumentEmissFact = TheBusinessLayer.DocumentCtrlLogic.GetDocumentsByCpStatObjEmissFact(factId, q => q.Select(d => new ReportDocumentData
            {
                Id = d.Id, Date = d.Date, Number = d.Number, BeginDate = d.BeginDate, EndDate = d.EndDate, ExtBDate = d.ExtBDate,
                ExtEDate = d.ExtEDate, StopDate = d.StopDate, OrgId = d.OrganizationId, IsReCalc = d.IsReCalc,
                PDdf = d.CpStatObjEmissFactDocs.Where(l => l.CpStatObjEmissFactId == factId).Select(l => l.Rsg1).FirstOrDefault() ?? 0,
                VSdf = d.CpStatObjEmissFactDocs.Where(l => l.CpStatObjEmissFactId == factId).Select(l => l.Rsg2).FirstOrDefault() ?? 0
            })).Cast<ICpFactDocumentData>().ToList();
            // Note shows the number and the date in the current culture's short date form; each
            // document takes this row's CObjectId as its CobjectTerrId.
            ListDocumentEmissFact.ForEach(d => { d.Note = string.Format("Разрешение № {0}, от {1}", d.Number, d.Date.ToShortDateString()); d.CobjectTerrId = CObjectId; });
        }

        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            // A row with an organization pollutant is valid whatever its amounts; otherwise the
            // entry is written when the builder accepts "OrgPolId" or the empty key.
            if (!string.IsNullOrEmpty(OrgPolId)) return true;
            if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "OrgPolId" }, propertyName ?? string.Empty))
                ErrorInfoBuilder.AddInfo(info, new ErrorInfo { ErrorType = ErrorType.Critical, ErrorText = "Загрязняющее вещество - обязательное поле." });
            return false;
        }
    }

    /// <summary>
    /// Выбросы раздела расчета (ListCpStatObjEmissFact) и выбросы всех разделов итога по ОКАТО (объединенный список).
    /// </summary>
    public class CpStatObjEmissFactShared
    {
        /// <summary>
        /// Null until GetData runs; GetData replaces the collection rather than filling it.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<CpStatObjEmissFactRowModel> Data { get; set; }

        public void GetData(string cpStatObjEmissId)
        {
            // Rows of one section, ordered by LineNum.
            Data = new System.Collections.ObjectModel.ObservableCollection<CpStatObjEmissFactRowModel>(
                TheBusinessLayer.CpStatObjEmissFactLogic.GetCpStatObjEmissFactsFilter(cpStatObjEmissId, t => t.OrderBy(a => a.LineNum).Select(Row)));
        }

        public List<CpStatObjEmissFactRowModel> GetDataInJoin(string cpTotalOkatoId, byte apgEmiss)
        {
            // Rows for all sections of the total, also filtered by apgEmiss; no order is applied
            // here.
            return TheBusinessLayer.CpStatObjEmissFactLogic.GetCpStatObjEmissFactsFilterOkatoId(cpTotalOkatoId, apgEmiss, t => t.Select(Row));
        }

        /// <summary>
        /// As an expression rather than a delegate, the projection goes to Select over the query
        /// provider together with the filter. RptPeriod and IsCloseCalcPayment come from the
        /// calculation that owns the section's OKATO total, while CfPa and CfUa come from the
        /// section itself.
        /// </summary>
        static readonly System.Linq.Expressions.Expression<Func<CaltaVia.CpStatObjEmissFactEntity, CpStatObjEmissFactRowModel>> Row = a => new CpStatObjEmissFactRowModel
        {
            Id = a.Id, LineNum = a.LineNum, PDV = a.PDV, VSV = a.VSV, MOG = a.MOG, Rsg1 = a.Rsg1, Rsg2 = a.Rsg2, LimG = a.LimG,
            NPlataPDV = a.NPlataPDV, NPlataVSV = a.NPlataVSV, CfSp = a.CfSp, CfFb = a.CfFb, CfSr = a.CfSr, SumRsg1 = a.SumRsg1,
            SumRsg2 = a.SumRsg2, SumLimG = a.SumLimG, SEmiss = a.SEmiss, NoneSPBName = a.NoneSPBName, CalcMode = a.CalcMode,
            CpStatObjEmissId = a.CpStatObjEmissId, OrgPolId = a.OrgPollutantId, UnitMeasureId = a.UnitMeasureId,
            UnitMeasureName = a.UnitMeasure.Name, AeroPollName = a.OrgPollutant.AeroPollution.Name,
            CObjectId = a.CpStatObjEmiss.CObjectId, CpTotalOkatoId = a.CpStatObjEmiss.CpTotalOkatoId,
            CalcPaymentId = a.CpStatObjEmiss.CpTotalOkato.CalcPaymentId, CfEsEm = a.CpStatObjEmiss.CpTotalOkato.CfEsEm,
            CfPa = a.CpStatObjEmiss.CfPa, CfUa = a.CpStatObjEmiss.CfUa, RptPeriod = a.CpStatObjEmiss.CpTotalOkato.CalcPayment.RptPeriod,
            IsCloseCalcPayment = a.CpStatObjEmiss.CpTotalOkato.CalcPayment.CpmClose
        };
    }
}
