using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Each CreateOrUpdate method for facts, recultivation volumes or capacities returns a string.
    /// The plain Create and Update variants return nothing. Recultivation and capacity entries are
    /// each keyed by year and unit of measure, so the same object can have several entries.
    /// </summary>
    public interface IWasteObjectLogic
    {
        /// <summary>
        /// Получить отхордный объект
        /// </summary>        
        T GetWasteObject<T>(string objId, Func<WasteObjectEntity, T> projectionMethod);

        /// <summary>
        /// Список отходных объектов
        /// </summary>        
        List<T> GetWasteObjects<T>(Func<IQueryable<WasteObjectEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Список размещаемых отходов отходного объекта
        /// </summary>        
        List<T> GetWasteObjectsByCObj<T>(string objId, Func<IQueryable<WasteObjectEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Список отходных объектов организации
        /// </summary>        
        List<T> GetWasteObjectsByOrg<T>(string organizationId, Func<IQueryable<WasteObjectEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Список отходных объектов по организации и фильтру по округу
        /// </summary>        
        List<T> GetWasteObjectsByOrgOkatoFilter<T>(string organizationId, string cpTotalOkatoId, Func<IQueryable<WasteObjectEntity>, IQueryable<T>> projectionMethod);
        
        /// <summary>
        /// Список отходов отходного объекта
        /// </summary>        
        List<T> GetWasteFacts<T>(string objId, Func<IQueryable<ORegWasteFactEntity>, IQueryable<T>> projectionMethod);
                
        /// <summary>
        /// Создать или обновить отхордный объект
        /// </summary>
        /// <param name="objData">Данные</param>        
        void CreateOrUpdate(IWasteObjectData objData);

        /// <summary>
        /// Создание нового отходного объекта
        /// </summary>        
        void Create(IWasteObjectData objData);

        /// <summary>
        /// Обновление отходного объекта
        /// </summary>        
        void Update(IWasteObjectData objData);

        /// <summary>
        /// Создание или обновление факта
        /// </summary>                
        string CreateOrUpdateFact(string id, string objId, string orgPolId, decimal? razm);

        /// <summary>
        /// Удаление факта
        /// </summary>        
        void DeleteFact(string Id);

        /// <summary>
        /// Список объемов рекультивации
        /// </summary>        
        List<T> GetOROAllocation<T>(string wasteObjectId, Func<IQueryable<OROAllocationEntity>, IQueryable<T>> projectionMethod);
                        
        /// <summary>
        /// Создание или обновление объем рекультивации
        /// </summary>                
        string CreateOrUpdateOROAllocation(string id, decimal sum, short year, string unitMeasureId, string wasteObjectId);
       
        /// <summary>
        /// Создание объема рекультивации
        /// </summary>                
        void CreateOROAllocation(string id, decimal sum, short year, string unitMeasureId, string wasteObjectId);

        /// <summary>
        /// Изменение объема рекультивации
        /// </summary>                
        void UpdateOROAllocation(string id, decimal sum, short year, string unitMeasureId, string wasteObjectId);

        /// <summary>
        /// Удаление объема рекультивации
        /// </summary>        
        void DeleteOROAllocation(string OROAllocationId);

        /// <summary>
        /// Список объемов мощности
        /// </summary>        
        List<T> GetOROCapacity<T>(string wasteObjectId, Func<IQueryable<OROCapacityEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Создание или обновление объем мощности
        /// </summary>                
        string CreateOrUpdateOROCapacity(string id, decimal capacity, short year, string unitMeasureId, string wasteObjectId);

        /// <summary>
        /// Создание объема мощности
        /// </summary>                
        void CreateOROCapacity(string id, decimal capacity, short year, string unitMeasureId, string wasteObjectId);

        /// <summary>
        /// Изменение объема мощности
        /// </summary>                
        void UpdateOROCapacity(string id, decimal capacity, short year, string unitMeasureId, string wasteObjectId);

        /// <summary>
        /// Удаление объема мощности
        /// </summary>        
        void DeleteOROCapacity(string OROCapacityId);
    }
}
