/*
 * Reads, creates, updates and deletes the rows of several limit tables that belong to a document,
 * using a new MainContext for each call and saving through it. Each CreateOrUpdate method chooses
 * creation when the incoming id is null or empty, supplying a new id from Common.NewGuid, and
 * otherwise updates the row found by that id. It also turns database errors into one readable
 * message. Create and Update paths share one FillFields helper per table, so both write the same
 * columns. The Get methods pass a filtered query to a caller-supplied projection before running
 * it, and waste limit rows are reached through waste pollutant rows linked to the document
 * directly or through a document object.
 */
using System;
using System.Data.Entity;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Linq;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    public partial class DocumentCtrlLogic : IDocumentCtrlLogic
    {
        #region EMISS_PDV_YEAR

        /// <summary>
        /// Returns the id of the row it wrote: the id passed in for an update, or the newly made
        /// one for a creation. Example: emissPdvId "" gets a new id from Common.NewGuid,
        /// CreateEmissPdvYear receives it, and that id is returned; if the write throws, no id is
        /// returned.
        /// </summary>
        public string CreateOrUpdateEmissPdvYear(string emissPdvId, string emissPolId, int PDVYear, decimal? Epdv1, decimal? Epdv2, decimal? Epdv3, decimal? Epdv4 , decimal? EpdvTy)
        {
            try
            {
                // Null and empty both count as "no row yet", so callers can pass either for a new
                // record.
                if (string.IsNullOrEmpty(emissPdvId))
                {
                    // The id is made here rather than in the create method so that this method can
                    // return it without reading it back from the entity.
                    emissPdvId = Common.NewGuid();
                    CreateEmissPdvYear(emissPdvId, emissPolId, PDVYear, Epdv1, Epdv2, Epdv3, Epdv4, EpdvTy);
                }
                else
                {
                    UpdateEmissPdvYear(emissPdvId, emissPolId, PDVYear, Epdv1, Epdv2, Epdv3, Epdv4, EpdvTy);
                }

                return emissPdvId;
            }
            catch (DbEntityValidationException e)
            {
                // Keeps only the first validation message of the first failing entity as the
                // exception message, so the caller sees one specific field error instead of the
                // generic text; the inner exception is carried over.
                throw new DbEntityValidationException(
                    e.EntityValidationErrors.First() != null && e.EntityValidationErrors.First().ValidationErrors.First() != null
                        ? e.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage
                        : e.Message, e.InnerException);
            }
            catch (DbUpdateException e)
            {
                // In Entity Framework the provider's own exception usually sits two levels below
                // DbUpdateException, and its message names the violated constraint. When that
                // message contains "EMISS_PDV_YEAR", the Russian text ("uniqueness violation in
                // document: pollutant, year") replaces it; any other failure keeps its original
                // message.
                throw new DbUpdateException(e.InnerException != null && e.InnerException.InnerException != null &&
                       e.InnerException.InnerException.Message.Contains("EMISS_PDV_YEAR")
                           ? "Нарушение уникальности в документе: Загрязняющее вещество, Год."
                           : e.Message, e.InnerException);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// Copies the incoming values onto the entity and is used for both new and loaded entities,
        /// so any column added here is written on both paths. The row id is not touched here.
        /// </summary>
        void FillFieldsEmissPdvPollution(string emissPolId, int PDVYear, decimal? Epdv1, decimal? Epdv2, decimal? Epdv3, decimal? Epdv4, decimal? EpdvTy, ref EmissPDVYearEntity emissPdvEntity)
        {
            emissPdvEntity.EmissPollutantId = emissPolId;
            emissPdvEntity.EPDV1 = Epdv1;
            emissPdvEntity.EPDV2 = Epdv2;
            emissPdvEntity.EPDV3 = Epdv3;
            emissPdvEntity.EPDV4 = Epdv4;
            emissPdvEntity.EPDVTy = EpdvTy;
            emissPdvEntity.PDVYear = PDVYear;
        }

        #endregion

        #region WATER_LIMIT

        /// <summary>
        /// The filter and ordering run in the database together with the caller's projection, and
        /// ToList materializes before the context is disposed, so the returned items never need the
        /// context. Only rows whose document object has a document with the given id are returned.
        /// </summary>
        public List<T> GetWaterLimit<T>(string docId, Func<IQueryable<WaterLimitEntity>, IQueryable<T>> projectionMethod)
        {
            using (var context = new MainContext())
            {
                // Change tracking is switched off because this context only reads and never saves,
                // which avoids detection overhead for every loaded row.
                context.Configuration.AutoDetectChangesEnabled = false;

                // Rows are sorted by the AquaPollution name of the organization pollutant, falling
                // back to NoneFKKOName when no AquaPollution is linked, so both kinds sort in one
                // alphabetical list.
                var result =
                    projectionMethod.Invoke(context.WaterLimits.Where(
                            waterlim => waterlim.DocObj != null && waterlim.DocObj.Doc != null && waterlim.DocObj.DocId == docId)
                            .OrderBy(t => t.OrgPollutant.AquaPollution == null ? t.OrgPollutant.NoneFKKOName : t.OrgPollutant.AquaPollution.Name))
                        .ToList();

                return result;
            }
        }

        /// <summary>
        /// Returns nothing. On creation the new id is written back into waterLimitData.Id by
        /// CreateWaterLimit, which is how the caller learns it.
        /// </summary>
        public void CreateOrUpdateWaterLimit(IWaterLimitData waterLimitData)
        {
            try
            {
                // An empty Id selects creation; any other value is treated as the key of an
                // existing row.
                if (string.IsNullOrEmpty(waterLimitData.Id))
                {
                    CreateWaterLimit(waterLimitData);
                }
                else
                {
                    UpdateWaterLimit(waterLimitData);
                }
            }
            catch (DbEntityValidationException e)
            {
                throw new DbEntityValidationException(
                    e.EntityValidationErrors.First() != null && e.EntityValidationErrors.First().ValidationErrors.First() != null
                        ? e.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage
                        : e.Message, e.InnerException);
            }
            catch (DbUpdateException e)
            {
                // A message containing "UK_WATER_LIMIT" becomes the Russian text "uniqueness
                // violation in document: pollutant, object", so a duplicate pollutant and object
                // pair in one document is reported plainly.
                throw new DbUpdateException(e.InnerException != null && e.InnerException.InnerException != null &&
                       e.InnerException.InnerException.Message.Contains("UK_WATER_LIMIT")
                           ? "Нарушение уникальности в документе: Загрязняющее вещество, Объект." 
                           : e.Message, e.InnerException);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// Creates one row with a fresh id and saves it in its own context, so each call is a
        /// separate transaction.
        /// </summary>
        public void CreateWaterLimit(IWaterLimitData waterLimitData)
        {
            using (var context = new MainContext())
            {
                // The id is set before filling and adding, because FillFieldsWaterLimit never sets
                // it and the entity needs its key when added.
                var waterLimitEntity = new WaterLimitEntity { Id = Common.NewGuid() };
                FillFieldsWaterLimit(waterLimitData, ref waterLimitEntity);
                context.WaterLimits.Add(waterLimitEntity);
                context.SaveChanges();

                // This runs only after SaveChanges succeeds, so if the save throws,
                // waterLimitData.Id stays empty and a later CreateOrUpdateWaterLimit call takes
                // the create branch again.
                waterLimitData.Id = waterLimitEntity.Id;
            }
        }

        /// <summary>
        /// Loads the tracked entity by primary key, overwrites its fields and saves. Change
        /// detection is left on here, so SaveChanges sees which properties changed and writes them.
        /// </summary>
        public void UpdateWaterLimit(IWaterLimitData waterLimitData)
        {
            using (var context = new MainContext())
            {
                var waterLimitEntity = context.WaterLimits.Find(waterLimitData.Id);
                FillFieldsWaterLimit(waterLimitData, ref waterLimitEntity);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Deletes by primary key in its own context. A DbUpdateException is rethrown with the
        /// innermost provider message when there is one, such as a reference from another table.
        /// </summary>
        public void DeleteWaterLimit(string wlimitId)
        {
            try
            {
                using (var context = new MainContext())
                {
                    var waterLimitEntity = context.WaterLimits.Find(wlimitId);
                    context.WaterLimits.Remove(waterLimitEntity);
                    context.SaveChanges();
                }
            }
            catch (DbUpdateException e)
            {
                throw new DbUpdateException(e.InnerException != null && e.InnerException.InnerException != null
                            ? e.InnerException.InnerException.Message
                            : e.Message, e.InnerException);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
            
        }

        /// <summary>
        /// Copies every writable column from the data object; OrgPolId on the data side maps to
        /// OrgPollutantId on the entity. Both the create and update paths depend on this list being
        /// complete.
        /// </summary>
        void FillFieldsWaterLimit(IWaterLimitData waterLimitData, ref WaterLimitEntity waterLimitEntity)
        {
            waterLimitEntity.LineNum = waterLimitData.LineNum;
            waterLimitEntity.CPDS = waterLimitData.CPDS;
            waterLimitEntity.CVSS = waterLimitData.CVSS;
            waterLimitEntity.DocObjId = waterLimitData.DocObjId;
            waterLimitEntity.OrgPollutantId = waterLimitData.OrgPolId;
            waterLimitEntity.PermPDS1Q = waterLimitData.PermPDS1Q;
            waterLimitEntity.PermPDS2Q = waterLimitData.PermPDS2Q;
            waterLimitEntity.PermPDS3Q = waterLimitData.PermPDS3Q;
            waterLimitEntity.PermPDS4Q = waterLimitData.PermPDS4Q;
            waterLimitEntity.PermPDSY = waterLimitData.PermPDSY;
            waterLimitEntity.PermVSSY = waterLimitData.PermVSSY;
            waterLimitEntity.PermVSS1Q = waterLimitData.PermVSS1Q;
            waterLimitEntity.PermVSS2Q = waterLimitData.PermVSS2Q;
            waterLimitEntity.PermVSS3Q = waterLimitData.PermVSS3Q;
            waterLimitEntity.PermVSS4Q = waterLimitData.PermVSS4Q;
        }

        #endregion

        #region WASTE_POLLUTOINT

        /// <summary>
        /// Returns waste pollutant rows linked to the document either directly through DocId or
        /// through their document object, sorted by waste name. When no Waste is linked,
        /// NoneFKKOName is used instead. The result is materialized before the context is disposed.
        /// </summary>
        public List<T> GetWastePollution<T>(string docId, Func<IQueryable<WastePollutantEntity>, IQueryable<T>> projectionMethod)
        {
            using (var context = new MainContext())
            {
                context.Configuration.AutoDetectChangesEnabled = false;

                // The two-way condition matters because FillFieldsWastePollution sets DocId only
                // for rows without a document object; rows tied to an object are found through
                // DocObj.DocId instead.
                var result =
                    projectionMethod.Invoke(context.WastePollutants.Where(
                            docPol => docPol.DocId == docId || docPol.DocObj.DocId == docId)
                         .OrderBy(t => t.OrgPollutant.Waste == null ? t.OrgPollutant.NoneFKKOName : t.OrgPollutant.Waste.Name))
                        .ToList();

                return result;
            }
        }

        /// <summary>
        /// Same create-or-update flow as the other CreateOrUpdate methods: an empty wastePolId gets
        /// a new id, which is passed to creation and returned.
        /// </summary>
        public string CreateOrUpdateWastePollution(string wastePolId, string orgPolId, string docId, short LineNum, decimal WsNormY, string docCobjId)
        {
            try
            {
                if (string.IsNullOrEmpty(wastePolId))
                {
                    wastePolId = Common.NewGuid();
                    CreateWastePollution(wastePolId, orgPolId, docId, LineNum, WsNormY, docCobjId);
                }
                else
                {
                    UpdateWastePollution(wastePolId, orgPolId, docId, LineNum, WsNormY, docCobjId);
                }

                return wastePolId;
            }
            catch (DbEntityValidationException e)
            {
                throw new DbEntityValidationException(
                    e.EntityValidationErrors.First() != null && e.EntityValidationErrors.First().ValidationErrors.First() != null
                        ? e.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage
                        : e.Message, e.InnerException);
            }
            catch (DbUpdateException e)
            {
                // A message containing "UK_WASTE_LIMIT" becomes the Russian text "uniqueness
                // violation in document: waste type". This check runs for inserts and updates of
                // waste pollutant rows.
                throw new DbUpdateException(e.InnerException != null && e.InnerException.InnerException != null &&
                       e.InnerException.InnerException.Message.Contains("UK_WASTE_LIMIT")
                           ? "Нарушение уникальности в документе: Вид отхода." 
                           : e.Message, e.InnerException);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        public void CreateWastePollution(string wastePolId, string orgPolId, string docId, short LineNum, decimal WsNormY, string docCobjId)
        {
            using (var context = new MainContext())
            {
                // The caller-supplied id becomes the key, so callers must pass a new value;
                // CreateOrUpdateWastePollution does so with Common.NewGuid.
                var wastePollutionEntity = new WastePollutantEntity { Id = wastePolId };
                FillFieldsWastePollution(orgPolId, docId, docCobjId, LineNum, WsNormY, ref wastePollutionEntity);
                context.WastePollutants.Add(wastePollutionEntity);
                context.SaveChanges();
            }
        }

        public void UpdateWastePollution(string wastePolId, string orgPolId, string docId, short LineNum, decimal WsNormY, string docCobjId)
        {
            using (var context = new MainContext())
            {
                // Find returns the already tracked entity or loads it by key; the fields are then
                // overwritten and saved by change detection.
                var wastePollutionEntity = context.WastePollutants.Find(wastePolId);
                FillFieldsWastePollution(orgPolId, docId, docCobjId, LineNum, WsNormY, ref wastePollutionEntity);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Deletes one waste pollutant row by key, wrapping a DbUpdateException in one that carries
        /// the innermost provider message when it exists.
        /// </summary>
        public void DeleteWastePollutoin(string wastePolId)
        {
            try
            {
                using (var context = new MainContext())
                {
                    var wastePollutionEntity = context.WastePollutants.Find(wastePolId);
                    context.WastePollutants.Remove(wastePollutionEntity);
                    context.SaveChanges();
                }
            }
            catch (DbUpdateException e)
            {
                throw new DbUpdateException(e.InnerException != null && e.InnerException.InnerException != null
                            ? e.InnerException.InnerException.Message
                            : e.Message, e.InnerException);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Sets either the direct document link or the document object link, depending on whether
        /// docCobjId is given.
        /// </summary>
        void FillFieldsWastePollution(string orgPolId, string docId, string docCobjId, short LineNum, decimal WsNormY, ref WastePollutantEntity wastePollutantEntity)
        {
            // Example: docCobjId null and docId "D" sets DocId to "D" and DocObjId to null. With
            // docCobjId "O", DocId is left as it was (unset on a new entity, the earlier value on
            // an update) and DocObjId becomes "O".
            if(docCobjId == null)
            {
                wastePollutantEntity.DocId = docId;
            }
            // DocObjId is always assigned, so passing null on update removes an existing object
            // link.
            wastePollutantEntity.DocObjId = docCobjId;
            wastePollutantEntity.LineNum = LineNum;
            wastePollutantEntity.WsNormY = WsNormY;
            wastePollutantEntity.OrgPollutantId = orgPolId;
        }

        #endregion

        #region WASTE_LIMIT_YEAR

        /// <summary>
        /// Returns the yearly limit rows of every waste pollutant in the document, whether linked
        /// directly or through a document object. SelectMany flattens them into one sequence before
        /// the projection is applied. No ordering is applied before the caller's projection.
        /// </summary>
        public List<T> GetWasteLimitYear<T>(string docId, Func<IQueryable<WasteLimitYearEntity>, IQueryable<T>> projectionMethod)
        {
            using (var context = new MainContext())
            {
                context.Configuration.AutoDetectChangesEnabled = false;

                // The null check on DocObj keeps rows with only a direct DocId in the result,
                // because they match on the first condition.
                var result = projectionMethod.Invoke(context.WastePollutants.Where(w => w.DocId == docId || (w.DocObj != null && w.DocObj.DocId == docId)).SelectMany(waste => waste.WasteLimitYears, (waste, lim) => lim)).ToList();
                return result;
            }
        }

        /// <summary>
        /// Uses the caller's id as the key and links the row to a waste pollutant and an object
        /// through FillFieldsWasteLimitYear.
        /// </summary>
        public void CreateWasteLimitYear(string wasteLimId, string wastePolId, string objWasteId, short LimYear, decimal LimitSY, decimal? LimitSE, decimal? LimitTP)
        {
            using (var context = new MainContext())
            {
                // The key is assigned before filling because the fill helper writes only the data
                // columns.
                var wasteLimitYearEntity = new WasteLimitYearEntity {Id = wasteLimId};
                FillFieldsWasteLimitYear(wastePolId, objWasteId, LimYear, LimitSY, LimitSE, LimitTP, ref wasteLimitYearEntity);
                context.WasteLimitYears.Add(wasteLimitYearEntity);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Loads by key, overwrites all six data fields, including nullable ones set to null, and
        /// saves in the same context.
        /// </summary>
        public void UpdateWasteLimitYear(string wasteLimId, string wastePolId, string objWasteId, short LimYear, decimal LimitSY, decimal? LimitSE, decimal? LimitTP)
        {
            using (var context = new MainContext())
            {
                var wasteLimitYearEntity = context.WasteLimitYears.Find(wasteLimId);
                FillFieldsWasteLimitYear(wastePolId, objWasteId, LimYear, LimitSY, LimitSE, LimitTP, ref wasteLimitYearEntity);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Deletes one yearly waste limit by key, rethrowing a DbUpdateException with the innermost
        /// provider message when one exists.
        /// </summary>
        public void DeleteWasteLimitYear(string wasteLimId)
        {
            try
            {
                using (var context = new MainContext())
                {
                    var wasteLimitYearEntity = context.WasteLimitYears.Find(wasteLimId);
                    context.WasteLimitYears.Remove(wasteLimitYearEntity);
                    context.SaveChanges();
                }
            }
            catch (DbUpdateException e)
            {
                throw new DbUpdateException(e.InnerException != null && e.InnerException.InnerException != null
                            ? e.InnerException.InnerException.Message
                            : e.Message, e.InnerException);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// An empty wasteLimId gets a new id from Common.NewGuid, which is passed to
        /// CreateWasteLimitYear and returned. A given id is updated and returned unchanged.
        /// </summary>
        public string CreateOrUpdateWasteLimitYear(string wasteLimId, string wastePolId, string objWasteId,
                                                            short LimYear, decimal LimitSY, decimal? LimitSE,
                                                            decimal? LimitTP)
        {
            try
            {
                if (string.IsNullOrEmpty(wasteLimId))
                {
                    wasteLimId = Common.NewGuid();
                    CreateWasteLimitYear(wasteLimId, wastePolId, objWasteId,
                                                   LimYear, LimitSY, LimitSE, LimitTP);
                }
                else
                {
                    UpdateWasteLimitYear(wasteLimId, wastePolId, objWasteId,
                                         LimYear, LimitSY, LimitSE, LimitTP);
                }
                return wasteLimId;
            }
            catch (DbEntityValidationException e)
            {
                throw new DbEntityValidationException(
                    e.EntityValidationErrors.First() != null && e.EntityValidationErrors.First().ValidationErrors.First() != null
                        ? e.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage
                        : e.Message, e.InnerException);
            }
            catch (DbUpdateException e)
            {
                // A message containing "UK_WASTE_LIMIT_YEAR" becomes the Russian text "uniqueness
                // violation in document: object, year, waste name". This check must stay specific,
                // because it contains "UK_WASTE_LIMIT" but is tested separately from the waste
                // pollutant check.
                throw new DbUpdateException(e.InnerException != null && e.InnerException.InnerException != null &&
                       e.InnerException.InnerException.Message.Contains("UK_WASTE_LIMIT_YEAR")
                           ? "Нарушение уникальности в документе: Объект, Год, Наименование отхода."
                           : e.Message, e.InnerException);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// Writes the link and value columns. LimitSY is non-nullable and always set, while LimitSE
        /// and LimitTP may be null.
        /// </summary>
        void FillFieldsWasteLimitYear(string wastePolId, string objWasteId, short LimYear, decimal LimitSY, decimal? LimitSE, decimal? LimitTP, ref WasteLimitYearEntity wasteLimitYearEntity)
        {
            wasteLimitYearEntity.WastePollutantId = wastePolId;
            wasteLimitYearEntity.CObjectId = objWasteId;
            wasteLimitYearEntity.LimYear = LimYear;
            wasteLimitYearEntity.LimitSY = LimitSY;
            wasteLimitYearEntity.LimitSE = LimitSE;
            wasteLimitYearEntity.LimitTP = LimitTP;
        }

        #endregion

        #region WASTE_TRLIMIT_YEAR

        /// <summary>
        /// Returns the yearly transport limit rows of all waste pollutants in the document, using
        /// the same direct-or-object filter as GetWasteLimitYear. The rows are flattened with
        /// SelectMany before projection and materialized before the context closes.
        /// </summary>
        public List<T> GetWasteTrLimitYear<T>(string docId, Func<IQueryable<WasteTrLimitYearEntity>, IQueryable<T>> projectionMethod)
         {
            using (var context = new MainContext())
            {
                context.Configuration.AutoDetectChangesEnabled = false;

                // Waste pollutants with no transport limits contribute nothing to the flattened
                // result.
                var result = projectionMethod.Invoke(context.WastePollutants.Where(waste => waste.DocId == docId || (waste.DocObj != null && waste.DocObj.DocId == docId)).SelectMany(waste => waste.WasteTrLimitYears, (waste, lim) => lim)).ToList();
                return result;
            }
        }

        /// <summary>
        /// Stores one transport limit row under the caller's id, linking it to a waste pollutant,
        /// an organization and an object.
        /// </summary>
        public void CreateWasteTrLimitYear(string wasteTrLimId, string wastePolId, short TrLimYear, decimal? LimitTr, string orgId, string cobjId)
        {
            using (var context = new MainContext())
            {
                var wasteTrLimitYearEntity = new WasteTrLimitYearEntity { Id = wasteTrLimId };
                FillFieldsWasteTrLimitYear(wastePolId, TrLimYear, LimitTr, orgId, cobjId, ref wasteTrLimitYearEntity);
                context.WasteTrLimitYears.Add(wasteTrLimitYearEntity);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Loads by key and overwrites every data field, so a null LimitTr clears an existing
        /// value.
        /// </summary>
        public void UpdateWasteTrLimitYear(string wasteTrLimId, string wastePolId, short TrLimYear, decimal? LimitTr, string orgId, string cobjId)
        {
            using (var context = new MainContext())
            {
                var wasteTrLimitYearEntity = context.WasteTrLimitYears.Find(wasteTrLimId);
                FillFieldsWasteTrLimitYear(wastePolId, TrLimYear, LimitTr, orgId, cobjId, ref wasteTrLimitYearEntity);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Deletes one transport limit by key, passing on the innermost provider message of a
        /// DbUpdateException when present.
        /// </summary>
        public void DeleteWasteTrLimitYear(string wasteTrLimId)
        {
            try
            {
                using (var context = new MainContext())
                {
                    var wasteTrLimitYearEntity = context.WasteTrLimitYears.Find(wasteTrLimId);
                    context.WasteTrLimitYears.Remove(wasteTrLimitYearEntity);
                    context.SaveChanges();
                }
            }
            catch (DbUpdateException e)
            {
                throw new DbUpdateException(e.InnerException != null && e.InnerException.InnerException != null
                            ? e.InnerException.InnerException.Message
                            : e.Message, e.InnerException);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// An empty wasteTrLimId gets a new id, which is passed to creation and returned; otherwise
        /// the existing row is updated and its id is returned.
        /// </summary>
        public string CreateOrUpdateWasteTrLimitYear(string wasteTrLimId, string wastePolId, short TrLimYear, decimal? LimitTr, string orgId, string cobjId)
        {
            try
            {
                if (string.IsNullOrEmpty(wasteTrLimId))
                {
                    wasteTrLimId = Common.NewGuid();
                    CreateWasteTrLimitYear(wasteTrLimId, wastePolId, TrLimYear, LimitTr, orgId, cobjId);
                }
                else
                {
                    UpdateWasteTrLimitYear(wasteTrLimId, wastePolId, TrLimYear, LimitTr, orgId, cobjId);
                }
                return wasteTrLimId;
            }
            catch (DbEntityValidationException e)
            {
                throw new DbEntityValidationException(
                    e.EntityValidationErrors.First() != null && e.EntityValidationErrors.First().ValidationErrors.First() != null
                        ? e.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage
                        : e.Message, e.InnerException);
            }
            catch (DbUpdateException e)
            {
                // A message containing "UK_WASTE_TRLIMIT_YEAR" becomes the Russian text
                // "uniqueness violation in document: object, year, waste name, organization".
                throw new DbUpdateException(e.InnerException != null && e.InnerException.InnerException != null &&
                       e.InnerException.InnerException.Message.Contains("UK_WASTE_TRLIMIT_YEAR")
                           ? "Нарушение уникальности в документе: Объект, Год, Наименование отхода, Организация."
                           : e.Message, e.InnerException);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// Copies all five data columns, leaving the key untouched, for both the create and update
        /// paths.
        /// </summary>
        void FillFieldsWasteTrLimitYear(string wastePolId, short TrLimYear, decimal? LimitTr, string orgId, string cobjId, ref WasteTrLimitYearEntity wasteTrLimitYearEntity)
        {
            wasteTrLimitYearEntity.LimitTr = LimitTr;
            wasteTrLimitYearEntity.TrLimYear = TrLimYear;
            wasteTrLimitYearEntity.OrganizationId = orgId;
            wasteTrLimitYearEntity.CObjectId = cobjId;
            wasteTrLimitYearEntity.WastePollutantId = wastePolId;
        }

        #endregion
    }
}
