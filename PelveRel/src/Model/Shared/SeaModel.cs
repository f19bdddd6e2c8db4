/*
 * Holds one list of seas shared by the whole process. It is loaded from the business layer on the
 * first read of Data and projected to Id, Name and Code.
 */
using System.Collections.ObjectModel;
using System.Linq;
using FenbeZa.BusinessLayer;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.Shared
{
    public class SeaModel
    {
        public static ObservableCollection<RowModelBase> _data { get; set; }

        public static ObservableCollection<RowModelBase> Data
        {
            get
            {
                // The ?? assignment loads only while _data is null. Because _data has a public
                // setter, assigning null makes the next read reload, and every caller gets the
                // same collection.
                return _data ??
                       (_data =
                           new ObservableCollection<RowModelBase>(
                               ApplicationFacade.TheBusinessLayer.GeneralLogic.GetAllSeas(t => t.Select(a => new RowModelBase
                               {
                                   Id = a.Id,
                                   Name = a.Name,
                                   Code = a.Code
                               }))));
            }
        }
    }
}
