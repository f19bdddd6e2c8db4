using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// CreateFromExist returns the id of the new report. AutoCreateFacts returns a bool, so callers
    /// can tell whether any facts were filled.
    /// </summary>
    public interface IRptMSPLogic
    {
        /// <summary>
        /// Список заявок
        /// </summary>        
        List<T> GetRptMSPs<T>(Func<IQueryable<RptMspWasteEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Список заявок организации
        /// </summary>        
        List<T> GetRptMSPByOrg<T>(string orgId, Func<IQueryable<RptMspWasteEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Список заявок организации за год
        /// </summary>        
        List<T> GetRptMSPByOrgYear<T>(string orgId, short year, Func<IQueryable<RptMspWasteEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Получить заявку
        /// </summary>        
        T GetRptMSP<T>(string id, Func<RptMspWasteEntity, T> projectionMethod);

        /// <summary>
        /// Создать или обновить
        /// </summary>
        /// <param name="data">Данные заявки</param>        
        void CreateOrUpdate(IRptMSP data);

        /// <summary>
        /// Создание новой заявки
        /// </summary>        
        void Create(IRptMSP data);

        /// <summary>
        /// Обновление заявки
        /// </summary>        
        void Update(IRptMSP data);

        /// <summary>
        /// Удалить факты передачи по заявкам с РВП
        /// </summary>        
        void DeleteTrFacts(string id);

        /// <summary>
        /// Обновить коды Видов В/О в отчетах организации
        /// </summary>        
        void UpdateOrgPol(string rptId);

        /// <summary>
        /// Создать новый отчет за другой год для юр. лица из существующего(старого)      
        /// </summary>
        /// <param name="SrcId">Код исходного отчета</param>
        /// <param name="Year">Год</param>  
        /// <returns>Код нового отчета</returns>        
        string CreateFromExist(string SrcId, short Year);

        /// <summary>
        /// Заполнить факты автоматически по данным подключения
        /// </summary>
        /// <param name="id">Код заявки</param>
        bool AutoCreateFacts(string id);
    }
}
