using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;
using CaltaVia.ApplicationFacade;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Reads, writes and deletes the fact rows of a 2-TP waste report, and offers calculators for
    /// derived totals.
    /// </summary>
    public interface IRpt2TPFactLogic
    {
        /// <summary>
        /// The caller's projection runs over the facts of one report, selected by rpt2TPId.
        /// </summary>
        List<T> GetRpt2TPFacts<T>(string rpt2TPId, Func<IQueryable<Rpt2TPWasteFactEntity>, IQueryable<T>> projectionMethod);

        T GetRpt2TPFact<T>(string rpt2TPFactId, Func<Rpt2TPWasteFactEntity, T> projectionMethod);
        
        /// <summary>
        /// Create and Update are also exposed separately, for callers that already know whether the
        /// fact exists.
        /// </summary>
        void CreateOrUpdate(IRpt2TPFactData factData);

        void Create(IRpt2TPFactData factData);

        void Update(IRpt2TPFactData factData);

        /// <summary>
        /// Удаление 
        /// </summary>
        /// <param name="factId"></param>
        void Delete(string factId);

        /// <summary>
        /// Очищает поля новой версии формы который не сохраняются в старую
        /// </summary>
        /// <param name="rptId">id отчета</param>
        void Clear2017Fields(string rptId);

        /// <summary>
        /// Each calculator takes nullable inputs but returns a non-nullable decimal, so every
        /// implementation must decide how a missing input counts.
        /// </summary>
        decimal CalcISPOTX(decimal? ISPOTXRecicl, decimal? ISPOTXProc);
        decimal CalcTransf(decimal? TrProc, decimal? TrISPOTX, decimal? TrSOTX, decimal? TrStor, decimal? TrDisp);
        decimal CalcRazm(decimal? RazmStor, decimal? RazmDisp);
        /// <summary>
        /// Unlike the other three calculators, this one takes a whole fact record rather than
        /// separate values.
        /// </summary>
        decimal CalcAccumWaste(IRpt2TPFactData f);
    }
}
