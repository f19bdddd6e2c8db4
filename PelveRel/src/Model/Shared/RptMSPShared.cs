/*
 * Loads МСП report rows from the business layer and turns them into list and tree models with
 * display notes. Each method passes the logic layer a projection from report entities into
 * RptMSPRowModel, so only the listed fields are filled. It then fills Note. The per-organization
 * list joins identifiers, while the tree and single-node methods build a caption from year and
 * code. GetDataTree keeps its rows in Data, and GetNoteTree sets Note and IsClose on the instance.
 */
using System.Collections.Generic;
using System.Linq;
using FenbeZa.BusinessLayer;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;
using DalsaZo;

namespace PelveRel.Model.Shared
{
    public class RptMSPShared
    {
        public List<RptMSPRowModel> Data { get; set; }
        public string Note { get; set; }
        public bool IsClose { get; set; }

        /// <summary>
        /// Returns the rows for one organization. Here OkatoCode takes Okato.OktmoCode, while both
        /// tree methods take Okato.Code, so the same property holds different codes depending on
        /// the caller.
        /// </summary>
        public List<RptMSPRowModel> GetDataByOrg(string orgId)
        {
            var data = ApplicationFacade.TheBusinessLayer.RptMSPLogic.GetRptMSPByOrg(orgId, t => t.Select(a => new RptMSPRowModel
            {
                Id = a.Id,
                Type = a.Type,
                OrganizationId = a.Organization.Id,
                DocYear = a.DocYear,
                OkatoCode = a.Okato.OktmoCode,
                EDocId = a.EDocId,
                RptRegNum = a.RptRegNum,
                ObjName = a.CObject.Name
            }));
            // Note joins EDocId, RptRegNum and OkatoCode in that order through
            // CommonHelper.Concat, with ", " as the separator.
            if (data.Any())
                data.ForEach(t => t.Note = CommonHelper.Concat(", ", new string[] {t.EDocId, t.RptRegNum, t.OkatoCode}));
            return data;
        }

        public void GetDataTree()
        {
            // Rows are ordered by DocYear ascending, so Data holds the oldest year first. This
            // projection leaves EDocId, RptRegNum and ObjName unset.
            Data = ApplicationFacade.TheBusinessLayer.RptMSPLogic.GetRptMSPs(t => t.Select(a => new RptMSPRowModel
            {
                Id = a.Id,
                Type = a.Type,
                OrganizationId = a.Organization.Id,
                DocYear = a.DocYear,
                OkatoCode = a.Okato.Code,
                RptClose = a.RptClose
            }).OrderBy(t1 => t1.DocYear));
            if (Data.Any())
                Data.ForEach(data => data.Note = CreateNoteForTree(data));
        }

        public void GetNoteTree(string id)
        {
            // Reads a single report by id and keeps only its caption and closed flag on this
            // instance, not a row list.
            RptMSPRowModel data = ApplicationFacade.TheBusinessLayer.RptMSPLogic.GetRptMSP(id, a => new RptMSPRowModel
            {
                Id = a.Id,
                Type = a.Type,
                OrganizationId = a.OrganizationId,
                DocYear = a.DocYear,
                OkatoCode = a.Okato.Code,
                RptClose = a.RptClose
            });
            Note = CreateNoteForTree(data);
            IsClose = data.RptClose;
        }

        /// <summary>
        /// The caption is the fixed prefix, the year and the code. For example, DocYear 2019 and
        /// OkatoCode "45" give "МСП за 2019 - 45".
        /// </summary>
        private string CreateNoteForTree(RptMSPRowModel data)
        {
            return "МСП за " + data.DocYear + " - " + data.OkatoCode;
        }
    }
}
