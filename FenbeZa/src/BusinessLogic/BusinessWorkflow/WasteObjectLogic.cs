/*
 * Reads and writes waste objects and their child rows (waste facts, yearly allocations and yearly
 * capacities) through Entity Framework. Each call opens its own MainContext, so methods share no
 * tracked state. Read methods apply a caller-supplied projection to a filtered IQueryable and call
 * ToList before the context is disposed. Write methods go through a CreateOrUpdate dispatcher that
 * picks Create or Update by whether an id is present. A Fill helper copies the fields before
 * SaveChanges, and failures are re-thrown with a shorter message taken from nested validation or
 * database errors.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Linq;
using System.Linq.Expressions;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    public class WasteObjectLogic : IWasteObjectLogic
    {
        /// <summary>
        /// Loads one waste object by primary key and runs the projection while the context is still
        /// open. Find yields null when no row has that id, and the projection then receives null.
        /// </summary>
        public T GetWasteObject<T>(string objId, Func<WasteObjectEntity, T> projectionMethod)
        {
            using (var context = new MainContext())
            {
                // These reads never call SaveChanges, so turning off automatic change detection
                // only skips bookkeeping and does not change the data returned.
                context.Configuration.AutoDetectChangesEnabled = false;
                WasteObjectEntity wasteObject = context.WasteObjects.Find(objId);
                return projectionMethod(wasteObject);
            }
        }

        public List<T> GetWasteObjects<T>(Func<IQueryable<WasteObjectEntity>, IQueryable<T>> projectionMethod)
        {
            using (var context = new MainContext())
            {
                context.Configuration.AutoDetectChangesEnabled = false;
                // ToList runs the query inside the using block; a bare IQueryable returned from
                // here would fail once the context is disposed.
                return projectionMethod(context.WasteObjects).ToList();
            }
        }

        public List<T> GetWasteObjectsByCObj<T>(string objId, Func<IQueryable<WasteObjectEntity>, IQueryable<T>> projectionMethod)
        {
            using (var context = new MainContext())
            {
                context.Configuration.AutoDetectChangesEnabled = false;
                // The ParentId filter is applied before the projection, so the projection only
                // sees direct children of objId.
                return projectionMethod(context.WasteObjects.Where(t => t.ParentId == objId)).ToList();
            }
        }

        public List<T> GetWasteObjectsByOrg<T>(string organizationId, Func<IQueryable<WasteObjectEntity>, IQueryable<T>> projectionMethod)
        {
            using (var context = new MainContext())
            {
                context.Configuration.AutoDetectChangesEnabled = false;
                // Rows reach the projection already sorted by Name; a projection that orders again
                // replaces this order.
                return projectionMethod(context.WasteObjects.Where(t => t.OrganizationId == organizationId).OrderBy(t => t.Name)).ToList();
            }
        }

        /// <summary>
        /// Returns waste objects whose Okato roots include the Okato of the given CpTotalOkato row.
        /// With an organization id, the candidates are that organization's objects. With null, the
        /// organization is read from the CpTotalOkato row's CalcPayment, and the candidates are
        /// objects whose Organization.Id differs from it. Candidates are loaded into memory and
        /// filtered one by one, so the projection runs as LINQ to Objects, not SQL.
        /// </summary>
        public List<T> GetWasteObjectsByOrgOkatoFilter<T>(string organizationId, string cpTotalOkatoId, Func<IQueryable<WasteObjectEntity>, IQueryable<T>> projectionMethod)
        {
            using (var context = new MainContext())
            {
                context.Configuration.AutoDetectChangesEnabled = false;
                // Both branches call ToList, so the candidate query has finished before the Find
                // and GetOkatoRoots calls below run.
                IEnumerable<WasteObjectEntity> tempResult;
                if (organizationId != null)
                    tempResult =
                        context.WasteObjects.Where(t => t.OrganizationId == organizationId).OrderBy(t => t.Name).ThenBy(t => t.Location)
                            .ToList();
                else
                {
                    // The null organizationId is replaced here, and the next query excludes this
                    // organization rather than selecting it. This branch goes through the
                    // Organization navigation instead of OrganizationId.
                    organizationId = context.CpTotalOkatos.Find(cpTotalOkatoId).CalcPayment.OrganizationId;
                    tempResult = context.WasteObjects.Where(t => t.Organization.Id != organizationId).OrderBy(t => t.Name).ThenBy(t => t.Location)
                            .ToList();
                }
                // The target Okato id comes from the same CpTotalOkato row; in the null branch,
                // Find returns the instance already loaded into the context instead of querying
                // again.
                string okatoId = context.CpTotalOkatos.Find(cpTotalOkatoId).Okato.Id;
                List<WasteObjectEntity> filteredResult = new List<WasteObjectEntity>();
                foreach (WasteObjectEntity wasteObject in tempResult)
                {
                    // An object is kept when the list GetOkatoRoots returns for its own Okato id
                    // contains the target. For example, if that list is {A, B}, target B keeps the
                    // object and target C drops it.
                    if (TheBusinessLayer.GeneralLogic.GetOkatoRoots(wasteObject.Okato.Id).Contains(okatoId))
                        filteredResult.Add(wasteObject);
                }
                // AsQueryable over the in-memory list runs the projection without SQL translation,
                // and the Name-then-Location order of the candidates is preserved.
                return projectionMethod(filteredResult.AsQueryable()).ToList();
            }
        }

        public List<T> GetWasteFacts<T>(string objId, Func<IQueryable<ORegWasteFactEntity>, IQueryable<T>> projectionMethod)
        {
            using (var context = new MainContext())
            {
                context.Configuration.AutoDetectChangesEnabled = false;
                // Facts are filtered by WasteObjectId before the projection, which decides only
                // shape and order.
                return projectionMethod(context.ORegWasteFacts.Where(t => t.WasteObjectId == objId)).ToList();
            }
        }

        /// <summary>
        /// A null or empty Id creates and any other value updates. Create writes the generated id
        /// back into objData, so the caller reads the new id from the same object after this
        /// returns.
        /// </summary>
        public void CreateOrUpdate(IWasteObjectData objData)
        {
            try
            {
                if (string.IsNullOrEmpty(objData.Id))
                    Create(objData);
                else
                    Update(objData);
            }
            catch (DbEntityValidationException e)
            {
                // Only one message is passed on: the first validation error of the first failing
                // entity. For example, two invalid entities with three errors in total yield just
                // the first error of the first entity.
                throw new DbEntityValidationException(e.EntityValidationErrors.First() != null && e.EntityValidationErrors.First().ValidationErrors.First() != null ? e.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : e.Message);
            }
            catch (Exception e)
            {
                // Any other failure is re-thrown with its message only.
                throw new Exception(e.Message);
            }
        }

        public void Create(IWasteObjectData objData)
        {
            using (var context = new MainContext())
            {
                // The key is generated before FillFields, because FillFields passes
                // wasteObjEntity.Id to the coordinate call before anything is saved.
                WasteObjectEntity wasteObjEntity = new WasteObjectEntity() { Id = Common.NewGuid() };
                // FillFields hands this context on to CreateOrUpdateCoordSingle, so any changes
                // that call makes on it are saved by the SaveChanges below, together with the
                // object.
                FillFields(objData, ref wasteObjEntity, context);
                context.WasteObjects.Add(wasteObjEntity);
                context.SaveChanges();
                // The id is copied back only after SaveChanges succeeds; after a failed insert
                // objData.Id stays empty, and a repeated call goes to Create again.
                objData.Id = wasteObjEntity.Id;
            }
        }

        public void Update(IWasteObjectData objData)
        {
            using (var context = new MainContext())
            {
                // The row is tracked, so FillFields overwrites it in place and SaveChanges sends
                // only the properties whose values changed.
                WasteObjectEntity organizationEntity = context.WasteObjects.Find(objData.Id);
                FillFields(objData, ref organizationEntity, context);
                context.SaveChanges();
            }
        }
        
        /// <summary>
        /// Copies every listed field unconditionally, so a null or default value in wasteObjData
        /// overwrites the stored value.
        /// </summary>
        private void FillFields(IWasteObjectData wasteObjData, ref WasteObjectEntity wasteObjEntity, MainContext mainContext)
        {
            // A ref argument must match the parameter type exactly, so the entity is passed
            // through a CObjectEntity local; CObjectLogic fills the shared base fields on the same
            // instance.
            CObjectEntity cObjEntity = wasteObjEntity;
            TheBusinessLayer.CObjectLogic.FillBaseFields(wasteObjData, ref cObjEntity);
            wasteObjEntity.RegNumWSO = wasteObjData.RegNumWSO;
            wasteObjEntity.IndSpec = wasteObjData.IndSpec;
            wasteObjEntity.IndZone = wasteObjData.IndZone;
            wasteObjEntity.MedArea = wasteObjData.MedArea;
            wasteObjEntity.PrtSys = wasteObjData.PrtSys;

            #region Регистрация в реестре

            wasteObjEntity.GRORONum = wasteObjData.GRORONum;
            wasteObjEntity.GROROOrderNum = wasteObjData.GROROOrderNum;
            wasteObjEntity.GRORODocNum = wasteObjData.GRORODocNum;
            wasteObjEntity.GRORODocDate = wasteObjData.GRORODocDate;
            wasteObjEntity.UchNumORO = wasteObjData.UchNumORO;
            wasteObjEntity.InvDate = wasteObjData.InvDate;
            wasteObjEntity.OROName = wasteObjData.OROName;
            // This is the one copy in the region where the names differ: the entity's SubjId takes
            // the data object's SubjectId.
            wasteObjEntity.SubjId = wasteObjData.SubjectId;
            wasteObjEntity.NasPoint = wasteObjData.NasPoint;
            wasteObjEntity.NasPointDir = wasteObjData.NasPointDir;
            wasteObjEntity.NasPointDis = wasteObjData.NasPointDis;
            wasteObjEntity.VodObj = wasteObjData.VodObj;
            wasteObjEntity.VodObjDis = wasteObjData.VodObjDis;
            wasteObjEntity.OROOrder = wasteObjData.OROOrder;
            wasteObjEntity.OROTypeId = wasteObjData.OROTypeId;
            wasteObjEntity.ProjName = wasteObjData.ProjName;
            wasteObjEntity.ProjDate = wasteObjData.ProjDate;
            wasteObjEntity.ProjNum = wasteObjData.ProjNum;
            wasteObjEntity.RecDate = wasteObjData.RecDate;
            wasteObjEntity.RecType = wasteObjData.RecType;
            wasteObjEntity.OROArea = wasteObjData.OROArea;
            wasteObjEntity.OROCapSumM = wasteObjData.OROCapSumM;
            wasteObjEntity.OROCapSumT = wasteObjData.OROCapSumT;
            wasteObjEntity.OROAllocSumM = wasteObjData.OROAllocSumM;
            wasteObjEntity.OROAllocSumT = wasteObjData.OROAllocSumT;
            wasteObjEntity.MonitorKnd = wasteObjData.MonitorKnd;
            wasteObjEntity.IsNvos = wasteObjData.IsNvos;
            wasteObjEntity.LicName = wasteObjData.LicName;
            wasteObjEntity.LicDate = wasteObjData.LicDate;
            wasteObjEntity.LicNum = wasteObjData.LicNum;
            wasteObjEntity.LICRPNId = wasteObjData.LICRPNId;
            #endregion

            // Coordinates are written last and keyed by the entity id, which is already set on
            // both the create and the update path.
            TheBusinessLayer.CObjectLogic.CreateOrUpdateCoordSingle(wasteObjEntity.Id, wasteObjData.X, wasteObjData.Y, ref mainContext);
        }

        /// <summary>
        /// Метод доавбления/редактирования отходов в составе отходов объекта НВОС
        /// </summary>
        /// <param name="id"></param>
        /// <param name="objId"></param>
        /// <param name="orgPolId"></param>
        /// <returns>Id записи в OReg_WasteFact</returns>
        public string CreateOrUpdateFact(string id, string objId, string orgPolId, decimal? razm)
        {
            try
            {
                using (var context = new MainContext())
                {
                    ORegWasteFactEntity wasteFact;
                    // Only null creates here; unlike CreateOrUpdate, an empty string counts as an
                    // existing id and is looked up.
                    if (id == null)
                    {
                        id = Common.NewGuid();
                        wasteFact = new ORegWasteFactEntity() { Id = id };
                        // The entity is added before its fields are set; it is tracked as Added,
                        // so the values assigned below are still inserted.
                        context.ORegWasteFacts.Add(wasteFact);
                    }
                    else
                    {
                        wasteFact = context.ORegWasteFacts.Find(id);
                    }
                    wasteFact.WasteObjectId = objId;
                    wasteFact.OrgPollutantId = orgPolId;
                    wasteFact.Razm = razm;
                    context.SaveChanges();
                }
                // Returns either the newly generated id or the id that was passed in.
                return id;
            }
            catch (DbUpdateException e)
            {
                // The message comes from two InnerException levels down when that level exists,
                // otherwise from the outer exception; the first inner exception is attached as
                // InnerException.
                throw new DbUpdateException(e.InnerException != null && e.InnerException.InnerException != null ? e.InnerException.InnerException.Message : e.Message, e.InnerException);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// Метод удаления отходов в составе объекта НВОС
        /// </summary>
        /// <param name="Id"></param>
        public void DeleteFact(string Id)
        {
            using (var context = new MainContext())
            {
                try
                {
                    // Find loads the row so that Remove has a tracked entity to delete;
                    // SaveChanges then issues the delete.
                    context.ORegWasteFacts.Remove(context.ORegWasteFacts.Find(Id));
                    context.SaveChanges();
                }
                catch (DbUpdateException e)
                {
                    // The context is handed to PelveRelDbException while it is still alive, which
                    // is why this try block sits inside the using block rather than around it.
                    throw new PelveRelDbException(e.InnerException != null && e.InnerException.InnerException != null ? e.InnerException.InnerException.Message : e.Message, e, context);
                }
                catch (Exception e)
                {
                    throw new Exception(e.Message, e.InnerException);
                }
            }
        }

        /// <summary>
        /// Returns the allocation rows of one waste object, shaped by the projection.
        /// </summary>
        public List<T> GetOROAllocation<T>(string wasteObjectId, Func<IQueryable<OROAllocationEntity>, IQueryable<T>> projectionMethod)
        {
            using (var context = new MainContext())
            {
                context.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(context.OROAllocations.Where(oro => oro.WasteObjectId == wasteObjectId)).ToList();
            }
        }

        /// <summary>
        /// Returns the capacity rows of one waste object, shaped by the projection.
        /// </summary>
        public List<T> GetOROCapacity<T>(string wasteObjectId, Func<IQueryable<OROCapacityEntity>, IQueryable<T>> projectionMethod)
        {
            using (var context = new MainContext())
            {
                context.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(context.OROCapacities.Where(oro => oro.WasteObjectId == wasteObjectId)).ToList();
            }
        }

        /// <summary>
        /// Same dispatch as CreateOrUpdate, but the id is generated here and passed into
        /// CreateOROAllocation, so the caller gets it as the return value for new rows as well.
        /// </summary>
        public string CreateOrUpdateOROAllocation(string id, decimal sum, short year, string unitMeasureId, string wasteObjectId)
        {
            try
            {
                if (string.IsNullOrEmpty(id))
                {
                    id = Common.NewGuid();
                    CreateOROAllocation(id, sum, year, unitMeasureId, wasteObjectId);
                }
                else
                    UpdateOROAllocation(id, sum, year, unitMeasureId, wasteObjectId);
                return id;
            }
            catch (DbEntityValidationException e)
            {
                // Keeps only the first validation message, as in CreateOrUpdate, and attaches the
                // original inner exception.
                throw new DbEntityValidationException(e.EntityValidationErrors.First() != null && e.EntityValidationErrors.First().ValidationErrors.First() != null ? e.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : e.Message, e.InnerException);
            }
            catch (DbUpdateException e)
            {
                // When the innermost message mentions UK_ORO_ALLOCATION, a fixed Russian text is
                // used instead, saying an allocation for this year already exists; any other
                // update failure keeps its outer message.
                throw new DbUpdateException(e.InnerException != null && e.InnerException.InnerException != null && e.InnerException.InnerException.Message.Contains("UK_ORO_ALLOCATION") ? "Уже есть размещение за этот год." : e.Message, e.InnerException);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        public void CreateOROAllocation(string id, decimal sum, short year, string unitMeasureId, string wasteObjectId)
        {
            using (var context = new MainContext())
            {
                // The id comes from the caller, not from Common.NewGuid, so
                // CreateOrUpdateOROAllocation already knows which id to return.
                OROAllocationEntity OROAllocationEntityItem = new OROAllocationEntity() { Id = id };
                FillFieldsOROAllocation(sum, year, unitMeasureId, wasteObjectId, ref OROAllocationEntityItem);
                context.OROAllocations.Add(OROAllocationEntityItem);
                context.SaveChanges();
            }
        }

        public void UpdateOROAllocation(string id, decimal sum, short year, string unitMeasureId, string wasteObjectId)
        {
            using (var context = new MainContext())
            {
                // All four fields are overwritten, WasteObjectId included, so an update can also
                // move the allocation to a different waste object.
                OROAllocationEntity organizationEntity = context.OROAllocations.Find(id);
                FillFieldsOROAllocation(sum, year, unitMeasureId, wasteObjectId, ref organizationEntity);
                context.SaveChanges();
            }
        }

        public void DeleteOROAllocation(string OROAllocationId)
        {
            try
            {
                using (var context = new MainContext())
                {
                    // Find loads the allocation first so that Remove has a tracked entity to
                    // delete.
                    context.OROAllocations.Remove(context.OROAllocations.Find(OROAllocationId));
                    context.SaveChanges();
                }
            }
            catch (DbUpdateException e)
            {
                // Uses the same two-level message extraction as the fact methods, without a
                // special text for constraint names.
                throw new DbUpdateException(e.InnerException != null && e.InnerException.InnerException != null ? e.InnerException.InnerException.Message : e.Message, e.InnerException);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Create and update both go through this helper, so both paths write the same four
        /// properties.
        /// </summary>
        private void FillFieldsOROAllocation(decimal sum, short year, string unitMeasureId, string wasteObjectId, ref OROAllocationEntity oroAllocationEntity)
        {
            oroAllocationEntity.Sum = sum;
            oroAllocationEntity.Year = year;
            oroAllocationEntity.UnitMeasureId = unitMeasureId;
            oroAllocationEntity.WasteObjectId = wasteObjectId;
        }

        /// <summary>
        /// Mirrors CreateOrUpdateOROAllocation for capacities: an empty id generates a new one,
        /// which is returned after the insert.
        /// </summary>
        public string CreateOrUpdateOROCapacity(string id, decimal capacity, short year, string unitMeasureId, string wasteObjectId)
        {
            try
            {
                if (string.IsNullOrEmpty(id))
                {
                    id = Common.NewGuid();
                    CreateOROCapacity(id, capacity, year, unitMeasureId, wasteObjectId);
                }
                else
                    UpdateOROCapacity(id, capacity, year, unitMeasureId, wasteObjectId);
                return id;
            }
            catch (DbEntityValidationException e)
            {
                throw new DbEntityValidationException(e.EntityValidationErrors.First() != null && e.EntityValidationErrors.First().ValidationErrors.First() != null ? e.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : e.Message, e.InnerException);
            }
            catch (DbUpdateException e)
            {
                // When the innermost message mentions UK_ORO_CAPACITY, a fixed Russian text is
                // used instead, saying a capacity for this year already exists.
                throw new DbUpdateException(e.InnerException != null && e.InnerException.InnerException != null && e.InnerException.InnerException.Message.Contains("UK_ORO_CAPACITY") ? "Уже есть вместимость за этот год." : e.Message, e.InnerException);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// The last parameter is named cobjectId here, but FillFieldsOROCapacity writes it to
        /// WasteObjectId, just as on the update path.
        /// </summary>
        public void CreateOROCapacity(string id, decimal capacity, short year, string unitMeasureId, string cobjectId)
        {
            using (var context = new MainContext())
            {
                OROCapacityEntity OROCapacityEntityItem = new OROCapacityEntity() { Id = id };
                FillFieldsOROCapacity(capacity, year, unitMeasureId, cobjectId, ref OROCapacityEntityItem);
                context.OROCapacities.Add(OROCapacityEntityItem);
                context.SaveChanges();
            }
        }

        public void UpdateOROCapacity(string id, decimal capacity, short year, string unitMeasureId, string wasteObjectId)
        {
            using (var context = new MainContext())
            {
                // The tracked capacity row is overwritten in place, so SaveChanges sends only the
                // properties whose values changed.
                OROCapacityEntity organizationEntity = context.OROCapacities.Find(id);
                FillFieldsOROCapacity(capacity, year, unitMeasureId, wasteObjectId, ref organizationEntity);
                context.SaveChanges();
            }
        }

        public void DeleteOROCapacity(string OROCapacityId)
        {
            try
            {
                using (var context = new MainContext())
                {
                    // Find loads the capacity first so that Remove has a tracked entity to delete.
                    context.OROCapacities.Remove(context.OROCapacities.Find(OROCapacityId));
                    context.SaveChanges();
                }
            }
            catch (DbUpdateException e)
            {
                throw new DbUpdateException(e.InnerException != null && e.InnerException.InnerException != null ? e.InnerException.InnerException.Message : e.Message, e.InnerException);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Create and update both go through this helper, so both paths write the same four
        /// properties.
        /// </summary>
        private void FillFieldsOROCapacity(decimal capacity, short year, string unitMeasureId, string wasteObjectId, ref OROCapacityEntity oroCapacityEntity)
        {
            oroCapacityEntity.Capacity = capacity;
            oroCapacityEntity.Year = year;
            oroCapacityEntity.UnitMeasureId = unitMeasureId;
            oroCapacityEntity.WasteObjectId = wasteObjectId;
        }
    }
}
