/*
 * Loads one SME waste report by id into three parts that the export reads: title data, the
 * organisations wastes went to, and the waste rows with their transfers. GetData must run first;
 * until then every property is null. It runs a title query, an OKVED query, an organisation query
 * and a fact query, then one transfer query per fact row, filling each row's transfer list and
 * document notes. DocNote formats every license and document reference the same way.
 */
using System.Collections.Generic;
using System.Linq;
using DalsaZo;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace BelneVia.Model
{
    /// <summary>
    /// SME waste report (RptMspWasteEntity) for the spreadsheet export: title data, the
    /// organisations wastes were passed to, and one block per waste with its transfers.
    /// </summary>
    public class PageMSP
    {
        public PageMSPDocRow PageMSPDocData { get; set; }
        public List<PageMSPTrOrg> PageMSPTrOrgs { get; set; }
        public List<PageMSPFactRow> PageMSPFactRows { get; set; }

        /// <summary>
        /// rptId selects the report in every query, and the fact ids from the fact query key the
        /// later transfer queries, so the fact list has to be filled before the loop.
        /// </summary>
        public void GetData(string rptId)
        {
            // A closed report (RptClose) keeps the names and codes it was filed with; an open one
            // takes them from the organisation's current record. RPN, Okato and License are null
            // when the linked record is missing.
            PageMSPDocData = TheBusinessLayer.RptMSPLogic.GetRptMSP(rptId, r => new PageMSPDocRow
            {
                DocYear = r.DocYear,
                RPN = r.RPN == null ? null : r.RPN.FName,
                EDocId = r.EDocId,
                FName = r.RptClose ? r.FName : r.Organization.Fname,
                SName = r.RptClose ? r.SName : r.Organization.Sname,
                FirmName = r.FirmName,
                AddrStr = r.AddrStr,
                Okato = r.Okato == null ? null : r.Okato.Code,
                Ogrn = r.RptClose ? r.Ogrn : r.Organization.Ogrn,
                Inn = r.RptClose ? r.Inn : r.Organization.Inn,
                Kpp = r.RptClose ? r.Kpp : r.Organization.Kpp,
                License = r.Doc == null ? null : DocNote(r.Doc.Number, r.Doc.Date),
                Phone = r.Phone,
                Fax = r.Fax,
                Email = r.Email,
                Chief = r.Chief
            });
            // Okved is set after the title projection: the first code in sort order is taken, or
            // null when the report has no OKVED codes.
            PageMSPDocData.Okved = TheBusinessLayer.RptBaseLogic.GetOkveds(rptId, q => q.Select(o => o.Code).OrderBy(c => c)).FirstOrDefault();

            // The date is cast to DateTime? inside the query, so an organisation without a
            // document comes back with a null date; the second Select, outside the query lambda,
            // turns the date into a license note or leaves License null.
            PageMSPTrOrgs = TheBusinessLayer.RptMSPTrOrgLogic.GetRptMSPTrOrgs(rptId, q => q.Select(o => new
            {
                o.FName, o.OrganizationId, o.Location, Okato = o.Okato.Code, o.Inn, o.DocId, Number = o.Doc.Number, Date = (System.DateTime?)o.Doc.Date
            })).Select(o => new PageMSPTrOrg
            {
                FName = o.FName, OrganizationId = o.OrganizationId, Location = o.Location, Okato = o.Okato, Inn = o.Inn, DocId = o.DocId,
                License = o.Date == null ? null : DocNote(o.Number, o.Date.Value)
            }).ToList();

            // Wastes are ordered by WSType and then by Code, the order in which their blocks
            // appear on the sheet.
            PageMSPFactRows = TheBusinessLayer.RptMSPFactLogic.GetRptMSPFacts(rptId, q => q.Select(f => new PageMSPFactRow
            {
                Id = f.Id, NoneFKKOName = f.NoneFKKOName, Code = f.Code, WSType = f.WSType,
                Waste = f.Waste, WRec = f.WRec, WRecUse = f.WRecUse, WRecRh = f.WRecRh, WRecSt = f.WRecSt, WRecBu = f.WRecBu,
                WUse = f.WUse, Wrh = f.Wrh, Oobu = f.Oobu, OobuOw = f.OobuOw, OobuTw = f.OobuTw,
                Oost = f.Oost, OostOw = f.OostOw, OostTw = f.OostTw, AccumWaste = f.AccumWaste
            }).OrderBy(f => f.WSType).ThenBy(f => f.Code));
            // Transfers of a waste come grouped by type, as the sheet lays them out.
            foreach (var row in PageMSPFactRows)
            {
                row.PageMSPTrOrgs = TheBusinessLayer.RptMSPTrFactLogic.GetRptMSPTrFacts(row.Id, q => q.Select(t => new PageMSPTrFactRow
                {
                    RptMspId = rptId, OrgName = t.RptMspTrOrg.FName, DocNumber = t.Doc.Number, DocDate = (System.DateTime?)t.Doc.Date,
                    Type = t.Type, Total = t.Total, Apr = t.Apr, WApr = t.WApr
                }).OrderBy(t => t.Type));
                // A transfer with no document date keeps DocNote unset rather than getting a note
                // without a date.
                foreach (var tr in row.PageMSPTrOrgs)
                    if (tr.DocDate != null) tr.DocNote = DocNote(tr.DocNumber, tr.DocDate.Value);
            }
        }

        /// <summary>
        /// Builds "№ " plus the number and "от " plus the date as dd.MM.yyyy, with the two pieces
        /// joined by a space through CommonHelper.Concat.
        /// </summary>
        private static string DocNote(string number, System.DateTime date)
        {
            return CommonHelper.Concat(" ", "№ " + number, "от " + date.ToString("dd.MM.yyyy"));
        }
    }

    /// <summary>Title data of the SME waste report.</summary>
    public class PageMSPDocRow
    {
        public short DocYear { get; set; }
        public string RPN { get; set; }
        public string EDocId { get; set; }
        public string FName { get; set; }
        public string SName { get; set; }
        public string FirmName { get; set; }
        public string AddrStr { get; set; }
        public string Okato { get; set; }
        public string Ogrn { get; set; }
        public string Inn { get; set; }
        public string Kpp { get; set; }
        public string License { get; set; }
        public string Okved { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        public string Chief { get; set; }
    }
}
