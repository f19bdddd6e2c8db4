/*
 * Reads and writes CObject records and the rows attached to them: coordinates, okved codes,
 * classification criteria, technologies, planned actions, capture means, metering devices,
 * pollutant links and production values, all through the Entity Framework MainContext. Most
 * methods open their own MainContext, do one piece of work and dispose it, so nothing is shared
 * between calls. Read methods take a projection delegate and materialize it with ToList while the
 * context is still open. Write methods mostly follow one pattern: a null or empty Id creates a row
 * with an Id from Common.NewGuid, any other Id is loaded with Find and overwritten, and
 * SaveChanges then commits the change. Database errors on writes are rethrown carrying the
 * innermost message, and CreateOrUpdateCoordSingle works in a context the caller passes and leaves
 * saving to the caller.
 */
namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Validation;
    using System.Linq;
    using CaltaVia;
    using CaltaVia.ApplicationFacade;
    using FenbeZa.BusinessLayer.ApplicationFacade;

    /// <summary>
    /// The class has no fields, so an instance carries nothing between calls. Each operation gets
    /// its data from its arguments and from a MainContext that it opens itself or, in
    /// CreateOrUpdateCoordSingle, that the caller supplies.
    /// </summary>
    public class CObjectLogic : FenbeZa.BusinessLayer.ApplicationFacade.ICObjectLogic
    {
        /// <summary>
        /// Change tracking is turned off because reads here never save. The projection must finish
        /// within the call, because the context is disposed after ToList.
        /// </summary>
        public List<T> GetCObjects<T>(Func<IQueryable<CObjectEntity>, IQueryable<T>> projectionMethod)
        {
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                // projectionMethod receives the whole CObjects set, unfiltered, so any Where,
                // OrderBy and Select come from the delegate, and ToList runs them as one query.
                // For example, GetCObjectsFilterByOrgIdByType passes a delegate that adds its
                // filter and Name order before calling the caller's projection.
                return projectionMethod(mainContext.CObjects).ToList();
            }
        }

        /// <summary>
        /// Find returns null for an unknown id, and the projection receives that null.
        /// </summary>
        public T GetCObject<T>(string objId, Func<CObjectEntity, T> projectionMethod)
        {
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                // Find first looks among entities this context already tracks. Because the context
                // was just created and tracks nothing, it always queries by primary key. The
                // projection runs while the context is still open.
                return projectionMethod(mainContext.CObjects.Find(objId));
            }
        }

        /// <summary>
        /// An empty Id means a new record; Create writes the generated Id back into objData.
        /// Validation errors are rethrown with only the first message, and the stack trace of the
        /// original exception is lost.
        /// </summary>
        public void CreateOrUpdate(FenbeZa.BusinessLayer.ApplicationFacade.ICObjectData objData)
        {
            try
            {
                if (string.IsNullOrEmpty(objData.Id)) // Если ИД не заполнен, добавляем, иначе — обновляем
                {
                    // Create uses its own context and saves before returning, so by the time
                    // control comes back here the new row is stored and objData.Id is filled.
                    Create(objData);
                }
                else
                {
                    // A non-empty Id is taken to be an existing record, and Update loads it by
                    // that Id.
                    Update(objData);
                }
            }
            catch (DbEntityValidationException valEx)
            {
                // First() throws when the list of validation errors is empty, so this null check
                // does not guard that case.
                throw new DbEntityValidationException(valEx.EntityValidationErrors.First() != null && valEx.EntityValidationErrors.First().ValidationErrors.First() != null ? valEx.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : valEx.Message);
            }
            catch (Exception ex)
            {
                // Any other failure, DbUpdateException included, reaches the caller as a plain
                // Exception that carries only the message. Callers cannot catch the original
                // exception type from this method.
                throw new Exception(ex.Message);
            }
        }
        
        /// <summary>
        /// Id is the only value not taken from objData, because FillFields never assigns Id. The
        /// entity therefore gets its new Id here, before the fields are copied.
        /// </summary>
        public void Create(FenbeZa.BusinessLayer.ApplicationFacade.ICObjectData objData) 
        {
            using (var mainContext = new MainContext())
            {
                var c = new CObjectEntity { Id = Common.NewGuid() };

                // c is passed by ref, but FillFields only sets its properties, so c still refers
                // to the same entity that is added below.
                FillFields(objData, ref c);

                mainContext.CObjects.Add(c);
                mainContext.SaveChanges();

                // The Id is written back only after SaveChanges succeeds. If the save fails, the
                // caller's object keeps an empty Id, and calling CreateOrUpdate again takes the
                // create path again.
                objData.Id = c.Id;
            }
        }

        /// <summary>
        /// This method does not turn off AutoDetectChangesEnabled, because SaveChanges relies on
        /// change detection to pick up the property edits that FillFields makes on the loaded
        /// entity.
        /// </summary>
        public void Update(FenbeZa.BusinessLayer.ApplicationFacade.ICObjectData objData)
        {
            using (var mainContext = new MainContext())
            {
                // Find returns null for an unknown Id, and FillFields then throws on the null
                // entity.
                var c = mainContext.CObjects.Find(objData.Id);

                FillFields(objData, ref c);

                mainContext.SaveChanges();
            }
        }

        public void Delete(string objId)
        {
            try
            {
                using (var mainContext = new MainContext())
                {

                    // Production values refer to the object and are removed in the same save; any
                    // other dependent rows still fail the delete with the database message
                    // surfaced below.
                    mainContext.ProductionValues.RemoveRange(mainContext.ProductionValues.Where(t => t.CObjectId == objId));

                    // RemoveRange enumerates the Where query, so the production values are loaded
                    // and marked deleted first. Find then loads the object itself. SaveChanges
                    // sends all of these deletes together.
                    mainContext.CObjects.Remove(mainContext.CObjects.Find(objId));

                    mainContext.SaveChanges();
                }
            }
            catch (DbUpdateException ex)
            {
                // The innermost message is usually the database provider's own text, which names
                // the violated constraint.
                throw new DbUpdateException(ex.InnerException != null && ex.InnerException.InnerException != null
                                                ? ex.InnerException.InnerException.Message : ex.Message, ex.InnerException);
            }
        }
        
        /// <summary>
        /// Copies every shared field onto the entity, including nulls, so any value left unset in
        /// cobjData clears the stored value.
        /// </summary>
        public void FillBaseFields(FenbeZa.BusinessLayer.ApplicationFacade.ICObjectBaseData cobjData, ref CObjectEntity cobjEntity)
        {
            // This method is public and takes ICObjectBaseData. FillFields passes its ICObjectData
            // argument here, so that interface converts to this one.
            cobjEntity.BaikalArea = cobjData.BaikalArea;
            cobjEntity.DrinkWTS = cobjData.DrinkWTS;
            cobjEntity.EcoDisZone = cobjData.EcoDisZone;
            cobjEntity.FishCat = cobjData.FishCat;
            cobjEntity.MedArea = cobjData.MedArea;
            cobjEntity.MGFon = cobjData.MGFon;
            cobjEntity.NorthArea = cobjData.NorthArea;
            cobjEntity.Exploitation = cobjData.Exploitation;
            cobjEntity.Location = cobjData.Location;
            cobjEntity.Name = cobjData.Name;
            cobjEntity.Type = cobjData.Type;
            // OkatoId sets the key directly. The territory methods below later read the Okato
            // navigation property that this key points to.
            cobjEntity.OkatoId = cobjData.OkatoId;
            // The organisation filters in this class compare Organization.Id, which is the
            // organisation this key refers to.
            cobjEntity.OrganizationId = cobjData.OrganizationId;
            cobjEntity.PopulLoc = cobjData.PopulLoc;
            cobjEntity.ProtectArea = cobjData.ProtectArea;
            cobjEntity.UrbanAir = cobjData.UrbanAir;
            cobjEntity.WatershedId = cobjData.WatershedId;
            // ParentId links the object to another object. GetCObjectsByParent lists children by
            // this value, and GetInfo follows it upward.
            cobjEntity.ParentId = cobjData.ParentId;
            cobjEntity.WsIndType = cobjData.WsIndType;
            cobjEntity.Iski = cobjData.Iski;
            cobjEntity.ExplDate = cobjData.ExplDate;
            cobjEntity.DocName = cobjData.DocName;
            cobjEntity.DocNum = cobjData.DocNum;
            cobjEntity.DocDate = cobjData.DocDate;
            cobjEntity.GEENum = cobjData.GEENum;
            cobjEntity.GEEDate = cobjData.GEEDate;
            cobjEntity.GEEOrg = cobjData.GEEOrg;
            cobjEntity.GEENameZak = cobjData.GEENameZak;
            cobjEntity.AreaType = cobjData.AreaType;
            cobjEntity.OrdNum = cobjData.OrdNum;
            cobjEntity.Code = cobjData.Code;
            cobjEntity.SeaId = cobjData.SeaId;
            cobjEntity.SeaType = cobjData.SeaType;
        }

        /// <summary>
        /// This is private and is called only by Create and Update. After the shared copy, it sets
        /// the six fields that FillBaseFields does not copy.
        /// </summary>
        private void FillFields(FenbeZa.BusinessLayer.ApplicationFacade.ICObjectData cobjData, ref CObjectEntity cobjEntity)
        {
            FillBaseFields(cobjData, ref cobjEntity);

            // GetInfo later reports DeclCategory as ObjCategory for type 1 objects.
            cobjEntity.DeclCategory = cobjData.DeclCategory;
            cobjEntity.EnvMonLevel = cobjData.EnvMonLevel;
            cobjEntity.ProgIECtrl = cobjData.ProgIECtrl;
            cobjEntity.UseWaterRec = cobjData.UseWaterRec;
            cobjEntity.EnvMonitor = cobjData.EnvMonitor;
            cobjEntity.NotRegObj = cobjData.NotRegObj;
        }

        #region ОБРАБОТЧИКИ КАТСОБОВ (ОПРЕДЕЛЕНИЕ КАТЕГОРИИ) ДЛЯ ПРЕДПРИЯТИЙ И ОБЪЕКТОВ
        public List<T> GetCObjectsFilterByOrgIdByType<T>(string orgId, int? type, Func<IQueryable<CObjectEntity>, IQueryable<T>> projectionMethod)
        {
            // Without an organisation the filter is by type only. When type is null the
            // organisation filter is always applied, so an empty orgId with no type matches only
            // objects whose organisation Id equals that value.
            if (string.IsNullOrEmpty(orgId) && type != null)
            {
                // type is a nullable int, and it is compared through an int cast. Example: an
                // empty orgId with type 4 returns every type 4 object of every organisation,
                // sorted by Name.
                return GetCObjects(t => projectionMethod(t.Where(a => (int)a.Type == type).OrderBy(o => o.Name)));
            }
            if (type != null)
            {
                // Both filters apply here. The Name order is added before the caller's projection,
                // so the projection can still reorder the result.
                return GetCObjects(t => projectionMethod(t.Where(a => a.Organization.Id == orgId && (int)a.Type == type).OrderBy(o => o.Name)));
            }
            // Example: orgId "x" with a null type returns all of that organisation's objects,
            // whatever their type, sorted by Name.
            return GetCObjects(t => projectionMethod(t.Where(a => a.Organization.Id == orgId).OrderBy(o => o.Name)));
        }

        /// <summary>
        /// Returns only type 1 and type 4 objects, ordered by type.
        /// </summary>
        public List<T> GetCObjectsTerrShopByOrg<T>(string orgId, Func<IQueryable<CObjectEntity>, IQueryable<T>> projectionMethod)
        {
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                // Sorting is by Type only, so type 1 objects come before type 4 objects, and no
                // order within each type is set by this query.
                return projectionMethod(
                    mainContext.CObjects.Where(t => t.Organization.Id == orgId && (t.Type == 1 || t.Type == 4)).OrderBy(
                        t => t.Type)).ToList();
            }
        }

        public List<T> GetCObjectTerritoryByOrg<T>(string organizationId, string okatoId, Func<IQueryable<CObjectEntity>, IQueryable<T>> projectionMethod)
        {
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;

                // ToList materializes the type 1 objects in Name, then Location, order. The Okato
                // check in the loop therefore runs in memory, once per object, and is not part of
                // the SQL. Example: with three matching objects where only one object's roots
                // contain okatoId, the result holds that one object.
                var cobjects = mainContext.CObjects
                    .Where(cobj => cobj.Type == 1 && cobj.Organization.Id == organizationId)
                    .OrderBy(cobj => cobj.Name)
                    .ThenBy(cobj => cobj.Location)
                    .ToList();

                // Matches are appended in loop order, so they keep the order of cobjects.
                var cobjList = new List<CObjectEntity>();

                foreach (var cobject in cobjects)
                {
                    // GetOkatoRoots is expected to list the Okato chain of the object's Okato, so
                    // a site matches when the requested Okato is that territory or one of its
                    // roots. Okato is lazily loaded per object while the context is open.
                    if (TheBusinessLayer.GeneralLogic.GetOkatoRoots(cobject.Okato.Id).Contains(okatoId))
                    {
                        // This looks up the same object that is already in hand, so the result
                        // keeps the Name/Location order of the query.
                        cobjList.Add(cobjects.Where(t => t.Id == cobject.Id).FirstOrDefault());
                    }
                }

                // The projection runs in memory over the filtered list, not as a database query,
                // but still inside the open context so navigation properties can load.
                return projectionMethod(cobjList.AsQueryable()).ToList();
            }
        }


        public List<T> GetCObjectTerritoryAndShopByOrg<T>(string organizationId, string cpTotalOkatoId, Func<IQueryable<CObjectEntity>, IQueryable<T>> projectionMethod)
        {
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;

                // This follows the same steps as GetCObjectTerritoryByOrg, with two differences:
                // types 1 and 4 are included, and the territory comes from a CpTotalOkato record
                // instead of a raw Okato id.
                var cobjects = mainContext.CObjects
                    .Where(cobj => (cobj.Type == 1 || cobj.Type == 4) && cobj.Organization.Id == organizationId)
                    .OrderBy(cobj => cobj.Name)
                    .ThenBy(cobj => cobj.Location)
                    .ToList();

                // Resolves the territory through the CpTotalOkato record; an unknown id leaves
                // Find returning null and the next member access throws.
                var okatoId = mainContext.CpTotalOkatos.Find(cpTotalOkatoId).Okato.Id;

                var cobjList = new List<CObjectEntity>();

                foreach (var cobject in cobjects)
                {
                    // GetOkatoRoots is called once for each loaded object, so n objects mean n
                    // calls.
                    if (TheBusinessLayer.GeneralLogic.GetOkatoRoots(cobject.Okato.Id).Contains(okatoId))
                    {
                        cobjList.Add(cobjects.Where(t => t.Id == cobject.Id).FirstOrDefault());
                    }
                }

                // AsQueryable over a List gives LINQ to Objects, so the projection's expressions
                // are compiled and run in memory.
                return projectionMethod(cobjList.AsQueryable()).ToList();
            }
        }

        public List<T> GetCObjectNotWasteByOrg<T>(string organizationId, string cpTotalOkatoId, Func<IQueryable<CObjectEntity>, IQueryable<T>> projectionMethod)
        {
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;

                // This differs from the previous method only in the type filter: types 1 and 2
                // instead of 1 and 4.
                var cobjects = mainContext.CObjects
                    .Where(cobj => (cobj.Type == 1 || cobj.Type == 2) && cobj.Organization.Id == organizationId)
                    .OrderBy(cobj => cobj.Name)
                    .ThenBy(cobj => cobj.Location)
                    .ToList();

                // This is the same CpTotalOkato-to-Okato lookup as in
                // GetCObjectTerritoryAndShopByOrg.
                var okatoId = mainContext.CpTotalOkatos.Find(cpTotalOkatoId).Okato.Id;

                var cobjList = new List<CObjectEntity>();

                foreach (var cobject in cobjects)
                {
                    if (TheBusinessLayer.GeneralLogic.GetOkatoRoots(cobject.Okato.Id).Contains(okatoId))
                    {
                        cobjList.Add(cobjects.Where(t => t.Id == cobject.Id).FirstOrDefault());
                    }
                }

                // As above, the projection runs in memory over the matched objects while the
                // context is still open.
                return projectionMethod(cobjList.AsQueryable()).ToList();
            }
        }
        #endregion

        #region ПОДБОР ЗАГРЯЗНЯЮЩИХ ВЕЩЕСТВ ДЛЯ ОБЪЕКТОВ
        public List<T> GetWasteOrgPollutantByCobjectId<T>(string cobjectId, Func<IQueryable<OrgPollutantEntity>, IQueryable<T>> projectionMethod)
        {
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                // The filter goes through the many-to-many link: an OrgPollutant is returned when
                // any of its CObjects has cobjectId. An id that no object has gives an empty list.
                return projectionMethod(mainContext.OrgPollutants.Where(oro => oro.CObjects.Any(o => o.Id == cobjectId))).ToList();
            }
        }
        #endregion

        #region ДОБАВЛЕНИЕ ГВС
        public List<T> GetCObjectsByParent<T>(string id, Func<IQueryable<CObjectEntity>, IQueryable<T>> projectionMethod)
        {
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                // This returns direct children only. A child whose ParentId equals id is returned,
                // but that child's own children are not.
                return projectionMethod(mainContext.CObjects.Where(t => t.ParentId == id)).ToList();
            }
        }
        #endregion

        #region КОПИРОВАНИЕ ЗАГРЯЗНЯЮЩИХ ВЕЩЕСТВ (КОЭФФИЦИЕНТОВ)
        public void CreateWasteOrgPollutant(string orgPolId, string cobjectId)
        {
            using (var mainContext = new MainContext())
            {
                // Within one context, Find returns the single tracked instance for a key. The
                // Contains check below therefore matches by reference when the link already
                // exists.
                var objTer = mainContext.CObjects.Find(cobjectId);
                var objPol = mainContext.OrgPollutants.Find(orgPolId);
                
                // Skips the link if it already exists, so repeated calls add no duplicate.
                if (!objTer.OrgPollutants.Contains(objPol))
                {
                    objTer.OrgPollutants.Add(objPol);
                    // The save runs only when a link was added. Otherwise nothing is written.
                    mainContext.SaveChanges();    
                }
            }
        }

        public void DeleteWasteOrgPollutant(string orgPolId, string cobjectId)
        {
            try
            {
                using (var mainContext = new MainContext())
                {
                    // Removing from the object's collection deletes only the link row between the
                    // object and the pollutant. Neither entity is deleted.
                    mainContext.CObjects.Find(cobjectId).OrgPollutants.Remove(mainContext.OrgPollutants.Find(orgPolId));

                    mainContext.SaveChanges();    
                }
            }
            catch (DbUpdateException ex)
            {
                throw new DbUpdateException(ex.InnerException != null && ex.InnerException.InnerException != null
                                                ? ex.InnerException.InnerException.Message : ex.Message, ex.InnerException);
            }
            catch (Exception e)
            {
                // Failures other than DbUpdateException are rethrown as a plain Exception that
                // carries only the message.
                throw new Exception(e.Message);
            }   
        }
        #endregion

        #region ОКВЭДЫ ОБЪЕКТА
        public List<T> GetOkveds<T>(string id, Func<IQueryable<OkvedEntity>, IQueryable<T>> projectionMethod)
        {
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                // The projection runs over the object's loaded Okveds collection with LINQ to
                // Objects, so its filter and select execute in memory, not in SQL.
                return projectionMethod(mainContext.CObjects.Find(id).Okveds.AsQueryable()).ToList();
            }
        }

        /// <summary>
        /// Replaces okvedOldId with okvedId when an old id is given; otherwise just adds. A
        /// duplicate is not added again, but the removal still happens.
        /// </summary>
        public void AddOkved(string objId, string okvedId, string okvedOldId)
        {
            using (var mainContext = new MainContext())
            {
                // objOkveds is the tracked collection, so the Remove and Add below become link-row
                // changes, and the single SaveChanges writes them.
                var objOkveds = mainContext.CObjects.Find(objId).Okveds;
                // Example: with okvedOldId "A" and okvedId "B" on an object that has A, A is
                // unlinked and B is linked. If the object already had B, only the unlink happens.
                if (okvedOldId != null)
                    objOkveds.Remove(mainContext.Okveds.Find(okvedOldId));
                // The check compares by Id, so no Okved entity has to be loaded just to test for a
                // duplicate.
                if (!objOkveds.Any(t => t.Id == okvedId))
                    objOkveds.Add(mainContext.Okveds.Find(okvedId));
                mainContext.SaveChanges();
            }
        }

        public void DeleteOkved(string objId, string okvedId)
        {
            try
            {
                using (var mainContext = new MainContext())
                {
                    // As with pollutants, only the link between the object and the okved is
                    // removed. The okved record stays.
                    mainContext.CObjects.Find(objId).Okveds.Remove(mainContext.Okveds.Find(okvedId));
                    mainContext.SaveChanges();
                }
            }
            catch (DbUpdateException ex)
            {
                throw new DbUpdateException(ex.InnerException != null && ex.InnerException.InnerException != null
                                                ? ex.InnerException.InnerException.Message : ex.Message, ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        public void CopyOkveds(string objId, string orgId)
        {
            using (var mainContext = new MainContext())
            {
                // The object's okveds are replaced wholesale by the organisation's list; any codes
                // set only on the object are lost.
                var cobj = mainContext.CObjects.Find(objId);
                // Clear marks every current link for deletion. The assignment below then gives the
                // object a fresh collection, and the same save writes both changes.
                cobj.Okveds.Clear();
                // Each organisation entry holds an Okved, and Select takes it so that the object
                // links to the same codes. Example: an organisation with codes A and B leaves the
                // object with exactly A and B.
                cobj.Okveds = mainContext.Organizations.Find(orgId).Okveds.Select(t => t.Okved).ToList();
                mainContext.SaveChanges();
            }
        }
        #endregion

        #region КООРДИНАТЫ ОБЪЕКТА
        public List<T> GetCoords<T>(string id, Func<IQueryable<ObjCoordEntity>, IQueryable<T>> projectionMethod)
        {
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                // Coordinates come back in ascending Order, the sequence number that
                // CreateOrUpdateCoord stores.
                return projectionMethod(mainContext.ObjCoords.Where(t => t.CObjectId == id).OrderBy(t => t.Order)).ToList();
            }
        }

        /// <summary>
        /// A null id creates a coordinate and returns its new Id; otherwise the existing coordinate
        /// is overwritten with all the given values.
        /// </summary>
        public string CreateOrUpdateCoord(string objId, string id, byte type, decimal x, decimal y, byte order)
        {
            try
            {
                ObjCoordEntity objCoord;
                using (var mainContext = new MainContext())
                {
                    // Only null counts as new here. An empty string goes to the update branch and
                    // Find.
                    if (id == null)
                    {
                        // Создаем новую координату, генерируем ИД
                        id = Common.NewGuid();
                        objCoord = new ObjCoordEntity { Id = id };
                        mainContext.ObjCoords.Add(objCoord);
                    }
                    else
                    {
                        // Получаем объект из таблицы ObjCoords БД для его обновления
                        objCoord = mainContext.ObjCoords.Find(id);
                    }

                    // Both branches assign all five values, CObjectId included, so an update can
                    // also move a coordinate to another object.
                    objCoord.CObjectId = objId;
                    objCoord.Type = type;
                    objCoord.X = x;
                    objCoord.Y = y;
                    objCoord.Order = order;
                    mainContext.SaveChanges();
                }
                // For an update this is the id that was passed in. For a create it is the newly
                // generated one.
                return id;
            }
            catch (DbUpdateException ex)
            {
                throw new DbUpdateException(ex.InnerException != null && ex.InnerException.InnerException != null
                                                ? ex.InnerException.InnerException.Message : ex.Message, ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Works in the caller's context and never saves, so the caller must call SaveChanges. Only
        /// the first coordinate of the object is handled. With both values null it is removed. When
        /// only one of x or y is null, the cast to decimal throws.
        /// </summary>
        public void CreateOrUpdateCoordSingle(string objId, decimal? x, decimal? y, ref MainContext mainContext)
        {
            try
            {
                // Only the first coordinate found for the object is considered. FirstOrDefault
                // without OrderBy sets no particular choice when an object has several.
                var c = mainContext.ObjCoords.FirstOrDefault(t => t.CObjectId == objId);
                if (x == null && y == null)
                {
                    if (c != null)
                    {
                        mainContext.ObjCoords.Remove(c);
                    }
                }
                else if (c == null)
                {
                    // A new coordinate gets Type 2, the same type CopyPoo uses. Order is not set,
                    // so it keeps its type's default value.
                    mainContext.ObjCoords.Add(new ObjCoordEntity
                    {
                        Id = Common.NewGuid(),
                        CObjectId = objId,
                        Type = 2,
                        X = (decimal)x,
                        Y = (decimal)y,
                    });
                }
                else
                {
                    // Assigning only on change avoids marking an unchanged coordinate as modified.
                    if (c.X != x || c.Y != y)
                    {
                        // Example: with stored X 10.5 and Y 20, inputs 10.5 and 21 assign both X
                        // and Y, even though only Y differs.
                        c.X = (decimal)x;
                        c.Y = (decimal)y;
                    }
                }

            }
            catch (DbUpdateException ex)
            {
                throw new DbUpdateException(ex.InnerException != null && ex.InnerException.InnerException != null
                                                ? ex.InnerException.InnerException.Message : ex.Message, ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        public void DeleteCoord(string Id)
        {
            using (var mainContext = new MainContext())
            {
                try
                {
                    // Find loads the coordinate so that Remove can mark it deleted. The delete is
                    // sent by SaveChanges.
                    mainContext.ObjCoords.Remove(mainContext.ObjCoords.Find(Id));
                    mainContext.SaveChanges();
                }
                catch (DbUpdateException e)
                {
                    // This exception also receives the context, which is still open inside the
                    // using block.
                    throw new PelveRelDbException(e.InnerException != null && e.InnerException.InnerException != null
                    ? e.InnerException.InnerException.Message : e.Message, e, mainContext);
                }
                catch (Exception e)
                {
                    // Non-database failures are rethrown with their message and inner exception,
                    // but not as their original type.
                    throw new Exception(e.Message, e.InnerException);
                }
            }
        }
        #endregion

        #region КЛАССИФИКАЦИОННЫЕ КРИТЕРИИИ ОБЪЕКТА
        public List<T> GetClassifCriteries<T>(string id, Func<IQueryable<ObjCatClassifCriteriaEntity>, IQueryable<T>> projectionMethod)
        {
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                // As with okveds, the projection runs in memory over the object's loaded criteria
                // collection.
                return projectionMethod(mainContext.CObjects.Find(id).ObjCatClassifCriteries.AsQueryable()).ToList();
            }
        }

        /// <summary>
        /// Same replace-or-add pattern as AddOkved, applied to classification criteria.
        /// </summary>
        public void AddClassifCriteria(string objId, string id, string oldId)
        {
            using (var mainContext = new MainContext())
            {
                // cr is the tracked collection, so the single SaveChanges writes both the removal
                // and the addition as link-row changes.
                var cr = mainContext.CObjects.Find(objId).ObjCatClassifCriteries;
                if (oldId != null)
                    cr.Remove(mainContext.ObjCatClassifCriteries.Find(oldId));
                // Example: with oldId "A" and id "B", A is unlinked and B is linked unless the
                // object already has B.
                if (!cr.Any(t => t.Id == id))
                    cr.Add(mainContext.ObjCatClassifCriteries.Find(id));
                mainContext.SaveChanges();
            }
        }

        public void DeleteClassifCriteria(string objId, string id)
        {
            try
            {
                using (var mainContext = new MainContext())
                {
                    // Only the link between the object and the criterion is removed. The criterion
                    // record stays.
                    mainContext.CObjects.Find(objId).ObjCatClassifCriteries.Remove(mainContext.ObjCatClassifCriteries.Find(id));
                    mainContext.SaveChanges();
                }
            }
            catch (DbUpdateException ex)
            {
                throw new DbUpdateException(ex.InnerException != null && ex.InnerException.InnerException != null
                                                ? ex.InnerException.InnerException.Message : ex.Message, ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        #endregion
        
        #region ТЕХНОЛОГИИ ОБЪЕКТА
        public List<T> GetTechUses<T>(string id, Func<IQueryable<ObjTechUseEntity>, IQueryable<T>> projectionMethod)
        {
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                // Technologies of one object, with no order applied.
                return projectionMethod(mainContext.ObjTechUses.Where(t => t.CObjectId == id)).ToList();
            }
        }

        /// <summary>
        /// Same create-or-update pattern as coordinates; every field is overwritten, so passing
        /// null clears it.
        /// </summary>
        public string CreateOrUpdateTechUse(string objId, string id, string name, string date, string bestTech)
        {
            try
            {
                ObjTechUseEntity obj;
                using (var mainContext = new MainContext())
                {
                    // A null id creates a new row. Any other id, including an empty string, is
                    // looked up with Find.
                    if (id == null)
                    {
                        id = Common.NewGuid();
                        obj = new ObjTechUseEntity{ Id = id };
                        mainContext.ObjTechUses.Add(obj);
                    }
                    else
                    {
                        obj = mainContext.ObjTechUses.Find(id);
                    }

                    // All four values are overwritten on both paths.
                    obj.CObjectId = objId;
                    obj.Name = name;
                    obj.Date = date;
                    obj.BestTech = bestTech;
                    mainContext.SaveChanges();
                }
                // Returns the generated id for a new row, or the passed id for an update.
                return id;
            }
            catch (DbUpdateException ex)
            {
                throw new DbUpdateException(ex.InnerException != null && ex.InnerException.InnerException != null
                                                ? ex.InnerException.InnerException.Message : ex.Message, ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        public void DeleteTechUse(string Id)
        {
            using (var mainContext = new MainContext())
            {
                try
                {
                    // The row is loaded, marked deleted and removed by SaveChanges. Database
                    // errors are wrapped together with the open context below.
                    mainContext.ObjTechUses.Remove(mainContext.ObjTechUses.Find(Id));
                    mainContext.SaveChanges();
                }
                catch (DbUpdateException e)
                {
                    throw new PelveRelDbException(e.InnerException != null && e.InnerException.InnerException != null
                    ? e.InnerException.InnerException.Message : e.Message, e, mainContext);
                }
                catch (Exception e)
                {
                    throw new Exception(e.Message, e.InnerException);
                }
            }
        }
        #endregion

        #region ПЛАНИРУЕМЫЕ МЕРОПРИЯТИЯ
        public List<T> GetReduceActions<T>(string id, Func<IQueryable<ObjReduceActionEntity>, IQueryable<T>> projectionMethod)
        {
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                // Planned actions of one object, with no order applied.
                return projectionMethod(mainContext.ObjReduceActions.Where(t => t.CObjectId == id)).ToList();
            }
        }

        public string CreateOrUpdateReduceAction(string objId, string id, string progName, DateTime? planDateBegin, DateTime? planDateEnd, decimal? capitalCost, byte? actDirect)
        {
            try
            {
                ObjReduceActionEntity obj;
                using (var mainContext = new MainContext())
                {
                    // Same create-or-update pattern: only a null id creates a row.
                    if (id == null)
                    {
                        id = Common.NewGuid();
                        obj = new ObjReduceActionEntity { Id = id };
                        mainContext.ObjReduceActions.Add(obj);
                    }
                    else
                    {
                        obj = mainContext.ObjReduceActions.Find(id);
                    }

                    // The nullable dates, cost and direction are stored as given, so a null clears
                    // the stored value.
                    obj.CObjectId = objId;
                    obj.ProgName = progName;
                    obj.PlanDateBegin = planDateBegin;
                    obj.PlanDateEnd = planDateEnd;
                    obj.CapitalCost = capitalCost;
                    obj.ActDirect = actDirect;
                    mainContext.SaveChanges();
                }
                // Returns the generated id for a new row, or the passed id for an update.
                return id;
            }
            catch (DbUpdateException ex)
            {
                throw new DbUpdateException(ex.InnerException != null && ex.InnerException.InnerException != null
                                                ? ex.InnerException.InnerException.Message : ex.Message, ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        public void DeleteReduceAction(string Id)
        {
            using (var mainContext = new MainContext())
            {
                try
                {
                    // The action row is deleted by SaveChanges. Database errors are wrapped with
                    // the context below.
                    mainContext.ObjReduceActions.Remove(mainContext.ObjReduceActions.Find(Id));
                    mainContext.SaveChanges();
                }
                catch (DbUpdateException e)
                {
                    throw new PelveRelDbException(e.InnerException != null && e.InnerException.InnerException != null
                    ? e.InnerException.InnerException.Message : e.Message, e, mainContext);
                }
                catch (Exception e)
                {
                    throw new Exception(e.Message, e.InnerException);
                }
            }
        }
        #endregion

        #region СРЕДСТВА УЛАВЛИВАНИЯ
        public List<T> GetDispMeanses<T>(string id, Func<IQueryable<ObjDispMeansEntity>, IQueryable<T>> projectionMethod)
        {
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                // Capture means of one object, with no order applied.
                return projectionMethod(mainContext.ObjDispMeanses.Where(t => t.CObjectId == id)).ToList();
            }
        }

        public string CreateOrUpdateDispMeans(string objId, string id, byte polKind, string name, decimal? power, string type, decimal? factEffic, string UnitMeasureId)
        {
            try
            {
                ObjDispMeansEntity obj;
                using (var mainContext = new MainContext())
                {
                    // Only a null id creates a row. Any other id is looked up with Find.
                    if (id == null)
                    {
                        id = Common.NewGuid();
                        obj = new ObjDispMeansEntity { Id = id };
                        mainContext.ObjDispMeanses.Add(obj);
                    }
                    else
                    {
                        obj = mainContext.ObjDispMeanses.Find(id);
                    }

                    // Every field, including PolKind and UnitMeasureId, is overwritten on both
                    // paths.
                    obj.CObjectId = objId;
                    obj.PolKind = polKind;
                    obj.Name = name;
                    obj.Power = power;
                    obj.Type = type;
                    obj.FactEffic = factEffic;
                    obj.UnitMeasureId = UnitMeasureId;
                    mainContext.SaveChanges();
                }
                // Returns the generated id for a new row, or the passed id for an update.
                return id;
            }
            catch (DbUpdateException ex)
            {
                throw new DbUpdateException(ex.InnerException != null && ex.InnerException.InnerException != null
                                                ? ex.InnerException.InnerException.Message : ex.Message, ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        public void DeleteDispMeans(string Id)
        {
            using (var mainContext = new MainContext())
            {
                try
                {
                    // The row is deleted by SaveChanges, and database errors are wrapped with the
                    // context below.
                    mainContext.ObjDispMeanses.Remove(mainContext.ObjDispMeanses.Find(Id));
                    mainContext.SaveChanges();
                }
                catch (DbUpdateException e)
                {
                    throw new PelveRelDbException(e.InnerException != null && e.InnerException.InnerException != null
                    ? e.InnerException.InnerException.Message : e.Message, e, mainContext);
                }
                catch (Exception e)
                {
                    throw new Exception(e.Message, e.InnerException);
                }
            }
        }
        #endregion

        #region ПРИБОРЫ УЧЕТА
        public List<T> GetMeasurings<T>(string id, Func<IQueryable<ObjMeasuringEntity>, IQueryable<T>> projectionMethod)
        {
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                // Metering devices of one object, with no order applied.
                return projectionMethod(mainContext.ObjMeasurings.Where(t => t.CObjectId == id)).ToList();
            }
        }

        public string CreateOrUpdateMeasuring(string objId, string id, byte polKind, string name, string type, short? year)
        {
            try
            {
                ObjMeasuringEntity obj;
                using (var mainContext = new MainContext())
                {
                    // Only a null id creates a row. Any other id is looked up with Find.
                    if (id == null)
                    {
                        id = Common.NewGuid();
                        obj = new ObjMeasuringEntity { Id = id };
                        mainContext.ObjMeasurings.Add(obj);
                    }
                    else
                    {
                        obj = mainContext.ObjMeasurings.Find(id);
                    }

                    // All five values are overwritten, so a null year clears the stored year.
                    obj.CObjectId = objId;
                    obj.PolKind = polKind;
                    obj.Name = name;
                    obj.Type = type;
                    obj.Year = year;
                    mainContext.SaveChanges();
                }
                // Returns the generated id for a new row, or the passed id for an update.
                return id;
            }
            catch (DbUpdateException ex)
            {
                throw new DbUpdateException(ex.InnerException != null && ex.InnerException.InnerException != null
                                                ? ex.InnerException.InnerException.Message : ex.Message, ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        public void DeleteMeasuring(string Id)
        {
            using (var mainContext = new MainContext())
            {
                try
                {
                    // The row is deleted by SaveChanges, and database errors are wrapped with the
                    // context below.
                    mainContext.ObjMeasurings.Remove(mainContext.ObjMeasurings.Find(Id));
                    mainContext.SaveChanges();
                }
                catch (DbUpdateException e)
                {
                    throw new PelveRelDbException(e.InnerException != null && e.InnerException.InnerException != null
                    ? e.InnerException.InnerException.Message : e.Message, e, mainContext);
                }
                catch (Exception e)
                {
                    throw new Exception(e.Message, e.InnerException);
                }
            }
        }
        #endregion

        /// <summary>
        /// A category form is needed when the object lies in any of the protected, medical,
        /// northern, Baikal or ecological disaster areas.
        /// </summary>
        public bool IsCfPaNeed(string objId)
        {
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                var obj = mainContext.CObjects.Find(objId);
                // Example: an object with only NorthArea true returns true. An object with all
                // five flags false returns false.
                return obj.ProtectArea || obj.MedArea || obj.NorthArea || obj.BaikalArea || obj.EcoDisZone;
            }
        }

        /// <summary>
        /// Fills obj in place rather than returning a value, so the caller passes the object to be
        /// updated.
        /// </summary>
        public void GetInfo(string Id, CaltaVia.ApplicationFacade.ICObjectInfo obj)
        {
            // A null Id clears the two object fields and then falls through to the clearing at the
            // end.
            if (Id == null)
            {
                obj.ObjOrdNum = null;
                obj.ObjName = null;
            }
            else
            {
                using (var mainContext = new MainContext())
                {
                    mainContext.Configuration.AutoDetectChangesEnabled = false;
                    var cobj = mainContext.CObjects.Find(Id);
                    // ObjName is always the requested object's own name, even when the steps below
                    // switch to its parent.
                    obj.ObjName = cobj.Name;
                    // Objects other than type 1 take their own OrdNum and are then replaced by
                    // their parent. The parent's details fill the remaining fields only when that
                    // parent is type 1.
                    if (cobj.Type != 1)
                    {
                        // Type 1 objects never reach this assignment, so for them ObjOrdNum keeps
                        // whatever value obj already held.
                        obj.ObjOrdNum = cobj.OrdNum;
                        // Example: a type 4 object whose parent P is type 1 gives ObjOrdNum from
                        // the object, and the remaining fields from P.
                        if (cobj.ParentId != null)
                            cobj = mainContext.CObjects.Find(cobj.ParentId);
                    }

                    // CObjectParentId takes the Id of the type 1 object, which is the requested
                    // object itself when it is type 1.
                    if (cobj.Type == 1)
                    {
                        obj.ObjCategory = cobj.DeclCategory;
                        obj.EoObjName = cobj.Name;
                        obj.ObjCode = cobj.Code;
                        obj.ObjLocAddr = cobj.Location;
                        obj.CObjectParentId = cobj.Id;
                        // Returning here skips the clearing below.
                        return;
                    }
                }
            }
            // Reached when Id is null or no type 1 object was found, so stale values from an
            // earlier call are cleared.
            obj.ObjCategory = null;
            obj.EoObjName = null;
            obj.ObjCode = null;
            obj.ObjLocAddr = null;
            obj.CObjectParentId = null;
        }

        /// <summary>
        /// Copies an emission point (Poo) into a new emission source of type 4, then adds its
        /// coordinate and one emission fact per pollutant. Returns the new source's Id. Values at
        /// or above maxMog are dropped rather than copied, so the new record never holds them.
        /// </summary>
        public string CopyPoo(string Id)
        {
            // maxMog is the cut-off used for MogCO2, MOG and EmissPower. Values of 10000000 or
            // more are not copied.
            decimal maxMog = 10000000;
            using (var mainContext = new MainContext())
            {
                try
                {
                    var poo = mainContext.Poos.Find(Id);
                    // The new source belongs to the point's organisation and gets a new Id from
                    // Common.NewGuid.
                    var eo = new EmissObjectEntity {Id = Common.NewGuid(), OrganizationId = poo.OrganizationId};

                    // The source's name comes from the point's Note.
                    eo.Name = poo.Note;
                    eo.Type = 4;
                    // Falls back to the organisation's legal Okato when the point has none; the
                    // Location below then reads Name from whichever Okato was chosen.
                    eo.Okato = poo.Okato == null ? poo.Organization.OkatoJur : poo.Okato;
                    // Location comes from the point's linked CObject when there is one. Otherwise
                    // it is the Name of the Okato chosen above.
                    eo.Location = poo.CObject == null ? eo.Okato.Name : poo.CObject.Location;
                    // Every copied source gets Exploitation 1.
                    eo.Exploitation = 1;
                    // Types 1 and 2 go to EOType, types 3 to 5 go to AreaType; any other type sets
                    // neither field.
                    if (poo.Type < 3)
                    {
                        eo.EOType = poo.Type;
                    }
                    else if (poo.Type > 2 && poo.Type < 6)
                    {
                        eo.AreaType = poo.Type;
                    }
                    // Num is copied as it is. A null stays null.
                    eo.OrdNum = poo.Num == null ? (int?)null : poo.Num;
                    // A null Height fails this comparison, so the height stays unset; only values
                    // that round to at most 999.99 are copied, e.g. 999.994 becomes 999.99 while
                    // 999.995 is skipped.
                    if (poo.Height < 999.995m)
                    {
                        // Because a null Height fails the check above, this line only runs with a
                        // value, so the 0 fallback is not used.
                        eo.Height = Math.Round(poo.Height ?? 0, 2);
                    }
                    if (poo.Diameter != null)
                        eo.Diameter = (int) Math.Round((poo.Diameter ?? 0)*100);
                    // Speed and VolumeWaste are copied without rounding or limits.
                    eo.SpeedGVS = poo.Speed;
                    eo.VolumeGVS = poo.VolumeWaste;
                    if (poo.GasTemp != null)
                        eo.TempGVS = Math.Round(poo.GasTemp ?? 0, 2);
                    if (poo.PngValue != null)
                        eo.PercPng = Math.Round(poo.PngValue ?? 0, 2);
                    // A null CO2Emiss compares as false, so MogCO2 stays null as well as when the
                    // value reaches maxMog.
                    if (poo.CO2Emiss < maxMog)
                    {
                        eo.MogCO2 = poo.CO2Emiss;
                    }
                    // ParentId takes the point's CObjectId, which places the new source under that
                    // object.
                    eo.ParentId = poo.CObjectId;
                    mainContext.EmissObjects.Add(eo);
                    // The source is saved first so the coordinate and emission facts are written
                    // after it exists; a failure in a later step leaves the source already stored.
                    mainContext.SaveChanges();

                    // A coordinate is added only when both latitude and longitude are present; X
                    // takes longitude and Y latitude.
                    if (poo.Lat != null && poo.Lon != null)
                    {
                        // Type 2 matches the type that CreateOrUpdateCoordSingle gives to the
                        // coordinates it creates.
                        mainContext.ObjCoords.Add(new ObjCoordEntity
                        {
                            Id = Common.NewGuid(),
                            CObjectId = eo.Id,
                            Type = 2,
                            X = poo.Lon ?? 0,
                            Y = poo.Lat ?? 0,
                        });
                    }
                    // This save runs even when no coordinate was added, and then it writes
                    // nothing.
                    mainContext.SaveChanges();

                    // One fact is added per PooEmisses entry. Example: Value 5 with Power 20000000
                    // gives MOG 5 and a null EmissPower.
                    foreach (var pooEmiss in poo.PooEmisses)
                    {
                        mainContext.ORegEmissFacts.Add(new ORegEmissFactEntity
                        {
                            Id = Common.NewGuid(),
                            EmissObjectId = eo.Id,
                            OrgPollutantId = pooEmiss.OrgPollutantId,
                            MOG = pooEmiss.Value < maxMog ? pooEmiss.Value : null,
                            EmissPower = pooEmiss.Power < maxMog ? pooEmiss.Power : null,
                        });
                    }
                    mainContext.SaveChanges();
                    
                    // The Id is returned only after the third save has written the emission facts.
                    return eo.Id;
                }
                catch (DbUpdateException ex)
                {
                    // Database errors are wrapped in PelveRelDbException with the innermost
                    // message, the original exception and the context, which is still open here.
                    throw new PelveRelDbException(ex.InnerException != null && ex.InnerException.InnerException != null
                    ? ex.InnerException.InnerException.Message : ex.Message, ex, mainContext);
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message, ex.InnerException);
                }
            }
        }
    }
}
