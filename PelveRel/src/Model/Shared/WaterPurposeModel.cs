/*
 * Exposes water purposes as one static observable list, loaded from the business layer on first
 * read and reused afterwards.
 */
using System.Linq;
using FenbeZa.BusinessLayer.ApplicationFacade;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;
using CaltaVia;
using System.Collections.ObjectModel;

namespace PelveRel.Model.Shared
{
    public class WaterPurposeModel
    {
        private static ObservableCollection<RowModelBase> _Data { get; set; }
        public static ObservableCollection<RowModelBase> Data
        {
            get
            {
                // The list loads only while unset, with each purpose's Descr becoming the row
                // Name; later reads return the same cached instance.
                if (_Data == null)
                    _Data = new ObservableCollection<RowModelBase>(ApplicationFacade.TheBusinessLayer.GeneralLogic.GetAllWaterPurposes<RowModelBase>(t => t.Select(a => new RowModelBase { Id = a.Id, Name = a.Descr })));
                return _Data;
            }
        }
    }
}
