/*
 * Declares reads and writes for CpTotalOkato rows under a calc payment, and for the advance
 * payment and decrease act rows kept under them. Line numbers come from GetNextLineNumber.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CaltaVia;
using CaltaVia.ApplicationFacade;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
	public interface ICpTotalOkatoLogic
	{
        T GetCpTotalOkato<T>(String cpTotalOkatoId, Func<CpTotalOkatoEntity, T> projectionMethod);
        List<T> GetCpTotalOkatos<T>(Func<IQueryable<CpTotalOkatoEntity>, IQueryable<T>> projectionMethod);
		List<T> GetCpTotalOkatosByCp<T>(String cpId, Func<IQueryable<CpTotalOkatoEntity>, IQueryable<T>> projectionMethod);
		Int16 GetNextLineNumber(String calcPaymentId);
		
		/// <summary>
		/// Returns a two-dimensional decimal array rather than a projection; isDeclaration is the
		/// only option passed with the id.
		/// </summary>
		decimal[,] GetCpSum(String id, bool isDeclaration);
		
		/// <summary>
		/// Returns plain strings, with a byte type argument in the range 0–255.
		/// </summary>
		List<String> GetCobjOktmoByCalc(String id, byte type);
		
        void CreateOrUpdate(ICpTotalOkatoData cpTotalOkatoData);
        void Create(ICpTotalOkatoData cpTotalOkatoData);
        void Update(ICpTotalOkatoData cpTotalOkatoData);
        void Delete(String cpTotalOkatoId);

		/// <summary>
		/// The id passed to GetCpAdvPayments and GetCpDecreaseActs is a single string, and the
		/// matching Delete methods take one row id.
		/// </summary>
		List<T> GetCpAdvPayments<T>(String id, Func<IQueryable<CpAdvPaymentEntity>, IQueryable<T>> projectionMethod);
        void CreateOrUpdateCpAdvPayment(ICpAdvPaymentData data);
        void DeleteCpAdvPayment(String id);

        List<T> GetCpDecreaseActs<T>(String id, Func<IQueryable<CpDecreaseActEntity>, IQueryable<T>> projectionMethod);
        void CreateOrUpdateCpDecreaseAct(ICpDecreaseActData data);
        void DeleteCpDecreaseAct(String id);
	}
}
