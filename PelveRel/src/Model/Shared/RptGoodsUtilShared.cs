/*
 * Loads RptGoodsUtilLogic records as RptMSPRowModel rows with text captions. GetDataTree fills
 * Data with all records sorted by DocYear. GetNoteTree reads one record by id into Note and
 * IsClose. CreateNoteForTree produces the caption for both paths, so the two views show matching
 * labels.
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
    public class RptGoodsUtilShared
    {
        public List<RptMSPRowModel> Data { get; set; }
        public string Note { get; set; }
        public bool IsClose { get; set; }

        public void GetDataTree()
        {
            // The projection limits the fetch to six fields, and OrderBy runs inside the query, so
            // rows arrive in ascending DocYear.
            var data = ApplicationFacade.TheBusinessLayer.RptGoodsUtilLogic.GetRptGoodsUtils(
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
                    // Captions are written onto the fetched rows themselves before the list is
                    // published to Data.
                    row.Note = CreateNoteForTree((RptMSPRowModel)row);
                }
            }

            Data = data;
        }

        public void GetNoteTree(string id)
        {
            // Uses the same projection as the list query, so a single record carries the same
            // fields as a list row.
            var note = ApplicationFacade.TheBusinessLayer.RptGoodsUtilLogic.GetRptGoodsUtil(id, a => new RptMSPRowModel
            {
                Id = a.Id,
                Type = a.Type,
                OrganizationId = a.Organization.Id,
                DocYear = a.DocYear,
                OkatoCode = a.RptOkato.Code,
                RptClose = a.RptClose
            });
            Note = CreateNoteForTree(note);
            // The id must resolve to a record, because Note and IsClose both read from the
            // returned row.
            IsClose = note.RptClose;
        }

        private string CreateNoteForTree(RptMSPRowModel data)
        {
            // The year and OkatoCode are joined by " - ", so 2019 and "12" end the caption with
            // "2019 - 12".
            return "Отчет о выполнении нормативов утилизации за " + data.DocYear + " - " + data.OkatoCode;
        }
    }
}
