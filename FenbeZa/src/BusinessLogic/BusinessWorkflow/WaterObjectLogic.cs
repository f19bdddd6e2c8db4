/*
 * Reads and writes water objects and their pollution facts through short-lived MainContext
 * instances, opening one per call and disposing it before returning. Read methods hand an entity
 * or a filtered IQueryable to a caller-supplied projection and materialise the result while the
 * context is still open. Writes go through CreateOrUpdate, which sends objects without an Id to
 * Create and the rest to Update. Both share FillFields, which fills base fields, water-specific
 * fields and a single coordinate pair in that context before one SaveChanges. Facts are created,
 * updated or deleted by id, and database errors are rethrown carrying the innermost message.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Linq;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    public class WaterObjectLogic : IWaterObjectLogic
    {
        public T GetWaterObject<T>(string objId, Func<WaterObjectEntity, T> projectionMethod)
        {
            using (var mainContext = new MainContext())
            {
                // Change tracking is switched off because this context is only read and is
                // disposed straight after the projection runs.
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                // Find returns null when no object has this id, so the projection must accept
                // null; it runs inside the using so the context is still alive.
                return projectionMethod.Invoke(mainContext.WaterObjects.Find(objId));
            }
        }

        /// <summary>
        /// все объекты
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="projectionMethod">колбэк</param>
        /// <returns></returns>
        public List<T> GetWaterObjects<T>(Func<IQueryable<WaterObjectEntity>, IQueryable<T>> projectionMethod)
        {
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                // ToList forces the query to execute here, before the context is disposed; a
                // deferred IQueryable returned past this point would hit a disposed context.
                return projectionMethod.Invoke(mainContext.WaterObjects).ToList();
            }
        }

        /// <summary>
        /// объекты по ResearsObjId
        /// </summary>
        /// <param name="objId"></param>
        /// <param name="projectionMethod"></param>
        /// <returns></returns>
        public List<T> GetWaterObjectsByCObj<T>(string objId, Func<IQueryable<WaterObjectEntity>, IQueryable<T>> projectionMethod)
        {
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                // Only direct children whose ParentId equals objId are passed on; the caller's
                // projection can filter or shape them further and still runs as part of the same
                // database query.
                return projectionMethod.Invoke(mainContext.WaterObjects.Where(t => t.ParentId == objId)).ToList();
            }
        }

        /// <summary>
        /// Загрязнения объекта по ResearsObjId
        /// </summary>
        /// <param name="objId"></param>
        /// <param name="projectionMethod"></param>
        /// <returns></returns>
        public List<T> GetWaterFacts<T>(string objId, Func<IQueryable<ORegWaterFactEntity>, IQueryable<T>> projectionMethod)
        {
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod.Invoke(mainContext.ORegWaterFacts.Where(t => t.WaterObjectId == objId)).ToList();
            }
        }
        #region BaseInfo

        /// <summary>
        /// создать или обновить объект
        /// </summary>
        /// <param name="objData"></param>
        public void CreateOrUpdate(IWaterObjectData objData)
        {
            try
            {
                // Both null and empty string count as new, so an Id of "" leads to a freshly
                // generated Id rather than a lookup.
                if (string.IsNullOrEmpty(objData.Id))
                    Create(objData);
                else
                    Update(objData);
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException e)
            {
                // The validation error is rethrown carrying only the first validation message of
                // the first failing entity, falling back to the original message if that first
                // entry is null.
                throw new System.Data.Entity.Validation.DbEntityValidationException(
                    e.EntityValidationErrors.First() != null && e.EntityValidationErrors.First().ValidationErrors.First() != null
                        ? e.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage
                        : e.Message);
            }
            catch (Exception e)
            {
                // Any other failure is rewrapped as a plain Exception with the same message; the
                // original type and inner exception are not kept.
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// создание объекта
        /// </summary>
        /// <param name="objData"></param>
        public void Create(IWaterObjectData objData)
        {
            using (var mainContext = new MainContext())
            {
                // The Id is set before FillFields so the coordinate record written there can refer
                // to this object's Id.
                var waterObjEntity = new WaterObjectEntity { Id = Common.NewGuid() };
                FillFields(objData, ref waterObjEntity, mainContext);
                mainContext.WaterObjects.Add(waterObjEntity);
                mainContext.SaveChanges();
                // The generated Id is written back into objData, so after CreateOrUpdate the
                // caller's data holds the key of the saved row.
                objData.Id = waterObjEntity.Id;
            }
        }

        /// <summary>
        /// обновление объекта
        /// </summary>
        /// <param name="objData"></param>
        public void Update(IWaterObjectData objData)
        {
            using (var mainContext = new MainContext())
            {
                var waterObjEntity = mainContext.WaterObjects.Find(objData.Id);
                // FillFields changes the tracked entity, so the single SaveChanges below writes
                // both the field changes and the coordinates together.
                FillFields(objData, ref waterObjEntity, mainContext);
                mainContext.SaveChanges();
            }
        }

        /// <summary>
        /// заполнение полей
        /// </summary>
        /// <param name="waterObjData"></param>
        /// <param name="waterObjEntity"></param>
        private void FillFields(IWaterObjectData waterObjData, ref WaterObjectEntity waterObjEntity, MainContext mainContext)
        {
            // The entity is passed through a CObjectEntity variable so the shared base-field
            // filler can set the common fields before the water-specific ones below.
            CObjectEntity cObjEntity = waterObjEntity;
            TheBusinessLayer.CObjectLogic.FillBaseFields(waterObjData, ref cObjEntity);
            waterObjEntity.AreaType = waterObjData.AreaType;
            waterObjEntity.OrdNum = waterObjData.OrdNum;
            waterObjEntity.WaterPurposeId = waterObjData.WaterPurposeId;
            waterObjEntity.WaterSpeciesId = waterObjData.WaterSpeciesId;
            waterObjEntity.Code = waterObjData.Code;
            waterObjEntity.LimG = waterObjData.LimG;
            waterObjEntity.SVLimG = waterObjData.SVLimG;
            // The coordinates are staged in the caller's context and only reach the database with
            // that caller's SaveChanges.
            TheBusinessLayer.CObjectLogic.CreateOrUpdateCoordSingle(waterObjEntity.Id, waterObjData.X, waterObjData.Y, ref mainContext);
        }

        #endregion

        #region Facts
        /// <summary>
        /// создать или обновить
        /// </summary>
        /// <param name="id"></param>
        /// <param name="objId"></param>
        /// <param name="orgPolId"></param>
        /// <param name="sBG"></param>
        /// <returns></returns>
        public string CreateOrUpdateFact(string id, string objId, string orgPolId, decimal? sBG)
        {
            try
            {
                ORegWaterFactEntity fact;
                using (var mainContext = new MainContext())
                {
                    // Only a null id creates a new fact with a generated key; any other value,
                    // including an empty string, is looked up with Find.
                    if (id == null)
                    {
                        id = Common.NewGuid();
                        fact = new ORegWaterFactEntity { Id = id };
                        mainContext.ORegWaterFacts.Add(fact);
                    }
                    else
                        fact = mainContext.ORegWaterFacts.Find(id);
                    fact.WaterObjectId = objId;
                    fact.OrgPollutantId = orgPolId;
                    fact.SBG = sBG;
                    mainContext.SaveChanges();
                }
                // The id is returned so that a caller creating a fact learns the key that was
                // generated for it.
                return id;
            }
            catch (DbUpdateException e)
            {
                // Uses the message two levels down, which is where the database provider's own
                // error text is usually carried, falling back to the outer message when that level
                // is missing.
                throw new DbUpdateException(
                    e.InnerException != null && e.InnerException.InnerException != null ? e.InnerException.InnerException.Message : e.Message, e.InnerException);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// Удалить загрязнение
        /// </summary>
        /// <param name="Id"></param>
        public void DeleteFact(string Id)
        {
            using (var mainContext = new MainContext())
            {
                try
                {
                    mainContext.ORegWaterFacts.Remove(mainContext.ORegWaterFacts.Find(Id));
                    mainContext.SaveChanges();
                }
                catch (DbUpdateException e)
                {
                    // The rethrown exception carries the innermost message, the original exception
                    // and the context.
                    throw new PelveRelDbException(
                        e.InnerException != null && e.InnerException.InnerException != null ? e.InnerException.InnerException.Message : e.Message, e, mainContext);
                }
                catch (Exception e)
                {
                    throw new Exception(e.Message, e.InnerException);
                }
            }
        }
        #endregion
    }
}
