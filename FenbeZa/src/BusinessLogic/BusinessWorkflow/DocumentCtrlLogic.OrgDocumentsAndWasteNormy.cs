/*
 * Serves report screens with document lists for an organization, a transport organization or a
 * root object and its children, and does create, update and delete for WasteNormy records tied to
 * waste pollutants. Each public method opens its own MainContext and disposes it on return, so no
 * tracked entities or other state are shared between calls. Query methods take a projection
 * delegate from the caller and call ToList inside the using block, so results are fully loaded
 * before the context closes. CreateOrUpdateWasteNormy routes to create or update and rethrows
 * Entity Framework errors with a shorter message.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data;
using System.Data.Entity.Validation;
using System.Data.Entity.Infrastructure;

using CaltaVia;

using FenbeZa.BusinessLayer.ApplicationFacade;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    public partial class DocumentCtrlLogic : IDocumentCtrlLogic
    {
        #region ReportCtrl

        /// <summary>
        /// Получить документы по выбранной организации и виду документа
        /// </summary>
        /// <typeparam name="T">Тип выходного объекта</typeparam>
        /// <param name="orgId">айдишник Выбранной организации</param>    
        /// <param name="type">тип документа  null все 20008 Документы Трансп.Перемещения Отхода 20002 Паспорта Отходов</param>      
        /// <param name="projectionMethod">метод проекции записи</param>
        /// <returns></returns>
        public List<T> GetDocumentsByOrgIdByType<T>(string orgId, string type, Func<IQueryable<DocEntity>, IQueryable<T>> projectionMethod)
        {
            using (MainContext mainContext = new MainContext())
            {

                // Change detection is switched off because this context only reads, which saves
                // the tracking scan on each query.
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                // A null type skips the type filter, so all of the organization's documents come
                // back, still ordered by Number.
                if (type == null)
                {
                    return projectionMethod(mainContext.Docs
                        .Where(d => d.OrganizationId == orgId)
                        .OrderBy(d => d.Number)).ToList();
                }
                else
                {
                    return projectionMethod(mainContext.Docs
                        .Where(d => d.OrganizationId == orgId && d.IcType == type)
                        .OrderBy(d => d.Number)).ToList();
                }
            }
        }
        /// <summary>
        /// Unlike GetDocumentsByOrgIdByType, this applies no ordering before the projection, so row
        /// order is whatever the database returns.
        /// </summary>
        public List<T> GetDocumentsByOrgByTrOrg<T>(string orgId, string trOrgId, Func<IQueryable<DocEntity>, IQueryable<T>> projectionMethod)
        {
            using (MainContext mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                
                // The RptMspTrOrgs row is looked up by its key, and its OrganizationId becomes the
                // value matched against each document's RecOrgId.
                string RecOrgId = mainContext.RptMspTrOrgs.Find(trOrgId).OrganizationId;                       
                
                    // Only documents whose IcType is the literal "20084" are returned.
                    return projectionMethod(mainContext.Docs
                        .Where(d => d.OrganizationId == orgId && d.RecOrgId == RecOrgId && d.IcType == "20084" )).ToList();
            }
        }

        /// <summary>
        /// Получить все документы отчетного блока и его дочерних обьектов
        /// </summary>
        /// <typeparam name="T">Тип выходного объекта</typeparam>
        /// <param name="objId">айдишник корневого обьекта</param>
        /// <param name="projectionMethod">Метод проекции записи</param>
        /// <returns></returns>
        public List<T> GetAllDocsByCObj<T>(string objId, Func<IQueryable<DocEntity>, IQueryable<T>> projectionMethod)
        {
            using (MainContext mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                // Ids are gathered across every matching object, and Union drops duplicates, so a
                // document linked to several objects appears once.
                List<string> DocIdList = new List<string>();
                // Objects are the root itself plus its direct children only; grandchildren are not
                // reached, and objects whose Exploitation equals 2 are skipped.
                foreach (CObjectEntity obj in mainContext.CObjects.Where(t => (t.Id == objId || t.ParentId == objId) && t.Exploitation != 2))
                {
                    DocIdList = DocIdList.Union(mainContext.DocObjs.Where(t => t.CObjectId == obj.Id).Select(t => t.DocId)).ToList();
                    // Besides documents linked to the object, this adds documents of the object's
                    // organization that have no DocObjs links at all. Two objects in the same
                    // organization add the same ids, and Union keeps one copy.
                    DocIdList = DocIdList.Union(mainContext.Docs.Where(t => t.OrganizationId == obj.OrganizationId && !t.DocObjs.Any()).Select(t => t.Id)).ToList();
                }
                // The check window is the current calendar year, from 1 January to 31 December.
                DateTime CheckBeginDate = new DateTime(DateTime.Now.Year, 1, 1);
                DateTime CheckEndDate = new DateTime(DateTime.Now.Year, 12, 31);

                // ToList runs the type and id filter in the database, so the period check on the
                // next line runs in memory over the loaded entities.
                List<DocEntity> docs = mainContext.Docs.Where(t => (t.IcType == "20074" || t.IcType == "20075" || t.IcType == "20107") && DocIdList.Contains(t.Id)).ToList();
                // Type "20075" documents go through IsWrkDocObjInCalculatePeriod with their id and
                // StopDate. The other two types go through IsWrkInCalculatePeriod with their base
                // and extended date ranges. AsQueryable wraps the in-memory list, so the
                // projection runs as LINQ to Objects.
                return projectionMethod(docs.Where(t => t.IcType == "20075" ? IsWrkDocObjInCalculatePeriod(t.Id, t.StopDate, CheckBeginDate, CheckEndDate) : IsWrkInCalculatePeriod(t.BeginDate, t.EndDate, t.ExtBDate, t.ExtEDate, t.StopDate, CheckBeginDate, CheckEndDate)).AsQueryable()).ToList();
            }
        }

        #endregion

        #region WasteNormy

        public void CreateWasteNormy(string id, short year, string wastePolId, decimal? wsNormy)
        {
            using (MainContext mainContext = new MainContext())
            {
                WasteNormyEntity toAdd = new WasteNormyEntity {Id = id};

                // The pollutant is looked up in this same context, so Add does not insert it as a
                // new row.
                FillFieldsWasteNormy(year, wastePolId, wsNormy, ref toAdd, mainContext);

                mainContext.WasteNormies.Add(toAdd);

                mainContext.SaveChanges();
            }
        }

        public void UpdateWasteNormy(string id, short year, string wastePolId, decimal? wsNormy)
        {
            using (MainContext mainContext = new MainContext())
            {
                // Loaded entities are tracked here, so SaveChanges writes the fields that
                // FillFieldsWasteNormy changes.
                WasteNormyEntity toModify = mainContext.WasteNormies.Find(id);

                FillFieldsWasteNormy(year, wastePolId, wsNormy, ref toModify, mainContext);

                mainContext.SaveChanges();
            }
        }

        public void DeleteWasteNormy(string id)
        {
            try
            {
                using (MainContext mainContext = new MainContext())
                {

                    mainContext.WasteNormies.Remove(mainContext.WasteNormies.Find(id));

                    mainContext.SaveChanges();
                }
            }
            catch (DbUpdateException ex)
            {
                // The message is taken from two levels down when both inner exceptions exist,
                // otherwise from the caught exception. The first inner exception is kept as the
                // new inner exception.
                throw new DbUpdateException(ex.InnerException != null && ex.InnerException.InnerException != null ? ex.InnerException.InnerException.Message : ex.Message, ex.InnerException);
            }
            catch (Exception ex)
            {
                // Only the message survives; the original stack trace and inner exception are not
                // carried over.
                throw new Exception(ex.Message);
            }      
        }

        public string CreateOrUpdateWasteNormy(string id, short year, string wastePolId, decimal? wsNormy)
        {
            try
            {
                // A null or empty id means a new record, which gets a fresh id from
                // Common.NewGuid. The caller receives that id as the return value.
                if (string.IsNullOrEmpty(id))
                {
                    id = Common.NewGuid();
                    CreateWasteNormy(id, year, wastePolId, wsNormy);
                }
                else
                {
                    UpdateWasteNormy(id, year, wastePolId, wsNormy);
                }

                return id;
            }
            catch (DbEntityValidationException ex)
            {
                // The message of the first validation error of the first failing entity replaces
                // the general message.
                throw new DbEntityValidationException(ex.EntityValidationErrors.First() != null && ex.EntityValidationErrors.First().ValidationErrors.First() != null ? ex.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : ex.Message, ex.InnerException);
            }
            catch (DbUpdateException ex)
            {
                throw new DbUpdateException(ex.InnerException != null && ex.InnerException.InnerException != null ? ex.InnerException.InnerException.Message : ex.Message, ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Both the foreign key and the navigation property are set, and the navigation is resolved
        /// through the caller's context so it stays in the same change tracker.
        /// </summary>
        private void FillFieldsWasteNormy(short year, string wastePolId, 
            decimal? wsNormy, ref WasteNormyEntity wasteNormyEntity, MainContext mainContext)
        {
            wasteNormyEntity.WsNormy = wsNormy;
            wasteNormyEntity.Year = year;
            wasteNormyEntity.WastePollutantId = wastePolId;
            wasteNormyEntity.WastePollutant = mainContext.WastePollutants.Find(wastePolId);
        }

        public List<T> GetWasteNormies<T>(string docId, Func<IQueryable<WasteNormyEntity>, IQueryable<T>> projectionMethod)
        {
            using (MainContext mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                // This collects norms of pollutants attached to the document directly or through
                // one of its DocObj links. SelectMany flattens each pollutant's WasteNormies into
                // one sequence and keeps only the norm.
                return projectionMethod(mainContext.WastePollutants
                                            .Where(waste => waste.DocId == docId
                                                || waste.DocObj != null && waste.DocObj.DocId == docId)
                                            .SelectMany(waste => waste.WasteNormies, (waste, normy) => normy)).ToList();
            }
        }

        #endregion

    }

    /// <summary>
    /// Two ReportDocumentData items count as equal when their Id values match. GetHashCode uses the
    /// same Id, so Distinct and set operations treat such items as one.
    /// </summary>
    public class ReportDocumentDataComparer : IEqualityComparer<ReportDocumentData>
    {
        public bool Equals(ReportDocumentData first, ReportDocumentData second)
        {
            return first.Id == second.Id;
        }

        public int GetHashCode(ReportDocumentData obj)
        {
            return obj.Id.GetHashCode();
        }
    }


}
