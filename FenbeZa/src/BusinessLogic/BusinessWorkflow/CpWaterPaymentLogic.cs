/*
 * Reads, saves and deletes CpWaterPayments rows, each linked to a total OKATO record by
 * CpTotalOkatoId, and loads stored rows and fact documents into the calculation engine returned by
 * Common.CLMain.GetMainCalc. Every database call creates and disposes its own MainContext, so the
 * class holds no state between calls. Read methods turn change detection off and pass the set, or
 * a query filtered by OKATO, to a caller's projection, then materialize it before the context
 * closes. CreateOrUpdate picks Create or Update by whether Id is empty, and both copy columns
 * through FillFields. GetNextLineNumberInCpWaterPayment supplies the next LineNum within one OKATO
 * group.
 */
namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    using BelteVo;
    using CaltaVia;
    using FenbeZa.BusinessLayer.ApplicationFacade;
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Data.Entity.Validation;
    using System.Linq;

    public class CpWaterPaymentLogic : ICpWaterPaymentLogic
    {
        /// <summary>
        /// Получить лимит по водозабору
        /// </summary>
        /// <typeparam name="T">Тип возвращаемого значения</typeparam>
        /// <param name="cpId">Id платежа</param>
        /// <param name="projectionMethod">Метод проекции</param>
        /// <returns></returns>
        public T GetCpWaterPayment<T>(string cpId, Func<CpWaterPaymentEntity, T> projectionMethod)
        {
            // The projection runs inside the using block, so any related data it reads is reached
            // while the context is still open; Find gives null for an unknown key, and the
            // projection then receives null.
            using (var db = new MainContext())
            {
                // Change detection is turned off because this method only reads, so EF6 skips the
                // DetectChanges scan it would otherwise run during calls such as Find.
                db.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(db.CpWaterPayments.Find(cpId));
            }
        }

        /// <summary>
        /// Получить лимиты по водозабору
        /// </summary>
        /// <typeparam name="T">Тип возвращаемого значения</typeparam>
        /// <param name="projectionMethod">Метод проекции</param>
        /// <returns></returns>
        public List<T> GetCpWaterPayments<T>(Func<IQueryable<CpWaterPaymentEntity>, IQueryable<T>> projectionMethod)
        {
            using (var db = new MainContext())
            {
                db.Configuration.AutoDetectChangesEnabled = false;
                // ToList runs the query here; an IQueryable returned unexecuted could not be
                // enumerated once the context is disposed.
                return projectionMethod(db.CpWaterPayments).ToList();
            }
        }

        /// <summary>
        /// Получить лимиты по водозабору по Okato
        /// </summary>
        /// <typeparam name="T">Тип возвращаемого значения</typeparam>
        /// <param name="cpTotalOkatoId">cpTotalOkatoId</param>
        /// <param name="projectionMethod">Метод проекции</param>
        /// <returns></returns>
        public List<T> GetCpWaterPaymentsByOkato<T>(string cpTotalOkatoId, Func<IQueryable<CpWaterPaymentEntity>, IQueryable<T>> projectionMethod)
        {
            using (var db = new MainContext())
            {
                db.Configuration.AutoDetectChangesEnabled = false;
                // The rows are limited to one OKATO record and sorted by LineNum before the
                // projection sees them; as long as the projection uses translatable operators, the
                // whole chain becomes one SQL query when ToList runs.
                return projectionMethod(db.CpWaterPayments.Where(t => t.CpTotalOkatoId == cpTotalOkatoId).OrderBy(t=>t.LineNum)).ToList();
            }
        }

        /// <summary>
        /// Проверка на существования лимита по водозабору для конкретного ОКАТО
        /// </summary>
        /// <param name="cpTotalOkatoId">cpTotalOkatoId</param>
        /// <returns></returns>
        public bool IsExist(string cpTotalOkatoId)
        {
            using (var db = new MainContext())
            {
                db.Configuration.AutoDetectChangesEnabled = false;
                // Any is translated to an existence check, so no rows are loaded.
                return db.CpWaterPayments.Any(t => t.CpTotalOkatoId == cpTotalOkatoId);
            }
        }

        /// <summary>
        /// Сохранение объекта
        /// </summary>
        /// <param name="cpData"></param>
        public void CreateOrUpdate(ICpWaterPaymentData cpData)
        {
            try
            {
                // A null or empty Id marks an object that has not been stored yet; Create then
                // assigns one.
                if (string.IsNullOrEmpty(cpData.Id))
                {
                    Create(cpData);
                }
                else
                {
                    Update(cpData);
                }
            }
            catch (DbEntityValidationException ex)
            {
                // The rethrown exception carries the message of the first validation error of the
                // first failing entity, so the caller sees a field-level message instead of EF's
                // general text.
                throw new DbEntityValidationException(ex.EntityValidationErrors.First() != null && ex.EntityValidationErrors.First().ValidationErrors.First() != null ? ex.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : ex.Message, ex.InnerException);
            }
            catch (System.Data.Entity.Infrastructure.DbUpdateException ex)
            {
                // The update exception is rethrown with the same message and inner exception.
                throw new System.Data.Entity.Infrastructure.DbUpdateException(ex.Message, ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Добавление объекта
        /// </summary>
        public void Create(ICpWaterPaymentData cpData)
        {
            using (var db = new MainContext())
            {
                // The key is generated in code before the insert; FillFields never sets Id, so
                // this value is what gets stored.
                var assocEntity = new CpWaterPaymentEntity {Id = Common.NewGuid()};
                FillFields(cpData, ref assocEntity);
                db.CpWaterPayments.Add(assocEntity);
                db.SaveChanges();
                // The new key is written back to the caller's object, so passing the same object
                // to CreateOrUpdate again goes to Update.
                cpData.Id = assocEntity.Id;
            }
        }

        /// <summary>
        /// Изменение объекта
        /// </summary>
        public void Update(ICpWaterPaymentData cpData)
        {
            using (var db = new MainContext())
            {
                // Change detection stays on here, because SaveChanges must notice the properties
                // FillFields changed on the tracked entity; turning it off as the read methods do
                // would leave the row unsaved.
                var assocEntity = db.CpWaterPayments.Find(cpData.Id);
                FillFields(cpData, ref assocEntity);
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Удаление объекта
        /// </summary>
        /// <param name="cpId">Id объекта</param>
        public void Delete(string cpId)
        {
            try
            {
                using (var db = new MainContext())
                {
                    // The row is loaded by Find first, because Remove only works on an entity the
                    // context tracks.
                    db.CpWaterPayments.Remove(db.CpWaterPayments.Find(cpId));
                    db.SaveChanges();
                }
            }
            catch (System.Data.Entity.Infrastructure.DbUpdateException ex)
            {
                // In EF6 the provider's database error usually sits two levels down, under the
                // UpdateException, so its message is used when present; otherwise the outer
                // message is kept.
                throw new System.Data.Entity.Infrastructure.DbUpdateException(ex.InnerException != null && ex.InnerException.InnerException != null ? ex.InnerException.InnerException.Message : ex.Message, ex.InnerException);
            }
        }

        public short GetNextLineNumberInCpWaterPayment(string cpTotalOkatoId)
        {
            using (var db = new MainContext())
            {
                var cpwaterpayments = db.CpWaterPayments.Where(t => t.CpTotalOkatoId == cpTotalOkatoId);
                return (short)(cpwaterpayments.Any() ? cpwaterpayments.Max(t => t.LineNum) + 1 : 1);
            }
        }

        /// <summary>
        /// Заполнить поля для сохранения
        /// </summary>
        /// <param name="cpData">данные для сохранения</param>
        /// <param name="cpEntity">сущность</param>
        private void FillFields(ICpWaterPaymentData cpData, ref CpWaterPaymentEntity cpEntity)
        {
            // Only these columns are copied; the key and the navigation properties are left
            // unchanged.
            cpEntity.CObjectId = cpData.CObjectId;
            cpEntity.CpTotalOkatoId = cpData.CpTotalOkatoId;
            cpEntity.LineNum = cpData.LineNum;
            cpEntity.WoLim = cpData.WoLim;
            cpEntity.LocAddr = cpData.LocAddr;
            cpEntity.CfPa = cpData.CfPa;
            cpEntity.CfEsWt = cpData.CfEsWt;
            cpEntity.CfPi = cpData.CfPi;
            cpEntity.MgFon = cpData.MgFon;
        }

        /// <summary>
        /// Copies one stored row into the engine's OKATO entry, reusing the object-type entry whose
        /// id equals the row id or adding a new one. Nothing is written to the database.
        /// </summary>
        public void CLLoadCalc(string id, bool loadObj)
        {
            BelteVo.IMainCalc mainCalc = Common.CLMain.GetMainCalc();
            using (var db = new MainContext())
            {
                db.Configuration.AutoDetectChangesEnabled = false;
                // The row must exist: its CpTotalOkato is read on the next line.
                var totalLim = db.CpWaterPayments.Find(id);
                var totalOkato = mainCalc.GetTotalOkatoById(totalLim.CpTotalOkato.Id);
                // The lookup is tried only when the OKATO entry has object types; with a count of
                // 0, or when no entry has this id, a new entry is added and given the row id as
                // OBT_ID.
                var objTypeWater = totalOkato.GetObjTypeCount() > 0 ? totalOkato.GetObjTypeWaterById(id) : null;
                if (objTypeWater == null)
                {
                    objTypeWater = totalOkato.AddNewObjTypeWater();
                    objTypeWater.OBT_ID = id;
                }
                objTypeWater.WO_LIM = totalLim.WoLim;
                // The stored coefficients and background concentration are copied to reused and
                // new entries alike, so no value from an earlier load is used.
                objTypeWater.CF_PA = Convert.ToDouble(totalLim.CfPa);
                objTypeWater.CF_PI = Convert.ToDouble(totalLim.CfPi);
                objTypeWater.CF_ES_WT = Convert.ToDouble(totalLim.CfEsWt);
                objTypeWater.MG_FON = Convert.ToDouble(totalLim.MgFon);
                // The check is on the related CObject, not on CObjectId; when none is linked,
                // OBJ_ID is cleared and the method returns without loading an object, whatever
                // loadObj says.
                if (totalLim.CObject == null)
                {
                    objTypeWater.OBJ_ID = null;
                    return;
                }
                objTypeWater.OBJ_ID = totalLim.CObjectId;

                // loadObj lets callers skip loading the linked object into the engine through
                // CalculateLogic.CLLoadCObject.
                if (loadObj)
                {
                    TheBusinessLayer.CalculateLogic.CLLoadCObject(totalLim.CObjectId);
                }
            }
        }

        /// <summary>
        /// Replaces the engine's document set with the given list: ClearDocs runs first, so
        /// documents from earlier loads are dropped, and an empty list leaves the engine with no
        /// documents.
        /// </summary>
        public void CLLoadDocs(List<ICpFactDocumentData> docs)
        {
            BelteVo.IMainCalc mainCalc = Common.CLMain.GetMainCalc();
            mainCalc.ClearDocs();
            using (var db = new MainContext())
            {
                db.Configuration.AutoDetectChangesEnabled = false;
                foreach (var doc in docs)
                {
                    BelteVo.IDocument curDoc = mainCalc.AddNewDocument();
                    curDoc.DOC_ID = doc.Id;
                    curDoc.DOC_NUMBER = doc.Number;
                    curDoc.DOC_DATE = doc.Date;
                    // The engine's date fields take a plain DateTime, so a missing optional date
                    // is sent as DateTime.MinValue; the same holds for the next four dates.
                    curDoc.DOC_BEGIN_DATE = doc.BeginDate == null ? DateTime.MinValue : (DateTime)doc.BeginDate;
                    curDoc.DOC_END_DATE = doc.EndDate == null ? DateTime.MinValue : (DateTime)doc.EndDate;
                    curDoc.DOC_EXT_BDATE = doc.ExtBDate == null ? DateTime.MinValue : (DateTime)doc.ExtBDate;
                    curDoc.DOC_EXT_EDATE = doc.ExtEDate == null ? DateTime.MinValue : (DateTime)doc.ExtEDate;
                    curDoc.DOC_STOP_DATE = doc.StopDate == null ? DateTime.MinValue : (DateTime)doc.StopDate;
                    curDoc.IS_RECALC = doc.IsReCalc;
                    // Only limits whose DocObj belongs to this document and to its CobjectTerrId
                    // are taken, and rows without a DocObj are skipped; the query runs once for
                    // each document.
                    var docobjs = db.WaterLimits.Where(t => t.DocObj != null && t.DocObj.DocId == doc.Id && t.DocObj.CObjectId == doc.CobjectTerrId);
                    foreach (var docobj in docobjs)
                    {
                        // Each matching limit row becomes one engine limit, with its quarterly and
                        // yearly values converted to double.
                        BelteVo.IDocLim curDocLim = curDoc.AddNewLim();
                        curDocLim.WASTE_ID = docobj.OrgPollutant.Id;
                        curDocLim.PermPDS1Q = Convert.ToDouble(docobj.PermPDS1Q);
                        curDocLim.PermPDS2Q = Convert.ToDouble(docobj.PermPDS2Q);
                        curDocLim.PermPDS3Q = Convert.ToDouble(docobj.PermPDS3Q);
                        curDocLim.PermPDS4Q = Convert.ToDouble(docobj.PermPDS4Q);
                        curDocLim.PermPDSY = Convert.ToDouble(docobj.PermPDSY);
                        curDocLim.PermVSS1Q = Convert.ToDouble(docobj.PermVSS1Q);
                        curDocLim.PermVSS2Q = Convert.ToDouble(docobj.PermVSS2Q);
                        curDocLim.PermVSS3Q = Convert.ToDouble(docobj.PermVSS3Q);
                        curDocLim.PermVSS4Q = Convert.ToDouble(docobj.PermVSS4Q);
                        curDocLim.PermVSSY = Convert.ToDouble(docobj.PermVSSY);
                        // Because of the filter above, this is always the document's
                        // CobjectTerrId.
                        curDocLim.OBJ_ID = docobj.DocObj.CObjectId;
                    }
                }
            }
        }
    }
}
