/*
 * Holds one row of a pollutant discharge into a water body and loads such rows for a water payment
 * or for an OKATO total. CpWaterFactShared sends a single Row expression to the business layer.
 * That expression flattens fields from the owning water payment, its OKATO total and the
 * calculation payment into each row. GetData fills Data for one water payment ordered by LineNum
 * and swaps in the saved pollutant name for closed calculations. GetDataInJoin returns a plain
 * list for every discharge of an OKATO total. A row is valid once it references an organization
 * pollutant.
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
    /// Сброс загрязняющего вещества в водный объект (строка таблицы раздела и окна факта).
    /// </summary>
    public class CpWaterFactRowModel : ModelBase, ICpWaterFact
    {
        public string Id { get; set; }
        public short LineNum { get; set; }
        public decimal? PDS { get; set; }
        public decimal? VSS { get; set; }
        public decimal? SBG { get; set; }
        public decimal? PDSG { get; set; }
        public decimal? LimG { get; set; }
        public decimal? SVLimG { get; set; }
        public decimal? PDSGCalc { get; set; }
        public decimal? LimGCalc { get; set; }
        public decimal? SVLimGCalc { get; set; }
        public decimal? EuCalc { get; set; }
        public decimal NPlataPDS { get; set; }
        public decimal NPlataVSS { get; set; }
        public decimal? MgFon { get; set; }
        public decimal? CfSp { get; set; }
        public decimal? CfSs { get; set; }
        public decimal CfFb { get; set; }
        public decimal CfPi { get; set; }
        public decimal? SPDS { get; set; }
        public decimal? SLim { get; set; }
        public decimal? SSvLim { get; set; }
        public decimal SWater { get; set; }
        public string CpWaterPaymentId { get; set; }
        public string OrgPolId { get; set; }
        public string CpTotalOkatoId { get; set; }
        public string CalcPaymentId { get; set; }
        public string WaterPollutantName { get; set; }
        public decimal CfEsWt { get; set; }
        public decimal CfPa { get; set; }
        public decimal? CfSr { get; set; }
        /// <summary>
        /// Non-nullable here; the Row mapping turns a missing stored value into 0.
        /// </summary>
        public decimal Eu { get; set; }
        public int Dp { get; set; }
        public List<ICpFactDocumentData> ListDocumentWaterFact { get; set; }
        public decimal? LIMpssPDV { get; set; }
        public decimal? LIMpssVSV { get; set; }
        public decimal NPlataSL { get; set; }
        public decimal SumSL { get; set; }
        /// <summary>
        /// Filled by Row from CpmClose of the owning calculation payment.
        /// </summary>
        public bool IsCloseCalcPayment { get; set; }
        public string OrganizationId { get; set; }
        public string CObjectId { get; set; }
        public int RptPeriod { get; set; }
        public int? WaterPollutantCode { get; set; }
        public byte CalcMode { get; set; }
        /// <summary>
        /// Pollutant name stored with the row; GetData copies it into WaterPollutantName when the
        /// calculation is closed.
        /// </summary>
        public string NoneRFIName { get; set; }

        /// <summary>
        /// The only requirement is a non-empty OrgPolId; an empty string fails the same way as
        /// null.
        /// </summary>
        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            if (!string.IsNullOrEmpty(OrgPolId)) return true;
            // A null propertyName is passed as the empty name, which stands for the whole row. The
            // error is added only if ErrorInfoBuilder.IsNeedToWriteInfo accepts that name against
            // the empty name or "OrgPolId".
            if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "OrgPolId" }, propertyName ?? string.Empty))
                ErrorInfoBuilder.AddInfo(info, new ErrorInfo { ErrorType = ErrorType.Critical, ErrorText = "Загрязняющее вещество - обязательное поле." });
            return false;
        }
    }

    /// <summary>
    /// Сбросы выпуска (ListCpWaterFact) и сбросы всех выпусков итога по ОКАТО (объединенный список).
    /// </summary>
    public class CpWaterFactShared
    {
        public ObservableCollection<CpWaterFactRowModel> Data { get; set; }

        /// <summary>
        /// В закрытом расчете вещество называется так, как записано при закрытии.
        /// </summary>
        public void GetData(string cpWaterPaymentId, bool isCalcPaymentClose)
        {
            // The ordering by LineNum is applied to the entity query before projection through
            // Row.
            var data = TheBusinessLayer.CpWaterFactLogic.GetCpWaterFactsFilter(cpWaterPaymentId, t => t.OrderBy(a => a.LineNum).Select(Row));
            // Overwrites the current reference-book name on the loaded rows before they are
            // wrapped, so a closed calculation shows the name saved at closing.
            if (isCalcPaymentClose) data.ForEach(d => d.WaterPollutantName = d.NoneRFIName);
            // Assigns a new collection, so any holder of the previous Data instance keeps the old
            // rows.
            Data = new ObservableCollection<CpWaterFactRowModel>(data);
        }

        /// <summary>
        /// Unlike GetData, this selector adds no ordering and does not substitute NoneRFIName for
        /// closed calculations.
        /// </summary>
        public List<CpWaterFactRowModel> GetDataInJoin(string cpTotalOkatoId)
        {
            return TheBusinessLayer.CpWaterFactLogic.GetCpWaterFactsFilterOkatoId(cpTotalOkatoId, t => t.Select(Row));
        }

        /// <summary>
        /// An expression tree rather than a delegate, so the business layer's query can use it,
        /// including navigation through CpWaterPayment, CpTotalOkato and CalcPayment. Both loaders
        /// share it, so their rows carry the same fields.
        /// </summary>
        static readonly System.Linq.Expressions.Expression<Func<CaltaVia.CpWaterFactEntity, CpWaterFactRowModel>> Row = a => new CpWaterFactRowModel
        {
            Id = a.Id, LineNum = a.LineNum, PDS = a.PDS, VSS = a.VSS, SBG = a.SBG, PDSG = a.PDSG, LimG = a.LimG, SVLimG = a.SVLimG,
            NPlataPDS = a.NPlataPDS, NPlataVSS = a.NPlataVSS, CfSp = a.CfSp, CfSs = a.CfSs, CfFb = a.CfFb, CfSr = a.CfSr, SPDS = a.SPDS,
            SLim = a.SLim, SSvLim = a.SSvLim, SWater = a.SWater, Eu = a.Eu ?? 0, CalcMode = a.CalcMode, NoneRFIName = a.NoneRFIName,
            CpWaterPaymentId = a.CpWaterPaymentId, OrgPolId = a.OrgPollutantId, WaterPollutantName = a.OrgPollutant.AquaPollution.Name,
            CObjectId = a.CpWaterPayment.CObjectId, CpTotalOkatoId = a.CpWaterPayment.CpTotalOkatoId, MgFon = a.CpWaterPayment.MgFon,
            CfPa = a.CpWaterPayment.CfPa, CfPi = a.CpWaterPayment.CfPi, CfEsWt = a.CpWaterPayment.CfEsWt,
            CalcPaymentId = a.CpWaterPayment.CpTotalOkato.CalcPaymentId, OrganizationId = a.CpWaterPayment.CpTotalOkato.CalcPayment.OrganizationId,
            RptPeriod = a.CpWaterPayment.CpTotalOkato.CalcPayment.RptPeriod, IsCloseCalcPayment = a.CpWaterPayment.CpTotalOkato.CalcPayment.CpmClose
        };
    }
}
