/*
 * Loads 2TP waste reports as row models for a tree and labels each one. GetDataTree fills Data
 * with every report ordered by DocYear and writes a Note for each row. GetNoteTree refreshes Note
 * and IsClose for a single report id. GetDataForFunctions returns a base row that carries the
 * organization's and the RPN's short names.
 */
using PelveRel.ViewModel;
using CaltaVia;
using FenbeZa;
using FenbeZa.BusinessLayer.ApplicationFacade;
using System;
using System.Collections.Generic;
using System.Linq;


namespace PelveRel.Model.Shared
{
    public class Rpt2TPShared 
    {
        public List<Rpt2TPRowModel> Data { get; set; }
        public string Note { get; set; }
        // архив ли запись в дереве
        public bool IsClose { get; set; }
        public void GetDataTree()
        {
            Data = TheBusinessLayer.Rpt2TPLogic.GetRpt2TPs<Rpt2TPRowModel>(t => t.Select(a => new Rpt2TPRowModel()
            {
                Id = a.Id,
                Type = a.Type,
                OrganizationId = a.Organization.Id,
                DocYear = a.DocYear,
                RptOkatoCode = a.RptOkato.Code,
                RptClose = a.RptClose
            }).OrderBy(t1 => t1.DocYear));

            // Notes are built only after Data is populated, and an empty result leaves Data empty
            // with no notes.
            if (Data.Any())
                Data.ForEach(data => data.Note = CreateNoteForTree(data));
        }
        public void GetNoteTree(string id)
        {
            var result = TheBusinessLayer.Rpt2TPLogic.GetRpt2TP<Rpt2TPRowModel>(id, a => new Rpt2TPRowModel()
            {
                Id = a.Id,
                Type = a.Type,
                OrganizationId = a.OrganizationId,
                DocYear = a.DocYear,
                RptOkatoCode = a.RptOkato.Code,
                RptClose = a.RptClose
            });
            Note = CreateNoteForTree(result);
            IsClose = result.RptClose;
        }
        /// <summary>
        /// For example, DocYear 2021 with RptOkatoCode 77 yields "2ТП-отходы за 2021 - 77".
        /// </summary>
        string CreateNoteForTree(Rpt2TPRowModel data) => "2ТП-отходы за " + data.DocYear.ToString() + " - " + data.RptOkatoCode;
        /// <summary>
        /// Reads only the base report fields plus OrgName and RpnName, and loads no RptOkato
        /// fields.
        /// </summary>
        public RptRowModelBase GetDataForFunctions(string rptId)
        {
            return TheBusinessLayer.RptBaseLogic.GetRpt<RptRowModelBase>(rptId, a => new RptRowModelBase()
            {
                Id = a.Id,
                Type = a.Type,
                DocYear = a.DocYear,
                OrgName = a.Organization.Sname,
                RpnName = a.RPN.SName
            });
        }
    }
    public class Rpt2TPRowModel: RptRowModelBase
    {
        public string RptOkatoId { get; set; }
        public string RptOkatoCode { get; set; }

    }
}
