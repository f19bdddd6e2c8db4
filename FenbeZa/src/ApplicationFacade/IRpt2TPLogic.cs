using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;
using CaltaVia.ApplicationFacade;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Operations on 2-TP waste reports. Reads use caller projections, and copies can be created
    /// from existing reports.
    /// </summary>
    public interface IRpt2TPLogic
    {
        /// <summary>
        /// Получение отчета и их фактов
        /// </summary>
        /// <param name="projectionMethod"></param>
        /// <returns></returns>
        List<T> GetRpt2TPs<T>(Func<IQueryable<Rpt2TPWasteEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Возвращает список отчетов 2-ТП (отходы) для определенной организации
        /// </summary>
        /// <typeparam name="T">Тип результата</typeparam>
        /// <param name="orgId">Код организации</param>
        /// <param name="projectionMethod">Метод для построения проекции (проецирование результата)</param>
        List<T> GetRpt2TPByOrg<T>(string orgId, Func<IQueryable<Rpt2TPWasteEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Возвращает отчет 2-ТП (отходы)
        /// </summary>
        /// <typeparam name="T">Тип результата</typeparam>
        /// <param name="id">Код </param>
        /// <param name="projectionMethod">Метод для построения проекции (проецирование результата)</param>
        T GetRpt2TP<T>(string id, Func<Rpt2TPWasteEntity, T> projectionMethod);
        
        /// <summary>
        /// Dispatches to Create or Update for the report.
        /// </summary>
        void CreateOrUpdate(IRpt2TP data);

        /// <summary>
        /// Adds a new report.
        /// </summary>
        void Create(IRpt2TP data);

        /// <summary>
        /// Saves the changes of an existing report.
        /// </summary>
        void Update(IRpt2TP data);

        /// <summary>
        /// Refreshes the organisation pollutant data linked to the report.
        /// </summary>
        void UpdateOrgPol(string rptId);

        /// <summary>
        /// Создает новый отчет на основании существующего
        /// </summary>
        /// <param name="SrcId">Код отчета на основе которого создаем новый</param>
        /// <param name="Year">Код года отчета</param>
        /// <returns>
        /// Код созданного отчета
        /// </returns>
        string CreateFromExist(string SrcId, short Year);

        /// <summary>
        /// Fills a report with facts automatically. The bool tells whether anything was created.
        /// </summary>
        bool AutoCreateFacts(string id);
    }
}
