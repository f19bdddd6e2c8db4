/*
 * Loads and validates the yearly "Вместимость" rows of a waste placement object, mirroring
 * OROAllocationShared with Capacity in place of Sum. Data is replaced by a new collection ordered
 * by Year. A null or empty object id gives an empty collection and no business-layer call. Rows
 * notify only on real changes and validate through the shared ORORowValidation.
 */
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.XtraEditors.DXErrorProvider;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.Shared
{
    /// <summary>
    /// Вместимость (определяющие параметры) объекта размещения отходов по годам.
    /// </summary>
    public class OROCapacityShared
    {
        public ObservableCollection<OROCapacityModel> Data { get; set; }

        public void GetDataByCobjectId(string cobjectId)
        {
            // The business layer is called only for a non-empty object id.
            Data = new ObservableCollection<OROCapacityModel>(string.IsNullOrEmpty(cobjectId)
                ? Enumerable.Empty<OROCapacityModel>()
                : TheBusinessLayer.WasteObjectLogic.GetOROCapacity(cobjectId, t => t.OrderBy(a => a.Year).Select(a => new OROCapacityModel
                {
                    Id = a.Id,
                    Year = a.Year,
                    Capacity = a.Capacity,
                    UnitMeasureId = a.UnitMeasureId,
                    WasteObjectId = a.WasteObjectId
                })));
        }
    }

    /// <summary>
    /// Строка таблицы вместимости объекта размещения отходов.
    /// </summary>
    public class OROCapacityModel : ModelBase
    {
        private string _Id;
        private short? _Year;
        private decimal? _Capacity;
        private string _UnitMeasureId;
        private string _WasteObjectId;

        /// <summary>
        /// Each setter compares before assigning, so repeated equal values raise no
        /// PropertyChanged.
        /// </summary>
        public string Id { get { return _Id; } set { if (_Id != value) { _Id = value; RaisePropertyChanged("Id"); } } }
        public short? Year { get { return _Year; } set { if (_Year != value) { _Year = value; RaisePropertyChanged("Year"); } } }
        public decimal? Capacity { get { return _Capacity; } set { if (_Capacity != value) { _Capacity = value; RaisePropertyChanged("Capacity"); } } }
        public string UnitMeasureId { get { return _UnitMeasureId; } set { if (_UnitMeasureId != value) { _UnitMeasureId = value; RaisePropertyChanged("UnitMeasureId"); } } }
        public string WasteObjectId { get { return _WasteObjectId; } set { if (_WasteObjectId != value) { _WasteObjectId = value; RaisePropertyChanged("WasteObjectId"); } } }

        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            // Capacity is the required value; its error is reported under the property name
            // "Capacity". Year and unit are checked the same way as for allocation rows.
            return ORORowValidation.IsValid(info, propertyName, Year, Capacity, "Capacity", "Вместимость - обязательное поле.", UnitMeasureId);
        }
    }
}
