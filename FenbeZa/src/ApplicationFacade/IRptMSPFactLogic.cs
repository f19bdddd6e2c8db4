using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// All amounts are nullable, so an empty field differs from an entered zero. The calculation
    /// methods return plain decimals, so each one must decide how a null input counts.
    /// </summary>
    public interface IRptMSPFactData
    {
        string Id { get; set; }
        string RptMSPWasteId { get; set; }                
        string OrgPolId { get; set; }
        string NoneFKKOName { get; set; }
        string Code { get; set; }
        /// <summary>
        /// WSType is a byte and is not nullable, so every fact has a type.
        /// </summary>
        byte WSType { get; set; }
        decimal? Waste { get; set; }
        /// <summary>
        /// This can hold the result of CalcWRec, which combines WRecUse, WRecRh, WRecSt and WRecBu.
        /// </summary>
        decimal? WRec { get; set; }
        decimal? WRecUse { get; set; }
        decimal? WRecRh { get; set; }
        decimal? WRecSt { get; set; }
        decimal? WRecBu { get; set; }
        decimal? WUse { get; set; }
        decimal? Wrh { get; set; }
        /// <summary>
        /// This can hold the result of CalcOobu, which combines OobuOw and OobuTw.
        /// </summary>
        decimal? Oobu { get; set; }
        decimal? OobuOw { get; set; }
        decimal? OobuTw { get; set; }
        /// <summary>
        /// This can hold the result of CalcOost, which combines OostOw and OostTw.
        /// </summary>
        decimal? Oost { get; set; }
        decimal? OostOw { get; set; }
        decimal? OostTw { get; set; }
        /// <summary>
        /// This can hold the result of CalcAccumWaste. That method also reads BpAccumWaste.
        /// </summary>
        decimal? AccumWaste { get; set; }
        decimal? BpAccumWaste { get; set; }
    }

    /// <summary>
    /// CalcAccumWaste has two overloads. One of them also takes TrFactTotal, the total of
    /// transferred waste, as a plain decimal. Both take factId, so the result may depend on stored
    /// data for that fact and not only on the values passed in. CalcBpAccumWaste returns a nullable
    /// decimal, so it can give no result.
    /// </summary>
    public interface IRptMSPFactLogic
    {
        /// <summary>
        /// Список фактов
        /// </summary>
        List<T> GetRptMSPFacts<T>(string RptMSPId, Func<IQueryable<RptMspWasteFactEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Получить факт
        /// </summary>
        T GetRptMSPFact<T>(string rptMSPFactId, Func<RptMspWasteFactEntity, T> projectionMethod);

        /// <summary>
        /// Создать или обновить
        /// </summary>
        /// <param name="factData">Данные факта</param>        
        void CreateOrUpdate(IRptMSPFactData factData);

        /// <summary>
        /// Создать факт
        /// </summary>
        /// <param name="factData">Данные факта</param>
        void Create(IRptMSPFactData factData);

        /// <summary>
        /// Обновить факт
        /// </summary>
        /// <param name="factData">Данные факта</param>
        void Update(IRptMSPFactData factData);

        /// <summary>
        /// Удалить факт
        /// </summary>
        /// <param name="factId">Код факта</param>
        void Delete(string factId);

        /// <summary>
        /// Рассчитывает водимый в эксплуатацию объем отходов II – IV 
        /// класса опасности, включая отходы, образовавшиеся в процессе 
        /// производства, неиспользованные отходы в текущем отчетном году и
        /// отходы, полученные по договору на использование, обработку, обезвреживание и размещение
        /// </summary>        
        decimal CalcWRec(decimal? WRecUse, decimal? WRecRh, decimal? WRecSt, decimal? WRecBu);

        /// <summary>
        /// Рассчитывает размещённый объем отходов
        /// всех классов опасности при обезвреживании путём сжигания
        /// </summary>        
        decimal CalcOobu(decimal? OobuOw, decimal? OobuTw);

        /// <summary>
        /// Рассчитывает размещённый объем отходов
        /// всех классов опасности при обезвреживании путём сжигания
        /// </summary>        
        decimal CalcOost(decimal? OostOw, decimal? OostTw);

        /// <summary>
        /// Рассчитывает нормативный объем накопленных отходов всех классов опасности
        /// </summary>        
        decimal CalcAccumWaste(string factId, decimal? Waste, decimal? WRec, decimal? WUse, decimal? Wrh, decimal? Oobu, decimal? BpAccumWaste);

        /// <summary>
        /// Рассчитывает нормативный объем накопленных отходов всех классов опасности
        /// с учетом переданных отходов
        /// </summary>        
        decimal CalcAccumWaste(string factId, decimal? Waste, decimal? WRec, decimal? WUse, decimal? Wrh, decimal? Oobu, decimal? BpAccumWaste, decimal TrFactTotal);

        /// <summary>
        /// Рассчитывает расчетное количество накопленных отходов (tНДСФакт)
        /// </summary>        
        decimal? CalcBpAccumWaste(string rptId, string orgPolId);
    }
}
