/*
 * Recalculates the per-pollutant water fact records of one payment calculation from the fact
 * documents of its reporting period. Documents are grouped by pollutant id. A pollutant found in
 * the old list has its existing fact given the group's documents and recalculated. Any other
 * pollutant gets a new fact, which is computed, saved and linked to its documents. One database
 * context is shared by all groups for lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenbeZa.BusinessLayer.ApplicationFacade;
using CaltaVia;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow {
    public partial class CalculateLogic {

        /// <summary>
        /// Пересчитать значения ПДв и ВСВ в документы конкретного расчета
        /// </summary>
        public void CalcPayWithDocuments(int cobjectId, int cpWaterPaymentId, int cpTotalOkatoId, List<string> listOldOrgPollutant, int calcMode, List<ICpWaterFact> oldFacts) {

            CalcPaymentEntity calcPayment = TheBusinessLayer.CpWaterPaymentLogic.GetData(cpWaterPaymentId);
            // Documents are fetched for the object between the two formatted bounds of the
            // calculation's reporting period.
            List<ICpFactDocumentData> docs = TheBusinessLayer.CpWaterFactLogic.GetDocuments(cobjectId,Extension.FastFormat(calcPayment.RptPeriod),Extension.FastFormat(calcPayment.RptPeriod,true));
            var mainContext = new DbLimitsEntities();
            if (docs != null && docs.Count > 0) {
                // Distinct makes each pollutant id processed once, however many documents share
                // it.
                var orgPols = docs.Select(t => t.OrgPollutionId).Distinct();
                foreach (var orgPol in orgPols) {
                    string orgPollutantId = orgPol;
                    // Matching uses equality, so only documents of this exact pollutant id
                    // are included.
                    List<ICpFactDocumentData> docsNew = docs.Where(t => t.OrgPollutionId == orgPollutantId).ToList();

                    if(listOldOrgPollutant != null && listOldOrgPollutant.Contains(orgPollutantId)){ 
                        // Single requires exactly one old fact with this pollutant id and throws
                        // on none or several.
                        ICpWaterFact currentFactYet = oldFacts.Single(t => t.OrgPolId == orgPollutantId);
                        // In mode 1 each document's PDdf and VSdf come from the stored
                        // fact-document row keyed by fact id and document id, and a missing row or
                        // null value gives 0.
                        if(currentFactYet.CalcMode == 1){
                            docsNew.ForEach(doc =>{
                                var factDoc = mainContext.CpWaterFactDocs.Find(currentFactYet.Id, doc.Id);
                                doc.PDdf = factDoc == null ? 0 : (factDoc.PDSG ?? 0);
                                doc.VSdf = factDoc == null ? 0 : (factDoc.LimG ?? 0);
                            });
                        }
                        currentFactYet.ListDocumentWaterFact = docsNew;
                        // The Single lookup returns the same fact instance that just received the
                        // document list.
                        TheBusinessLayer.CpWaterFactLogic.ReCalcWaterFactWithDocuments(cobjectId, oldFacts.Single(t => t.OrgPolId == orgPollutantId));
                    }else{
                        ICpWaterFact factData = new ReportCpWaterFactData() { 
                            CalcPaymentId = calcPayment.Id, 
                            CpTotalOkatoId = cpTotalOkatoId, 
                            CpWaterPaymentId = cpWaterPaymentId, 
                            CObjectId = cobjectId, 
                            OrgPolId = orgPollutantId, 
                            LineNum = TheBusinessLayer.CpWaterFactLogic.GetNextLineNumberInCpWaterFact(cpWaterPaymentId), 
                            RptPeriod = calcPayment.RptPeriod, 
                            ListDocumentWaterFact = docsNew
                        }; 
                        // Recalculating before saving means the stored fact already holds the
                        // computed values, and the links below read the Id set by this save.
                        TheBusinessLayer.CpWaterFactLogic.RecalcFact(factData);
                        TheBusinessLayer.CpWaterFactLogic.CreateOrUpdate(factData);
                        docsNew.ForEach(doc => {
                            // A link is added only when the saved fact has no document row with
                            // this DocId yet, so repeated runs add no duplicates.
                            if(!mainContext.CpWaterFacts.Find(factData.Id).CpWaterFactDocs.Any(d=> d.DocId == doc.Id)){
                                TheBusinessLayer.CpWaterFactLogic.AddDoc(factData.Id, doc.Id, doc.PDdf, doc.VSdf);
                            }
                        });
                    }

                }
            }
 
                   
            
        }


    }
}
