/*
 * Loads and validates the yearly "Мощность" rows of a waste placement object. GetDataByCobjectId
 * replaces Data with rows ordered by Year. When no object id is given, it uses an empty collection
 * and does not call the business layer. Each row raises PropertyChanged only when a value really
 * changes. Row validation goes through ORORowValidation, which the "Вместимость" rows of
 * OROCapacityShared also use.
 */
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.XtraEditors.DXErrorProvider;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.Shared
{
    /// <summary>
    /// Мощности объекта размещения отходов по годам.
    /// </summary>
    public class OROAllocationShared
    {
        public ObservableCollection<OROAllocationModel> Data { get; set; }

        public void GetDataByCobjectId(string cobjectId)
        {
            // A null or empty object id yields an empty collection without a query. Either way
            // Data becomes a new instance.
            Data = new ObservableCollection<OROAllocationModel>(string.IsNullOrEmpty(cobjectId)
                ? Enumerable.Empty<OROAllocationModel>()
                : TheBusinessLayer.WasteObjectLogic.GetOROAllocation(cobjectId, t => t.OrderBy(a => a.Year).Select(a => new OROAllocationModel
                {
                    Id = a.Id,
                    Year = a.Year,
                    Sum = a.Sum,
                    UnitMeasureId = a.UnitMeasureId,
                    WasteObjectId = a.WasteObjectId
                })));
        }
    }

    /// <summary>
    /// Строка таблицы мощностей объекта размещения отходов.
    /// </summary>
    public class OROAllocationModel : ModelBase
    {
        private string _Id;
        private short? _Year;
        private decimal? _Sum;
        private string _UnitMeasureId;
        private string _WasteObjectId;

        /// <summary>
        /// Each setter skips equal values, so assigning the same value again raises no
        /// notification.
        /// </summary>
        public string Id { get { return _Id; } set { if (_Id != value) { _Id = value; RaisePropertyChanged("Id"); } } }
        public short? Year { get { return _Year; } set { if (_Year != value) { _Year = value; RaisePropertyChanged("Year"); } } }
        public decimal? Sum { get { return _Sum; } set { if (_Sum != value) { _Sum = value; RaisePropertyChanged("Sum"); } } }
        public string UnitMeasureId { get { return _UnitMeasureId; } set { if (_UnitMeasureId != value) { _UnitMeasureId = value; RaisePropertyChanged("UnitMeasureId"); } } }
        public string WasteObjectId { get { return _WasteObjectId; } set { if (_WasteObjectId != value) { _WasteObjectId = value; RaisePropertyChanged("WasteObjectId"); } } }

        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            // Sum is the required value here; its error is reported under the property name "Sum".
            return ORORowValidation.IsValid(info, propertyName, Year, Sum, "Sum", "Мощность - обязательное поле.", UnitMeasureId);
        }
    }

    /// <summary>
    /// Проверка строк мощностей и вместимости ОРО: год, значение и единица измерения обязательны.
    /// </summary>
    static class ORORowValidation
    {
        /// <summary>
        /// All three checks run even after one fails, so a single call can report every missing
        /// field. The result is true only if none is missing.
        /// </summary>
        public static bool IsValid(ErrorInfo info, string propertyName, short? year, decimal? value, string valueName, string valueError, string unitMeasureId)
        {
            bool result = true;
            // A null property name means the whole row and is matched as the empty name.
            if (propertyName == null)
                propertyName = string.Empty;
            if (year == null)
            {
                result = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "Year" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo { ErrorType = ErrorType.Critical, ErrorText = "Год - обязательное поле." });
            }
            // Only null fails; a value of zero passes.
            if (value == null)
            {
                result = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, valueName }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo { ErrorType = ErrorType.Critical, ErrorText = valueError });
            }
            // Unlike year and value, the unit fails on an empty string as well as on null.
            if (string.IsNullOrEmpty(unitMeasureId))
            {
                result = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "UnitMeasureId" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo { ErrorType = ErrorType.Critical, ErrorText = "Единица измерения - обязательное поле." });
            }
            return result;
        }
    }
}
