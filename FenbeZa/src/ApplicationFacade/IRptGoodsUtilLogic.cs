using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Create and Update take only the base report data. AutoCreateFacts needs only the report id.
    /// </summary>
    public interface IRptGoodsUtilLogic
    {
        /// <summary>
        /// Список отчетов (1.1)
        /// </summary>        
        List<T> GetRptGoodsUtils<T>(Func<IQueryable<RptGoodsUtilEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Список отчетов по организации (1.1)
        /// </summary>
        List<T> GetRptGoodsUtilsByOrg<T>(string orgId, Func<IQueryable<RptGoodsUtilEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Получить заявку
        /// </summary>        
        T GetRptGoodsUtil<T>(string id, Func<RptGoodsUtilEntity, T> projectionMethod);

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

        /// <summary>
        /// Заполнение фактов автоматом
        /// </summary>        
        void AutoCreateFacts(string rptId);
    }
}
