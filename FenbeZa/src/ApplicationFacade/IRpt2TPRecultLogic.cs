using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;
using CaltaVia.ApplicationFacade;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Operations on 2-TP reclamation reports.
    /// </summary>
    public interface IRpt2TPRecultLogic
    {
        /// <summary>
        /// Получение отчета о рекультивации
        /// </summary>
        /// <param name="projectionMethod"></param>
        /// <returns></returns>
        List<T> GetRpt2TPRecults<T>(Func<IQueryable<Rpt2TPRecultEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Возвращает список отчетов 2-ТП (рекультивация) для определенной организации
        /// </summary>
        /// <typeparam name="T">Тип результата</typeparam>
        /// <param name="orgId">Код организации</param>
        /// <param name="projectionMethod">Метод для построения проекции (проецирование результата)</param>
        List<T> GetRpt2TPRecultByOrg<T>(string orgId, Func<IQueryable<Rpt2TPRecultEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Возвращает отчет 2-ТП (рекультивация)
        /// </summary>
        /// <typeparam name="T">Тип результата</typeparam>
        /// <param name="id">Код </param>
        /// <param name="projectionMethod">Метод для построения проекции (проецирование результата)</param>
        T GetRpt2TPRecult<T>(string id, Func<Rpt2TPRecultEntity, T> projectionMethod);
        
        /// <summary>
        /// Chooses between Create and Update for the report.
        /// </summary>
        void CreateOrUpdate(IRpt2TPRecultData data);

        /// <summary>
        /// Adds a new reclamation report.
        /// </summary>
        void Create(IRpt2TPRecultData data);

        /// <summary>
        /// Saves the changes of an existing reclamation report.
        /// </summary>
        void Update(IRpt2TPRecultData data);

        /// <summary>
        /// Создает новый отчет 2-ТП (рекультивация) на основании существующего
        /// </summary>
        /// <param name="SrcId">Код отчета на основе которого создаем новый</param>
        /// <param name="Year">Код года отчета</param>
        /// <returns>
        /// Код созданного отчета
        /// </returns>
        string CreateFromExist(string SrcId, short Year);

        /// <summary>
        /// Total land used, built from its three parts. Nullable inputs give a non-nullable result.
        /// </summary>
        decimal CalcUsedTotal(decimal? UsedRecult, decimal? UsedImprove, decimal? UsedOther);
        /// <summary>
        /// End-of-period storage from the opening storage, the removed volume and the total used.
        /// </summary>
        decimal CalcStoredEnd(decimal? StoredBegin, decimal? RemovedV, decimal? UsedTotal);
    }
}
