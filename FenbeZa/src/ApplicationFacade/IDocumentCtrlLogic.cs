/*
 * Declares the service for documents and the rows tied to them: emission pollutants and their
 * yearly values, water limits, waste pollutants, yearly waste and WasteTr limits, and yearly waste
 * norms. Each child kind is written through Create, Update, Delete and CreateOrUpdate methods
 * keyed by its own id. Every child CreateOrUpdate except the water limit one returns a string,
 * while Create and Update return nothing. Reads take a projection over IQueryable, and a group of
 * IsWrk checks tests document date fields against one date or a reporting period.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;
using System.Linq.Expressions;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    public interface IDocumentCtrlLogic
    {

        /// <summary>
        /// Reads over all DocEntity rows; the projection decides filtering and shape, and the
        /// result comes back as a materialized list.
        /// </summary>
        List<T> GetDocumentCtrls<T>(Func<IQueryable<DocEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Single read: the projection maps one DocEntity found by docId rather than a query.
        /// </summary>
        T GetDocumentCtrl<T>(string docId, Func<DocEntity, T> projectionMethod);

        /// <summary>
        /// Emission pollutant rows are selected by both docId and objId, while the other child
        /// reads here take docId alone.
        /// </summary>
        List<T> GetEmissPollution<T>(string docId, string objId, Func<IQueryable<EmissPollutantEntity>, IQueryable<T>> projectionMethod);

        List<T> GetWaterLimit<T>(string docId, Func<IQueryable<WaterLimitEntity>, IQueryable<T>> projectionMethod);

        List<T> GetEmissPdvYear<T>(string docId, Func<IQueryable<EmissPDVYearEntity>, IQueryable<T>> projectionMethod);

        List<T> GetWastePollution<T>(string docId, Func<IQueryable<WastePollutantEntity>, IQueryable<T>> projectionMethod);

        List<T> GetWasteLimitYear<T>(string docId, Func<IQueryable<WasteLimitYearEntity>, IQueryable<T>> projectionMethod);

        List<T> GetWasteTrLimitYear<T>(string docId, Func<IQueryable<WasteTrLimitYearEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Header writes take the whole IDocumentCtrlData, while child rows below are passed as
        /// separate scalar arguments, except water limits, which use IWaterLimitData.
        /// </summary>
        void CreateOrUpdate(IDocumentCtrlData docData);

        void Create(IDocumentCtrlData docData);

        void Update(IDocumentCtrlData docData);

        void Delete(string docId);

        /// <summary>
        /// An emission pollutant row is keyed by emissId and tied to orgPollutionId, docCobjId and
        /// docId; every amount, from EpdvGs through EvsvTy, is nullable.
        /// </summary>
        void CreateEmissPollution(string emissId, string orgPollutionId, string docCobjId, string docId, short LineNum
            , decimal? EpdvGs, decimal? EpdvTy, decimal? Evsv1, decimal? Evsv2, decimal? Evsv3, decimal? Evsv4, decimal? EvsvGs, decimal? EvsvTy);

        void UpdateEmissPollution(string emissId, string orgPollutionId, string docCobjId, string docId, short LineNum
            , decimal? EpdvGs, decimal? EpdvTy, decimal? Evsv1, decimal? Evsv2, decimal? Evsv3, decimal? Evsv4, decimal? EvsvGs, decimal? EvsvTy);

        void DeleteEmissPollution(string emissId);

        /// <summary>
        /// Takes the same thirteen arguments as Create and Update but returns a string.
        /// </summary>
        string CreateOrUpdateEmissPollution(string emissId, string orgPollutionId, string docCobjId, string docId, short LineNum
            , decimal? EpdvGs, decimal? EpdvTy, decimal? Evsv1, decimal? Evsv2, decimal? Evsv3, decimal? Evsv4, decimal? EvsvGs, decimal? EvsvTy);

        /// <summary>
        /// Yearly emission values reference an emission pollutant through emissPolId and carry
        /// PDVYear as an int, four numbered nullable amounts and a nullable EpdvTy.
        /// </summary>
        void CreateEmissPdvYear(string emissPdvId, string emissPolId, int PDVYear, decimal? Epdv1, decimal? Epdv2, decimal? Epdv3, decimal? Epdv4, decimal? EpdvTy);

        void UpdateEmissPdvYear(string emissPdvId, string emissPolId, int PDVYear, decimal? Epdv1, decimal? Epdv2, decimal? Epdv3, decimal? Epdv4, decimal? EpdvTy);

        void DeleteEmissPdvYear(string emissPdvId);

        string CreateOrUpdateEmissPdvYear(string emissPdvId, string emissPolId, int PDVYear, decimal? Epdv1, decimal? Epdv2, decimal? Epdv3, decimal? Epdv4, decimal? EpdvTy);

        /// <summary>
        /// Water limits are the one child kind written from a data interface, and their
        /// CreateOrUpdate returns void.
        /// </summary>
        void CreateOrUpdateWaterLimit(IWaterLimitData waterLimitData);

        void CreateWaterLimit(IWaterLimitData waterLimitData);

        void UpdateWaterLimit(IWaterLimitData waterLimitData);

        void DeleteWaterLimit(string wlimitId);

        /// <summary>
        /// A waste pollutant row links orgPolId to docId and docCobjId; WsNormY is a non-nullable
        /// decimal here, while the yearly norm methods below accept a nullable wsNormy.
        /// </summary>
        void CreateWastePollution(string wastePolId, string orgPolId, string docId, short LineNum, decimal WsNormY, string docCobjId);

        void UpdateWastePollution(string wastePolId, string orgPolId, string docId, short LineNum, decimal WsNormY, string docCobjId);

        void DeleteWastePollutoin(string wastePolId);

        string CreateOrUpdateWastePollution(string wastePolId, string orgPolId, string docId, short LineNum, decimal WsNormY, string docCobjId);

        /// <summary>
        /// Yearly waste limits reference wastePolId and objWasteId; LimYear is a short and LimitSY
        /// is required, while LimitSE and LimitTP may be null.
        /// </summary>
        void CreateWasteLimitYear(string wasteLimId, string wastePolId, string objWasteId, short LimYear
            , decimal LimitSY, decimal? LimitSE, decimal? LimitTP);

        void UpdateWasteLimitYear(string wasteLimId, string wastePolId, string objWasteId, short LimYear
            , decimal LimitSY, decimal? LimitSE, decimal? LimitTP);

        void DeleteWasteLimitYear(string wasteLimId);

        string CreateOrUpdateWasteLimitYear(string wasteLimId, string wastePolId, string objWasteId, short LimYear
            , decimal LimitSY, decimal? LimitSE, decimal? LimitTP);

        /// <summary>
        /// WasteTr yearly limits reference wastePolId, carry TrLimYear and a nullable LimitTr, and
        /// are tied to an organization and object by orgId and cobjId.
        /// </summary>
        void CreateWasteTrLimitYear(string wasteTrLimId, string wastePolId, short TrLimYear, decimal? LimitTr, string orgId, string cobjId);

        void UpdateWasteTrLimitYear(string wasteTrLimId, string wastePolId, short TrLimYear, decimal? LimitTr, string orgId, string cobjId);

        void DeleteWasteTrLimitYear(string wasteTrLimId);

        string CreateOrUpdateWasteTrLimitYear(string wasteTrLimId, string wastePolId, short TrLimYear, decimal? LimitTr, string orgId, string cobjId);
        
        /// <summary>
        /// Takes the five date fields that IDocumentCtrlData holds, any of which may be null, and
        /// tests them against one non-nullable CheckDate.
        /// </summary>
        bool IsWrk(DateTime? beginDate, DateTime? endDate, DateTime? extBDate, DateTime? extEDate, DateTime? stopDate, DateTime CheckDate);

        /// <summary>
        /// Takes a document id in place of the begin, end and extension dates, plus stopDate and
        /// the check date.
        /// </summary>
        bool IsWrkDocCobject(string docId, DateTime? stopDate, DateTime CheckDate);
        /// <summary>
        /// Выдает тупо документы 2-го типа.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="cobjId"></param>
        /// <param name="beginRptDate"></param>
        /// <param name="endRptDate"></param>
        /// <param name="projectionMethod"></param>
        /// <returns></returns>
        List<T> GetDocuments20074ByCobject<T>(string cobjId, DateTime beginRptDate, DateTime endRptDate, Func<IQueryable<DocEntity>, IQueryable<T>> projectionMethod);
        /// <summary>
        /// Выдает тупо документы 2-го типа.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="orgId"></param>
        /// <param name="beginRptDate"></param>
        /// <param name="endRptDate"></param>
        /// <param name="projectionMethod"></param>
        /// <returns></returns>
        List<T> GetDocuments20074ByOrganization<T>(string orgId, DateTime beginRptDate, DateTime endRptDate, Func<IQueryable<DocEntity>, IQueryable<T>> projectionMethod);
        /// <summary>
        /// Выдает тупо документы по типам
        /// <para>'2.2.8.9','2.2.8.1','2.2.8.3','2.2.8.4','2.2.8.6'</para>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="orgId"></param>
        /// <param name="projectionMethod"></param>
        /// <returns></returns>
        List<T> GetDocumentsByOrg<T>(string orgId, List<string> types, Func<IQueryable<DocEntity>, IQueryable<T>> projectionMethod);
        /// <summary>
        /// LIC
        /// </summary>
        /// <param name="cpId"></param>
        /// <returns></returns>
        List<T> GetDocumentsByStat<T>(string cpId, Func<IQueryable<DocEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// The projection here returns List&lt;T&gt; rather than IQueryable&lt;T&gt;, so the caller
        /// materializes the result itself.
        /// </summary>
        List<T> GetDocumentsByWater<T>(string cpId, Func<IQueryable<DocEntity>, List<T>> projectionMethod);
        List<T> GetDocumentsByWaste<T>(string cpId, Func<IQueryable<DocEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Selects documents for one fact by factId rather than by payment id.
        /// </summary>
        List<T> GetDocumentsByCpStatObjEmissFact<T>(string factId, Func<IQueryable<DocEntity>, IQueryable<T>> projectionMethod);
        /// <summary>
        /// The only read whose projection works over IQueryable&lt;IDocumentCtrlData&gt; rather
        /// than an entity set, and it takes no filter argument.
        /// </summary>
        List<T> GetDocumentsInFacts<T>(Func<IQueryable<IDocumentCtrlData>, IQueryable<T>> projectionMethod);
        
        /// <summary>
        /// Period form of IsWrk: the same five nullable dates are tested against the range
        /// beginRptDate to endRptDate instead of a single date.
        /// </summary>
        bool IsWrkInCalculatePeriod(DateTime? beginDate, DateTime? endDate, DateTime? extBDate, DateTime? extEDate, DateTime? stopDate, DateTime beginRptDate, DateTime endRptDate);

        /// <summary>
        /// Period form of IsWrkDocCobject, with checkBeginDate and checkEndDate in place of one
        /// check date.
        /// </summary>
        bool IsWrkDocObjInCalculatePeriod(string docId, DateTime? stopDate, DateTime checkBeginDate, DateTime checkEndDate);

        /// <summary>
        /// Emission counterpart that picks documents for one orgPollId under cpId.
        /// </summary>
        List<T> GetDocumentsByEmissFactByOrgPollutionId<T>(string cpId, string orgPollId, Func<IQueryable<DocEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// The projection runs over ReportDocumentData, not DocEntity, and the fact is narrowed by
        /// cobjectId as well as factId.
        /// </summary>
        List<T> GetDocumentsByCpWaterFact<T>(string factId, string cobjectId, Func<IQueryable<ReportDocumentData>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Returns ReportDocumentData directly, with no projection, for orgPollId under cpId
        /// narrowed by cobjectId.
        /// </summary>
        List<ReportDocumentData> GetDocumentsByWaterFactByOrgPollutionId(string cpId, string orgPollId, string cobjectId);

        /// <summary>
        /// Also returns ReportDocumentData without a projection, filtered by object and a reporting
        /// range.
        /// </summary>
        List<ReportDocumentData> GetDocuments20075ByCobject(string cobjId, DateTime beginRptDate, DateTime endRptDate);

        /// <summary>
        /// Тип 2.010.7 для ОРО
        /// </summary>
        /// <param name="cobjId">объект (собственный)</param>
        /// <param name="cobjectTerrId">ОТРО (чужой)</param>
        /// <param name="cpTotalOkatoId">расчет платы</param>
        /// <param name="FRof">ф2.1, ф2.2</param>
        /// <param name="calcPayOrganizationId">плательщик в расчете платы</param>
        /// <param name="beginRptDate"></param>
        /// <param name="endRptDate"></param>
        /// <param name="fromCalc">актуализация из расчета</param>
        /// <returns></returns>
        List<ICpFactDocumentData> GetDocuments20107ByCobjectByOrganization(string cobjId, string cobjectTerrId, string cpTotalOkatoId, int? FRof, string calcPayOrganizationId, string organizationId, DateTime beginRptDate, DateTime endRptDate, bool fromCalc);

        /// <summary>
        /// Waste counterpart of the per-fact lookup, projecting over DocEntity by factId.
        /// </summary>
        List<T> GetDocumentsByCpWasteFact<T>(string factId, Func<IQueryable<DocEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Waste counterpart of the by-pollutant lookup, with no cobjectId argument, unlike the
        /// water one.
        /// </summary>
        List<T> GetDocumentsByWasteFactByOrgPollutionId<T>(string cpId, string orgPollId, Func<IQueryable<DocEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Takes a single type string, while GetDocumentsByOrg takes a list of types.
        /// </summary>
        List<T> GetDocumentsByOrgIdByType<T>(string orgId, string type, Func<IQueryable<DocEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Filters by both orgId and recOrgId, which correspond to the OrganizationId and RecOrgId
        /// fields of IDocumentCtrlData.
        /// </summary>
        List<T> GetDocumentsByOrgByTrOrg<T>(string orgId, string recOrgId, Func<IQueryable<DocEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Takes only objId, with no date or type argument.
        /// </summary>
        List<T> GetAllDocsByCObj<T>(string objId, Func<IQueryable<DocEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Yearly waste norms reference wastePolId and carry a short year and a nullable wsNormy.
        /// Like the other yearly rows they take no docId, yet GetWasteNormies reads them by docId.
        /// </summary>
        void CreateWasteNormy(string id, short year, string wastePolId, decimal? wsNormy);

        void UpdateWasteNormy(string id, short year, string wastePolId, decimal? wsNormy);

        void DeleteWasteNormy(string id);

        string CreateOrUpdateWasteNormy(string id, short year, string wastePolId, decimal? wsNormy);

        List<T> GetWasteNormies<T>(string docId, Func<IQueryable<WasteNormyEntity>, IQueryable<T>> projectionMethod);

    }
}
