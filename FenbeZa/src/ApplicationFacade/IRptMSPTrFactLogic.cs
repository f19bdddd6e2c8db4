using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Each transfer fact belongs to one waste fact and one receiving organization, both referenced
    /// by string ids.
    /// </summary>
    public interface IRptMSPTrFactData
    {
        string Id { get; set; }
        string RptMspWasteFactId { get; set; }                
        string RptMspTrOrgId { get; set; }
        string DocId { get; set; }
        byte Type { get; set; }
        /// <summary>
        /// This can hold the result of CalcTotal, which combines Apr and WApr.
        /// </summary>
        decimal? Total { get; set; }
        decimal? Apr { get; set; }
        decimal? WApr { get; set; }
    }
    
    /// <summary>
    /// CalcTotal takes nullable inputs and returns a plain decimal, so an implementation must
    /// settle how a null input counts.
    /// </summary>
    public interface IRptMSPTrFactLogic
    {
        /// <summary>
        /// Список фактов
        /// </summary>
        List<T> GetRptMSPTrFacts<T>(string RptMSPFactId, Func<IQueryable<RptMspTrFactEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Создать или обновить
        /// </summary>
        /// <param name="factData">Данные факта передачи отходов</param>                
        void CreateOrUpdate(IRptMSPTrFactData factData);

        /// <summary>
        /// Создать факт
        /// </summary>
        /// <param name="factData">Данные факта передачи отходов</param>
        void Create(IRptMSPTrFactData factData);

        /// <summary>
        /// Обновить факт
        /// </summary>
        /// <param name="factData">Данные факта передачи отходов</param>
        void Update(IRptMSPTrFactData factData);

        /// <summary>
        /// Удалить факт
        /// </summary>
        /// <param name="factId">Код факта</param>
        void Delete(string factId);

        /// <summary>
        /// Рассчитывает передаваемый объем отходов
        /// </summary>        
        decimal CalcTotal(decimal? Apr, decimal? WApr);
    }
}
