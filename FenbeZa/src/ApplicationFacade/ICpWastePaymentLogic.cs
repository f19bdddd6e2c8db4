/*
 * Declares the operations on waste payment records. Single reads project one CpWastePaymentEntity,
 * and list reads take a projection over IQueryable, so the caller's filtering and selection stay
 * inside the query the implementation runs. Writes create, update or delete from
 * ICpWastePaymentData. Line numbers are handed out per okato total, and related objects and
 * documents can be loaded before a payment calculation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    public interface ICpWastePaymentLogic
    {
       
        T GetCpWastePayment<T>(string cpId, Func<CpWastePaymentEntity, T> projectionMethod);
        
        List<T> GetCpWastePayments<T>(Func<IQueryable<CpWastePaymentEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Besides cpTotalOkatoId, the byte type argument narrows the records read.
        /// </summary>
        List<T> GetCpWastePaymentsByOkato<T>(string cpTotalOkatoId, byte type, Func<IQueryable<CpWastePaymentEntity>, IQueryable<T>> projectionMethod);

        List<T> GetDocs<T>(string id, Func<IQueryable<DocEntity>, IQueryable<T>> projectionMethod);
  
        void UpdateLics(string id, short year, byte period);

        bool IsExist(string cpTotalOkatoId);

        void CreateOrUpdate(ICpWastePaymentData cpData);

        void Create(ICpWastePaymentData cpData);

        void Update(ICpWastePaymentData cpData);

        void Delete(string cpId);

        /// <summary>
        /// Returns a short, matching ICpWastePaymentData.LineNum, and is scoped by cpTotalOkatoId.
        /// </summary>
        short GetNextLineNumberInCpWastePayment(string cpTotalOkatoId);

        string GetLocAddress(string wastePaymentId);

        /// <summary>
        /// Загрузка связанных объектов УЛ для расчета платы
        /// </summary>
        /// <param name="id">ид расчета платежа</param>
        /// <param name="loadObj">грузить ли CObjectCtrl (OrgAtt)</param>
        void CLLoadCalc(string id, bool loadObj);

        /// <summary>
        /// Загрузка документов для расчета платы
        /// </summary>
        void CLLoadDocs(List<ICpFactDocumentData> docs);
        
    }
}
