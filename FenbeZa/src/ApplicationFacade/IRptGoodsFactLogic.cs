using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Фактические значения (Производим/Выпускаем/Ввозим/Реализуем)
    /// </summary>
    public interface IRptGoodsFactData : IRptGoodsFactDataBase
    {
        /// <summary>
        /// These values are nullable, so an unset value differs from an entered zero.
        /// </summary>
        decimal? PackValue { get; set; }
        decimal? RePackValue { get; set; }
        decimal? TotalValue { get; set; }
        decimal? InclExpValue { get; set; }
        string Note { get; set; }
    }
    
    /// <summary>
    /// CalcGoodsPackValue takes nullable totals and returns a plain decimal, so an implementation
    /// must settle how a null input counts.
    /// </summary>
    public interface IRptGoodsFactLogic
    {
        /// <summary>
        /// Список фактов
        /// </summary>
        List<T> GetRptGoodsFacts<T>(string rptGoodsId, Func<IQueryable<RptGoodsFactEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Получить факт
        /// </summary>
        T GetRptGoodsFact<T>(string rptGoodsFactId, Func<RptGoodsFactEntity, T> projectionMethod);
        
        /// <summary>
        /// Создать или обновить
        /// </summary>
        /// <param name="data">Данные</param>                
        void CreateOrUpdate(IRptGoodsFactData data);
        
        /// <summary>
        /// Создать факт
        /// </summary>
        /// <param name="data">Данные</param>
        void Create(IRptGoodsFactData data);

        /// <summary>
        /// Обновить факт
        /// </summary>
        /// <param name="data">Данные</param>
        void Update(IRptGoodsFactData data);

        /// <summary>
        /// Удалить факт
        /// </summary>
        /// <param name="factId">Код факта</param>
        void Delete(string factId);

        /// <summary>
        /// Рассчитывает фактические объёмы готовой продукции
        /// </summary>        
        decimal CalcGoodsPackValue(decimal? TotalValue, decimal? InclExpValue);
    }
}
