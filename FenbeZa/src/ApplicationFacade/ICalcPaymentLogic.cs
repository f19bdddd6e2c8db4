/*
 * Declares reads and writes for calc payments and three child row sets kept under a payment id:
 * sum corrects, APG factors and APG expenses. List reads take a projection delegate over
 * IQueryable so the caller shapes the query. The header is written through ICalcPaymentData, and
 * the child rows through their own data interfaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CaltaVia.ApplicationFacade;
using CaltaVia;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    public interface ICalcPaymentLogic
    {
        List<T> GetCalcPayments<T>(Func<IQueryable<CalcPaymentEntity>, IQueryable<T>> projectionMethod);
        T GetCalcPayment<T>(String cpId, Func<CalcPaymentEntity, T> projectionMethod);
        void CreateOrUpdate(ICalcPaymentData calcPaymentData);
        void Create(ICalcPaymentData calcPaymentData);
        void Update(ICalcPaymentData calcPaymentData);
        void Delete(String calcPaymentId);
		List<T> GetCpSumCorrects<T>(String id, Func<IQueryable<CpSumCorrectEntity>, IQueryable<T>> projectionMethod);
        void CreateOrUpdateCpSumCorrect(ICpSumCorrectData data);
        void DeleteCpSumCorrect(String Id);

        List<T> GetFactors<T>(String id, Func<IQueryable<CpApgFactorEntity>, IQueryable<T>> projectionMethod);
        /// <summary>
        /// Narrows the factors by both a calc payment id and an object id, where GetFactors takes a
        /// single id.
        /// </summary>
        List<T> GetFactorsForAPG<T>(String cpId, String objId, Func<IQueryable<CpApgFactorEntity>, IQueryable<T>> projectionMethod);
        void CreateOrUpdateFactor(IApgFactorData data);
        void DeleteFactor(String Id);

        List<T> GetExpenses<T>(String id, Func<IQueryable<CpApgExpenseEntity>, IQueryable<T>> projectionMethod);
        void CreateOrUpdateExpense(IApgExpenseData data);
        void DeleteExpense(String Id);

        /// <summary>
        /// This method and the three after it take the id of a CpTotalOkato row rather than a calc
        /// payment id.
        /// </summary>
        bool IsCalcPaymentClose(String cpTotalOkatoId);
        int GetRptPeriodIdByTotalOkatoId(String cpTotalOkatoId);
        bool IsOrgScale(String cpTotalOkatoId);
        T GetRptPeriodIsClose<T>(String cpTotalOkatoId, Func<CalcPaymentEntity, T> projectionMethod);
        /// <summary>
        /// Takes the whole ICalcPaymentData rather than an id.
        /// </summary>
        void RecalcApg(ICalcPaymentData cp);
    }
}
