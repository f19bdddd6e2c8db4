/*
 * Holds one yearly row of limits for a waste on a placement object. It carries the keys DocObjId,
 * WastePollutantId and ObjId, the display value RegNumWSO, the year LimYear and the amounts
 * LimitSY, LimitSE and LimitTP. IsValid blocks the row unless the waste, the year and the object
 * are all set, and adds one message for each missing field. GetInValidErrorContinue only warns
 * when LimitSY is empty. LimitSE and LimitTP keep their values in public auto-properties, so code
 * can fill them either directly or through the notifying wrappers.
 */
using System;
using DevExpress.XtraEditors.DXErrorProvider;

namespace PelveRel.Model.DocumentCtrlEdit
{
    /// <summary>
    /// Строка лимитов и объемов размещения отхода на год по объекту размещения (документ 2.010.7)
    /// </summary>
    public class WasteLimitYearModel : ModelBase
    {
        string id;
        public string Id
        {
            get { return id; }
            set { if (id != value) { id = value; RaisePropertyChanged("Id"); } }
        }
        string docObjId;
        public string DocObjId
        {
            get { return docObjId; }
            set { if (docObjId != value) { docObjId = value; RaisePropertyChanged("DocObjId"); } }
        }
        string wastePollutantId;
        public string WastePollutantId
        {
            get { return wastePollutantId; }
            set { if (wastePollutantId != value) { wastePollutantId = value; RaisePropertyChanged("WastePollutantId"); } }
        }
        /// <summary>
        /// Объект размещения отхода
        /// </summary>
        string objId;
        public string ObjId
        {
            get { return objId; }
            set { if (objId != value) { objId = value; RaisePropertyChanged("ObjId"); } }
        }
        /// <summary>
        /// Наименование объекта размещения отхода
        /// </summary>
        string regNumWSO;
        public string RegNumWSO
        {
            get { return regNumWSO; }
            set { if (regNumWSO != value) { regNumWSO = value; RaisePropertyChanged("RegNumWSO"); } }
        }
        Int16? limYear;
        public Int16? LimYear
        {
            get { return limYear; }
            set { if (limYear != value) { limYear = value; RaisePropertyChanged("LimYear"); } }
        }
        decimal? limitSY;
        public decimal? LimitSY
        {
            get { return limitSY; }
            set { if (limitSY != value) { limitSY = value; RaisePropertyChanged("LimitSY"); } }
        }
        /// <summary>
        /// Значения, загружаемые из БД без уведомления об изменении
        /// </summary>
        public decimal? _LimitSE { get; set; }
        /// <summary>
        /// LimitSE and LimitTP below read and write these same backing properties. A write to
        /// _LimitTP therefore shows up in LimitTP but raises no PropertyChanged.
        /// </summary>
        public decimal? _LimitTP { get; set; }
        public decimal? LimitSE
        {
            get { return _LimitSE; }
            set { if (_LimitSE != value) { _LimitSE = value; RaisePropertyChanged("LimitSE"); } }
        }
        public decimal? LimitTP
        {
            get { return _LimitTP; }
            set { if (_LimitTP != value) { _LimitTP = value; RaisePropertyChanged("LimitTP"); } }
        }

        /// <summary>
        /// Предупреждение, не мешающее сохранению: лимит размещения не указан.
        /// null - предупреждения нет (или строка не проходит IsValid, тогда сообщает IsValid).
        /// </summary>
        public string GetInValidErrorContinue
        {
            get
            {
                // An invalid row returns null here, so the blocking messages from IsValid stand
                // alone. A valid row with LimitSY null returns the warning, and any value, zero
                // included, clears it. LimitSE and LimitTP are not checked.
                if (!IsValid() || LimitSY.HasValue)
                    return null;
                return "Лимит размещения отхода не указан.";
            }
        }

        public bool IsValidContinue
        {
            get { return GetInValidErrorContinue == null; }
        }

        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            bool valid = true;
            if (propertyName == null) propertyName = string.Empty;
            // Each check runs even after an earlier one fails. A whole-model check with all three
            // fields empty returns false, and AddInfo gives it three messages joined by line
            // breaks. A check for one property, such as "LimYear", adds only that property's
            // message, but it still returns false when another field is missing.
            if (string.IsNullOrEmpty(WastePollutantId))
            {
                valid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "WastePollutantId" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo() { ErrorText = "Наименование вида отхода - обязательное поле.", ErrorType = ErrorType.Critical }, null);
            }
            if (LimYear == null)
            {
                valid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "LimYear" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo() { ErrorText = "Год - обязательное поле.", ErrorType = ErrorType.Critical }, null);
            }
            if (string.IsNullOrEmpty(ObjId))
            {
                valid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "ObjId" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo() { ErrorText = "Наименование объекта размещения отхода - обязательное поле.", ErrorType = ErrorType.Critical }, null);
            }
            return valid;
        }
    }
}
