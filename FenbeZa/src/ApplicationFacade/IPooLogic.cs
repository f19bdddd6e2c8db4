using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Operations on PooEntity records together with their fuel and emission rows. The
    /// create-or-update methods return the id of the saved row.
    /// </summary>
    public interface IPooLogic
    {
        /// <summary>
        /// Получение
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="projectionMethod"></param>
        /// <returns></returns>
        T GetPoo<T>(string id, Func<PooEntity, T> projectionMethod);
        /// <summary>
        /// All records, shaped by the projection.
        /// </summary>
        List<T> GetPoos<T>(Func<IQueryable<PooEntity>, IQueryable<T>> projectionMethod);
        /// <summary>
        /// Records of one organisation.
        /// </summary>
        List<T> GetPoosByOrg<T>(string orgId, Func<IQueryable<PooEntity>, IQueryable<T>> projectionMethod);
        /// <summary>
        /// Fuel rows that belong to a single PooEntity record.
        /// </summary>
        List<T> GetFuels<T>(string pooId, Func<IQueryable<PooFuelEntity>, IQueryable<T>> projectionMethod);
        /// <summary>
        /// Emission rows that belong to a single PooEntity record. Each row references an
        /// organisation pollutant.
        /// </summary>
        List<T> GetEmisses<T>(string pooId, Func<IQueryable<PooEmissEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Добавление / редактирование ТВА
        /// </summary>
        /// <returns></returns>
        string CreateOrUpdateFuel(string id, string pooId, string fuelId, decimal? value);

        /// <summary>
        /// Удаление ТВА
        /// </summary>
        /// <param name="Id">Код Id</param>
        void DeleteFuel(string Id);

        /// <summary>
        /// Добавление / редактирование
        /// </summary>
        /// <returns></returns>
        string CreateOrUpdateEmiss(string id, string pooId, string orgPolId, decimal? value, decimal? power);

        /// <summary>
        /// Удаление
        /// </summary>
        /// <param name="Id">Код Id</param>
        void DeleteEmiss(string Id);

        /// <summary>
        /// Создание
        /// </summary>
        /// <param name="pooData"></param>
        void Create(IPooData pooData);
        /// <summary>
        /// Обновление
        /// </summary>
        /// <param name="id"></param>
        /// <param name="pooData"></param>
        void Update(string id, IPooData pooData);
        /// <summary>
        /// Удаление
        /// </summary>
        /// <param name="id"></param>
        void Delete(string id);

        /// <summary>
        /// Создание или редактирование записи
        /// </summary>
        /// <param name="id">Код записи</param>
        /// <param name="pooData">Данные записи</param>
        string CreateOrUpdate(string id, IPooData pooData);
    }
    
}
