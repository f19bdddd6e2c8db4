/*
 * Gathers approved current-year documents that have not yet been calculated for an emission fact
 * record. Source documents of type MNr are filtered and projected through ApplyReCalcFilter into
 * ReportDocumentData. Transfer documents of type MNrTransfer are found through the source's waste
 * dump and linked to the fact record unless a link already exists.
 */
using System.Collections.Generic;
using System.Linq;
using FenbeZa.BusinessLayer.ApplicationFacade;
using static FenbeZa.BusinessLayer.ApplicationFacade.TheBusinessLayer;
using CaltaVia;
using BelteVo;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    public partial class CalculateLogic
    {
        private IEnumerable<ReportDocumentData> GetSourceNecrDocs(ICpStatObjEmissFactData factData)
        {
            var factDataFact = factData as CpStatObjEmissFactData;
            // The organization id limits source documents to the fact record's organization. The
            // query stays deferred until ToList materializes the projection built by
            // ApplyReCalcFilter.
            var docs = CpFactDocumentBLL.GetListApproveCurYearWithoutCalced(factDataFact.CObjectId, (int) factDataFact.CpTotalOkatoId, (int) factDataFact.CpEmissionTypeId, (int) factDataFact.SpecCompanyId, (int) DocTypeEnum.MNr, factData.Year, factData.OrganizationId).AsQueryable();


            return ApplyReCalcFilter(docs, factData).ToList();
        }

        private void AddTransNecrDocs(ICpStatObjEmissFactData factData)
        {
            var factDataFact = factData as CpStatObjEmissFactData;
            // Transfer documents are looked up by the source's waste dump id rather than the
            // object id, and with no organization filter.
            var docs = CpFactDocumentBLL.GetListApproveCurYearWithoutCalced(factDataFact.CpSource.WasteDumpId, (int) factDataFact.CpTotalOkatoId, (int) factDataFact.CpEmissionTypeId, (int) factDataFact.SpecCompanyId, (int) DocTypeEnum.MNrTransfer, factData.Year);

            // Each transfer document takes the fact record's object id as its CobjectTerrId.
            var transNecrDocs = docs.Select(doc => new ReportDocumentData
            {
                Id = doc.Id,
                Date = doc.Date,
                BeginDate = doc.BeginDate,
                EndDate = doc.EndDate,
                ExtBDate = doc.ExtBDate,
                ExtEDate = doc.ExtEDate,
                StopDate = doc.StopDate,
                OrgId = doc.Organization.Id,
                Number = doc.Number,
                IsReCalc = doc.IsReCalc,
                CobjectTerrId = factData.CObjectId
            }).ToList();

            MainContext mainContext = new MainContext();
            transNecrDocs.ForEach(d =>
            {
                // Checking for an existing fact-document row keeps repeated runs from linking the
                // same document twice.
                if (!mainContext.CpStatObjEmissFactDocs.Any(t => t.CpStatObjEmissFactId == factData.Id && t.DocId == d.Id))
                    CpStatObjEmissFactLogic.AddDoc(factData.Id, d.Id, d.PDdf, d.VSdf);
            });
        }

        private IQueryable<ReportDocumentData> ApplyReCalcFilter(IQueryable<DocEntity> docs, ICpStatObjEmissFactData factData)
        {
            var isManual = factData.IsManual;
            // Only water emission facts drop documents flagged as recalculations; other emission
            // types keep them.
            if (factData.CpEmissionTypeId == (int) CpEmissionTypeEnum.WaterEmissFact)
                docs = docs.Where(t => !t.IsReCalc);

            // In manual mode, PDdf and VSdf take Rsg1 and Rsg2 from this document's link row for
            // the same fact record, and a null becomes 0. When the record is not manual, both
            // values are 0.
            return docs.Select(doc => new ReportDocumentData
            {
                Id = doc.Id,
                Date = doc.Date,
                BeginDate = doc.BeginDate,
                EndDate = doc.EndDate,
                ExtBDate = doc.ExtBDate,
                ExtEDate = doc.ExtEDate,
                OrgId = doc.Organization.Id,
                StopDate = doc.StopDate,
                Number = doc.Number,
                IsReCalc = doc.IsReCalc,
                PDdf = isManual
                        ? doc.CpStatObjEmissFactDocs.FirstOrDefault(t1 => t1.CpStatObjEmissFact.Id == factData.Id)
                        .Rsg1 ?? 0 : 0,
                VSdf = isManual
                        ? doc.CpStatObjEmissFactDocs.FirstOrDefault(t1 => t1.CpStatObjEmissFact.Id == factData.Id)
                        .Rsg2 ?? 0 : 0

            });
        }
    }
}
