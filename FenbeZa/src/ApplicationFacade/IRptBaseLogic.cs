using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// These are operations shared by all report kinds. The projections take the entity, so callers
    /// shape the result without getting the query. FillBaseFields takes the entity by ref, so an
    /// implementation may hand back a different instance than the one passed in. GetUtil has
    /// overloads keyed by act and by group, and group 0 means the group is not specified.
    /// </summary>
    public interface IRptBaseLogic
    {
        /// <summary>
        /// Получить данные Резерва
        /// </summary>
        T GetRpt<T>(string rptId, Func<BaseRptEntity, T> projectionMethod);

        /// <summary>
        /// Удалить резерв
        /// </summary>        
        void Delete(string id);

        /// <summary>
        /// Заполнить из базового интерфейса
        /// </summary>        
        void FillBaseFields(IRptBase rpt, ref BaseRptEntity entity);
        
        /// <summary>
        /// Получить утилизатор по акту
        /// </summary>
        T GetUtil<T>(byte Type, string Id, short Year, Func<UtilEntity, T> projectionMethod);

        /// <summary>
        /// Получить утилизатор по акту
        /// </summary>
        UtilEntity GetUtil(byte Type, string Id, short Year);

        /// <summary>
        /// Получить утилизатор по группе (0 - не указано)
        /// </summary>
        T GetUtil<T>(short GroupId, short Year, Func<UtilEntity, T> projectionMethod);

        /// <summary>
        /// Получить ставку платы
        /// </summary>        
        T GetRateEnvCharge<T>(short year, short group, Func<RateEnvChargeEntity, T> projectionMethod);

        /// <summary>
        /// Получить Вид деятельности головной организации
        /// </summary>
        List<T> GetOkveds<T>(string id, Func<IQueryable<OkvedEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Отменить / Включить резерв
        /// </summary>
        void ChangeState(string id, bool state);

        /// <summary>
        /// Копирование видов деятельности из карточки организации в отчетные данные
        /// </summary>                
        void CopyOkveds(string rptId, string orgId);

        /// <summary>
        /// Удаление вида деятельности
        /// </summary>
        void DeleteOkved(string rptId, string okvedId);

        /// <summary>
        /// Добавление вида деятельности
        /// </summary>
        void AddOkved(string rptId, string okvedId, string okvedOldId);

        /// <summary>
        /// Проверка наличия похоже/такого же отчета
        /// </summary>
        string IsSameRptExists(IRptBase rpt);
    }    
}
