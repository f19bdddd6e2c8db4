/*
 * Holds one fuel consumption entry linked to a point through PooId, with a FuelId and a
 * consumption value, exposed as properties that raise a change notification only when the stored
 * value actually differs. IsValid requires FuelId and can report a critical message into a
 * supplied ErrorInfo.
 */
using DevExpress.XtraEditors.DXErrorProvider;

namespace PelveRel.Model.PooEdit
{
	/// <summary>
    /// Модель расхода топлива НВ
	/// </summary>
	public class PooFuelModel : ModelBase
	{
        /// <summary>
        /// Идентификатор
        /// </summary>
        public string Id
	    {
	        get { return _id; }
            set
            {
                // Strings are compared by value, so repeating the current id causes no
                // notification.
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
        /// Идентификатор вида топлива
        /// </summary>
		public string FuelId
	    {
	        get { return _fuelId; }
            set
            {
                if (_fuelId != value)
                {
                    _fuelId = value;
                    RaisePropertyChanged("FuelId");
                }
            }
	    }
	    private string _fuelId;


        /// <summary>
        /// Значение расхода топлива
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
        /// Признак корректности данных
        /// </summary>
        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            bool isValid = true;

            // Null becomes an empty string so it can match the empty key given to
            // IsNeedToWriteInfo below.
            if (propertyName == null)
                propertyName = string.Empty;

            // A null or empty FuelId is the only failing case; a null Value passes.
            if (string.IsNullOrEmpty(FuelId))
            {
                isValid = false;
                // Writing the message depends on ErrorInfoBuilder.IsNeedToWriteInfo with the keys
                // empty string and FuelId; whether or not it is written, false is returned.
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "FuelId" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info,
                        new ErrorInfo
                        {
                            ErrorType = ErrorType.Critical,
                            ErrorText = "Вид топлива - обязательное поле."
                        });
            }

            return isValid;
        }
	}
}
