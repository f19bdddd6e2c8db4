using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Create, Update and CreateOrUpdate all take the same data. AutoCreateFacts needs only the
    /// report id, so an implementation must find the source data from that report.
    /// </summary>
    public interface IRptCalcUtilLogic
    {
        /// <summary>
        /// Список отчетов (1.1)
        /// </summary>        
        List<T> GetRptCalcUtils<T>(Func<IQueryable<RptCalcUtilEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Список отчетов по организации (1.1)
        /// </summary>
        List<T> GetRptCalcUtilsByOrg<T>(string orgId, Func<IQueryable<RptCalcUtilEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Получить заявку
        /// </summary>        
        T GetRptCalcUtil<T>(string id, Func<RptCalcUtilEntity, T> projectionMethod);

        /// <summary>
        /// Создать или обновить
        /// </summary>
        /// <param name="data">Данные</param>
        void CreateOrUpdate(IRptCalcUtil data);

        /// <summary>
        /// Создание новой заявки
        /// </summary>        
        void Create(IRptCalcUtil data);

        /// <summary>
        /// Обновление заявки
        /// </summary>        
        void Update(IRptCalcUtil data);

        /// <summary>
        /// Заполнение фактов автоматом
        /// </summary>        
        void AutoCreateFacts(string rptId);
    }
}
