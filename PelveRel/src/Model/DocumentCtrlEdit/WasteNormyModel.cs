/*
 * Holds one row of a waste's yearly generation norm: the waste WastePollutantId, the year and the
 * amount WsNormy, with setters that notify only on a real change. IsValid requires the waste and
 * the year. WsNormy may stay empty, and there is no separate warning check.
 */
using System;
using DevExpress.XtraEditors.DXErrorProvider;

namespace PelveRel.Model.DocumentCtrlEdit
{
    /// <summary>
    /// Строка норматива образования отхода на год (документ 2.010.7)
    /// </summary>
    public class WasteNormyModel : ModelBase
    {
        string id;
        public string Id
        {
            get { return id; }
            set { if (id != value) { id = value; RaisePropertyChanged("Id"); } }
        }
        string wastePollutantId;
        public string WastePollutantId
        {
            get { return wastePollutantId; }
            set { if (wastePollutantId != value) { wastePollutantId = value; RaisePropertyChanged("WastePollutantId"); } }
        }
        Int16? year;
        public Int16? Year
        {
            get { return year; }
            set { if (year != value) { year = value; RaisePropertyChanged("Year"); } }
        }
        decimal? wsNormy;
        public decimal? WsNormy
        {
            get { return wsNormy; }
            set { if (wsNormy != value) { wsNormy = value; RaisePropertyChanged("WsNormy"); } }
        }

        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            bool valid = true;
            if (propertyName == null) propertyName = string.Empty;
            // Both checks always run. With both fields empty, a whole-model check returns false
            // and gets two messages separated by a line break, while a check of "Year" alone
            // writes only the year message. With info null, only the boolean is computed.
            if (string.IsNullOrEmpty(WastePollutantId))
            {
                valid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "WastePollutantId" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo() { ErrorText = "Наименование вида отхода - обязательное поле.", ErrorType = ErrorType.Critical }, null);
            }
            if (Year == null)
            {
                valid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "Year" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo() { ErrorText = "Год - обязательное поле.", ErrorType = ErrorType.Critical }, null);
            }
            return valid;
        }
    }
}
