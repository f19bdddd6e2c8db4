/*
 * Declares reads and writes for fact lines and for the documents linked to each line. Document
 * links are keyed by the pair cpFactId and docId. Line numbers come from
 * GetNextLineNumberInCpStatObjEmissFacts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CaltaVia.ApplicationFacade;
using CaltaVia;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    public interface ICpStatObjEmissFactLogic
    {
        List<T> GetCpStatObjEmissFactsFilter<T>(String cpEmissId, Func<IQueryable<CpStatObjEmissFactEntity>, IQueryable<T>> projectionMethod);
		List<T> GetCpStatObjEmissFacts<T>(Func<IQueryable<CpStatObjEmissFactEntity>, IQueryable<T>> projectionMethod);
		List<T> GetCpStatObjEmissFactsFilterOkatoId<T>(String cpOkatoId, Byte ApgEmiss, Func<IQueryable<CpStatObjEmissFactEntity>, IQueryable<T>> projectionMethod);
        T GetCpStatObjEmissFact<T>(String cpEmissFactId, Func<CpStatObjEmissFactEntity, T> projectionMethod);
        void CreateOrUpdate(ICpStatObjEmissFactData data);

        void Create(ICpStatObjEmissFactData data);
        void Update(ICpStatObjEmissFactData data);
        void Delete(String cpFactId);
		
		/// <summary>
		/// Each link carries non-null rsg1 and rsg2 amounts; AddDoc and UpdateDoc take the same
		/// arguments, and ExistsDoc tests the same key.
		/// </summary>
		void CreateOrUpdateDoc(String cpFactId, String docId, Decimal rsg1, Decimal rsg2);
		void AddDoc(String cpFactId, String docId, Decimal rsg1, Decimal rsg2);
		void UpdateDoc(String cpFactId, String docId, Decimal rsg1, Decimal rsg2);
		bool ExistsDoc(String cpFactId, String docId);
		void DeleteDoc(String cpFactId, String docId);
		/// <summary>
		/// Takes a list of doc ids for one fact line; DeleteDocs takes only the fact id.
		/// </summary>
		void DeleteInvalidDocs(String cpFactId, List<String> DocIdList);
		void DeleteDocs(String cpFactId);

        /// <summary>
        /// Returns Int16, matching the LineNum type on ICpStatObjEmissFactData.
        /// </summary>
        Int16 GetNextLineNumberInCpStatObjEmissFacts(String cpId);
        void RecalcFact(ICpStatObjEmissFactData f);

    }
}
