/*
 * Data-access logic for documents and two kinds of child rows: emission pollutant lines and their
 * yearly PDV values. Each public method opens its own MainContext and disposes it before
 * returning, so no context or tracked entity outlives a single call. Reads take a caller-supplied
 * projection and run it to a list inside the context. Writes go through CreateOrUpdate-style entry
 * points that choose Create or Update by whether an Id is present, fill the entity through a
 * shared FillFields helper and rewrap Entity Framework exceptions so the database's message
 * surfaces. Delete first runs GetDelError, which throws when a calculation or report still
 * references the document.
 */
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Linq;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    public partial class DocumentCtrlLogic : IDocumentCtrlLogic
    {
        /// <summary>
        /// Получить список документов
        /// </summary>
        /// <typeparam name="T">Тип выборки</typeparam>
        public List<T> GetDocumentCtrls<T>(Func<IQueryable<DocEntity>, IQueryable<T>> projectionMethod)
        {
            // ToList runs inside the using block on purpose: the projection is deferred, so
            // enumerating it after the context is disposed would fail.
            using (var mainContext = new MainContext())
            {
                // The context only reads, so automatic change detection is switched off to avoid
                // its overhead.
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod.Invoke(mainContext.Docs)
                    .ToList();
            }
        }

        /// <summary>
        /// Получить документ
        /// </summary>
        /// <typeparam name="T">Тип выборки</typeparam>
        public T GetDocumentCtrl<T>(string docId, Func<DocEntity, T> projectionMethod)
        {
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                // Find returns null when no document has this key, so the projection receives null
                // and must handle it.
                return projectionMethod.Invoke(mainContext.Docs.Find(docId));
            }
        }

        /// <summary>
        /// Создание или обновление
        /// </summary>
        public void CreateOrUpdate(IDocumentCtrlData docData)
        {
            try
            {
                // A null or empty Id means a new document; any other value is treated as the key
                // of an existing row.
                if (string.IsNullOrEmpty(docData.Id))
                    Create(docData);
                else
                    Update(docData);
            }
            catch (DbEntityValidationException ex)
            {
                // The new exception carries only the first validation message of the first failing
                // entity, falling back to the original message, so callers can show a single
                // readable reason.
                throw new DbEntityValidationException(ex.EntityValidationErrors.First() != null 
                    && ex.EntityValidationErrors.First().ValidationErrors.First() != null
                    ? ex.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : ex.Message,
                    ex.InnerException);
            }
            catch (DbUpdateException ex)
            {
                // The message is taken two InnerException levels down when both exist, otherwise
                // from the outer exception; the first inner exception is kept as the cause.
                throw new DbUpdateException((ex.InnerException != null && ex.InnerException.InnerException != null) ? ex.InnerException.InnerException.Message : ex.Message, ex.InnerException);
            }
            catch (Exception ex)
            {
                // Any other exception is rethrown as a plain Exception with the same message and
                // inner exception.
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Создание документа
        /// </summary>
        public void Create(IDocumentCtrlData docData)
        {
            using (var mainContext = new MainContext())
            {
                // The key is generated in code before saving, so it is already known when the
                // entity is added.
                var docEntity = new DocEntity { Id = Common.NewGuid() };

                FillFields(docData, ref docEntity);

                mainContext.Docs.Add(docEntity);
                mainContext.SaveChanges();

                // The new key is written back into docData after SaveChanges, letting the caller
                // see which row was created.
                docData.Id = docEntity.Id;
            }
        }

        /// <summary>
        /// Обновление документа
        /// </summary>
        public void Update(IDocumentCtrlData docData)
        {
            using (var mainContext = new MainContext())
            {
                // Find returns a tracked entity, so the field assignments in FillFields are picked
                // up by SaveChanges without an explicit attach.
                var docEntity = mainContext.Docs.Find(docData.Id);

                FillFields(docData, ref docEntity);

                mainContext.SaveChanges();
            }
        }

        /// <summary>
        /// Удаление документа
        /// </summary>
        public void Delete(string docId)
        {
            using (var mainContext = new MainContext())
            {
                try
                {
                    var doc = mainContext.Docs.Find(docId);

                    // GetDelError runs before anything is removed and throws a DbUpdateException
                    // if the document is still referenced, so nothing is deleted in that case.
                    GetDelError(docId, doc.IcType);

                    // For these two type codes the dependent pollutant rows are queued for removal
                    // first, and SaveChanges then removes them together with the document; other
                    // codes remove only the document row.
                    switch (doc.IcType)
                    {
                        case "20074":
                            mainContext.EmissPollutants.RemoveRange(mainContext.EmissPollutants.Where(t => t.DocId == docId));
                            break;
                        case "20107":
                            mainContext.WastePollutants.RemoveRange(mainContext.WastePollutants.Where(t => t.DocId == docId));
                            break;
                    }

                    mainContext.Docs.Remove(doc);
                    mainContext.SaveChanges();
                }
                catch (DbUpdateException ex)
                {
                    // The exception thrown by GetDelError also lands here; it has no inner
                    // exception, so its own message is kept unchanged.
                    throw new DbUpdateException((ex.InnerException != null && ex.InnerException.InnerException != null) ? ex.InnerException.InnerException.Message : ex.Message, ex.InnerException);
                }
            }
        }

        /// <summary>
        /// Проверка на наличие связи
        /// </summary>
        private void GetDelError(string docId, string docType)
        {
            // Only one of these is set: calc for the three calculation-linked types, rptMsp for
            // the two report-linked types, and neither for any other type code, in which case the
            // method returns without throwing.
            CpTotalOkatoEntity calc = null; RptMspWasteEntity rptMsp = null;

            // A separate context from Delete's is used, so these lookups do not affect what Delete
            // later saves.
            using (var mainContext = new MainContext())
            {
                switch (docType)
                {
                    // РСВ
                    case "20074":
                        // FirstOrDefault means only the first referencing row is reported even if
                        // several exist; the navigation chain then climbs to the CpTotalOkato that
                        // owns it.
                        var emissFactDoc = mainContext.CpStatObjEmissFactDocs.FirstOrDefault(t => t.DocId == docId);
                        if (emissFactDoc != null)
                            calc = emissFactDoc.CpStatObjEmissFact.CpStatObjEmiss.CpTotalOkato;
                        break;

                    // РВВ
                    case "20075":
                        var waterFactDoc = mainContext.CpWaterFactDocs.FirstOrDefault(t => t.DocId == docId);
                        if (waterFactDoc != null)
                            calc = waterFactDoc.CpWaterFact.CpWaterPayment.CpTotalOkato;
                        break;

                    // РРО
                    case "20107":
                        var wasteFactDoc = mainContext.CpWasteFactDocs.FirstOrDefault(t => t.DocId == docId);
                        if (wasteFactDoc != null)
                            calc = wasteFactDoc.CpWasteFact.CpWastePayment.CpTotalOkato;
                        break;

                    // РМСП
                    case "20170":
                        var rptMspTr = mainContext.RptMspTrOrgs.FirstOrDefault(t => t.DocId == docId);
                        if (rptMspTr != null)
                            rptMsp = rptMspTr.RptMspWaste;
                        break;
                    // This case and the one above both set rptMsp but reach RptMspWaste by
                    // different paths; the final message tells them apart by docType.
                    case "20084":
                        var rptMspTrFact = mainContext.RptMspTrFacts.FirstOrDefault(t => t.DocId == docId);
                        if (rptMspTrFact != null)
                            rptMsp = rptMspTrFact.RptMspWasteFact.RptMspWaste;
                        break;
                }

                if (calc != null)
                {
                    CalcPaymentEntity cp = calc.CalcPayment;
                    // The message is built from the owning calculation: year, the period name
                    // looked up in EnTypes where Kind is 7 and Code equals RptPeriod, the
                    // correction number when TypeDoc is 2, and the OKATO code.
                    throw new DbUpdateException(@"Невозможно удалить документ, так как на него есть ссылки в расчете за "
                            + cp.RptYear + " " + mainContext.EnTypes.First(t => t.Kind == 7 && t.Code == cp.RptPeriod).Name
                            + (cp.TypeDoc == 2 ? " корректирующий № " + cp.NumbCorRpt : "")
                            + " ОКАТО " + calc.Okato.Code);
                }

                if (rptMsp != null)
                {
                    // For example, a "20170" document referenced by a report with DocYear 2020
                    // ends with "2020 год - <OKATO code> - организации"; the other report type
                    // ends with "движение отходов".
                    throw new DbUpdateException(@"Невозможно удалить документ, так как на него есть ссылки в отчете МСП за "
                            + rptMsp.DocYear + @" год - " + rptMsp.Okato.Code + (docType == "20170" ? " - организации" : " - движение отходов"));
                }
            }
        }

        /// <summary>
        /// Заполнение полей документа
        /// </summary>
        private void FillFields(IDocumentCtrlData docData, ref DocEntity docEntity)
        {
            // Every stored field except Id is overwritten from docData, so Update replaces all of
            // them, including with nulls from the caller.
            docEntity.IcType = docData.IcType;
            docEntity.IsWrk = docData.IsWrk;
            docEntity.Number = docData.Number;
            docEntity.OrganizationId = docData.OrganizationId;
            docEntity.RecOrgId = docData.RecOrgId;
            docEntity.LnkDocId = docData.LnkDocId;
            docEntity.StopDate = docData.StopDate;
            docEntity.BeginDate = docData.BeginDate;
            docEntity.ExtBDate = docData.ExtBDate;
            docEntity.ExtEDate = docData.ExtEDate;
            docEntity.EndDate = docData.EndDate;
            // Date must have a value; reading Value on an empty nullable throws
            // InvalidOperationException, which CreateOrUpdate rethrows through its general catch.
            docEntity.Date = docData.Date.Value;
            docEntity.IssuedName = docData.IssuedName;
            docEntity.Permanent = docData.Permanent;
            docEntity.IsReCalc = docData.IsReCalc;
        }


        public List<T> GetEmissPollution<T>(string docId, string objId, Func<IQueryable<EmissPollutantEntity>, IQueryable<T>> projectionMethod)
        {
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;

                // A pollutant row can belong to the document directly or through one of its
                // document objects; both links are matched.
                var emissPols = mainContext.EmissPollutants
                    .Where(docPol => docPol.Doc.Id == docId || docPol.DocObj.Doc.Id == docId);

                // A null or empty objId skips this filter and returns rows for all objects and for
                // the document itself.
                if (!string.IsNullOrEmpty(objId))
                {
                    emissPols = emissPols.Where(t => t.DocObj.CObject.Id == objId);
                }

                // Rows are ordered by the AeroPollution name when one is linked, otherwise by
                // NoneFKKOName, before the caller's projection is applied.
                return projectionMethod.Invoke(emissPols.OrderBy(t => (t.OrgPollutant.AeroPollution == null)
                            ? t.OrgPollutant.NoneFKKOName
                            : t.OrgPollutant.AeroPollution.Name)).ToList();
            }
        }

        public void CreateEmissPollution(string emissId, string orgPollutionId, string docCobjId, string docId, Int16 LineNum, decimal? EpdvGs, decimal? EpdvTy, decimal? Evsv1, decimal? Evsv2, decimal? Evsv3, decimal? Evsv4, decimal? EvsvGs, decimal? EvsvTy)
        {
            using (var mainContext = new MainContext())
            {
                // The caller supplies the key; CreateOrUpdateEmissPollution generates it when
                // creating.
                var emissEntity = new EmissPollutantEntity { Id = emissId };

                FillFieldsEmissPollution(orgPollutionId, docCobjId, docId, LineNum, EpdvGs, EpdvTy, Evsv1, Evsv2, Evsv3, Evsv4, EvsvGs, EvsvTy, ref emissEntity);

                mainContext.EmissPollutants.Add(emissEntity);
                mainContext.SaveChanges();
            }
        }

        public void UpdateEmissPollution(string emissId, string orgPollutionId, string docCobjId, string docId, Int16 LineNum, decimal? EpdvGs, decimal? EpdvTy, decimal? Evsv1, decimal? Evsv2, decimal? Evsv3, decimal? Evsv4, decimal? EvsvGs, decimal? EvsvTy)
        {
            using (var mainContext = new MainContext())
            {
                // Find returns a tracked entity whose changes SaveChanges writes back.
                var emissEntity = mainContext.EmissPollutants.Find(emissId);

                FillFieldsEmissPollution(orgPollutionId, docCobjId, docId, LineNum, EpdvGs, EpdvTy, Evsv1, Evsv2, Evsv3, Evsv4, EvsvGs, EvsvTy, ref emissEntity);

                mainContext.SaveChanges();
            }
        }

        public void DeleteEmissPollution(string emissId)
        {
            try
            {
                using (var mainContext = new MainContext())
                {
                    // The row is loaded with Find and then removed, which takes two database round
                    // trips.
                    mainContext.EmissPollutants.Remove(mainContext.EmissPollutants.Find(emissId));
                    mainContext.SaveChanges();
                }
            }
            catch (DbUpdateException ex)
            {
                throw new DbUpdateException((ex.InnerException != null && ex.InnerException.InnerException != null) ? ex.InnerException.InnerException.Message : ex.Message, ex.InnerException);
            }
            catch (Exception ex)
            {
                // Non-update exceptions are rethrown with their message only.
                throw new Exception(ex.Message);
            }
        }

        public string CreateOrUpdateEmissPollution(string emissId, string orgPollutionId, string docCobjId, string docId, Int16 LineNum, decimal? EpdvGs, decimal? EpdvTy, decimal? Evsv1, decimal? Evsv2, decimal? Evsv3, decimal? Evsv4, decimal? EvsvGs, decimal? EvsvTy)
        {
            try
            {
                // An empty emissId means create; the generated key is assigned here so it can be
                // returned to the caller.
                if (string.IsNullOrEmpty(emissId))
                {
                    emissId = Common.NewGuid();
                    CreateEmissPollution(emissId, orgPollutionId, docCobjId, docId, LineNum, EpdvGs, EpdvTy, Evsv1, Evsv2, Evsv3, Evsv4, EvsvGs, EvsvTy);
                }
                else
                {
                    UpdateEmissPollution(emissId, orgPollutionId, docCobjId, docId, LineNum, EpdvGs, EpdvTy, Evsv1, Evsv2, Evsv3, Evsv4, EvsvGs, EvsvTy);
                }

                // The returned key is either the caller's or the newly generated one.
                return emissId;
            }
            catch (DbEntityValidationException ex)
            {
                throw new DbEntityValidationException(ex.EntityValidationErrors.First() != null 
                    && ex.EntityValidationErrors.First().ValidationErrors.First() != null
                    ? ex.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : ex.Message,
                    ex.InnerException);
            }
            catch (DbUpdateException ex)
            {
                // A unique-key violation whose innermost message names UK_EMISS_POLLUTANT becomes
                // a readable duplicate message; every other update failure keeps the outer
                // exception's message.
                throw new DbUpdateException((ex.InnerException != null && ex.InnerException.InnerException != null) 
                    && ex.InnerException.InnerException.Message.Contains("UK_EMISS_POLLUTANT") 
                    ? "Нарушение уникальности в документе: Загрязняющее вещество, Объект." : ex.Message, ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        private void FillFieldsEmissPollution(string orgPollutionId, string docCobjId, string docId, Int16 LineNum, decimal? EpdvGs, decimal? EpdvTy, decimal? Evsv1, decimal? Evsv2, decimal? Evsv3, decimal? Evsv4, decimal? EvsvGs, decimal? EvsvTy, ref EmissPollutantEntity emissEntity)
        {
            emissEntity.OrgPollutantId = orgPollutionId;

            // DocId is set only for rows without a document object; with an object, the link to
            // the document goes through DocObjId and DocId keeps whatever value it already had.
            if (docCobjId == null)
                emissEntity.DocId = docId;
            emissEntity.DocObjId = docCobjId;

            emissEntity.LineNum = LineNum;
            emissEntity.EPDV_GS = EpdvGs;
            emissEntity.EPDV_TY = EpdvTy;
            emissEntity.EVSV_GS = EvsvGs;
            emissEntity.EVSV_TY = EvsvTy;
            emissEntity.EVSV1 = Evsv1;
            emissEntity.EVSV2 = Evsv2;
            emissEntity.EVSV3 = Evsv3;
            emissEntity.EVSV4 = Evsv4;
        }

        // Выбросы загрязняющих веществ за год
        public List<T> GetEmissPdvYear<T>(string docId, Func<IQueryable<EmissPDVYearEntity>, IQueryable<T>> projectionMethod)
        {
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;

                // The inner query over EmissPollutants is part of the same expression, so it
                // becomes a subquery of a single database query: yearly rows are kept when their
                // pollutant belongs to the document directly or through a document object.
                var emissPdvYears = mainContext.EmissPDVYears
                    .Where(emissPdv => mainContext.EmissPollutants
                        .Where(docPol => docPol.DocId == docId || docPol.DocObj.DocId == docId)
                        .Select(docPol => docPol.Id)
                        .Contains(emissPdv.EmissPollutantId));
                    
                return projectionMethod.Invoke(emissPdvYears).ToList();
            }
        }

        public void CreateEmissPdvYear(string emissPdvId, string emissPolId, int PDVYear, decimal? Epdv1, decimal? Epdv2, decimal? Epdv3, decimal? Epdv4, decimal? EpdvTy)
        {
            using (var mainContext = new MainContext())
            {
                // As with pollutant rows, the key is supplied by the caller.
                var emissPdvYearEntity = new EmissPDVYearEntity { Id = emissPdvId };

                FillFieldsEmissPdvPollution(emissPolId, PDVYear, Epdv1, Epdv2, Epdv3, Epdv4, EpdvTy, ref emissPdvYearEntity);

                mainContext.EmissPDVYears.Add(emissPdvYearEntity);
                mainContext.SaveChanges();
            }
        }

        public void UpdateEmissPdvYear(string emissPdvId, string emissPolId, int PDVYear, decimal? Epdv1, decimal? Epdv2, decimal? Epdv3, decimal? Epdv4, decimal? EpdvTy)
        {
            using (var mainContext = new MainContext())
            {
                // The tracked entity from Find receives the new values, and SaveChanges persists
                // them.
                var emissPdvYearEntity = mainContext.EmissPDVYears.Find(emissPdvId);

                FillFieldsEmissPdvPollution(emissPolId, PDVYear, Epdv1, Epdv2, Epdv3, Epdv4, EpdvTy, ref emissPdvYearEntity);

                mainContext.SaveChanges();
            }
        }

        public void DeleteEmissPdvYear(string emissPdvId)
        {
            try
            {
                using (var mainContext = new MainContext())
                {
                    // The row is loaded first because Remove takes an entity instance, not a key.
                    mainContext.EmissPDVYears.Remove(mainContext.EmissPDVYears.Find(emissPdvId));
                    mainContext.SaveChanges();
                }
            }
            catch (DbUpdateException ex)
            {
                throw new DbUpdateException((ex.InnerException != null && ex.InnerException.InnerException != null) ? ex.InnerException.InnerException.Message : ex.Message, ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
    }
}
