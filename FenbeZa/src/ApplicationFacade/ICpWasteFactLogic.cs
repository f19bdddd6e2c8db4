using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Data access and calculation for waste fact lines. The projection overloads hand the caller
    /// an IQueryable, so the filter and projection can be translated by Entity Framework into a
    /// single query.
    /// </summary>
    public  interface ICpWasteFactLogic
    {
        List<T> GetCpWasteFactsFilter<T>(string cpId, Func<IQueryable<CpWasteFactEntity>, IQueryable<T>> projectionMethod);
        List<T> GetCpWasteFactsFilterOkatoId<T>(string cpId, Func<IQueryable<CpWasteFactEntity>, IQueryable<T>> projectionMethod);
        List<T> GetCpWasteFacts<T>(Func<IQueryable<CpWasteFactEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Takes a projection over a single entity instead of a queryable, so the projection runs
        /// on the loaded entity.
        /// </summary>
        T GetCpWasteFact<T>(string cpFactId, Func<CpWasteFactEntity, T> projectionMethod);

        void CreateOrUpdate(ICpWasteFact data);

        void Create(ICpWasteFact data);

        void Update(ICpWasteFact data);

        void Delete(string cpFactId);

        /// <summary>
        /// Each link between a fact line and a document carries its own in-limit amount; AddDoc,
        /// UpdateDoc and ExistsDoc are its separate steps.
        /// </summary>
        void CreateOrUpdateDoc(string cpFactId, string docId, decimal razmlimit);
        void AddDoc(string cpFactId, string docId, decimal razmlimit);
        void UpdateDoc(string cpFactId, string docId, decimal razmlimit);
        bool ExistsDoc(string cpFactId, string docId);
        void DeleteDoc(string cpFactId, string docId);
        /// <summary>
        /// DocIdList is the list of document ids to check each link against.
        /// </summary>
        void DeleteInvalidDocs(string cpFactId, List<string> DocIdList);

        void DeleteDocs(string cpFactId);

        /// <summary>
        /// The line number type is short, so numbering is capped at 32767 lines per calculation.
        /// </summary>
        short GetNextLineNumberInCpWasteFact(string cpId);
        /// <summary>
        /// Накопленный объем ОПО
        /// <para>Сумма(ф.26 - ф.27)</para>
        /// <para>ф26 - Размещением на собственном ОРО</para>
        /// <para>ф27 - Размещение на собственном ОРО в пределах нормативов</para>
        /// </summary>
        /// <returns></returns>
        decimal CalcAccumWasteinLastPeriods(string cpTotalOkatoId, string orgPollutionId, string cobjectId, string cobjectTerrId);
        /// <summary>
        /// Получить вид ОВС
        /// <para>1 -промышленные отходы</para>
        /// <para>0 -бытовые отходы</para>
        /// <para>определяется по обычным отходам в ОВС 4-го класса опасности: если в ОВС из п.9 4-го класса есть отходы цветных металлов (FKKONumber начинается на 180404 или 181201) до ВсегоОтходовЦветныхМеталлов ИнымиЦенн... больше 0 то 1 иначе 0</para>
        /// </summary>
        /// <param name="wasteClass">класс опасности</param>
        /// <returns></returns>
        byte? GetWsIndType(string orgId, string cobjectTerrId, byte? wasteClass);

        /// <summary>
        /// Задание в факте отхода вида ОВС
        /// </summary>
        /// <param name="wsType">вид ОВС для простого отхода(0,1,2) и null для сложного</param>
        void SetWSTypeByOrgPollutant(string orgPollutantId, byte? wsType);

        /// <summary>
        /// Takes the whole list of lines and one fact id, so the named fact can be recalculated
        /// with its neighbouring lines visible.
        /// </summary>
        void RecalcFacts(List<ICpWasteFact> fList, string factId);
    }
}
