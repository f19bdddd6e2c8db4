/*
 * Builds captioned RptMSPRowModel rows from RptGoodsLogic records. GetDataTree stores every
 * record, ordered by DocYear and each with a caption, in Data. GetNoteTree fetches one record by
 * id and sets Note and IsClose from it. CreateNoteForTree is the single place that formats
 * captions for both paths.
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
    public class RptGoodsShared
    {
        public List<RptMSPRowModel> Data { get; set; }
        public string Note { get; set; }
        public bool IsClose { get; set; }

        public void GetDataTree()
        {
            // Selection and ordering happen inside the supplied query function, so the logic layer
            // returns rows already sorted by ascending DocYear.
            var data = ApplicationFacade.TheBusinessLayer.RptGoodsLogic.GetRptGoods(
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
                    // Each row gets its caption in place, so Data holds rows that are already
                    // labelled.
                    row.Note = CreateNoteForTree((RptMSPRowModel)row);
                }
            }

            Data = data;
        }

        public void GetNoteTree(string id)
        {
            // This overload takes an id plus a projection, unlike the list call above that takes a
            // whole query function.
            var note = ApplicationFacade.TheBusinessLayer.RptGoodsLogic.GetRptGoods(id, a => new RptMSPRowModel
            {
                Id = a.Id,
                Type = a.Type,
                OrganizationId = a.Organization.Id,
                DocYear = a.DocYear,
                OkatoCode = a.RptOkato.Code,
                RptClose = a.RptClose
            });
            Note = CreateNoteForTree(note);
            // IsClose copies RptClose from the same single record that supplied Note.
            IsClose = note.RptClose;
        }

        private string CreateNoteForTree(RptMSPRowModel data)
        {
            // For example, DocYear 2020 and OkatoCode "7" yield the prefix then "2020 - 7".
            return "Декларация о количестве товаров за " + data.DocYear + " - " + data.OkatoCode;
        }
    }
}
