/*
 * Declares reads and writes for vehicles fact lines, listed by parent emission id or by okato id,
 * with line numbers from GetNextLineNum.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CaltaVia;
using CaltaVia.ApplicationFacade;

using System.Data.Entity;


namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    public interface ICpVehiclesEmissFactLogic
    {
        List<T> GetCpVehiclesEmissFacts<T>(String CpVehiclesEmissId, Func<IQueryable<CpVehiclesEmissFactEntity>, IQueryable<T>> projectionMethod);
        List<T> GetCpVehiclesEmissFactsByOkato<T>(String okatoId, Func<IQueryable<CpVehiclesEmissFactEntity>, IQueryable<T>> projectionMethod);
        void Create(ICpVehiclesEmissFactData cpFactData);
        void Update(ICpVehiclesEmissFactData cpFactData);
        void Delete(String cpFactId);
        void CreateOrUpdate(ICpVehiclesEmissFactData cpFactData);
        Int16 GetNextLineNum(String cpVehiclesEmissId);
        /// <summary>
        /// Looks up a unit measure by FuelId and projects the single UnitMeasureEntity.
        /// </summary>
        T GetUnitMeasure<T>(String FuelId, Func<UnitMeasureEntity, T> projectionMethod);
		
		/// <summary>
		/// Returns nothing, so any result must be written back into cpFactData.
		/// </summary>
		void CalcSVEmiss(ICpVehiclesEmissFactData cpFactData);
    }
}
