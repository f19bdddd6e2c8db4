using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// GetRptTechWaste takes a query projection, unlike the single-entity getters in the other
    /// interfaces. CreateOrUpdateTechWasteDoc returns a string, while CreateTechDoc and
    /// UpdateTechDoc return nothing.
    /// </summary>
    public interface IRptTechWasteLogic
    {
        /// <summary>
        /// Список отчетов
        /// </summary>        
        List<T> GetRptTechWastes<T>(Func<IQueryable<RptTechWasteEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Список технологических документов организации
        /// </summary>        
        List<T> GetRptTechWasteByOrg<T>(string orgId, Func<IQueryable<RptTechWasteEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Получить документ
        /// </summary>        
        T GetRptTechWaste<T>(string id, Func<IQueryable<RptTechWasteEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Создать или обновить
        /// </summary>
        /// <param name="data">Данные</param>        
        void CreateOrUpdate(IRptTechWaste data);

        /// <summary>
        /// Создание нового технологического документа
        /// </summary>        
        void Create(IRptTechWaste data);

        /// <summary>
        /// Обновление технологического документа
        /// </summary>        
        void Update(IRptTechWaste data);

        /// <summary>
        /// Список документов справка о транспортировании тех.отходов
        /// </summary>        
        List<T> GetRptTechWasteDocs<T>(string rptId, Func<IQueryable<RptTechWasteDocEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Получить документ справка о транспортировании тех.отходов
        /// </summary>        
        T GetRptTechDocWaste<T>(string id, Func<RptTechWasteDocEntity, T> projectionMethod);

        /// <summary>
        /// Создание документа справка о транспортировании тех.отходов
        /// </summary>                
        void CreateTechDoc(string id, string rptId, string docId, byte  signConst, DateTime? extBDate, DateTime? extEDate);
        
        /// <summary>
        /// Обновление документа справка о транспортировании тех.отходов
        /// </summary>                        
        void UpdateTechDoc(string id, string rptId, string docId, byte signConst, DateTime? extBDate, DateTime? extEDate);

        /// <summary>
        /// Удаление
        /// </summary>        
        void DeleteTechWasteDoc(string id);

        /// <summary>
        /// Создание или обновиление документа справка о транспортировании тех.отходов
        /// </summary>        
        string CreateOrUpdateTechWasteDoc(string id, string rptId, string docId, byte signConst, DateTime? extBDate, DateTime? extEDate);
    }
}
