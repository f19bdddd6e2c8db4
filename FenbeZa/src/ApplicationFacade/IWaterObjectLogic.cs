using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// CreateOrUpdateFact returns a string, while CreateOrUpdate for the object returns nothing.
    /// </summary>
    public interface IWaterObjectLogic
    {
        /// <summary>
        /// Получить водный объект
        /// </summary>        
        T GetWaterObject<T>(string objId, Func<WaterObjectEntity, T> projectionMethod);

        /// <summary>
        /// Список водных объектов
        /// </summary>        
        List<T> GetWaterObjects<T>(Func<IQueryable<WaterObjectEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Список воздействия на водный объект
        /// </summary>        
        List<T> GetWaterObjectsByCObj<T>(string objId, Func<IQueryable<WaterObjectEntity>, IQueryable<T>> projectionMethod);
        
        /// <summary>
        /// Получить факты ограничения по водному объекту
        /// </summary>        
        List<T> GetWaterFacts<T>(string objId, Func<IQueryable<ORegWaterFactEntity>, IQueryable<T>> projectionMethod);
                
        /// <summary>
        /// Создать или обновить водный объект
        /// </summary>
        /// <param name="objData">Данные</param>        
        void CreateOrUpdate(IWaterObjectData objData);
        
        /// <summary>
        /// Создание или обновление факта
        /// </summary>                
        string CreateOrUpdateFact(string id, string objId, string orgPolId, decimal? sBG);

        /// <summary>
        /// Удаление факта
        /// </summary>        
        void DeleteFact(string Id);
    }
}
