/*
 * Saves emission-source objects (EmissObjects), which can be listed by the ParentId of another
 * object, along with their per-pollutant fact rows (ORegEmissFacts). Each call creates its own
 * MainContext. Read methods turn change detection off and materialize the caller's projection
 * before the context closes. CreateOrUpdate chooses Create or Update by whether Id is empty, and
 * both go through FillFields, which hands the base columns and the coordinates to
 * TheBusinessLayer.CObjectLogic, passing along the same context. Fact rows are kept apart, through
 * CreateOrUpdateFact and DeleteFact, keyed by their own id.
 */
namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    using CaltaVia;
    using FenbeZa.BusinessLayer.ApplicationFacade;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class EmissObjectLogic : IEmissObjectLogic
    {

        public T GetEmissObject<T>(string objId, Func<EmissObjectEntity, T> projectionMethod)
        {
            using (var db = new MainContext())
            {
                db.Configuration.AutoDetectChangesEnabled = false;
                // Find gives null for an unknown id, and the projection then receives null; it
                // runs while the context is still open.
                return projectionMethod(db.EmissObjects.Find(objId));
            }
        }

        public List<T> GetEmissObjects<T>(Func<IQueryable<EmissObjectEntity>, IQueryable<T>> projectionMethod)
        {
            using (var db = new MainContext())
            {
                db.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(db.EmissObjects).ToList();
            }
        }

        public List<T> GetEmissObjectsByCObj<T>(string objId, Func<IQueryable<EmissObjectEntity>, IQueryable<T>> projectionMethod)
        {
            using (var db = new MainContext())
            {
                db.Configuration.AutoDetectChangesEnabled = false;
                // Lists the objects whose ParentId equals the given id; the sort order is left to
                // the projection.
                return projectionMethod(db.EmissObjects.Where(t=>t.ParentId == objId)).ToList();
            }
        }

        public List<T> GetEmissFacts<T>(string objId, Func<IQueryable<ORegEmissFactEntity>, IQueryable<T>> projectionMethod)
        {
            using (var db = new MainContext())
            {
                db.Configuration.AutoDetectChangesEnabled = false;
                // Lists the fact rows of one emission object, matched on EmissObjectId.
                return projectionMethod(db.ORegEmissFacts.Where(t => t.EmissObjectId == objId)).ToList();
            }
        }


        /// <summary>
        /// Сохранение объекта
        /// </summary>
        /// <param name="objData"></param>
        public void CreateOrUpdate(IEmissObjectData objData)
        {
            try
            {
                // A null or empty Id marks a new object.
                if (string.IsNullOrEmpty(objData.Id))
                {
                    Create(objData);
                }
                else
                {
                    Update(objData);
                }
            }

            catch (System.Data.Entity.Validation.DbEntityValidationException ex)
            {
                // The message of the first validation error of the first failing entity replaces
                // EF's general text; no inner exception is passed on here.
                throw new System.Data.Entity.Validation.DbEntityValidationException(ex.EntityValidationErrors.First() != null && ex.EntityValidationErrors.First().ValidationErrors.First() != null ? ex.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : ex.Message);
            }
            catch (Exception ex)
            {
                // Any other failure is rethrown as a plain Exception carrying only the message.
                throw new Exception(ex.Message);
            }

        }

        /// <summary>
        /// Добавление объекта
        /// </summary>
        public void Create(IEmissObjectData objData)
        {
            using (var db = new MainContext())
            {
                // The key must be set before FillFields, because FillFields passes
                // emissObjEntity.Id to CreateOrUpdateCoordSingle, which ties the coordinates to
                // this new id.
                var objEntity = new EmissObjectEntity() {Id = Common.NewGuid()};
                FillFields(objData, ref objEntity, db);
                db.EmissObjects.Add(objEntity);
                db.SaveChanges();
                // Writing the key back lets a later CreateOrUpdate with the same object reach
                // Update.
                objData.Id = objEntity.Id;
            }
        }

        /// <summary>
        /// Изменение объекта
        /// </summary>
        public void Update(IEmissObjectData objData)
        {
            using (var db = new MainContext())
            {
                // Change detection stays on, so SaveChanges sees the fields FillFields changed on
                // the tracked entity.
                var objEntity = db.EmissObjects.Find(objData.Id);
                FillFields(objData, ref objEntity, db);
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Заполнить поля для сохранения
        /// </summary>
        /// <param name="emissObjData">данные для сохранения</param>
        /// <param name="emissObjEntity">сущность</param>
        /// <param name="mainContext"></param>
        private void FillFields(IEmissObjectData emissObjData, ref EmissObjectEntity emissObjEntity, MainContext mainContext)
        {
            // A ref argument must match the parameter type exactly, so a CObjectEntity variable is
            // used; it refers to the same object, so base fields set by FillBaseFields land on
            // emissObjEntity, while any reassignment of the reference stays in this local copy.
            CObjectEntity emissObjEntity1 = emissObjEntity;
            TheBusinessLayer.CObjectLogic.FillBaseFields(emissObjData, ref emissObjEntity1);
            emissObjEntity.AreaType = emissObjData.AreaType;
            emissObjEntity.OrdNum = emissObjData.OrdNum;
            emissObjEntity.Code = emissObjData.Code;
            emissObjEntity.EOType = emissObjData.EOType;
            emissObjEntity.Height = emissObjData.Height;
            emissObjEntity.Diameter = emissObjData.Diameter;
            emissObjEntity.Length = emissObjData.Length;
            emissObjEntity.Width = emissObjData.Width;
            emissObjEntity.TempGVS = emissObjData.TempGVS;
            emissObjEntity.SpeedGVS = emissObjData.SpeedGVS;
            emissObjEntity.VolumeGVS = emissObjData.VolumeGVS;
            emissObjEntity.PercPng = emissObjData.PercPng;
            emissObjEntity.MogCO2 = emissObjData.MogCO2;
            // The coordinates are saved last, under the entity's Id, and the same context is
            // passed so that its changes can go out with the caller's SaveChanges.
            TheBusinessLayer.CObjectLogic.CreateOrUpdateCoordSingle(emissObjEntity.Id, emissObjData.X, emissObjData.Y, ref mainContext);
        }

        /// <summary>
        /// Изменение/добавление
        /// </summary>
        /// <param name="id"></param>
        /// <param name="objId"></param>
        /// <param name="orgPolId"></param>
        /// <param name="mOG"></param>
        /// <param name="emissPower"></param>
        /// <returns></returns>
        public string CreateOrUpdateFact(string id, string objId, string orgPolId, decimal? mOG, decimal? emissPower)
        {
            try
            {
                using (var db = new MainContext())
                {
                    ORegEmissFactEntity orf;
                    // Only null means a new fact, which gets a generated key; an empty string goes
                    // to Find like any other id.
                    if (id == null)
                    {
                        id = Common.NewGuid();
                        orf = new ORegEmissFactEntity { Id = id };
                        db.ORegEmissFacts.Add(orf);
                    }
                    else
                        orf = db.ORegEmissFacts.Find(id);
               
                    orf.EmissObjectId = objId;
                    orf.OrgPollutantId = orgPolId;
                    orf.MOG = mOG;
                    orf.EmissPower = emissPower;
                    db.SaveChanges();
                }
                // The generated or given id is returned, so a caller creating a fact learns its
                // new key.
                return id;
            }
            catch (System.Data.Entity.Infrastructure.DbUpdateException ex)
            {
                // The inner-inner exception, when present, usually holds the database error, so
                // its message is used; otherwise the outer message is kept.
                throw new System.Data.Entity.Infrastructure.DbUpdateException(ex.InnerException != null && ex.InnerException.InnerException != null ? ex.InnerException.InnerException.Message : ex.Message, ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Удаление из фактических данных
        /// </summary>
        /// <param name="Id">Id фактического выброса</param>
        public void DeleteFact(string Id)
        {
            using (var context = new MainContext())
            {
                try
                {
                    // The fact is loaded by Find first, because Remove only works on an entity the
                    // context tracks.
                    context.ORegEmissFacts.Remove(context.ORegEmissFacts.Find(Id));
                    context.SaveChanges();
                }
                catch (System.Data.Entity.Infrastructure.DbUpdateException ex)
                {
                    // The context is handed to PelveRelDbException while it is still open, before
                    // the using block disposes it.
                    throw new PelveRelDbException(ex.InnerException != null && ex.InnerException.InnerException != null ? ex.InnerException.InnerException.Message : ex.Message, ex, context);
                }
                catch (Exception ex)
                {
                    // Any other failure is rethrown as a plain Exception with the same message and
                    // inner exception.
                    throw new Exception(ex.Message, ex.InnerException);
                }
            }
        }
    }
}
