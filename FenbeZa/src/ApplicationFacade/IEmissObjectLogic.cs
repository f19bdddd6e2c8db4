using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Business operations on emission objects and their emission facts. Reads go through
    /// caller-supplied projections, so callers choose the returned shape and the entity type never
    /// leaves this layer.
    /// </summary>
    public interface IEmissObjectLogic
    {
        /// <summary>
        /// Получить объект
        /// </summary>
        /// <typeparam name="T">Тип результата</typeparam>
        /// <param name="objId">Код Id</param>
        /// <param name="projectionMethod">Метод для построения проекции (проецирование результата)</param>
        /// <returns></returns>
        T GetEmissObject<T>(string objId, Func<EmissObjectEntity, T> projectionMethod);

        /// <summary>
        /// Получить все объекты
        /// </summary>
        /// <typeparam name="T">Тип результата</typeparam>
        /// <param name="projectionMethod">Метод для построения проекции (проецирование результата)</param>
        /// <returns></returns>
        List<T> GetEmissObjects<T>(Func<IQueryable<EmissObjectEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Получить объекты по КПЦО
        /// </summary>
        /// <param name="objId"></param>
        /// <returns></returns>
        List<T> GetEmissObjectsByCObj<T>(string objId, Func<IQueryable<EmissObjectEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Получить факты
        /// </summary>
        /// <typeparam name="T">Тип результата</typeparam>
        /// <param name="objId">Код объекта</param>
        /// <param name="projectionMethod">Метод для построения проекции (проецирование результата)</param>
        /// <returns></returns>
        List<T> GetEmissFacts<T>(string objId, Func<IQueryable<ORegEmissFactEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Добавить / редактировать объект
        /// </summary>
        /// <param name="objData"></param>
        void CreateOrUpdate(IEmissObjectData objData);

        /// <summary>
        /// Добавление / редактирование факта
        /// </summary>
        /// <returns></returns>
        string CreateOrUpdateFact(string id, string objId, string orgPolId, Decimal? mOG, Decimal? emissPower);

        /// <summary>
        /// Удалить факт
        /// </summary>
        /// <param name="Id">Id факта</param>
        void DeleteFact(string Id);
    }
}
