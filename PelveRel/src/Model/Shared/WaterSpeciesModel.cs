/*
 * Loads the water use kinds once into a static observable collection of Id/Descr rows.
 */
using System.Collections.ObjectModel;
using System.Linq;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.Shared
{
    /// <summary>
    /// Виды водопользования, загружаются при первом чтении Data.
    /// </summary>
    public class WaterSpeciesModel
    {
        private static ObservableCollection<RowModelBase> _Data { get; set; }
        public static ObservableCollection<RowModelBase> Data
        {
            get
            {
                // Built on first read; every caller then gets the same collection instance, so a
                // change made by one caller is seen by all.
                if (_Data == null)
                    _Data = new ObservableCollection<RowModelBase>(TheBusinessLayer.GeneralLogic.GetAllWaterSpecieses<RowModelBase>(t => t.Select(a => new RowModelBase { Id = a.Id, Name = a.Descr })));
                return _Data;
            }
        }
    }
}
