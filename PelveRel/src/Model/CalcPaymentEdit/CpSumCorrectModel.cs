/*
 * Holds the values of one correction record and implements ICpSumCorrectData. Each property keeps
 * its value in a private field. A setter stores the value and calls RaisePropertyChanged with the
 * property's name only when the value differs from the stored one, so assigning an equal value
 * raises nothing. No validation is defined here.
 */
namespace PelveRel.Model.CalcPaymentEdit
{
    using FenbeZa.BusinessLayer.ApplicationFacade;

    /// <summary>
    /// CpSumCorrect Equipment data wrapper
    /// </summary>
    public class CpSumCorrectModel : ModelBase, ICpSumCorrectData
    {
        private string _id;
        /// <summary>
        /// Kind is a plain byte, so a new instance starts at 0 and cannot be unset, unlike the
        /// nullable WSType.
        /// </summary>
        private byte _kind;
        private byte? _wSType;
        private string _calcPaymentId;
        private string _orgPollutantId;
        private string _cObjectId;

        #region Properties

        /// <summary>
        /// Gets or sets key (Id)
        /// </summary>
        public string Id
        {
            get
            {
                return _id;
            }

            set
            {
                // String != compares contents, not references, so assigning an equal string does
                // not notify. Null and empty are different values, so switching between them does
                // notify.
                if (_id != value)
                {
                    _id = value;
                    // The compiler does not check this literal against the property name, so
                    // renaming the property means updating this string too.
                    RaisePropertyChanged("Id");
                }
            }
        }

        /// <summary>
        /// Gets or sets kind (Kind)
        /// </summary>
        public byte Kind
        {
            get
            {
                return _kind;
            }

            set
            {
                if (_kind != value)
                {
                    _kind = value;
                    RaisePropertyChanged("Kind");
                }
            }
        }

        /// <summary>
        /// Gets or sets Признак типовой системы ППЗ (WSType)
        /// </summary>
        public byte? WSType
        {
            get
            {
                return _wSType;
            }

            set
            {
                // Lifted comparison on byte? treats null == null as equal and null != 3 as
                // unequal, so clearing a set value notifies once and clearing again notifies
                // nothing.
                if (_wSType != value)
                {
                    _wSType = value;
                    RaisePropertyChanged("WSType");
                }
            }
        }

        /// <summary>
        /// Gets or sets External key (CalcPaymentId)
        /// </summary>
        public string CalcPaymentId
        {
            get
            {
                return _calcPaymentId;
            }

            set
            {
                if (_calcPaymentId != value)
                {
                    _calcPaymentId = value;
                    RaisePropertyChanged("CalcPaymentId");
                }
            }
        }

        /// <summary>
        /// Gets or sets External key (OrgPollutantId)
        /// </summary>
        public string OrgPollutantId
        {
            get
            {
                return _orgPollutantId;
            }

            set
            {
                if (_orgPollutantId != value)
                {
                    _orgPollutantId = value;
                    RaisePropertyChanged("OrgPollutantId");
                }
            }
        }

        /// <summary>
        /// Gets or sets External key (CObjectId)
        /// </summary>
        public string CObjectId
        {
            get
            {
                return _cObjectId;
            }

            set
            {
                if (_cObjectId != value)
                {
                    _cObjectId = value;
                    RaisePropertyChanged("CObjectId");
                }
            }
        }

        #endregion
    }
}
