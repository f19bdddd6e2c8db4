/*
 * Fetches watersheds from the business layer, either all of them or those filtered by an OKATO
 * identifier, and turns each into a row carrying its parent's name and a combined label. Each
 * loader replaces Data, so Data reflects the last call and is null before any call.
 */
using System.Collections.Generic;
using System.Linq;
using FenbeZa.BusinessLayer.ApplicationFacade;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;
using CaltaVia;

namespace PelveRel.Model.Shared
{
    public class WatershedModel
    {
        public IEnumerable<WatershedRowModel> Data { get; set; }

        public void GetData()
        {
            // The projection reads a.Parent.Name and builds the label as parent, then child: a
            // parent A with a child B gives "A - B".
            Data = ApplicationFacade.TheBusinessLayer.GeneralLogic.GetWatersheds<WatershedRowModel>(t => t.Select(a => 
                new WatershedRowModel 
                { 
                    Id = a.Id, 
                    Code = a.Code, 
                    Name = a.Name, 
                    ParentId = a.ParentId, 
                    ParentName = a.Parent.Name,
                    FullName = a.Parent.Name + " - " + a.Name }));
        }

        public void GetDataByOkato(string okatoId)
        {
            // The okatoId is passed to the business layer unchanged, and the projection is the
            // same as in GetData.
            Data = ApplicationFacade.TheBusinessLayer.GeneralLogic.GetWatershedsByOkato<WatershedRowModel>(okatoId, t => t.Select(a =>
                new WatershedRowModel
                {
                    Id = a.Id,
                    Code = a.Code,
                    Name = a.Name,
                    ParentId = a.ParentId,
                    ParentName = a.Parent.Name,
                    FullName = a.Parent.Name + " - " + a.Name
                }));
        }
    }

    public class WatershedRowModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int Code { get; set; }
        public string ParentId { get; set; }
        public string ParentName { get; set; }
        public string FullName { get; set; }
    }
}
