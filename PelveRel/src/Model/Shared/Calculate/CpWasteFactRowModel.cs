/*
 * Carries waste placement fact rows and loads them either for one waste payment section or for
 * every section of an OKATO total. A single projection expression, Row, serves both queries and
 * copies the stored amounts, the coefficients and the names reached through the section, the OKATO
 * total and the calculation. Values it does not map (Eu, the Calc columns, NPlataSVLimit,
 * IsAccumWaste, IsOrgScale, ReadOnlyLimit, Name, WSTypeName, Dp) keep their defaults until other
 * code sets them. Rows are plain auto-properties without change notification; LoadDocuments fills
 * the related limit documents on demand, and IsValid requires only the waste kind.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.XtraEditors.DXErrorProvider;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.Shared.Calculate
{
    /// <summary>
    /// Размещение вида отхода (строка таблицы раздела и окна факта).
    /// </summary>
    public class CpWasteFactRowModel : ModelBase, ICpWasteFact
    {
        public string Id { get; set; }
        public short LineNum { get; set; }
        public string NoneFKKOName { get; set; }
        /// <summary>
        /// Класс опасности; страница задает его по виду отхода организации без отметки об изменении.
        /// </summary>
        public byte? _WSType;
        /// <summary>
        /// The property only wraps the public field and raises nothing, so assigning either one has
        /// the same effect.
        /// </summary>
        public byte? WSType { get { return _WSType; } set { _WSType = value; } }
        public byte? Code { get; set; }
        public decimal? BpAccumWaste { get; set; }
        public decimal? Limit { get; set; }
        public decimal? FRazmLimit { get; set; }
        public decimal? FRazmSVLimit { get; set; }
        public decimal? Razm { get; set; }
        public decimal? RazmLimit { get; set; }
        public decimal? RazmSVLimit { get; set; }
        public decimal Eu { get; set; }
        public decimal? LimitCalc { get; set; }
        public decimal? FRazmLimitCalc { get; set; }
        public decimal? FRazmSVLimitCalc { get; set; }
        public decimal? RazmCalc { get; set; }
        public decimal? RazmLimitCalc { get; set; }
        public decimal? RazmSVLimitCalc { get; set; }
        public decimal? Forming { get; set; }
        public decimal? Arrival { get; set; }
        public decimal? ISPOTX { get; set; }
        public decimal? SOTX { get; set; }
        public decimal? Drpred { get; set; }
        public decimal? DrpredIsp { get; set; }
        public decimal? DrpredOb { get; set; }
        public decimal? DrpredHr { get; set; }
        public decimal? DrpredZah { get; set; }
        public decimal? DrpredRaz { get; set; }
        public decimal? AccumWaste { get; set; }
        public decimal? ACCUMUL_3Y { get; set; }
        public decimal? NPlataLimit { get; set; }
        public decimal? CfSp { get; set; }
        public decimal CfFb { get; set; }
        public decimal CfPa { get; set; }
        public decimal CfWf { get; set; }
        public decimal? TotalLCostLim { get; set; }
        public decimal? TotalLCostSVLim { get; set; }
        public decimal SWaste { get; set; }
        public string CpWastePaymentId { get; set; }
        public string UnitMeasureId { get; set; }
        public string OrgPolId { get; set; }
        public decimal? NPlataSVLimit { get; set; }
        public decimal CfEsWs { get; set; }
        public List<ICpFactDocumentData> ListDocumentWasteFact { get; set; }
        public int Dp { get; set; }
        public bool IsAccumWaste { get; set; }
        public string OrganizationId { get; set; }
        public string CalcPayOrganizationId { get; set; }
        public string CObjectId { get; set; }
        public bool IsCloseCalcPayment { get; set; }
        public string CpTotalOkatoId { get; set; }
        public int FRof { get; set; }
        public string WastePolCode { get; set; }
        public string WSTypeName { get; set; }
        public string Name { get; set; }
        public int RptPeriod { get; set; }
        public bool IsOrgScale { get; set; }
        public bool ReadOnlyLimit { get; set; }
        public string WastePolName { get; set; }
        public string WastePolNameOrgPollution { get; set; }
        public string UnitMeasureName { get; set; }
        public byte? WsDispType { get; set; }
        public decimal? CfWs2016 { get; set; }
        public byte CalcMode { get; set; }
        public string CobjectTerrId { get; set; }
        public decimal? AccumWaste11 { get; set; }
        public decimal? DrpredTko { get; set; }
        public decimal? CfSl { get; set; }

        /// <summary>
        /// Документы, учтенные в факте, с размещением по лимиту каждого (связь факта с документом).
        /// </summary>
        public void LoadDocuments()
        {
            // The id is held in a local so every link comparison in the query uses the same value.
            var factId = Id;
            // For each document, PDdf is RazmLimit from the link row that joins it to this fact; a
            // missing link or a null amount gives 0. VSdf is not set here. The Cast relies on
            // ReportDocumentData implementing ICpFactDocumentData.
            ListDocumentWasteFact = TheBusinessLayer.DocumentCtrlLogic.GetDocumentsByCpWasteFact(factId, q => q.Select(d => new ReportDocumentData
            {
                Id = d.Id, Date = d.Date, Number = d.Number, BeginDate = d.BeginDate, EndDate = d.EndDate, ExtBDate = d.ExtBDate,
                ExtEDate = d.ExtEDate, StopDate = d.StopDate, OrgId = d.OrganizationId, IsReCalc = d.IsReCalc,
                PDdf = d.CpWasteFactDocs.Where(l => l.CpWasteFactId == factId).Select(l => l.RazmLimit).FirstOrDefault() ?? 0
            })).Cast<ICpFactDocumentData>().ToList();
            // Unlike the emission fact, which passes its CObjectId, each document here takes this
            // row's CobjectTerrId, the territory object of the payment section.
            ListDocumentWasteFact.ForEach(d => { d.Note = string.Format("Лимит № {0}, от {1}", d.Number, d.Date.ToShortDateString()); d.CobjectTerrId = CobjectTerrId; });
        }

        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            // A row with an organization waste is valid whatever its amounts; otherwise the entry
            // is written when the builder accepts "OrgPolId" or the empty key.
            if (!string.IsNullOrEmpty(OrgPolId)) return true;
            if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "OrgPolId" }, propertyName ?? string.Empty))
                ErrorInfoBuilder.AddInfo(info, new ErrorInfo { ErrorType = ErrorType.Critical, ErrorText = "Вид отхода - обязательное поле." });
            return false;
        }
    }

    /// <summary>
    /// Виды отходов раздела расчета (ListCpWasteFact) и всех разделов итога по ОКАТО (объединенный список).
    /// </summary>
    public class CpWasteFactShared
    {
        /// <summary>
        /// Null until GetData runs; GetData replaces the collection rather than filling it.
        /// </summary>
        public ObservableCollection<CpWasteFactRowModel> Data { get; set; }

        public void GetData(string cpWastePaymentId)
        {
            // Rows of one section, ordered by LineNum.
            Data = new ObservableCollection<CpWasteFactRowModel>(TheBusinessLayer.CpWasteFactLogic.GetCpWasteFactsFilter(cpWastePaymentId, t => t.OrderBy(a => a.LineNum).Select(Row)));
        }

        public List<CpWasteFactRowModel> GetDataInJoin(string cpTotalOkatoId)
        {
            // All sections of the total in one list ordered only by LineNum, so this code gives
            // rows of different sections with equal line numbers no order relative to each other.
            return TheBusinessLayer.CpWasteFactLogic.GetCpWasteFactsFilterOkatoId(cpTotalOkatoId, t => t.OrderBy(a => a.LineNum).Select(Row));
        }

        /// <summary>
        /// The expression form lets Select run over the query provider. Code comes from WSindType
        /// and the hazard class goes straight into _WSType. OrganizationId is the section's
        /// organization and CalcPayOrganizationId the calculation's. WastePolName and WastePolCode
        /// come from the classifier waste of the organization pollutant, and
        /// WastePolNameOrgPollution from that pollutant's own NoneFKKOName. FRof, CfPa and CfWf are
        /// section values, CfEsWs comes from the OKATO total, and RptPeriod and IsCloseCalcPayment
        /// come from the calculation.
        /// </summary>
        static readonly System.Linq.Expressions.Expression<Func<CaltaVia.CpWasteFactEntity, CpWasteFactRowModel>> Row = a => new CpWasteFactRowModel
        {
            Id = a.Id, LineNum = a.LineNum, NoneFKKOName = a.NoneFKKOName, _WSType = a.WSType, Code = a.WSindType, Limit = a.Limit,
            FRazmLimit = a.FRazmLimit, FRazmSVLimit = a.FRazmSVLimit, Forming = a.Forming, Arrival = a.Arrival, ISPOTX = a.ISPOTX,
            SOTX = a.SOTX, Drpred = a.Drpred, DrpredIsp = a.DrpredIsp, DrpredOb = a.DrpredOb, DrpredHr = a.DrpredHr, DrpredZah = a.DrpredZah,
            DrpredRaz = a.DrpredRaz, DrpredTko = a.DrpredTko, AccumWaste = a.AccumWaste, AccumWaste11 = a.AccumWaste11,
            BpAccumWaste = a.BpAccumWaste, Razm = a.Razm, RazmLimit = a.RazmLimit, RazmSVLimit = a.RazmSVLimit, ACCUMUL_3Y = a.ACCUMUL_3Y,
            NPlataLimit = a.NPlataLimit, CfSp = a.CfSp, CfSl = a.CfSl, CfWs2016 = a.CfWs2016, CfFb = a.CfFb, TotalLCostLim = a.TotalLCostLim,
            TotalLCostSVLim = a.TotalLCostSVLim, SWaste = a.SWaste, WsDispType = a.WsDispType, CalcMode = a.CalcMode,
            CpWastePaymentId = a.CpWastePaymentId, OrgPolId = a.OrgPollutantId, UnitMeasureId = a.UnitMeasureId, UnitMeasureName = a.UnitMeasure.Name,
            WastePolName = a.OrgPollutant.Waste.Name, WastePolCode = a.OrgPollutant.Waste.Code, WastePolNameOrgPollution = a.OrgPollutant.NoneFKKOName,
            CObjectId = a.CpWastePayment.CObjectId, CobjectTerrId = a.CpWastePayment.CObjectTerrId, OrganizationId = a.CpWastePayment.OrganizationId,
            FRof = a.CpWastePayment.FRof, CfPa = a.CpWastePayment.CfPa, CfWf = a.CpWastePayment.CfWf, CpTotalOkatoId = a.CpWastePayment.CpTotalOkatoId,
            CfEsWs = a.CpWastePayment.CpTotalOkato.CfEsWs, CalcPayOrganizationId = a.CpWastePayment.CpTotalOkato.CalcPayment.OrganizationId,
            RptPeriod = a.CpWastePayment.CpTotalOkato.CalcPayment.RptPeriod, IsCloseCalcPayment = a.CpWastePayment.CpTotalOkato.CalcPayment.CpmClose
        };
    }
}
