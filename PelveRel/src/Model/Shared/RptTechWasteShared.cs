/*
 * Loads technical waste reports from the business layer for a tree view and for a single node.
 * GetDataTree fills Data with rows ordered by year and gives each row a caption built from its
 * year. GetNoteTree fetches one report by id and sets Note and IsClose on this instance. Both
 * methods pass a Select projection to the logic layer, so only the listed fields are populated.
 */
using System.Collections.Generic;
using System.Linq;
using FenbeZa.BusinessLayer;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.Shared
{
    public class RptTechWasteShared
    {
        public List<RptTechWasteRowModel> Data { get; set; }
        public string Note { get; set; }
        public bool IsClose { get; set; }

        public void GetDataTree()
        {
            Data = ApplicationFacade.TheBusinessLayer.RptTechWasteLogic.GetRptTechWastes(t => t.Select(a => new RptTechWasteRowModel
            {
                Id = a.Id,
                DocYear = a.DocYear,
                Type = a.Type,
                OrganizationId = a.Organization.Id,
                RptClose = a.RptClose
            }).OrderBy(t1 => t1.DocYear));
            if (Data.Any())
                Data.ForEach(data => data.Note = CreateNoteForTree(data.DocYear));
        }

        public void GetNoteTree(string id)
        {
            // The projection fills only Id, DocYear and RptClose, which are all that the caption
            // and the closed flag need.
            RptTechWasteRowModel data = ApplicationFacade.TheBusinessLayer.RptTechWasteLogic.GetRptTechWaste(id,
                t => t.Select(a => new RptTechWasteRowModel
                {
                    Id = a.Id,
                    DocYear = a.DocYear,
                    RptClose = a.RptClose
                }));
            Note = CreateNoteForTree(data.DocYear);
            IsClose = data.RptClose;
        }

        private string CreateNoteForTree(short year)
        {
            // The year is joined to the text before formatting, so for 2021 the caption ends with
            // "за 2021".
            return string.Format("Технический отчет по отходам за " + year);
        }
    }
}
