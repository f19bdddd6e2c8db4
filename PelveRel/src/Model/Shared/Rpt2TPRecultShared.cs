/*
 * Loads 2TP reclamation reports from the business layer as row models and builds a display note
 * for each one. GetDataTree fills Data with all reports ordered by DocYear. GetNoteTree fetches
 * one report by id and sets Note and IsClose from it.
 */
using CaltaVia;
using FenbeZa;
using FenbeZa.BusinessLayer.ApplicationFacade;
using System.Collections.Generic;
using System.Linq;

namespace PelveRel.Model.Shared
{
    public class Rpt2TPRecultShared
    {
        public List<Rpt2TPRecultRowModel> Data { get; set; }
        public string Note { get; set; }
        public bool IsClose { get; set; }
        public void GetDataTree()
        {
            Data = TheBusinessLayer.Rpt2TPRecultLogic.GetRpt2TPRecults<Rpt2TPRecultRowModel>(t => t.Select(a => new Rpt2TPRecultRowModel()
            {
                Id = a.Id,
                Type = a.Type,
                OrganizationId = a.Organization.Id,
                DocYear = a.DocYear,
                RptOkatoCode = a.RptOkato.Code,
                RptClose = a.RptClose
            }).OrderBy(t1 => t1.DocYear));

            // Each row's Note is filled after the query. For example, DocYear 2020 with
            // RptOkatoCode 45 gives "2ТП-рекультивация за 2020 - 45".
            if (Data.Any())
                Data.ForEach(data => data.Note = CreateNoteForTree(data));
        }
        public void GetNoteTree(string id)
        {
            var result = TheBusinessLayer.Rpt2TPRecultLogic.GetRpt2TPRecult<Rpt2TPRecultRowModel>(id, a => new Rpt2TPRecultRowModel()
            {
                Id = a.Id,
                Type = a.Type,
                OrganizationId = a.OrganizationId,
                DocYear = a.DocYear,
                RptOkatoCode = a.RptOkato.Code,
                RptClose = a.RptClose
            });
            Note = CreateNoteForTree(result);
            // IsClose copies the fetched report's RptClose flag, so it reflects only the last id
            // passed in.
            IsClose = result.RptClose;
        }
        string CreateNoteForTree(Rpt2TPRecultRowModel data) => "2ТП-рекультивация за " + data.DocYear.ToString() + " - " + data.RptOkatoCode;
    }
    public class Rpt2TPRecultRowModel : RptRowModelBase
    {
        public string RptOkatoId { get; set; }
        public string RptOkatoCode { get; set; }
    }
}
