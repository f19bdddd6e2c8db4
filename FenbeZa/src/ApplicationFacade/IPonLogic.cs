using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// CRUD operations on PonEntity records. CreateOrUpdate returns the record id.
    /// </summary>
    public interface IPonLogic
    {
        /// <summary>
        /// Получение
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="projectionMethod"></param>
        /// <returns></returns>
        T GetPon<T>(string id, Func<PonEntity, T> projectionMethod);
        /// <summary>
        /// All records, shaped by the projection.
        /// </summary>
        List<T> GetPons<T>(Func<IQueryable<PonEntity>, IQueryable<T>> projectionMethod);
        /// <summary>
        /// Only the records of one organisation.
        /// </summary>
        List<T> GetPonsByOrg<T>(string orgId, Func<IQueryable<PonEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Создание
        /// </summary>
        /// <param name="ponData"></param>
        void Create(IPonData ponData);
        /// <summary>
        /// Обновление
        /// </summary>
        /// <param name="id"></param>
        /// <param name="ponData"></param>
        void Update(string id, IPonData ponData);
        /// <summary>
        /// Удаление
        /// </summary>
        /// <param name="id"></param>
        void Delete(string id);
        /// <summary>
        /// Создание или редактирование записи
        /// </summary>
        /// <param name="id">Код записи</param>
        /// <param name="ponData">Данные записи</param>
        string CreateOrUpdate(string id, IPonData ponData);
    }
    
}
