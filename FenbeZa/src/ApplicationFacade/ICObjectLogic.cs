/*
 * Declares the operations on CObjectEntity records and on the child rows kept under an object id:
 * okveds, coords, classif criteria, tech uses, reduce actions, disp means, measurings and waste
 * org pollutant links. Reads take a projection delegate, so the caller shapes the query and gets
 * back a built List<T>, or a single T from GetCObject. Object writes come as Create, Update and
 * CreateOrUpdate over one ICObjectData. Child rows are mostly written through CreateOrUpdate
 * methods that take the owning objId plus the row's own id, and are removed with a Delete method
 * that takes the row id alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CaltaVia;
using CaltaVia.ApplicationFacade;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    public interface ICObjectLogic
    {
        /// <summary>
        /// The delegate here receives one CObjectEntity, not a query, so it can only reshape the
        /// record that objId selects.
        /// </summary>
        T GetCObject<T>(String objId, Func<CObjectEntity, T> projectionMethod);
        /// <summary>
        /// The delegate receives the whole IQueryable&lt;CObjectEntity&gt; and returns
        /// IQueryable&lt;T&gt;, so any Where or Select it adds is part of the query before the
        /// List&lt;T&gt; is built.
        /// </summary>
        List<T> GetCObjects<T>(Func<IQueryable<CObjectEntity>, IQueryable<T>> projectionMethod);
        List<T> GetCObjectsFilterByOrgIdByType<T>(String orgId, int? type, Func<IQueryable<CObjectEntity>, IQueryable<T>> projectionMethod);
        List<T> GetCObjectsTerrShopByOrg<T>(String orgId, Func<IQueryable<CObjectEntity>, IQueryable<T>> projectionMethod);

        void CreateOrUpdate(ICObjectData objData);
        void Create(ICObjectData objData);
        void Update(ICObjectData objData);
        void Delete(String objId);
        /// <summary>
        /// cobjEntity is passed by ref, so the implementation may replace the caller's entity
        /// reference as well as set its fields; the input is ICObjectBaseData rather than
        /// ICObjectData.
        /// </summary>
        void FillBaseFields(ICObjectBaseData cobjData, ref CObjectEntity cobjEntity);

        List<T> GetCObjectTerritoryByOrg<T>(String organizationId, String cpTotalOkatoId, Func<IQueryable<CObjectEntity>, IQueryable<T>> projectionMethod);
        List<T> GetCObjectTerritoryAndShopByOrg<T>(String organizationId, String cpTotalOkatoId, Func<IQueryable<CObjectEntity>, IQueryable<T>> projectionMethod);
        List<T> GetCObjectNotWasteByOrg<T>(String organizationId, String cpTotalOkatoId, Func<IQueryable<CObjectEntity>, IQueryable<T>> projectionMethod);
        List<T> GetWasteOrgPollutantByCobjectId<T>(string cobjectId, Func<IQueryable<OrgPollutantEntity>, IQueryable<T>> projectionMethod);
        List<T> GetCObjectsByParent<T>(String id, Func<IQueryable<CObjectEntity>, IQueryable<T>> projectionMethod);
        void CreateWasteOrgPollutant(string orgPolId, string cobjectId);
        void DeleteWasteOrgPollutant(string orgPolId, string cobjectId);

        List<T> GetOkveds<T>(String id, Func<IQueryable<OkvedEntity>, IQueryable<T>> projectionMethod);
        /// <summary>
        /// Takes okvedOldId next to okvedId; AddClassifCriteria follows the same shape with id and
        /// oldId.
        /// </summary>
        void AddOkved(String objId, String okvedId, String okvedOldId);
        void DeleteOkved(String objId, String okvedId);
        void CopyOkveds(String objId, String orgId);

        List<T> GetCoords<T>(String id, Func<IQueryable<ObjCoordEntity>, IQueryable<T>> projectionMethod);
        /// <summary>
        /// type and order are bytes, limited to 0–255, and x and y must be non-null here, unlike in
        /// CreateOrUpdateCoordSingle.
        /// </summary>
        String CreateOrUpdateCoord(String objId, String id, byte type, decimal x, decimal y, byte order);
        /// <summary>
        /// The caller must supply its MainContext, and because it is passed by ref, a context the
        /// implementation assigns is what the caller holds afterwards; x and y may be null.
        /// </summary>
        void CreateOrUpdateCoordSingle(String objId, decimal? x, decimal? y, ref MainContext mainContex);
        void DeleteCoord(String Id);

        List<T> GetClassifCriteries<T>(String id, Func<IQueryable<ObjCatClassifCriteriaEntity>, IQueryable<T>> projectionMethod);
        void AddClassifCriteria(String objId, String id, String oldId);
        void DeleteClassifCriteria(String objId, String Id);

        List<T> GetTechUses<T>(String id, Func<IQueryable<ObjTechUseEntity>, IQueryable<T>> projectionMethod);
        String CreateOrUpdateTechUse(String objId, String id, String name, String date, String bestTech);
        void DeleteTechUse(String Id);

        List<T> GetReduceActions<T>(String id, Func<IQueryable<ObjReduceActionEntity>, IQueryable<T>> projectionMethod);
        String CreateOrUpdateReduceAction(String objId, String id, String progName, DateTime? planDateBegin, DateTime? planDateEnd, decimal? capitalCost, byte? actDirect);
        void DeleteReduceAction(String Id);

        List<T> GetDispMeanses<T>(String id, Func<IQueryable<ObjDispMeansEntity>, IQueryable<T>> projectionMethod);
        /// <summary>
        /// polKind is a non-null byte, while power and factEffic may be null;
        /// CreateOrUpdateMeasuring uses the same polKind byte.
        /// </summary>
        String CreateOrUpdateDispMeans(String objId, String id, byte polKind, String name, decimal? power, String type, decimal? factEffic, String UnitMeasureId);
        void DeleteDispMeans(String Id);

        List<T> GetMeasurings<T>(String id, Func<IQueryable<ObjMeasuringEntity>, IQueryable<T>> projectionMethod);
        String CreateOrUpdateMeasuring(String objId, String id, byte polKind, String name, String type, short? year);
        void DeleteMeasuring(String Id);

        bool IsCfPaNeed(String objId);
        void GetInfo(String Id, ICObjectInfo obj);
        String CopyPoo(String Id);       
    }
}
