/*
 * Holds one emission entry linked to a point through PooId, with an OrgPolId code, an emission
 * value and a thermal power, each exposed as a change-notifying property. Every setter stores and
 * notifies only when the new value differs, so assigning the current value raises no event.
 * IsValid treats OrgPolId as the only required field and can add a critical message to a supplied
 * ErrorInfo.
 */
using DevExpress.XtraEditors.DXErrorProvider;

namespace PelveRel.Model.PooEdit
{
	/// <summary>
	/// Модель выброса НВ
	/// </summary>
	public class PooEmissModel : ModelBase
	{
        /// <summary>
        /// Идентификатор
        /// </summary>
        public string Id
	    {
	        get { return _id; }
            set
            {
                // Strings are compared by value, so setting the same id again leaves the field and
                // listeners untouched.
                if (_id != value)
                {
                    _id = value;
                    RaisePropertyChanged("Id");
                }
            }
	    }
        private string _id;

        
        /// <summary>
        /// Идентификатор точки (ПСОВ/ПОЛ) НВ
        /// </summary>
        public string PooId
        {
            get { return _pooId; }
            set
            {
                if (_pooId != value)
                {
                    _pooId = value;
                    RaisePropertyChanged("PooId");
                }
            }
        }
        private string _pooId;


        /// <summary>
        /// Код ЗВ в выбросе
        /// </summary>
		public string OrgPolId
	    {
	        get { return _orgPolId; }
            set
            {
                if (_orgPolId != value)
                {
                    _orgPolId = value;
                    RaisePropertyChanged("OrgPolId");
                }
            }
	    }
	    private string _orgPolId;


	    /// <summary>
        /// Значение выброса
        /// </summary>
        public decimal? Value
	    {
	        get { return _value; }
            set
            {
                if (_value != value)
                {
                    _value = value;
                    RaisePropertyChanged("Value");
                }
            }
	    }
	    private decimal? _value;


        /// <summary>
        /// Тепловая мощность
        /// </summary>
        public decimal? Power
        {
            get { return _power; }
            set
            {
                if (_power != value)
                {
                    _power = value;
                    RaisePropertyChanged("Power");
                }
            }
        }
	    private decimal? _power;


        /// <summary>
        /// Признак корректности данных
        /// </summary>
        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            bool isValid = true;

            // A null property name becomes an empty string so it can match the empty key passed to
            // IsNeedToWriteInfo below.
            if (propertyName == null)
                propertyName = string.Empty;

            // Both a null and an empty code fail; Value and Power are not checked here, so null
            // amounts pass.
            if (string.IsNullOrEmpty(OrgPolId))
            {
                isValid = false;
                // The message is written only when ErrorInfoBuilder.IsNeedToWriteInfo accepts the
                // given info and property name against the keys empty string and OrgPolId; the
                // result stays false either way.
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "OrgPolId" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info,
                        new ErrorInfo
                        {
                            ErrorType = ErrorType.Critical,
                            ErrorText = "Код ЗВ - обязательное поле."
                        });
            }

            return isValid;
        }
	}
}
