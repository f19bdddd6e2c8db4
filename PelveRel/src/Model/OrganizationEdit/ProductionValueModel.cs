/*
 * Holds one production entry of an organization: an OKPD classifier id, an amount with its unit id
 * and a projected amount with its own unit id. Each setter raises a change notification only when
 * the value differs, and IsValid requires the OKPD id.
 */
using DevExpress.XtraEditors.DXErrorProvider;

namespace PelveRel.Model.OrganizationEdit
{
    public class ProductionValueModel : ModelBase
    {
        /// <summary>
        /// OId and OkpdId are plain strings with no check here; only OkpdId is validated below.
        /// </summary>
        private string _Id;
        private string _OId;
        private string _OkpdId;
        private decimal? _Value;
        private string _UnitMeasureId;
        private decimal? _ProjValue;
        private string _ProjUMId;

        #region Model Fields
        public string Id
        {
            get { return _Id; }
            set
            {
                if (_Id != value)
                {
                    _Id = value;
                    RaisePropertyChanged("Id");
                }
            }
        }
        public string OId
        {
            get { return _OId; }
            set
            {
                if (_OId != value)
                {
                    _OId = value;
                    RaisePropertyChanged("OId");
                }
            }
        }
        public string OkpdId
        {
            get { return _OkpdId; }
            set
            {
                if (_OkpdId != value)
                {
                    _OkpdId = value;
                    RaisePropertyChanged("OkpdId");
                }
            }
        }
        public decimal? Value
        {
            get { return _Value; }
            set
            {
                // Value and ProjValue are nullable, so an empty amount is kept as null rather than
                // 0; changing 5 to null or null to 0 both count as a change and notify.
                if (_Value != value)
                {
                    _Value = value;
                    RaisePropertyChanged("Value");
                }
            }
        }
        public string UnitMeasureId
        {
            get { return _UnitMeasureId; }
            set
            {
                if (_UnitMeasureId != value)
                {
                    _UnitMeasureId = value;
                    RaisePropertyChanged("UnitMeasureId");
                }
            }
        }
        public decimal? ProjValue
        {
            get { return _ProjValue; }
            set
            {
                if (_ProjValue != value)
                {
                    _ProjValue = value;
                    RaisePropertyChanged("ProjValue");
                }
            }
        }
        public string ProjUMId
        {
            get { return _ProjUMId; }
            set
            {
                if (_ProjUMId != value)
                {
                    _ProjUMId = value;
                    RaisePropertyChanged("ProjUMId");
                }
            }
        }
        #endregion
        #region Overrides of ModelBase/IDataErrorInfo/IDXDataErrorInfo
        /// <summary>
        /// The result is false whenever OkpdId is null or empty, regardless of which property is
        /// being asked about; the message is added only when IsNeedToWriteInfo accepts propertyName
        /// for the names empty or OkpdId.
        /// </summary>
        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            bool result = true;
            // Normalises a null name to empty so it can be matched against the whole-object entry.
            if (propertyName == null)
                propertyName = string.Empty;
            if (string.IsNullOrEmpty(OkpdId))
            {
                result = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "OkpdId" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo { ErrorType = ErrorType.Critical, ErrorText = "ОКПД - обязательное поле." });
            }
            return result;
        }
        #endregion
    }
}
