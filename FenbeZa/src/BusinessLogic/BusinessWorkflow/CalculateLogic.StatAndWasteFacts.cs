/*
 * Finds accounted objects whose territory code is not under a new code, and builds calculation
 * facts for stationary emissions and waste placement from limit documents.
 * GetListEmissObjectByNewOkatoId walks each object's chain of parent codes across emission, water
 * and waste payment rows. CreateStatFact loads the documents for an emission fact, merges them
 * with earlier calculations, then recalculates and saves the fact and its document links.
 * GetWasteFact gets documents through GetDocuments20107ByCobjectByOrganization, which labels them
 * and fills their pollutant ids via AddOrgPollutions. It then picks the waste kinds that need new
 * facts, recalculates and saves all facts, while GetWasteFactAfterChange refreshes each fact's
 * document list before recalculating.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data.Entity;
using FenbeZa.BusinessLayer.ApplicationFacade;
using FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow;
using CaltaVia;
using BelteVo;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    /// <summary>
    /// Бизнес-задача расчета платежей за НВОС.
    /// </summary>
    public partial class CalculateLogic
    {
        /// <summary>
        /// Список объектов в расчете платы за ВВ в атмосферный воздух стационарными источниками, которые должны
        /// входить в состав изменённого ОКТМО
        /// </summary>
        /// <param name="newOkatoId">
        /// Новые ОКТМО
        /// </param>
        /// <param name="cpTotalOkatoId">
        /// Расчет по ОКТМО
        /// </param>
        /// <returns>
        /// Список объектов
        /// </returns>
        public List<string> GetListEmissObjectByNewOkatoId(string newOkatoId, string cpTotalOkatoId)
        {
            // Holds one name per payment row whose object is outside the new code, so an object
            // with several rows appears several times.
            List<string> res = new List<string>();
            bool isFind;
            using (var mainContext = new MainContext())
            {
                // Reused by all three loops; each loop resets it to the row's own object code
                // before walking up.
                OkatoEntity parentOkato = null;
                // The filter drops rows with no object or no object code, so the walk always
                // starts on a non-null node. ToList loads the rows first, so the parent lookups
                // below can run on the same context.
                foreach (var emiss in mainContext.CpStatObjEmisses.Where(t => (t.CpTotalOkatoId == cpTotalOkatoId) && (t.CObject != null) && (t.CObject.Okato != null)).ToList())
                {
                    isFind = false;
                    parentOkato = emiss.CObject.Okato;
                    // Walk up the parent chain. Example: the object's code is A, A's parent is B,
                    // and B has no parent. With newOkatoId = B, the first pass moves from A to B
                    // and matches. With newOkatoId = C, the walk reaches null without a match and
                    // the name is added.
                    do
                    {
                        if (parentOkato.Id == newOkatoId)
                        {
                            isFind = true;
                            break;
                        }
                        // The current node is read again from Okatos by its id to reach its
                        // Parent. The new node is tested at once, so a match on the top node is
                        // caught before a null parent ends the loop.
                        parentOkato = mainContext.Okatos.Where(t => t.Id == parentOkato.Id).FirstOrDefault().Parent;
                        if (parentOkato != null && parentOkato.Id == newOkatoId)
                        {
                            isFind = true;
                            break;
                        }
                    } while (parentOkato != null);

                    if (!isFind)
                    {
                        res.Add(emiss.CObject.Name);
                    }
                }              
                //объекты ВВ
                foreach (var waterObject in mainContext.CpWaterPayments.Where(t => (t.CpTotalOkatoId == cpTotalOkatoId) && (t.CObject != null) && (t.CObject.Okato != null)).ToList())
                {
                    // Same ancestor walk as for emission rows, applied to water payment rows of
                    // the same calculation.
                    isFind = false;
                    parentOkato = waterObject.CObject.Okato;
                    do
                    {
                        if (parentOkato.Id == newOkatoId)
                        {
                            isFind = true;
                            break;
                        }
                        parentOkato = mainContext.Okatos.Where(t => t.Id == parentOkato.Id).FirstOrDefault().Parent;
                        if (parentOkato != null && parentOkato.Id == newOkatoId)
                        {
                            isFind = true;
                            break;
                        }
                    } while (parentOkato != null);

                    if (!isFind)
                    {
                        res.Add(waterObject.CObject.Name);
                    }
                }
                //отходы
                foreach (var wasteObject in mainContext.CpWastePayments.Where(t => (t.CpTotalOkatoId == cpTotalOkatoId) && (t.CObject != null) &&(t.CObject.Okato != null)).ToList())
                {
                    // Same ancestor walk, applied to waste payment rows, so the result spans all
                    // three kinds of payment.
                    isFind = false;
                    parentOkato = wasteObject.CObject.Okato;
                    do
                    {
                        if (parentOkato.Id == newOkatoId)
                        {
                            isFind = true;
                            break;
                        }
                        parentOkato = mainContext.Okatos.Where(t => t.Id == parentOkato.Id).FirstOrDefault().Parent;
                        if (parentOkato != null && parentOkato.Id == newOkatoId)
                        {
                            isFind = true;
                            break;
                        }
                    } while (parentOkato != null);

                    if (!isFind)
                    {
                        res.Add(wasteObject.CObject.Name);
                    }
                }                
            }
            // An empty list means every object with a code lies under newOkatoId.
            return res;
        }

        /// <summary>
        /// Формирование фактов расчета
        /// </summary>
        /// <param name="factData">
        /// Факт расчета
        /// </param>
        public void CreateStatFact(ICpStatObjEmissFactData factData)
        {
            // The order matters: documents are collected, attached to the fact, loaded, used for
            // recalculation, and only then saved with their links.
            using(var mainContext = new MainContext())
            {
                // Documents tied to this emission row and organization pollutant, newest first,
                // projected to ReportDocumentData.
                var listDocs = new List<ICpFactDocumentData>(TheBusinessLayer.DocumentCtrlLogic.GetDocumentsByEmissFactByOrgPollutionId<ReportDocumentData>(
                factData.CpStatObjEmissId, factData.OrgPolId,
                (query) => query.OrderByDescending(doc => doc.Date).Select(ReportDocumentData.FromDoc)));

                // Merging runs only when documents were found; an empty list stays empty and the
                // fact is recalculated without documents.
                if (listDocs.Count != 0)
                {
                    GetDocumentsInCalcPayment(factData.CpTotalOkatoId, ref listDocs);
                }


                // Attached before RecalcFact so the recalculation sees the documents just loaded.
                factData.ListDocumentEmissFact = listDocs;
                TheBusinessLayer.CpStatObjEmissLogic.CLLoadDocs(listDocs);

                TheBusinessLayer.CpStatObjEmissFactLogic.RecalcFact(factData);
                // Saving comes before the link loop because the links need the fact's Id.
                TheBusinessLayer.CpStatObjEmissFactLogic.CreateOrUpdate(factData);

                // If the save leaves Id null, no document links are written.
                if (factData.Id != null)
                {
                    // Each link stores the document's PDdf and VSdf values for this fact.
                    listDocs.ForEach(d => TheBusinessLayer.CpStatObjEmissFactLogic.CreateOrUpdateDoc(factData.Id, d.Id, d.PDdf, d.VSdf));
                }
            }
        }

        /// <summary>
        /// Получить документы из 2.1.0.7 привязаннные к ОЧС и организации, для создания формы расчета 
        /// Добавление документов из предыдущих год 
        /// </summary>
        /// <param name="cobjId">
        /// Объект учета
        /// </param>
        /// <param name="cobjectTerrId">
        /// Номер территориального объекта
        /// </param>
        /// <param name="cpTotalOkatoId">
        /// Итоги расчета по ОКТМО
        /// </param>
        /// <param name="FRof">
        /// Вид отхода
        /// </param>
        /// <param name="calcPayOrganizationId">
        /// Организация
        /// </param>
        /// <param name="organizationId">
        /// Обособленное подразделение
        /// </param>
        /// <param name="beginRptDate">
        /// Начало отчетного периода
        /// </param>
        /// <param name="endRptDate">
        /// Конец отчетного периода
        /// </param>
        /// <param name="fromCalc">
        /// true - запрос порожден расчетом
        /// false - отбор для формы выбора документов
        /// </param>
        /// <returns>
        /// Список документов
        /// </returns>
        public List<ICpFactDocumentData> GetDocuments20107ByCobjectByOrganization(string cobjId, string cobjectTerrId, string cpTotalOkatoId,
            int? FRof, string calcPayOrganizationId, string organizationId, DateTime beginRptDate, DateTime endRptDate, bool fromCalc)
        {
            using (var mainContext = new MainContext())
            {
                List<ICpFactDocumentData> listDocs;
                // The document search itself is delegated; this method only labels the results and
                // attaches pollutant ids.
                listDocs = TheBusinessLayer.DocumentCtrlLogic.GetDocuments20107ByCobjectByOrganization(cobjId, cobjectTerrId, 
                    cpTotalOkatoId, FRof, calcPayOrganizationId, organizationId, beginRptDate, endRptDate, fromCalc);
                listDocs.ForEach(d =>
                    {
                        // Every document gets a "Лимит № number, от short date" note, and PDdf is
                        // reset to zero.
                        d.Note = string.Format("Лимит № {0}, от {1}", d.Number, d.Date.ToShortDateString());
                        d.PDdf = decimal.Zero;
                    });
                // Fills each document's OrgPollutionId using the same FRof, territorial object and
                // organization.
                AddOrgPollutions(listDocs, cobjectTerrId, cobjId, FRof, organizationId);
                return listDocs;
            }
        }

        /// <summary>
        /// Добавить загрязнители к документам объединяемого стат объекта
        /// </summary>
        /// <param name="docs">документы</param>
        /// <param name="cobjectTerrId">выбранный территориальный стат объект</param>
        /// <param name="cobjId">новый стат объект</param>
        /// <param name="FRof"> Выбор типа загрязнителей </param>
        /// <param name="organizationId">организация</param>
        private void AddOrgPollutions(List<ICpFactDocumentData> docs, string cobjectTerrId, string cobjId, int? FRof,
            string organizationId)
        {
            MainContext mainContext = new MainContext();
            // A pollutant row matches a document when it is linked directly by DocId, or through
            // DocObj for the selected territorial object. Each branch then adds its own limit
            // condition, and the ids are made distinct per document before being appended.
            docs.ForEach(doc =>
            {
                // FRof 1 keeps pollutants that have a WasteLimitYears row for the new object.
                if (FRof == 1)
                {
                    doc.OrgPollutionId.AddRange(mainContext.WastePollutants
                        .Where(emissPol => (emissPol.DocObj != null && emissPol.DocObj.DocId == doc.Id && emissPol.DocObj.CObjectId == cobjectTerrId
                                            || emissPol.DocId == doc.Id)
                                           && emissPol.WasteLimitYears.Where(d => d.CObjectId == cobjId).Any())
                        .Select(emissPol => emissPol.OrgPollutantId)
                        .Distinct()
                        .ToList());
                }
                else if (FRof == 2)
                {
                    // FRof 2 keeps pollutants with a WasteTrLimitYears row for both the new object
                    // and the organization.
                    doc.OrgPollutionId.AddRange(mainContext.WastePollutants
                        .Where(emissPol => (emissPol.DocObj != null && emissPol.DocObj.DocId == doc.Id && emissPol.DocObj.CObjectId == cobjectTerrId
                                            || emissPol.DocId == doc.Id)
                                           && emissPol.WasteTrLimitYears.Where(d => d.CObjectId == cobjId && d.OrganizationId == organizationId).Any())
                        .Select(emissPol => emissPol.OrgPollutantId)
                        .Distinct()
                        .ToList());
                }
                else
                {
                    // Any other FRof, including null, keeps only pollutants that have neither kind
                    // of limit.
                    doc.OrgPollutionId.AddRange(mainContext.WastePollutants
                        .Where(emissPol => (emissPol.DocObj != null && emissPol.DocObj.DocId == doc.Id && emissPol.DocObj.CObjectId == cobjectTerrId
                                            || emissPol.DocId == doc.Id)
                                           && !emissPol.WasteLimitYears.Any()
                                           && !emissPol.WasteTrLimitYears.Any())
                        .Select(emissPol => emissPol.OrgPollutantId)
                        .Distinct()
                        .ToList());
                }
            });
        }

        /// <summary>
        /// Получить факты за отходы
        /// </summary>
        /// <param name="wp">
        /// Данные расчета за размещение отходов
        /// </param>
        /// <param name="oldFacts">
        /// Старые факты
        /// </param>
        public void GetWasteFact(ICpWastePaymentData wp, List<ICpWasteFact> oldFacts)
        {
            // A zero WspTko selects the document path. Any other value skips document gathering,
            // clears the main calculation's documents, and recalculates the given facts.
            if (wp.WspTko == 0)
            {
                using (var mainContext = new MainContext())
                {
                    // The calculation is reached through the total-by-code row. Its organization,
                    // reporting year and period give the date range for the search.
                    var calc = mainContext.CpTotalOkatos.Find(wp.CpTotalOkatoId).CalcPayment;
                    var organizationId = calc.OrganizationId;
                    var period = new CalcPeriod(calc.RptYear, calc.RptPeriod);               
                    //получение документов
                    var listDocs = GetDocuments20107ByCobjectByOrganization(wp.CObjectId, wp.CObjectTerrId,
                        wp.CpTotalOkatoId, wp.FRof, organizationId, wp.OrganizationId, period.Begin, period.End, false);

                    //если нет документов, расчет по отходам
                    if (listDocs.Any())
                    {
                        //объединяем с документами из предыдущих расчетов
                        GetDocumentsInCalcPayment(wp.CpTotalOkatoId, ref listDocs);
                    }
                    else if (oldFacts == null)
                    {
                        // No documents and no existing facts leaves nothing to build or save. With
                        // existing facts it continues, so they get empty document lists and are
                        // recalculated.
                        return;                        
                    }

                    //загрузить отобранные документы
                    var unloadFacts = new List<string>();
                    // Collects the distinct pollutant ids that need a fact, scanning documents
                    // newest first and pollutant rows in LineNum order.
                    foreach (var doc in listDocs.OrderByDescending(t => t.Date))
                    {
                        // Without a territorial object, pollutants attached directly to the
                        // document are used; with one, only those linked through DocObj for that
                        // object.
                        var lwps = wp.CObjectTerrId == null ? mainContext.WastePollutants.Where(d => d.DocId == doc.Id) :
                            mainContext.WastePollutants.Where(d => d.DocObj.DocId == doc.Id && d.DocObj.CObjectId == wp.CObjectTerrId);
                        // With an object set, only pollutants holding a limit of either kind for
                        // that object are kept.
                        if (wp.CObjectId != null)
                        {
                            lwps = lwps.Where(d => (d.WasteLimitYears.Any(t => t.CObjectId == wp.CObjectId)) ||
                                (d.WasteTrLimitYears.Any(t => t.CObjectId == wp.CObjectId)));
                        }  
                        foreach (var lwp in lwps.OrderBy(d => d.LineNum).ToList())
                        {                         
                            // The first occurrence of an id decides; later documents do not add it
                            // again.
                            if (!unloadFacts.Contains(lwp.OrgPollutantId))
                            {
                                //если расчет по СНОВ и у вида отхода нет лимита или 
                                //если расчет по объекту и у вида отхода есть лимит и для того же объекта или ВМЕ, то данные из предыдущих расчетов не используем
                                if (wp.FRof == 0 ? lwp.WasteLimitYears.Count <= 0 && lwp.WasteTrLimitYears.Count <= 0 :
                                    lwp.WasteLimitYears.Count > 0 || lwp.WasteTrLimitYears.Count > 0)
                                {
                                    // Example: with FRof 0, a pollutant that has one
                                    // WasteLimitYears row is skipped. With FRof 1, the same
                                    // pollutant is added.
                                    unloadFacts.Add(lwp.OrgPollutantId);
                                }                                
                            }                            
                        }                        
                    }

                    // Every document is stamped with the payment's territorial object before
                    // loading.
                    listDocs.ForEach(d => d.CobjectTerrId = wp.CObjectTerrId);
                    TheBusinessLayer.CpWastePaymentLogic.CLLoadDocs(listDocs);
                    if (oldFacts == null)
                    {
                        oldFacts = new List<ICpWasteFact>();
                    }
                    // Every existing fact's document list is replaced by the documents that carry
                    // its pollutant id.
                    foreach (var f in oldFacts)
                    {
                        f.ListDocumentWasteFact = listDocs.Where(t => t.OrgPollutionId.Contains(f.OrgPolId)).ToList();                         
                    }
                    // New facts are built only for selected pollutant ids that no existing fact
                    // already covers.
                    foreach (var orgPolId in unloadFacts)
                    {
                        if (!oldFacts.Any(t => t.OrgPolId == orgPolId))
                        {
                            var listDoc = listDocs.Where(t => t.OrgPollutionId.Contains(orgPolId)).ToList();
                            var opol = mainContext.OrgPollutants.Find(orgPolId);
                            // The accumulation from earlier periods always goes to BpAccumWaste,
                            // but AccumWaste keeps it only when Common.UseConstLimit is true for
                            // the object, otherwise 0.
                            var defsAccumWaste = TheBusinessLayer.CpWasteFactLogic.CalcAccumWasteinLastPeriods(wp.CpTotalOkatoId, orgPolId,
                            wp.CObjectId, wp.CObjectTerrId);
                            ICpWasteFact f = new ReportCpWasteFactData()
                            {
                                OrganizationId = wp.OrganizationId,
                                CpTotalOkatoId = wp.CpTotalOkatoId,
                                CObjectId = wp.CObjectId,
                                CobjectTerrId = wp.CObjectTerrId,
                                LineNum = TheBusinessLayer.CpWasteFactLogic.GetNextLineNumberInCpWasteFact(wp.Id),
                                NoneFKKOName = opol.NoneFKKOName,
                                WSType = opol.WSType,
                                Code = TheBusinessLayer.CpWasteFactLogic.GetWsIndType(organizationId, wp.CObjectTerrId, opol.WSType),
                                CpWastePaymentId = wp.Id,
                                UnitMeasureId = UnitMeasureId,
                                OrgPolId = orgPolId,
                                BpAccumWaste = defsAccumWaste,
                                AccumWaste = Common.UseConstLimit(wp.CObjectId) ? defsAccumWaste : 0,
                                ListDocumentWasteFact = listDoc
                            };
                            // Added to oldFacts, so a list passed in by the caller gains the new
                            // facts.
                            oldFacts.Add(f);
                        }
                    }                
                }
            }
            else
            {
                Common.CLMain.GetMainCalc().ClearDocs();
            }
            
            // Recalculation covers old and new facts together, with no reference fact.
            if (oldFacts.Any())
            {
                TheBusinessLayer.CpWasteFactLogic.RecalcFacts(oldFacts, null);
                foreach (var f in oldFacts)
                {
                    // Each fact is saved first, so its Id is available for the document links that
                    // follow.
                    TheBusinessLayer.CpWasteFactLogic.CreateOrUpdate(f);
                    if (wp.WspTko == 0)
                    {
                        // Document links are written only on the document path. DeleteInvalidDocs
                        // receives the ids of the fact's current documents.
                        f.ListDocumentWasteFact.ForEach(doc => TheBusinessLayer.CpWasteFactLogic.CreateOrUpdateDoc(f.Id, doc.Id, doc.PDdf));
                        TheBusinessLayer.CpWasteFactLogic.DeleteInvalidDocs(f.Id, f.ListDocumentWasteFact.Select(t => t.Id).ToList());
                    }
                }
            }
        }

        /// <summary>
        /// Получить отход в расчете по отходам после внесения изменений
        /// </summary>
        /// <param name="factData">
        /// Расчеты по отходам
        /// </param>
        /// <param name="factId">
        /// Расчет по отходам относительно, которого пересчитываем. Если null, то не относительно никакого
        /// </param>
        public void GetWasteFactAfterChange(List<ICpWasteFact> factData, string factId)
        {
            using (var mainContext = new MainContext())
            {
                foreach (var f in factData)
                {
                    //получение документов
                    List<ICpFactDocumentData> listDocs;
                    // The existing list is reused only when it is non-null and every document has
                    // an OrgId and a note; an empty list also qualifies. Otherwise the documents
                    // are read again from the fact's stored links.
                    if (f.ListDocumentWasteFact != null && f.ListDocumentWasteFact.All(d => d.OrgId != null && !string.IsNullOrEmpty(d.Note)))
                    {
                        listDocs = f.ListDocumentWasteFact ?? (f.ListDocumentWasteFact = new List<ICpFactDocumentData>());
                    }
                    else
                    {
                        listDocs = new List<ICpFactDocumentData>(TheBusinessLayer.DocumentCtrlLogic.
                            GetDocumentsByCpWasteFact<ReportDocumentData>(f.Id, query => query.Select(ReportDocumentData.FromDoc)));
                        listDocs.ForEach(d =>
                            {
                                d.Note = string.Format("Лимит № {0}, от {1}", d.Number, d.Date.ToShortDateString());
                                // PDdf comes from the stored fact-document row, found by fact id
                                // and document id, and is 0 when RazmLimit is null.
                                d.PDdf = mainContext.CpWasteFactDocs.Find(f.Id, d.Id).RazmLimit ?? 0;
                                d.CobjectTerrId = f.CobjectTerrId;
                            });
                    }                    
                    f.ListDocumentWasteFact = listDocs;
                }
                // Runs once after every fact has its list, relative to factId when it is given.
                TheBusinessLayer.CpWasteFactLogic.RecalcFacts(factData, factId);
            }
        }
    }
}
