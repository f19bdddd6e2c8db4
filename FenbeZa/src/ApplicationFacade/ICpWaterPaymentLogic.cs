using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Reads and writes water payment headers and loads related records before a payment is
    /// calculated.
    /// </summary>
    public interface ICpWaterPaymentLogic
    {
        T GetCpWaterPayment<T>(string cpId, Func<CpWaterPaymentEntity, T> projectionMethod);
        List<T> GetCpWaterPayments<T>(Func<IQueryable<CpWaterPaymentEntity>, IQueryable<T>> projectionMethod);
        List<T> GetCpWaterPaymentsByOkato<T>(string cpTotalOkatoId, Func<IQueryable<CpWaterPaymentEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Only a calculation id is checked, so this tells whether that calculation has any water
        /// payment header.
        /// </summary>
        bool IsExist(string cpTotalOkatoId);

        void CreateOrUpdate(ICpWaterPaymentData cpData);

        void Create(ICpWaterPaymentData cpData);

        void Update(ICpWaterPaymentData cpData);

        void Delete(string cpId);

        /// <summary>
        /// Numbering is scoped to one calculation and limited by the short type to 32767 lines.
        /// </summary>
        short GetNextLineNumberInCpWaterPayment(string cpTotalokatoId);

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
