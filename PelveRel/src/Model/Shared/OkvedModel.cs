/*
 * Keeps the whole ОКВЭД reference in a static collection shared by every caller. The first read of
 * Data queries the business layer. Later reads return that same instance, so the list is not
 * reloaded for as long as the static field lives.
 */
using System.Collections.ObjectModel;
using System.Linq;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.Shared
{
    /// <summary>
    /// Справочник ОКВЭД, загружается при первом чтении Data.
    /// </summary>
    public class OkvedModel
    {
        private static ObservableCollection<OkvedRowModel> _Data { get; set; }

        public static ObservableCollection<OkvedRowModel> Data
        {
            get
            {
                if (_Data == null)
                    _Data = new ObservableCollection<OkvedRowModel>(
                        TheBusinessLayer.GeneralLogic.GetAllOkved(
                            t => from a in t select new OkvedRowModel
                                                    {
                                                        // Name is filled from the reference's Note column.
                                                        Id = a.Id,
                                                        Code = a.Code,
                                                        Name = a.Note
                                                    }));
                return _Data;
            }
        }
    }
}
