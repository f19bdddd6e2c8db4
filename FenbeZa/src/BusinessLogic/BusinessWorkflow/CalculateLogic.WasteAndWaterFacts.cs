/*
 * Builds, recalculates and saves actual waste and water discharge facts for a payment calculation,
 * linking each fact to the permit documents it is calculated from. For waste, a fact is either
 * matched afresh to permits of the object and organization for the reporting period or keeps its
 * stored document links; then all facts are recalculated and saved. For water, permits for the
 * period are gathered, their pollutants collected, and each fact from GetCalcData gets the
 * matching permits, the summed PDdf as PDSG and a VSS limit. Old water facts whose pollutant is
 * gone, or all of them when no permits remain, are recalculated through GetWaterFactAfterChange,
 * and no new facts are created for them. Each method opens its own MainContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelteVo;
using FenbeZa.BusinessLayer.ApplicationFacade;
using CaltaVia;
using System.Data.Entity;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    public partial class CalculateLogic
    {
        #region Фактические выбросы
        /// <summary>
        /// Documents are collected only when WspTko is 0; otherwise the facts are just recalculated
        /// and saved. A null factId means every fact gets its document list and links replaced;
        /// otherwise only the fact with that Id, plus any fact with no list yet.
        /// </summary>
        public void CreateOrUpdateWasteFacts(ICpWastePaymentData wp, List<ICpWasteFact> factData, string factId)
        {
            // listDoc is rebuilt for each fact, while listDocAll gathers the distinct documents of
            // all facts so they can be loaded in one call after the loop.
            var listDoc = new List<ICpFactDocumentData>();
            var listDocAll = new List<ICpFactDocumentData>();

            if (wp.WspTko == 0)
            {
                using (var mainContext = new CaltaVia.MainContext())
                {
                    // The reporting year and period of the parent calculation give the date range
                    // used to select permits.
                    var calcPayment = mainContext.CpTotalOkatos.Find(wp.CpTotalOkatoId).CalcPayment;
                    var rptPeriod = new CalcPeriod((int)calcPayment.RptYear, (byte)calcPayment.RptPeriod);
                     foreach (var fact in factData)
                     {
                         // A null or "0" Id marks a fact that has not been saved yet, so its
                         // permits must be matched from scratch.
                         bool isRecalc = (fact.Id == null || fact.Id == "0");
                         if (!isRecalc)
                         {
                             var oldFact = mainContext.CpWasteFacts.Find(fact.Id);
                             // A changed pollutant or WSType makes the stored links stale, so they
                             // are deleted and the fact is matched again as if new.
                             if (fact.OrgPolId != oldFact.OrgPollutantId || fact.WSType != oldFact.WSType)
                             {
                                 TheBusinessLayer.CpWasteFactLogic.DeleteDocs(fact.Id);
                                 isRecalc = true;
                             }    
                         }

                        if (isRecalc)
                         {
                             // Only permits whose pollutant list contains the fact's pollutant are
                             // kept from the object and organization search.
                             listDoc = GetDocuments20107ByCobjectByOrganization(wp.CObjectId, wp.CObjectTerrId, wp.CpTotalOkatoId, (int)wp.FRof, calcPayment.OrganizationId, wp.OrganizationId, rptPeriod.Begin, rptPeriod.End, false);
                             listDoc = listDoc.Where(t => t.OrgPollutionId.Contains(fact.OrgPolId)).ToList(); 
                         }
                         else
                         {
                             // An unchanged saved fact reuses the documents already linked to it.
                             listDoc = new List<ICpFactDocumentData>(TheBusinessLayer.DocumentCtrlLogic.GetDocumentsByCpWasteFact<ReportDocumentData>(fact.Id, q => q.Select(ReportDocumentData.FromDoc)));
                             if (fact.CalcMode == 1)
                             {
                                 // In CalcMode 1 the PDdf of each document is restored from the
                                 // stored link's RazmLimit, with null read as 0.
                                 listDoc.ForEach(doc => doc.PDdf = mainContext.CpWasteFactDocs.Find(fact.Id, doc.Id).RazmLimit ?? 0);
                             }
                         }

                         //получение справочных документов по ПРООН
                         if (listDoc.Any())
                         {
                             // The list is passed by ref, so this call may replace it; it is
                             // skipped for an empty list.
                             GetDocumentsInCalcPayment(wp.CpTotalOkatoId, ref listDoc);
                         }

                         listDoc.ForEach(d => { d.CobjectTerrId = wp.CObjectTerrId; });
                         // Facts outside the factId filter keep their current list, but their
                         // documents still go into listDocAll below.
                         if (factId == null || fact.Id == factId || fact.ListDocumentWasteFact == null) fact.ListDocumentWasteFact = listDoc;
                         foreach (var d in listDoc)
                         {
                             // Matching on Id means one document reached through two facts is
                             // loaded once, even when it arrives as two separate objects.
                             if (!listDocAll.Any(t => t.Id == d.Id)) //.Contains necessary for override of equals
                             {
                                 listDocAll.Add(d);
                             }
                         }
                     }
                 }
            }

                // Runs even when WspTko is not 0, in which case listDocAll is empty.
                TheBusinessLayer.CpWastePaymentLogic.CLLoadDocs(listDocAll);

                // Recalculation sees the whole fact list and the same factId filter as above.
                TheBusinessLayer.CpWasteFactLogic.RecalcFacts(factData, factId);

                    foreach (var fact in factData)
                    {
                        // Saving the fact first gives a new fact its Id before its document links
                        // are written below.
                        TheBusinessLayer.CpWasteFactLogic.CreateOrUpdate(fact);
                        if (wp.WspTko == 0 && (factId == null || fact.Id == factId))
                        {
                            fact.ListDocumentWasteFact.ForEach(d => { TheBusinessLayer.CpWasteFactLogic.CreateOrUpdateDoc(fact.Id, d.Id, d.PDdf); });
                        }
                    }
        }
        #endregion

        /// <summary>
        /// Each permit of the object in the period gets the distinct pollutants from WaterLimits
        /// whose document-object link points to that permit and this object; AddRange appends to
        /// any pollutants the document already carries.
        /// </summary>
        public List<ICpFactDocumentData> GetDocuments20075ByCobject(string cobjectId, DateTime beginRptDate, DateTime endRptDate)
        {
            using (var mainContext = new CaltaVia.MainContext())
            {
                var listDoc = new List<ICpFactDocumentData>(
                    TheBusinessLayer.DocumentCtrlLogic.GetDocuments20075ByCobject(cobjectId, beginRptDate, endRptDate)
                    );
                listDoc.ForEach(doc => doc.OrgPollutionId.AddRange(mainContext.WaterLimits.Where(emissPol => emissPol.DocObj != null && emissPol.DocObj.Doc.Id == doc.Id && emissPol.DocObj.CObject.Id == cobjectId).Select(emissPol => emissPol.OrgPollutant.Id).Distinct().ToList()));
                return listDoc;
            }
        }

        /// <summary>
        /// Список веществ разрешения, для которых по его связи с объектом (DocObjId) заданы лимиты сброса.
        /// </summary>
        private void GetDocumentLimitsByOrgPol(ICpFactDocumentData doc)
        {
            // Unlike GetDocuments20075ByCobject, this replaces OrgPollutionId and matches by the
            // document's DocObjId.
            using (var mainContext = new CaltaVia.MainContext())
            {
                doc.OrgPollutionId = mainContext.WaterLimits.Where(l => l.DocObjId == doc.DocObjId).Select(l => l.OrgPollutantId).Distinct().ToList();
            }
        }

        #region Для "Сбросов в водоем"

        #region Фактические сбросы

        /// <summary>
        /// docOrg, when given, replaces the permit search; oldFacts are the facts saved by an
        /// earlier calculation of this payment.
        /// </summary>
        public void GetWaterFact(string cobjectId, string cpTotalOkatoId, string cpWaterPaymentId, List<ICpFactDocumentData> docOrg, List<ICpWaterFact> oldFacts)
        {
            var hasOldFacts = oldFacts != null && oldFacts.Any();

            try
            {
                using (var mainContext = new CaltaVia.MainContext())
                {
                    // The context here is only queried, so automatic change detection is turned
                    // off.
                    mainContext.Configuration.AutoDetectChangesEnabled = false;

                    var calcPayment = mainContext.CpTotalOkatos.Find(cpTotalOkatoId).CalcPayment;
                    var rptPeriod = new CalcPeriod((int)calcPayment.RptYear, (byte)calcPayment.RptPeriod);

                    //список разрешения на общий год
                    var docs = docOrg ?? GetDocuments20075ByCobject(cobjectId, rptPeriod.Begin, rptPeriod.End);

                    //Получение справочных документов по ПРООН
                    if (docs.Count != 0)
                    {
                        GetDocumentsInCalcPayment(cpTotalOkatoId, ref docs);
                    }

                    //Отчет не имеет разрешений расчет не определен - Выходим из метода
                    if (docs == null || docs.Count == 0)
                    {
                        if (hasOldFacts)
                        {
                            ReCalcWaterFactWithoutDocuments(cobjectId, oldFacts);
                        }
                        return;
                    }

                    var listOrgPollutant = new List<string>();

                    // Newest permits come first, so pollutants are listed in the line order of the
                    // newest permit, each only once. For example, a newest permit with lines P2,
                    // P1 and an older one with P1, P3 give P2, P1, P3.
                    foreach (var doc in docs.OrderByDescending(t => t.Date))
                    {
                        //список Id ЗВ
                        foreach (var item in mainContext.WaterLimits.Where(t => t.DocObj.DocId == doc.Id && t.DocObj.CObjectId == cobjectId).OrderBy(t => t.LineNum))
                        {
                            if (!listOrgPollutant.Contains(item.OrgPollutantId))
                            {
                                listOrgPollutant.Add(item.OrgPollutantId);
                            }
                        }
                    }

                    // The old pollutants are read before the loop below saves new facts over them.
                    string[] oldFactOrgPolArray = null;
                    if (hasOldFacts)
                    {
                        //Сбрасываемое ЗВ удален из настроек - необходимо пересчитать старый факт.
                        oldFactOrgPolArray = oldFacts.Select<ICpWaterFact, string>(f => f.OrgPolId).Distinct().ToArray();
                    }

                    // Each permit's pollutant list is replaced with the pollutants limited on its
                    // own document-object link.
                    docs.ForEach(GetDocumentLimitsByOrgPol);

                    // Document data is loaded here, before PDdf and VSdf are read in the loop
                    // below.
                    TheBusinessLayer.CpWaterPaymentLogic.CLLoadDocs(docs);

                    foreach (var orgPolId in listOrgPollutant)
                    {
                        // Permits are matched by DocObjId, while the pollutant list above came
                        // from DocId and object, so a pollutant may end up with no permit and be
                        // skipped.
                        var listFactDoc = docs.Where(d => mainContext.WaterLimits
                            .Any(limit => limit.DocObjId == d.DocObjId && limit.OrgPollutantId == orgPolId))
                            .ToList();

                        if (listFactDoc == null || listFactDoc.Count == 0)
                        {
                            continue;
                        }

                        // VSS takes the first non-zero annual VSS limit found for this pollutant
                        // among the matching permits. If none is set, it falls back to 0.
                        var docObjIds = listFactDoc.Select(d => d.DocObjId).ToList();
                        var vs = (from limit in mainContext.WaterLimits
                                  where docObjIds.Contains(limit.DocObjId) &&
                                        limit.OrgPollutantId == orgPolId && limit.PermVSSY.HasValue && limit.PermVSSY != 0
                                  select limit.PermVSSY).Cast<decimal?>().FirstOrDefault() ?? 0;

                        foreach (var fact in TheBusinessLayer.CpWaterFactLogic.GetCalcData(cpWaterPaymentId, orgPolId))
                        {
                            // docFact is never saved; it only accumulates the PDSG sum for the
                            // current fact.
                            var docFact = new CpWaterFactDocEntity();
                            fact.ListDocumentWaterFact = new List<ICpFactDocumentData>();
                            foreach (var d in listFactDoc)
                            {
                                // PDSG starts as null on a new entity, so it is set to 0
                                // first; otherwise the += would stay null. For example, permits
                                // with PDdf 5 and 7 give PDSG 12.
                                if (docFact.PDSG == null)
                                {
                                    docFact.PDSG = new decimal();
                                }
                                docFact.PDSG += d.PDdf;
                                fact.ListDocumentWaterFact.Add(d);
                            }
                            // VSS and PDSG must be set before RecalcFact, and the fact saved
                            // before its links, so that a new fact has an Id for
                            // CreateOrUpdateDoc.
                            fact.VSS = vs;
                            fact.PDSG = docFact.PDSG;
                            TheBusinessLayer.CpWaterFactLogic.RecalcFact(fact);
                            TheBusinessLayer.CpWaterFactLogic.CreateOrUpdate(fact);
                            fact.ListDocumentWaterFact.ForEach(d => TheBusinessLayer.CpWaterFactLogic.CreateOrUpdateDoc(fact.Id, d.Id, d.PDdf, d.VSdf));
                        }
                    }

                    // Old facts whose pollutant is still listed were already updated above; only
                    // the ones left out are recalculated here.
                    if (hasOldFacts)
                    {
                        //Если сбрасываемая ЗВ удалена из настроек, пересчитаем ветки по разрешениям и сохраним
                        foreach (var orgPol in oldFactOrgPolArray)
                        {
                            //Если orgPol из старого списка нет в новом списке
                            if (!listOrgPollutant.Contains(orgPol))
                            {
                                //Пересчитаем старую ветку
                                ReCalcWaterFactWithDocuments(cobjectId, oldFacts.Single(t => t.OrgPolId == orgPol));
                            }
                        }
                    }
                }
            }
            finally
            {
                // Runs after the early return as well.
                GC.Collect();
            }
        }

        /// <summary>
        /// Пересчет старых фактических сбросов, если отчет не имеет разрешений или не определен расчет
        /// Новые фактические сбросы не создаются
        /// </summary>
        /// <param name="cobjectId"></param>
        /// <param name="oldFacts"></param>
        private void ReCalcWaterFactWithoutDocuments(string cobjectId, List<ICpWaterFact> oldFacts)
        {
            //Если есть старый расчет, пересчитаем ИГНОРИРУЯ введенные вручную колонки
            foreach (var oldFact in oldFacts)
            {
                // Stored links are deleted and the list cleared, so the recalculation below sees
                // no documents at all.
                TheBusinessLayer.CpWaterFactLogic.DeleteDocs(oldFact.Id);
                if (oldFact.ListDocumentWaterFact != null)
                {
                    oldFact.ListDocumentWaterFact.Clear();
                }
                // With isGetDocs true the cleared list is kept and isManual has no effect.
                GetWaterFactAfterChange(cobjectId, oldFact, oldFact.CalcMode == 1, true);
                TheBusinessLayer.CpWaterFactLogic.CreateOrUpdate(oldFact);
            }
        }

        /// <summary>
        /// Пересчет старых фактических сбросов, если по ЗВ есть разрешения. Новые факты не создаются.
        /// </summary>
        /// <param name="cobjectId"></param>
        /// <param name="oldFact"></param>
        private void ReCalcWaterFactWithDocuments(string cobjectId, ICpWaterFact oldFact)
        {
            // isGetDocs is true, so the fact's current document list is used as it stands, or an
            // empty one if it was null.
            GetWaterFactAfterChange(cobjectId, oldFact, oldFact.CalcMode == 1, true);
            TheBusinessLayer.CpWaterFactLogic.CreateOrUpdate(oldFact);

            if (oldFact.CalcMode == 1)
            {
                //Добавлены новые разрешение в отчет, нужно пополнить список справочных документов для старого расчета
                //Значения из новых справочников заносим в колонку с объемом и пределным значением
                oldFact.ListDocumentWaterFact.ForEach(doc =>
                {
                    // In manual mode existing links keep their entered values, and only documents
                    // not yet linked are added.
                    if (TheBusinessLayer.CpWaterFactLogic.ExistsDoc(oldFact.Id, doc.Id) == false)
                    {
                        TheBusinessLayer.CpWaterFactLogic.AddDoc(oldFact.Id, doc.Id, doc.PDdf, doc.VSdf);
                    }
                });
            }
            else
            {
                //Если режим расчета не ручной, то запись связок отчета со справочными документами обновляется с перерасчетом объемов
                oldFact.ListDocumentWaterFact.ForEach(doc =>
                {
                    // Otherwise every link is written again with the document's current PDdf and
                    // VSdf.
                    TheBusinessLayer.CpWaterFactLogic.CreateOrUpdateDoc(oldFact.Id, doc.Id, doc.PDdf, doc.VSdf);
                });
            }
            //Из расчета факта должны быть удалены старые документы, которые больше не выбраны отчетом
            TheBusinessLayer.CpWaterFactLogic.DeleteInvalidDocs(oldFact.Id, oldFact.ListDocumentWaterFact.Select(t => t.Id).ToList());
        }

        /// <summary>
        /// Определение деталей фактического платежа по данным отчета
        /// </summary>
        /// <param name="cobjectId"></param>
        /// <param name="fact"></param>
        public void GetWaterFactAfterChange(string cobjectId, ICpWaterFact fact, bool isManual, bool isGetDocs)
        {
            // The fact's own list is kept when isGetDocs is true or when every document in it has
            // an OrgId and a non-empty Note; an empty list passes that check, while a null one is
            // reloaded unless isGetDocs is true.
            try
            {
                using (var mainContext = new CaltaVia.MainContext())
                {
                    List<ICpFactDocumentData> tmpListDocforFact;
                    //Если новый список документов данный конкретного отчета и не нужно переопределять список документов
                    if ((fact.ListDocumentWaterFact != null && fact.ListDocumentWaterFact.All(d => d.OrgId != null && !String.IsNullOrEmpty(d.Note))) || isGetDocs)
                    {
                        tmpListDocforFact = fact.ListDocumentWaterFact ?? (fact.ListDocumentWaterFact = new List<ICpFactDocumentData>());
                    }
                    else
                    {
                        //Получаем список разрешений привязанных к предприятию
                        tmpListDocforFact = new List<ICpFactDocumentData>(TheBusinessLayer.DocumentCtrlLogic.GetDocumentsByCpWaterFact<ReportDocumentData>(fact.Id, cobjectId, q => q));
                        tmpListDocforFact.ForEach(doc =>
                        {
                            // Setting Note lets these documents pass the check above on a later
                            // call, provided their OrgId is set.
                            doc.Note = "Разрешение № " + doc.Number + ", от " + doc.Date.ToShortDateString();
                            if (isManual)
                            {
                                // In manual mode PDdf and VSdf come from the stored link's PDSG
                                // and LimG, with null read as 0.
                                doc.PDdf = mainContext.CpWaterFactDocs.Find(fact.Id, doc.Id).PDSG ?? 0;
                                doc.VSdf = mainContext.CpWaterFactDocs.Find(fact.Id, doc.Id).LimG ?? 0;
                            }
                        });
                    }
                    // The list is put on the fact before RecalcFact, which reads it.
                    fact.ListDocumentWaterFact = tmpListDocforFact;
                    TheBusinessLayer.CpWaterFactLogic.RecalcFact(fact);
                }
            }
            finally
            {
                // Runs whether or not the recalculation throws.
                GC.Collect();
            }
        }

        #endregion
        #endregion
    }
}
