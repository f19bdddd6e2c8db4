using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Данные факта РВС для УОПЭО (1.4)
    /// </summary>
    public interface IRptCalcUtilFactData: IRptGoodsFactDataBase
    {        
        /// <summary>
        /// This extends the shared goods fact fields with the recycler link and the computed masses
        /// and fee.
        /// </summary>
        string UtilId { get; set; }
        string RecId { get; set; }
        /// <summary>
        /// This can hold the result of CalcGoodsUtilValue. It is nullable, so an unset value
        /// differs from zero.
        /// </summary>
        decimal? GoodsUtilValue { get; set; }
        decimal? WasteUtilValue { get; set; }
        decimal? WasteNNUtilValue { get; set; }
        /// <summary>
        /// This can hold the result of CalcSumEco, which takes the rate, the mass and the unit of
        /// measure.
        /// </summary>
        decimal? SumEco { get; set; }
    }

    /// <summary>
    /// The calculation methods take nullable inputs but return a plain decimal. Each implementation
    /// must therefore decide how a missing value counts. CalcSumEco takes the unit of measure, so
    /// the same mass can yield a different fee depending on its unit.
    /// </summary>
    public interface IRptCalcUtilFactLogic
    {
        /// <summary>
        /// Список фактов
        /// </summary>
        List<T> GetRptCalcUtilFacts<T>(string rptGoodsUtilId, Func<IQueryable<RptCalcUtilFactEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Получить факт
        /// </summary>
        T GetRptCalcUtilFact<T>(string rptGoodsUtilFactId, Func<RptCalcUtilFactEntity, T> projectionMethod);
                
        /// <summary>
        /// Получить утилизатор по коду ОКПД
        /// </summary>
        T GetUtil<T>(string OkpdId, short Year, Func<UtilEntity, T> projectionMethod);
                
        /// <summary>
        /// Создать или обновить
        /// </summary>
        /// <param name="data">Данные</param>
        void CreateOrUpdate(IRptCalcUtilFactData data);

        /// <summary>
        /// Создать факт
        /// </summary>
        /// <param name="data">Данные</param>
        void Create(IRptCalcUtilFactData data);

        /// <summary>
        /// Обновить факт
        /// </summary>
        /// <param name="data">Данные</param>
        void Update(IRptCalcUtilFactData data);                

        /// <summary>
        /// Удалить факт
        /// </summary>
        /// <param name="factId">Код факта</param>
        void Delete(string factId);

        /// <summary>
        /// Рассчитывает оценочную массу
        /// </summary>        
        decimal CalcGoodsUtilValue(decimal? GoodsValue, decimal Ratio);

        /// <summary>
        /// Рассчитывает сумму экологического сбора
        /// </summary>        
        decimal CalcSumEco(decimal Rate, decimal? WasteNNUtilValue, string UnitMeasureId);
    }
}
