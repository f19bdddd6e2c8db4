/*
 * Loads control documents through the business layer and projects each one into
 * DocumentCtrlSharedRowModel rows for display. Each loader passes a projection into the logic call
 * and then fills in fields the projection leaves out, such as a display note or the CpId the
 * caller passed. Results land in shared properties: Data for organization lists and trees,
 * DataInEmiss for documents tied to an id. The waste loaders return their list instead and leave
 * these properties unchanged. Each call replaces the list it targets, so results from an earlier
 * call do not survive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;
using DalsaZo;

namespace PelveRel.Model.Shared
{
    public class DocumentCtrlShared
    {
        public List<DocumentCtrlSharedRowModel> DataAll { get; set; }
        /// <summary>
        /// Replaced by GetDocumentsByEmissId, GetDocumentsByWaterId and GetDocumentsInEmiss.
        /// </summary>
        public List<DocumentCtrlSharedRowModel> DataInEmiss { get; set; }
        /// <summary>
        /// Replaced by GetDataTreeWithoutFilter, GetData and GetDocsByOrgByTrOrg.
        /// </summary>
        public List<DocumentCtrlSharedRowModel> Data { get; set; }
        /// <summary>
        /// Set by GetNoteTree, and also as a side effect of GetData and GetDocsByOrgByTrOrg.
        /// </summary>
        public string Note { get; set; }

        public void GetDataTreeWithoutFilter()
        {
            // Sorting by organization, then type, then date keeps rows of one organization and
            // type together, oldest first.
            Data = TheBusinessLayer.DocumentCtrlLogic.GetDocumentCtrls(t => t.Select(a =>
                        new DocumentCtrlSharedRowModel
                        {
                            Id = a.Id,
                            Type = a.IcType,
                            OrganizationId = a.Organization.Id,
                            Number = a.Number,
                            Date = a.Date
                        })).OrderBy(t => t.OrganizationId).ThenBy(t => t.Type).ThenBy(t => t.Date).ToList();
            // Only each row's own Note is set here; the class-level Note keeps whatever it held
            // before.
            Data.ForEach(d => { d.Note = CommonHelper.CreateDocNoteForTree(d.Date, d.Number, d.Type); });
        }

        public void GetNoteTree(string id)
        {
            // Fetches a single document and writes only the class-level Note; Data is not touched.
            var act = TheBusinessLayer.DocumentCtrlLogic.GetDocumentCtrl(id,
                a => new DocumentCtrlSharedRowModel { Id = a.Id, Type = a.IcType, Number = a.Number, Date = a.Date });
            Note = CommonHelper.CreateDocNoteForTree(act.Date, act.Number, act.Type);
        }

        public void GetDocumentsByEmissId(string cpId)
        {
            DataInEmiss = TheBusinessLayer.DocumentCtrlLogic.GetDocumentsByStat(cpId,
                t => t.Select(a => new DocumentCtrlSharedRowModel
                {
                    Id = a.Id,
                    Number = a.Number,
                    Date = a.Date,
                    BeginDate = a.BeginDate,
                    EndDate = a.EndDate,
                    ExtBDate = a.ExtBDate,
                    ExtEDate = a.ExtEDate,
                    StopDate = a.StopDate,
                    IsReCalc = a.IsReCalc
                }));
            // The projection has no CpId, so the requested id is stamped onto every row
            // afterwards.
            DataInEmiss.ForEach(d => { d.CpId = cpId; });
        }

        public void GetDocumentsByWaterId(string cpId, string cObjId)
        {
            // Validity and extension dates come from the first DocObjs entry whose CObjectId
            // equals cObjId, not from the document itself; StopDate and IsReCalc still come from
            // the document.
            DataInEmiss = TheBusinessLayer.DocumentCtrlLogic.GetDocumentsByWater(cpId,
                t => t.Select(a => new DocumentCtrlSharedRowModel
                {
                    Id = a.Id,
                    Number = a.Number,
                    Date = a.Date,
                    BeginDate = a.DocObjs.FirstOrDefault(e => e.CObjectId == cObjId).DateBeginWO,
                    EndDate = a.DocObjs.FirstOrDefault(e => e.CObjectId == cObjId).DateEndWO,
                    ExtBDate = a.DocObjs.FirstOrDefault(e => e.CObjectId == cObjId).ExtBDate,
                    ExtEDate = a.DocObjs.FirstOrDefault(e => e.CObjectId == cObjId).ExtEDate,
                    StopDate = a.StopDate,
                    IsReCalc = a.IsReCalc
                }).ToList());
            DataInEmiss.ForEach(d => { d.CpId = cpId; });
        }

        /// <summary>
        /// Returns a new list and leaves Data and DataInEmiss unchanged.
        /// </summary>
        public List<DocumentCtrlSharedRowModel> GetDocumentsByWasteId(string cpId)
        {
            List<DocumentCtrlSharedRowModel> docs = TheBusinessLayer.DocumentCtrlLogic.GetDocumentsByWaste(cpId,
                t => t.Select(a => new DocumentCtrlSharedRowModel
                {
                    Id = a.Id,
                    Number = a.Number,
                    Date = a.Date,
                    BeginDate = a.BeginDate,
                    EndDate = a.EndDate,
                    Permanent = a.Permanent
                }));
            docs.ForEach(d => { d.CpId = cpId; });
            return docs;
        }

        /// <summary>
        /// Queries the waste payment logic rather than the document logic, then stamps the payment
        /// id into each row's CpId.
        /// </summary>
        public List<DocumentCtrlSharedRowModel> GetLicsByWastePayment(string id)
        {
            List<DocumentCtrlSharedRowModel> docs = TheBusinessLayer.CpWastePaymentLogic.GetDocs(id,
                t => t.Select(a => new DocumentCtrlSharedRowModel
                {
                    Id = a.Id,
                    Number = a.Number,
                    Date = a.Date,
                    BeginDate = a.BeginDate,
                    EndDate = a.EndDate
                }));
            docs.ForEach(d => { d.CpId = id; });
            return docs;
        }

        public void GetDocumentsInEmiss()
        {
            // A missing document date is replaced with the current time, so every row has a date.
            // CpId comes from the source, so no stamping follows.
            DataInEmiss = TheBusinessLayer.DocumentCtrlLogic.GetDocumentsInFacts(t => t.Select(a => new DocumentCtrlSharedRowModel
            {
                Id = a.Id,
                Date = a.Date ?? DateTime.Now,
                Number = a.Number,
                CpId = a.CpId
            }));
        }

        public void GetData(string orgId, string type)
        {
            Data = TheBusinessLayer.DocumentCtrlLogic.GetDocumentsByOrgIdByType(orgId, type, t => t.Select(a =>
                        new DocumentCtrlSharedRowModel
                        {
                            Id = a.Id,
                            Number = a.Number,
                            Date = a.Date
                        }));
            // The chained assignment also overwrites the class-level Note on each pass, so it ends
            // holding the last row's text. It stays unchanged when the list is empty. For Number
            // "12" the text is "№ 12 от " followed by the date as dd.MM.yyyy.
            Data.ForEach(d => { d.Note = Note = "№ " + d.Number + " от " + d.Date.ToString("dd.MM.yyyy"); });
        }

        public void GetDocsByOrgByTrOrg(string orgId, string recOrgId, string type)
        {
            // Rows are sorted by Number as a string, so "10" comes before "9".
            Data = TheBusinessLayer.DocumentCtrlLogic.GetDocumentsByOrgByTrOrg(orgId, recOrgId, t => t.Select(a =>
                        new DocumentCtrlSharedRowModel
                        {
                            Id = a.Id,
                            Number = a.Number,
                            Date = a.Date,
                            BeginDate = a.BeginDate,
                            EndDate = a.EndDate,
                            Permanent = a.Permanent
                        }).OrderBy(t1 => t1.Number));
            // As in GetData, the class-level Note ends holding the last row's text.
            Data.ForEach(d => { d.Note = Note = "№ " + d.Number + " от " + d.Date.ToString("dd.MM.yyyy"); });
        }
    }
}
