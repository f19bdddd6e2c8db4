/*
 * Declares reads and writes for emission rows, which are listed by CpTotalOkato id or by calc
 * payment id and numbered through GetNextLineNumberInCpStatObjEmiss. The CLLoad methods take an id
 * with a flag, or a list of document data objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CaltaVia;
using CaltaVia.ApplicationFacade;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    public interface ICpStatObjEmissLogic
    {
        T GetCpStatObjEmiss<T>(String cpId, Func<CpStatObjEmissEntity, T> projectionMethod);
        List<T> GetCpStatObjEmisses<T>(Func<IQueryable<CpStatObjEmissEntity>, IQueryable<T>> projectionMethod);
        List<T> GetCpStatObjEmissesByOkato<T>(String cpTotalOkatoId, Func<IQueryable<CpStatObjEmissEntity>, IQueryable<T>> projectionMethod);
		List<T> GetCpStatObjEmissesByCp<T>(String cpId, Func<IQueryable<CpStatObjEmissEntity>, IQueryable<T>> projectionMethod);
		/// <summary>
		/// Takes a bool IsApg, where fact filtering uses the byte ApgEmiss.
		/// </summary>
		bool IsExist(String cpTotalOkatoId, bool IsApg);
        void Create(ICpStatObjEmissData cpData);
        void Update(ICpStatObjEmissData cpData);
        void Delete(String cpId);
        void CreateOrUpdate(ICpStatObjEmissData cpData);
        Int16 GetNextLineNumberInCpStatObjEmiss(String cpTotalOkatoId);
        
        /// <summary>
        /// LoadObj is a separate flag passed with the id.
        /// </summary>
        void CLLoadCalc(String id, bool LoadObj);
        void CLLoadDocs(List<ICpFactDocumentData> docs);
		
    }
}
