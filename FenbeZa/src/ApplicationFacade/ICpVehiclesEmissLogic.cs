/*
 * Declares reads and writes for vehicles emission rows under a CpTotalOkato row.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CaltaVia;
using CaltaVia.ApplicationFacade;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    public interface ICpVehiclesEmissLogic
    {
        bool IsExist(String cpTotalOkatoId);
        /// <summary>
        /// Selects a single row by cpTotalOkatoId rather than by its own id.
        /// </summary>
        T GetCpVehiclesEmiss<T>(String cpTotalOkatoId, Func<CpVehiclesEmissEntity, T> projectionMethod);
        List<T> GetCpVehiclesEmisses<T>(Func<IQueryable<CpVehiclesEmissEntity>, IQueryable<T>> projectionMethod);
        List<T> GetCpVehiclesEmissesByOkato<T>(String cpTotalOkatoId, Func<IQueryable<CpVehiclesEmissEntity>, IQueryable<T>> projectionMethod);
        void Create(ICpVehiclesEmissData cpData);
        void Update(ICpVehiclesEmissData cpData);
        void Delete(String cpId);
        void CreateOrUpdate(ICpVehiclesEmissData cpData);
        Int16 GetNextLineNum(String cpTotalOkatoId);
        /// <summary>
        /// The id parameter is named for a fact line, yet the projection is over CalcPaymentEntity.
        /// </summary>
        T GetParentCalcPayment<T>(String cpVechiclesEmissFactId, Func<CalcPaymentEntity, T> projectionMethod);
		/// <summary>
		/// Returns a non-null DateTime for the CpTotalOkato row.
		/// </summary>
		DateTime GetCpBegin(String cpTotalOkatoId);
		/// <summary>
		/// Takes the parent emission id rather than a fact object.
		/// </summary>
		void RecalcFacts(String cpVehiclesEmissId);

		void CLLoadCalc(String id);
		void CLLoadFacts(String id);
    }
}
