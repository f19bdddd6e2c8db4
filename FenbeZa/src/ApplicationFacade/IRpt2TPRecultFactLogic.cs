using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;
using CaltaVia.ApplicationFacade;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Reads, writes and deletes the fact rows of a 2-TP recultivation report, and calculates three
    /// derived fields of IRpt2TPRecultFactData.
    /// </summary>
    public interface IRpt2TPRecultFactLogic
    {
        /// <summary>
        /// Получение факта рекультивации
        /// </summary>
        /// <param name="projectionMethod"></param>
        /// <returns></returns>
        List<T> GetRpt2TPRecultFacts<T>(string rpt2TPRecultId, Func<IQueryable<Rpt2TPRecultFactEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Returns one fact, found by its own Id rather than by its report's Id.
        /// </summary>
        T GetRpt2TPRecultFact<T>(string rpt2TPRecultFactId, Func<Rpt2TPRecultFactEntity, T> projectionMethod);
        
        /// <summary>
        /// Create and Update are exposed separately as well.
        /// </summary>
        void CreateOrUpdate(IRpt2TPRecultFactData factData);

        void Create(IRpt2TPRecultFactData factData);

        void Update(IRpt2TPRecultFactData factData);

        /// <summary>
        /// Удаление факта рекультивации
        /// </summary>
        /// <param name="factId"></param>
        void Delete(string factId);

        /// <summary>
        /// The parameters are the four breakdown fields of IRpt2TPRecultFactData, and the
        /// non-nullable result fits its All field.
        /// </summary>
        decimal CalcAll(decimal? Arable, decimal? Agricult, decimal? Forest, decimal? Waters);
        /// <summary>
        /// All is an input here and in CalcProcessingEnd, so callers should calculate All first, or
        /// these two results will use a stale total.
        /// </summary>
        decimal CalcDisturbEndAll(decimal? DisturbBeginAll, decimal? DisturbAll, decimal? All);
        /// <summary>
        /// The result fits ProcessingEnd, and it is built from ProcessingBegin, WorkedDisturb and
        /// All.
        /// </summary>
        decimal CalcProcessingEnd(decimal? ProcessingBegin, decimal? WorkedDisturb, decimal? All);
    }
}
