/*
 * Declares the operations on water fact rows: projected reads by payment id, by okato id or
 * unfiltered, and writes from ICpWaterFact. It also manages the document links of a fact, provides
 * RecalcFact, and supplies the per-pollutant rows that feed a calculation. Each document link
 * carries two amounts, pdsg and limg, which line up with the PDSG and LimG fields of ICpWaterFact.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    public interface ICpWaterFactLogic
    {
        List<T> GetCpWaterFactsFilter<T>(string cpId, Func<IQueryable<CpWaterFactEntity>, IQueryable<T>> projectionMethod);

        List<T> GetCpWaterFacts<T>(Func<IQueryable<CpWaterFactEntity>, IQueryable<T>> projectionMethod);


        List<T> GetCpWaterFactsFilterOkatoId<T>(string okatoId, Func<IQueryable<CpWaterFactEntity>, IQueryable<T>> projectionMethod);

        T GetCpWaterFact<T>(string cpFactId, Func<CpWaterFactEntity, T> projectionMethod);

        void CreateOrUpdate(ICpWaterFact data);

        void Create(ICpWaterFact data);

        void Update(ICpWaterFact data);

        void Delete(string cpFactId);

        /// <summary>
        /// The waste fact version carries one razmlimit amount per link, while each water link
        /// carries both pdsg and limg, so callers must pass both.
        /// </summary>
        void CreateOrUpdateDoc(string cpFactId, string docId, decimal pdsg, decimal limg);
        void AddDoc(string cpFactId, string docId, decimal pdsg, decimal limg);
        void UpdateDoc(string cpFactId, string docId, decimal pdsg, decimal limg);
        bool ExistsDoc(string cpFactId, string docId);
        void DeleteDoc(string cpFactId, string docId);
        /// <summary>
        /// Takes a fact id and a list of document ids rather than a single docId.
        /// </summary>
        void DeleteInvalidDocs(string cpFactId, List<string> DocIdList);

        void DeleteDocs(string cpFactId);

        short GetNextLineNumberInCpWaterFact(string cpId);

        void RecalcFact(ICpWaterFact f);

        /// <summary>
        /// Строки выпуска по веществу для расчета: сохраненные факты или новый факт, если их нет.
        /// </summary>
        List<ICpWaterFact> GetCalcData(string cpWaterPaymentId, string orgPolId);
    }
}
