/*
 * Holds one fuel entry for an organization: a fuel id plus nullable sulfur, heat and Ware
 * decimals, each exposed through a setter that raises a change notification only when the stored
 * value really changes. IsValid reports the entry as invalid while no fuel is chosen.
 */
using DevExpress.XtraEditors.DXErrorProvider;

namespace PelveRel.Model.OrganizationEdit
{
    public class FuelSulfurModel : ModelBase
    {
        private string _Id;
        private string _OrgId;
        private string _FuelId;
        private decimal? _Sulfur;
        private decimal? _Heat;
        private decimal? _Ware;

        #region Model Fields

        public string Id
        {
            get { return _Id; }
            set
            {
                // The inequality guard keeps a repeated assignment of the same value silent; for
                // the nullable decimals the lifted comparison treats null and 0 as different, so
                // setting Sulfur from null to 0 still raises "Sulfur".
                if (_Id != value)
                {
                    _Id = value;
                    RaisePropertyChanged("Id");
                }
            }
        }

        public string OrgId
        {
            get { return _OrgId; }
            set
            {
                if (_OrgId != value)
                {
                    _OrgId = value;
                    RaisePropertyChanged("OrgId");
                }
            }
        }

        public string FuelId
        {
            get { return _FuelId; }
            set
            {
                if (_FuelId != value)
                {
                    _FuelId = value;
                    RaisePropertyChanged("FuelId");
                }
            }
        }

        public decimal? Sulfur
        {
            get { return _Sulfur; }
            set
            {
                if (_Sulfur != value)
                {
                    _Sulfur = value;
                    RaisePropertyChanged("Sulfur");
                }
            }
        }
        public decimal? Heat
        {
            get { return _Heat; }
            set
            {
                if (_Heat != value)
                {
                    _Heat = value;
                    RaisePropertyChanged("Heat");
                }
            }
        }
        public decimal? Ware
        {
            get { return _Ware; }
            set
            {
                if (_Ware != value)
                {
                    _Ware = value;
                    RaisePropertyChanged("Ware");
                }
            }
        }

        #endregion
        #region Overrides of ModelBase/IDataErrorInfo/IDXDataErrorInfo
        /// <summary>
        /// The check always runs whatever propertyName is, so the result is false whenever FuelId
        /// is null or empty. Only the writing of the message depends on ErrorInfoBuilder, which is
        /// given the two names the rule covers, empty (whole object) and FuelId.
        /// </summary>
        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            bool result = true;
            if (propertyName == null)
                propertyName = string.Empty;
            if (string.IsNullOrEmpty(FuelId))
            {
                result = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "FuelId" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo { ErrorType = ErrorType.Critical, ErrorText = "Вид топлива - обязательное поле." });
            }
            return result;
        }

        #endregion
    }
}
