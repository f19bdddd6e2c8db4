/*
 * Reads report records from RptCalcUtilLogic as RptMSPRowModel rows and gives each a display
 * caption. GetDataTree fills Data with all rows sorted by year. GetNoteTree loads one row by id
 * into Note and IsClose. Both build text through CreateNoteForTree, so the list and the single
 * view show the same caption.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.Shared
{
    public class RptCalcUtilShared
    {
        public List<RptMSPRowModel> Data { get; set; }
        public string Note { get; set; }
        public bool IsClose { get; set; }
        public void GetDataTree()
        {
            // The projection and the DocYear sort are passed to the logic layer as a query
            // function, so only these six fields are fetched, in ascending year.
            var data = ApplicationFacade.TheBusinessLayer.RptCalcUtilLogic.GetRptCalcUtils(
            t => t.Select(a => new RptMSPRowModel
            {
                Id = a.Id,
                Type = a.Type,
                OrganizationId = a.Organization.Id,
                DocYear = a.DocYear,
                OkatoCode = a.RptOkato.Code,
                RptClose = a.RptClose

            }).OrderBy(t1 => t1.DocYear));

            if (data.Any())
            {
                foreach (var row in data)
                {
                    row.Note = CreateNoteForTree((RptMSPRowModel)row);
                }
            }

            Data = data;
        }

        public void GetNoteTree(string id)
        {
            var note = ApplicationFacade.TheBusinessLayer.RptCalcUtilLogic.GetRptCalcUtil(id, a => new RptMSPRowModel
            {
                Id = a.Id,
                Type = a.Type,
                OrganizationId = a.Organization.Id,
                DocYear = a.DocYear,
                OkatoCode = a.RptOkato.Code,
                RptClose = a.RptClose
            });
            // The id must match a record: a null result would throw here when its fields are read.
            Note = CreateNoteForTree(note);
            IsClose = note.RptClose;
        }

        private string CreateNoteForTree(RptMSPRowModel data)
        {
            // For example, DocYear 2021 with OkatoCode "45" gives the fixed Russian prefix
            // followed by "2021 - 45".
            return "Расчет экологического сбора за " + data.DocYear + " - " + data.OkatoCode;
        }
    }
}
