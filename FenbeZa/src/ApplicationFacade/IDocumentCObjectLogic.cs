/*
 * Declares reads and writes for links between a document and an object: a projected query over
 * DocObjEntity, a string list lookup by document id, and create, update, create-or-update and
 * delete from IDocumentCObjectData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;
using System.Linq.Expressions;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    public interface IDocumentCObjectLogic
    {

        List<T> GetDocObjs<T>(Func<IQueryable<DocObjEntity>, IQueryable<T>> projectionMethod);

        List<string> GetDocObj(string docId);

        void Create(IDocumentCObjectData orgData);

        void Update(IDocumentCObjectData docCobjData);

        void CreateOrUpdate(IDocumentCObjectData docCobjData);
        /// <summary>
        /// These two variants take the same IDocumentCObjectData as CreateOrUpdate.
        /// </summary>
        void CreateOrUpdateWithEmissPollutant(IDocumentCObjectData docCobjData);
        void CreateOrUpdateWithWastePollutant(IDocumentCObjectData docCobjData);
 
        void Delete(string docObjId);
    }
}
