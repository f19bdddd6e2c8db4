/*
 * Selects documents of type 20107 owned by a paying organization for a payment calculation, and
 * returns them as ICpFactDocumentData rows. FRof chooses the kind of pollutant limit to match:
 * WasteLimitYears, WasteTrLimitYears, or pollutants with neither. The method opens a MainContext,
 * reads the report year, narrows documents by type and optionally by site, then runs LINQ chains
 * that walk document, optional DocObj, WastePollutant and limit row. Each chain flattens to
 * ReportDocumentData, with CobjectTerrId null for document-level pollutants or the DocObj site for
 * site-level ones. A shared tail merges duplicates with ReportDocumentDataComparer and keeps rows
 * IsWrkInCalculatePeriod accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenbeZa.BusinessLayer.ApplicationFacade;
using CaltaVia;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    public partial class DocumentCtrlLogic : IDocumentCtrlLogic
    {
        /// <summary>
        /// Returns documents whose pollutants of OrgPollutant.Kind 3 match the limit kind chosen by
        /// FRof. With 1 it uses WasteLimitYears for cobjId in the report year; with 2,
        /// WasteTrLimitYears for cobjId and organizationId in the report year; with any other
        /// value, including null, pollutants with no limit rows of either kind.
        /// calcPayOrganizationId always restricts the document owner, the report dates only matter
        /// in the final period filter, and fromCalc only adds rows in the no-site branches of cases
        /// 1 and 2.
        /// </summary>
        public List<ICpFactDocumentData> GetDocuments20107ByCobjectByOrganization(string cobjId, string cobjectTerrId, string cpTotalOkatoId, int? FRof, string calcPayOrganizationId, string organizationId,
                                                                                  DateTime beginRptDate, DateTime endRptDate, bool fromCalc)
        {
            // The context lives only for this call, so every chain below ends in ToList, and the
            // returned list is also built inside the using block; a lazy sequence would be
            // enumerated after the context is disposed.
            using (var ctx = new MainContext())
            {
                // Cases 1 and 2 compare LimYear or TrLimYear with this year from the linked
                // calculation payment. Find returns null for an unknown key, so the chained
                // property access throws for an unknown cpTotalOkatoId, even when FRof selects the
                // default branch, which never uses the year.
                var reportYear = ctx.CpTotalOkatos.Find(cpTotalOkatoId).CalcPayment.RptYear;

                // Only this type filter is part of the query on ctx.Docs; because the variable is
                // typed IEnumerable, every later Where and SelectMany runs in memory over the
                // fetched documents and their navigation collections.
                IEnumerable<DocEntity> documents = ctx.Docs.Where(d => d.IcType == "20107");
                if (!string.IsNullOrEmpty(cobjectTerrId))
                {
                    // When a site id is given, a document is kept only if one of its DocObjs
                    // points at that site. An empty string is treated as "no site" here, and the
                    // branches below treat it the same way.
                    documents = documents.Where(d => d.DocObjs != null && d.DocObjs.Any(dc => dc.CObjectId == cobjectTerrId));
                }

                // Assigned in every branch of the switch, which the compiler requires before the
                // shared tail reads it.
                List<ReportDocumentData> docFDataList;

                // A null FRof or any value other than 1 and 2 falls to default.
                switch (FRof)
                {
                    // Case 1 matches WasteLimitYears rows whose own CObjectId is cobjId and whose
                    // LimYear equals the report year, while cobjectTerrId only decides which
                    // DocObjs of a document are walked.
                    case 1:
                        // Null or empty cobjectTerrId means no site, so the document list is
                        // unfiltered by site and the chain starts from the document's own
                        // pollutants.
                        if (string.IsNullOrEmpty(cobjectTerrId))
                        {
                            // The DocObj == null test drops pollutants attached to a site, and
                            // CobjectTerrId stays null to mark document-level rows. One row is
                            // made per matching pollutant and limit pair, so a document with two
                            // matching pollutants yields two rows with the same field values
                            // before the distinct steps.
                            docFDataList = documents
                                .Where(d => d.OrganizationId == calcPayOrganizationId)
                                .SelectMany(doc => doc.WastePollutants,
                                            (doc, wastePol) => new { doc, wastePol })
                                .SelectMany(a => a.wastePol.WasteLimitYears.Where(o => o.CObjectId == cobjId),
                                            (a, wastelim) => new { a, wastelim })
                                .Where(a => a.wastelim.LimYear == reportYear && a.a.wastePol.OrgPollutant.Kind == 3
                                                   && a.a.wastePol.DocObj == null)
                                .OrderBy(a => a.a.doc.Number).ThenBy(a => a.a.doc.Date)
                                .Select(a => new ReportDocumentData
                                {
                                    Id = a.a.doc.Id,
                                    Date = a.a.doc.Date,
                                    BeginDate = a.a.doc.BeginDate,
                                    EndDate = a.a.doc.EndDate,
                                    ExtBDate = a.a.doc.ExtBDate,
                                    ExtEDate = a.a.doc.ExtEDate,
                                    StopDate = a.a.doc.StopDate,
                                    OrgId = a.a.doc.OrganizationId,
                                    Number = a.a.doc.Number,
                                    IsReCalc = a.a.doc.IsReCalc,
                                    CobjectTerrId = null
                                }).Distinct().ToList();

                            // With fromCalc, site-level rows are appended after the document-level
                            // ones. Example: document D has one document-level pollutant and one
                            // on a DocObj at site S1, each with a limit row for cobjId in the
                            // report year; the list then holds a row for D with CobjectTerrId null
                            // and a row for D with CobjectTerrId S1.
                            if (fromCalc)
                            {
                                // Pollutants are reached through every DocObj of the document, so
                                // only site-attached pollutants appear, and each row records the
                                // site of the DocObj it came through.
                                docFDataList.AddRange(
                                    documents.Where(d => d.OrganizationId == calcPayOrganizationId)
                                    .SelectMany(doc => doc.DocObjs,
                                                (doc, docObj) => new { doc, docObj })
                                    .SelectMany(a => a.docObj.WastePollutants,
                                                (a, wastePol) => new { a, wastePol })
                                    .SelectMany(a => a.wastePol.WasteLimitYears.Where(o => o.CObjectId == cobjId),
                                                (a, wastelim) => new { a, wastelim })
                                    .Where(a => a.wastelim.LimYear == reportYear && a.a.wastePol.OrgPollutant.Kind == 3)
                                    .OrderBy(a => a.a.a.doc.Number).ThenBy(a => a.a.a.doc.Date)
                                    .Select(a => new ReportDocumentData
                                    {
                                        Id = a.a.a.doc.Id,
                                        Date = a.a.a.doc.Date,
                                        BeginDate = a.a.a.doc.BeginDate,
                                        EndDate = a.a.a.doc.EndDate,
                                        ExtBDate = a.a.a.doc.ExtBDate,
                                        ExtEDate = a.a.a.doc.ExtEDate,
                                        StopDate = a.a.a.doc.StopDate,
                                        OrgId = a.a.a.doc.OrganizationId,
                                        Number = a.a.a.doc.Number,
                                        IsReCalc = a.a.a.doc.IsReCalc,
                                        CobjectTerrId = a.a.a.docObj.CObjectId
                                    }).Distinct().ToList());
                            }
                        }
                        else
                        {
                            // Only DocObjs at the given site are walked, so document-level
                            // pollutants never appear, every row carries cobjectTerrId, and
                            // fromCalc plays no part.
                            docFDataList = documents
                                .Where(d => d.OrganizationId == calcPayOrganizationId)
                                .SelectMany(doc => doc.DocObjs.Where(d => d.CObjectId == cobjectTerrId),
                                            (doc, docObj) => new { doc, docObj })
                                .SelectMany(a => a.docObj.WastePollutants,
                                            (a, wastePol) => new { a, wastePol })
                                .SelectMany(a => a.wastePol.WasteLimitYears.Where(o => o.CObjectId == cobjId),
                                            (a, wastelim) => new { a, wastelim })
                                .Where(a => a.wastelim.LimYear == reportYear && a.a.wastePol.OrgPollutant.Kind == 3)
                                .OrderBy(a => a.a.a.doc.Number).ThenBy(a => a.a.a.doc.Date)
                                .Select(a => new ReportDocumentData
                                {
                                    Id = a.a.a.doc.Id,
                                    Date = a.a.a.doc.Date,
                                    BeginDate = a.a.a.doc.BeginDate,
                                    EndDate = a.a.a.doc.EndDate,
                                    ExtBDate = a.a.a.doc.ExtBDate,
                                    ExtEDate = a.a.a.doc.ExtEDate,
                                    StopDate = a.a.a.doc.StopDate,
                                    OrgId = a.a.a.doc.OrganizationId,
                                    Number = a.a.a.doc.Number,
                                    IsReCalc = a.a.a.doc.IsReCalc,
                                    CobjectTerrId = a.a.a.docObj.CObjectId
                                }).Distinct().ToList();
                        }
                        break;
                    // Case 2 follows case 1 but uses WasteTrLimitYears, which must also match
                    // organizationId, compared by TrLimYear; unlike case 1 its chains are not
                    // ordered by Number and Date.
                    case 2:
                        if (string.IsNullOrEmpty(cobjectTerrId))
                        {
                            // Document-level rows as in case 1: pollutants without a DocObj,
                            // CobjectTerrId null.
                            docFDataList = documents
                                .Where(d => d.OrganizationId == calcPayOrganizationId)
                                .SelectMany(doc => doc.WastePollutants,
                                            (doc, wastePol) => new { doc, wastePol })
                                .SelectMany(a => a.wastePol.WasteTrLimitYears.Where(o => o.CObjectId == cobjId && o.OrganizationId == organizationId),
                                            (a, wastelim) => new { a, wastelim })
                                .Where(a => a.wastelim.TrLimYear == reportYear && a.a.wastePol.OrgPollutant.Kind == 3
                                                   && a.a.wastePol.DocObj == null)
                                .Select(a => new ReportDocumentData
                                {
                                    Id = a.a.doc.Id,
                                    Date = a.a.doc.Date,
                                    BeginDate = a.a.doc.BeginDate,
                                    EndDate = a.a.doc.EndDate,
                                    ExtBDate = a.a.doc.ExtBDate,
                                    ExtEDate = a.a.doc.ExtEDate,
                                    StopDate = a.a.doc.StopDate,
                                    OrgId = a.a.doc.OrganizationId,
                                    Number = a.a.doc.Number,
                                    IsReCalc = a.a.doc.IsReCalc,
                                    CobjectTerrId = null
                                }).Distinct().ToList();

                            // Appends site-level rows from all DocObjs of each document, each
                            // tagged with its own site, as in case 1.
                            if (fromCalc)
                            {
                                docFDataList.AddRange(
                                    documents.Where(d => d.OrganizationId == calcPayOrganizationId)
                                    .SelectMany(doc => doc.DocObjs,
                                                (doc, docObj) => new { doc, docObj })
                                    .SelectMany(a => a.docObj.WastePollutants,
                                                (a, wastePol) => new { a, wastePol })
                                    .SelectMany(a => a.wastePol.WasteTrLimitYears.Where(o => o.CObjectId == cobjId && o.OrganizationId == organizationId),
                                                (a, wastelim) => new { a, wastelim })
                                    .Where(a => a.wastelim.TrLimYear == reportYear && a.a.wastePol.OrgPollutant.Kind == 3)
                                    .Select(a => new ReportDocumentData
                                    {
                                        Id = a.a.a.doc.Id,
                                        Date = a.a.a.doc.Date,
                                        BeginDate = a.a.a.doc.BeginDate,
                                        EndDate = a.a.a.doc.EndDate,
                                        ExtBDate = a.a.a.doc.ExtBDate,
                                        ExtEDate = a.a.a.doc.ExtEDate,
                                        StopDate = a.a.a.doc.StopDate,
                                        OrgId = a.a.a.doc.OrganizationId,
                                        Number = a.a.a.doc.Number,
                                        IsReCalc = a.a.a.doc.IsReCalc,
                                        CobjectTerrId = a.a.a.docObj.CObjectId
                                    }).Distinct().ToList());
                            }
                        }
                        else
                        {
                            // Site branch of case 2: only DocObjs at cobjectTerrId are walked, so
                            // every row carries that site.
                            docFDataList = documents
                                .Where(d => d.OrganizationId == calcPayOrganizationId)
                                .SelectMany(doc => doc.DocObjs.Where(d => d.CObjectId == cobjectTerrId),
                                            (doc, docObj) => new { doc, docObj })
                                .SelectMany(a => a.docObj.WastePollutants,
                                            (a, wastePol) => new { a, wastePol })
                                .SelectMany(a => a.wastePol.WasteTrLimitYears.Where(o => o.CObjectId == cobjId && o.OrganizationId == organizationId),
                                            (a, wastelim) => new { a, wastelim })
                                .Where(a => a.wastelim.TrLimYear == reportYear && a.a.wastePol.OrgPollutant.Kind == 3)
                                .Select(a => new ReportDocumentData
                                {
                                    Id = a.a.a.doc.Id,
                                    Date = a.a.a.doc.Date,
                                    BeginDate = a.a.a.doc.BeginDate,
                                    EndDate = a.a.a.doc.EndDate,
                                    ExtBDate = a.a.a.doc.ExtBDate,
                                    ExtEDate = a.a.a.doc.ExtEDate,
                                    StopDate = a.a.a.doc.StopDate,
                                    OrgId = a.a.a.doc.OrganizationId,
                                    Number = a.a.a.doc.Number,
                                    IsReCalc = a.a.a.doc.IsReCalc,
                                    CobjectTerrId = a.a.a.docObj.CObjectId
                                }).Distinct().ToList();
                        }
                        break;
                    // The default branch ignores cobjId, organizationId and the report year and
                    // keeps Kind 3 pollutants with no limit row of either kind. A pollutant with a
                    // single WasteLimitYears row for a different year is still excluded, since the
                    // test is on any row at all. fromCalc adds nothing here.
                    default:
                        if (string.IsNullOrEmpty(cobjectTerrId))
                        {
                            // Document-level pollutants only, ordered by Number then Date, with
                            // CobjectTerrId null.
                            docFDataList = documents
                                .Where(d => d.OrganizationId == calcPayOrganizationId)
                                .SelectMany(doc => doc.WastePollutants,
                                            (doc, wastePol) => new { doc, wastePol })
                                .Where(a => a.wastePol.OrgPollutant.Kind == 3
                                            && !a.wastePol.WasteLimitYears.Any()
                                            && !a.wastePol.WasteTrLimitYears.Any()
                                            && a.wastePol.DocObj==null)
                                .OrderBy(a => a.doc.Number).ThenBy(a => a.doc.Date)
                                .Select(a => new ReportDocumentData
                                {
                                    Id = a.doc.Id,
                                    Date = a.doc.Date,
                                    BeginDate = a.doc.BeginDate,
                                    EndDate = a.doc.EndDate,
                                    ExtBDate = a.doc.ExtBDate,
                                    ExtEDate = a.doc.ExtEDate,
                                    StopDate = a.doc.StopDate,
                                    OrgId = a.doc.OrganizationId,
                                    Number = a.doc.Number,
                                    IsReCalc = a.doc.IsReCalc,
                                    CobjectTerrId = null
                                }).Distinct().ToList();
                        }
                        else
                        {
                            // Pollutants are reached through DocObjs at the given site, so no
                            // DocObj == null test applies here, and this chain is not ordered.
                            docFDataList = documents
                                .Where(d => d.OrganizationId == calcPayOrganizationId)
                                .SelectMany(doc => doc.DocObjs.Where(d => d.CObjectId == cobjectTerrId),
                                            (doc, docObj) => new { doc, docObj })
                                .SelectMany(a => a.docObj.WastePollutants,
                                            (a, wastePol) => new { a, wastePol })
                                .Where(a => a.wastePol.OrgPollutant.Kind == 3
                                            && !a.wastePol.WasteLimitYears.Any()
                                            && !a.wastePol.WasteTrLimitYears.Any())
                                .Select(a => new ReportDocumentData
                                {
                                    Id = a.a.doc.Id,
                                    Date = a.a.doc.Date,
                                    BeginDate = a.a.doc.BeginDate,
                                    EndDate = a.a.doc.EndDate,
                                    ExtBDate = a.a.doc.ExtBDate,
                                    ExtEDate = a.a.doc.ExtEDate,
                                    StopDate = a.a.doc.StopDate,
                                    OrgId = a.a.doc.OrganizationId,
                                    Number = a.a.doc.Number,
                                    IsReCalc = a.a.doc.IsReCalc,
                                    CobjectTerrId = a.a.docObj.CObjectId
                                }).Distinct().ToList();
                        }
                        break;
                }

                // Runs on the in-memory list. ReportDocumentDataComparer merges rows it treats as
                // equal, which matters after the fromCalc AddRange and when several pollutants
                // lead back to one document. IsWrkInCalculatePeriod keeps a row only when it
                // returns true for the document's begin, end, extension and stop dates against
                // beginRptDate and endRptDate. An empty branch result gives an empty list, not
                // null.
                return new List<ICpFactDocumentData>(
                    docFDataList
                    .Distinct(new ReportDocumentDataComparer())
                    .Where(doc => IsWrkInCalculatePeriod(doc.BeginDate, doc.EndDate, doc.ExtBDate, doc.ExtEDate, doc.StopDate, beginRptDate, endRptDate))
                );
            }
        }
    }
}
