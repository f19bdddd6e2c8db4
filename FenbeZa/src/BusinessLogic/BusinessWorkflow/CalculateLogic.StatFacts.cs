/*
 * Builds and recalculates per-pollutant emission fact rows for a payment calculation from the
 * permit documents of its reporting period, and totals the stored fact rows of several payment
 * kinds for one CpTotalOkato record. GetStatFact gathers documents, groups them by polluter, and
 * either updates existing facts or creates new ones with document links; facts left with no
 * documents are recalculated with their links removed. GetStatFactAfterChange refreshes a single
 * fact after it was edited. The GetSum methods each open their own context and return
 * fixed-position lists of sums, with 0 standing in for an empty set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelteVo;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    public partial class CalculateLogic
    {
        /// <summary>
        /// Passing a non-empty oldFacts switches to recalculation mode, where existing facts are
        /// matched by OrgPolId and updated in place instead of being created again. The document
        /// source is chosen in order: docOrg when given, otherwise documents by cobjectId,
        /// otherwise by organizationId, all within the period of the calculation payment.
        /// </summary>
        public void GetStatFact(string cobjectId, string cpTotalOkatoId, string cpStatObjEmissId, string organizationId, List<ICpFactDocumentData> docOrg, List<ICpStatObjEmissFactData> oldFacts)
        {
            var isReCalc = oldFacts != null && oldFacts.Any();
            using (var context = new MainContext())
            {
                // Change tracking is turned off because this context is only used for lookups;
                // writes go through the business-layer logic calls.
                context.Configuration.AutoDetectChangesEnabled = false;
                var docs = (List<ICpFactDocumentData>) null;
                // Throws if cpTotalOkatoId matches no row, since Find then returns null.
                var cp = context.CpTotalOkatos.Find(cpTotalOkatoId).CalcPayment;
                var calcPeriod = new CalcPeriod((int)cp.RptYear, cp.RptPeriod);
                // запросим документов
                if (docOrg != null)
                    docs = docOrg;
                else
                {
                    if (cobjectId != null)
                        docs = GetDocuments20074ByCobject(cobjectId, calcPeriod.Begin, calcPeriod.End);
                    else
                    {
                        if (organizationId != null)
                            docs = GetDocuments20074ByOrganization(organizationId, calcPeriod.Begin, calcPeriod.End);
                    }
                }
                // The list is passed by ref, so this call may replace docs, possibly with an empty
                // list, which the check below then catches.
                if (docs != null && docs.Any()) GetDocumentsInCalcPayment(cpTotalOkatoId, ref docs);
                if (docs == null || docs.Count == 0)
                {
                    // With no documents, each old fact keeps its row but loses its document links
                    // and is recalculated; without old facts nothing is written.
                    if (isReCalc) ReCalcStatFactWithoutDocuments(oldFacts);
                    return;
                }
                var listOrgPollutant = new List<string>();
                // Each polluter id is kept once, in the order it is first met when documents are
                // read newest first.
                foreach (var doc in docs.OrderByDescending(t => t.Date))
                {
                    foreach (var statEmiss in TheBusinessLayer.DocumentCtrlLogic.GetEmissPollution(doc.Id, cobjectId, q =>
                                                                                                                             from t in q
                                                                                                                             select new ReportStatEmiss
                                                                                                                                        {
                                                                                                                                            OrgPollutantId = t.OrgPollutantId
                                                                                                                                        }))
                    {
                        if (!listOrgPollutant.Contains(statEmiss.OrgPollutantId)) listOrgPollutant.Add(statEmiss.OrgPollutantId);
                    }
                }
                var listOldOrgPollutant = isReCalc ? oldFacts.Select(f => f.OrgPolId).Distinct().ToList() : null;
                docs.ForEach(d => d.CobjectTerrId = cobjectId);

                // Documents are loaded only after CobjectTerrId has been set on each of them.
                TheBusinessLayer.CpStatObjEmissLogic.CLLoadDocs(docs);

                // Добавим/обновим факт по каждому загрязнителю.
                listOrgPollutant.ForEach(orgPollutantId =>
                    {
                        // A document can serve several polluters, so the same document object may
                        // end up in more than one fact's list.
                        var docsNew = docs.Where(t => t.OrgPollutionId.Contains(orgPollutantId)).ToList();
                        if (listOldOrgPollutant != null && listOldOrgPollutant.Contains(orgPollutantId))
                        {
                            // Single throws if two old facts share the same OrgPolId.
                            var oldFact = oldFacts.Single(t => t.OrgPolId == orgPollutantId);
                            // In CalcMode 1 the per-document values are taken from the stored
                            // fact-document link: Rsg1 goes to PDdf and Rsg2 to VSdf, with 0 when
                            // the link is missing or the value is null. In other modes the values
                            // already on the documents are left unchanged.
                            if (oldFact.CalcMode == 1)
                                docsNew.ForEach(d =>
                                    {
                                        var doc = context.CpStatObjEmissFactDocs.Find(oldFact.Id, d.Id);
                                        d.PDdf = doc != null ? doc.Rsg1 ?? 0 : 0.0m;
                                        d.VSdf = doc != null ? doc.Rsg2 ?? 0 : 0.0m;
                                    });
                            oldFact.ListDocumentEmissFact = docsNew;
                            // The list holds the same object as oldFact, so the documents just
                            // assigned are the ones saved.
                            CreateOrUpdateStatFacts(new List<ICpStatObjEmissFactData> { oldFacts.Single(t => t.OrgPolId == orgPollutantId) }, true);
                        }
                        else
                        {
                            // A new fact gets the next free line number for cpStatObjEmissId at
                            // the moment it is built, so new facts are numbered in the order their
                            // polluters appear in listOrgPollutant.
                            var factData = new ReportCpStatObjEmissFactData
                            {
                                CalcPaymentId = cp.Id,
                                CpTotalOkatoId = cpTotalOkatoId,
                                CpStatObjEmissId = cpStatObjEmissId,
                                CObjectId = cobjectId,
                                LineNum = TheBusinessLayer.CpStatObjEmissFactLogic.GetNextLineNumberInCpStatObjEmissFacts(cpStatObjEmissId),
                                UnitMeasureId = UnitMeasureId,
                                OrgPolId = orgPollutantId,
                                RptPeriod = cp.RptPeriod,
                                ListDocumentEmissFact = docsNew
                            };
                            // The fact is recalculated from its documents before it is saved, so
                            // the stored totals match docsNew.
                            TheBusinessLayer.CpStatObjEmissFactLogic.RecalcFact(factData);
                            TheBusinessLayer.CpStatObjEmissFactLogic.CreateOrUpdate(factData);
                            docsNew.ForEach(doc =>
                                {
                                    // A link is added only when this fact and document pair does
                                    // not exist yet, so a document is not linked twice. The check
                                    // and AddDoc use factData.Id as it stands after
                                    // CreateOrUpdate.
                                    if (!context.CpStatObjEmissFactDocs.Any(d => d.CpStatObjEmissFactId == factData.Id && d.DocId == doc.Id))
                                        TheBusinessLayer.CpStatObjEmissFactLogic.AddDoc(factData.Id, doc.Id, doc.PDdf, doc.VSdf);
                                });
                        }
                    });
                // Old facts whose polluter no longer appears in any document are recalculated with
                // their links deleted rather than removed.
                if (isReCalc) listOldOrgPollutant.ForEach(orgPol =>
                {
                    if (!listOrgPollutant.Contains(orgPol))
                        ReCalcStatFactWithoutDocuments(oldFacts.Where(t => t.OrgPolId == orgPol).ToList());
                });
            }
        }
        /// <summary>
        /// Links are deleted first so the following recalculation sees each fact without documents.
        /// </summary>
        private void ReCalcStatFactWithoutDocuments(List<ICpStatObjEmissFactData> oldFacts)
        {
            foreach (var factData in oldFacts)
                TheBusinessLayer.CpStatObjEmissFactLogic.DeleteDocs(factData.Id);
            CreateOrUpdateStatFacts(oldFacts, true);
        }

        /// <summary>
        /// If the edited fact's polluter differs from the stored one, its links are dropped and the
        /// fact is built again through CreateStatFact instead of being recalculated. Throws if
        /// factData.Id is not stored, because Find returns null.
        /// </summary>
        public void GetStatFactAfterChange(ICpStatObjEmissFactData factData, bool isManual, bool isGetDocs)
        {
            using (var context = new MainContext())
            {
                if (factData.OrgPolId != context.CpStatObjEmissFacts.Find(factData.Id).OrgPollutantId)
                {
                    TheBusinessLayer.CpStatObjEmissFactLogic.DeleteDocs(factData.Id);
                    CreateStatFact(factData);
                    return;
                }

                List<ICpFactDocumentData> listDocForFact;
                // The condition reads as (list is present and every document has OrgId and a
                // non-empty Note) or isGetDocs. An empty non-null list passes All, so it is used
                // as it is; with isGetDocs and a null list an empty list is used.
                if (factData.ListDocumentEmissFact != null && factData.ListDocumentEmissFact.All(d => d.OrgId != null && !string.IsNullOrEmpty(d.Note)) || isGetDocs)
                    listDocForFact = factData.ListDocumentEmissFact ?? new List<ICpFactDocumentData>();
                else
                {
                    // Otherwise the documents already linked to the fact are loaded, keeping only
                    // Id, Number and Date.
                    listDocForFact = new List<ICpFactDocumentData>(TheBusinessLayer.DocumentCtrlLogic.GetDocumentsByCpStatObjEmissFact(
                                             factData.Id,
                                             q => from t in q
                                                    select new ReportDocumentData
                                                        {
                                                            Id = t.Id,
                                                            Number = t.Number,
                                                            Date = t.Date,
                                                            Note = ""
                                                        }).ToList());
                    // The Note is rebuilt as permit text from number and short date, e.g. number
                    // 15 dated 1 March gives "Разрешение № 15, от" followed by that date in the
                    // current culture.
                    listDocForFact.ForEach(d => d.Note = string.Format("Разрешение № {0}, от {1}", d.Number, d.Date.ToShortDateString()));
                }
                factData.ListDocumentEmissFact = listDocForFact;
                // Only recalculates the fact in memory here; nothing in this method saves it.
                TheBusinessLayer.CpStatObjEmissFactLogic.RecalcFact(factData);
            }
        }

        public DateTime GetCpBeginDate(string id, bool isCp)
        {
            using (var context = new MainContext())
            {
                // isCp tells whether id is a calculation payment id or a CpTotalOkato id whose
                // payment is used; either way a missing row throws.
                var cp = isCp ? context.CalcPayments.Find(id) : context.CpTotalOkatos.Find(id).CalcPayment;
                return new CalcPeriod((int)cp.RptYear, cp.RptPeriod).Begin;
            }
        }

        /// <summary>
        /// Returns three totals in fixed order, SumRsg1, SumRsg2 and SumLimG, over non-APG facts
        /// (ApgEmiss 0); each is 0 when no row has a value.
        /// </summary>
        public List<decimal> GetSumCpStatObjEmissFact(string cpTotalOkatoId)
        {
            using (var context = new MainContext())
            {
                var list = new List<decimal>();
                var query = from f in context.CpStatObjEmissFacts
                            where f.CpStatObjEmiss.CpTotalOkatoId == cpTotalOkatoId &&
                                  f.CpStatObjEmiss.ApgEmiss == 0
                            select f;
                list.Add(query.Sum(t => t.SumRsg1) ?? 0.0m);
                list.Add(query.Sum(t => t.SumRsg2) ?? 0.0m);
                list.Add(query.Sum(t => t.SumLimG) ?? 0.0m);
                return list;
            }
        }

        /// <summary>
        /// Returns four values: SumRsg1, SumRsg2 and SumLimG over ApgEmiss 1 facts, then the SEmiss
        /// total of ApgEmiss 2 facts.
        /// </summary>
        public List<decimal> GetSumApgEmissFact(string cpTotalOkatoId)
        {
            using (var context = new MainContext())
            {
                var list = new List<decimal>();
                var query = from f in context.CpStatObjEmissFacts
                            where f.CpStatObjEmiss.CpTotalOkato.Id == cpTotalOkatoId &&
                                  f.CpStatObjEmiss.ApgEmiss == 1
                            select f;
                list.Add(query.Sum(t => t.SumRsg1) ?? 0.0m);
                list.Add(query.Sum(t => t.SumRsg2) ?? 0.0m);
                list.Add(query.Sum(t => t.SumLimG) ?? 0.0m);
                var sum = (from f in context.CpStatObjEmissFacts
                           where f.CpStatObjEmiss.CpTotalOkatoId == cpTotalOkatoId &&
                                 f.CpStatObjEmiss.ApgEmiss == 2
                           select f.SEmiss).DefaultIfEmpty(0.0m).Sum();
                // The ApgEmiss 2 total is also added into the third value, e.g. SumLimG 100 and
                // SEmiss 20 give list[2] = 120 and list[3] = 20.
                list[2] += sum;
                list.Add(sum);
                return list;
            }
        }

        public decimal GetSumCpVehicleEmissFact(string cpTotalOkatoId)
        {
            using (var context = new MainContext())
            {
                var query = from f in context.CpVehiclesEmissFacts
                            where f.CpVehiclesEmiss.CpTotalOkatoId == cpTotalOkatoId
                            select f;
                // The Any check returns 0 when the okato has no vehicle facts, so an empty set is
                // never summed.
                return query.Any() ? query.Sum(t => t.SVEmiss) : 0.0m;
            }
        }
        /// <summary>
        /// Returns SPDS, SLim and SSvLim totals in that order, each 0 when no row has a value.
        /// </summary>
        public List<decimal> GetSumCpWaterFact(string cpTotalOkatoId)
        {
            using (var context = new MainContext())
            {
                var list = new List<decimal>();
                var query = from f in context.CpWaterFacts
                            where f.CpWaterPayment.CpTotalOkatoId == cpTotalOkatoId
                            select f;
                list.Add(query.Sum(t => t.SPDS) ?? 0.0m);
                list.Add(query.Sum(t => t.SLim) ?? 0.0m);
                list.Add(query.Sum(t => t.SSvLim) ?? 0.0m);
                return list;
            }
        }
        /// <summary>
        /// A null tko takes all waste facts; a value keeps only payments whose WspTko equals it.
        /// Returns TotalLCostLim then TotalLCostSVLim.
        /// </summary>
        public List<decimal> GetSumCpWasteFact(string cpTotalOkatoId, byte? tko)
        {
            using (var context = new MainContext())
            {
                var list = new List<decimal>();
                var query = from f in context.CpWasteFacts
                            where f.CpWastePayment.CpTotalOkatoId == cpTotalOkatoId
                            select f;
                if (tko.HasValue)
                    query = from t in query
                            where t.CpWastePayment.WspTko == tko
                            select t;
                list.Add(query.Sum(t => t.TotalLCostLim) ?? 0.0m);
                list.Add(query.Sum(t => t.TotalLCostSVLim) ?? 0.0m);
                return list;
            }
        }
    }
}
