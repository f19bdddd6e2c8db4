using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Create and Update take the base report data only, with no goods-specific fields.
    /// </summary>
    public interface IRptGoodsLogic
    {
        /// <summary>
        /// Список отчетов
        /// </summary>        
        List<T> GetRptGoods<T>(Func<IQueryable<RptGoodsEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Список отчетов по организации
        /// </summary>        
        List<T> GetRptGoodsByOrg<T>(string orgId, Func<IQueryable<RptGoodsEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Получить заявку
        /// </summary>        
        T GetRptGoods<T>(string id, Func<RptGoodsEntity, T> projectionMethod);

        /// <summary>
        /// Создать или обновить
        /// </summary>
        /// <param name="data">Данные</param>        
        void CreateOrUpdate(IRptBase data);

        /// <summary>
        /// Создание новой заявки
        /// </summary>        
        void Create(IRptBase data);

        /// <summary>
        /// Обновление заявки
        /// </summary>        
        void Update(IRptBase data);
    }
}
