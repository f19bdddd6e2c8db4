/*
 * Holds one row of yearly emission limits for a pollutant: four quarterly values, EPDV1 to EPDV4,
 * and a yearly total, EPDVTy. IsValid is the blocking check and requires EmissPollutantId.
 * GetInValidErrorContinue adds a warning that does not block saving when the quarters do not add
 * up to the year, and IsValidContinue turns that warning into a flag. The warning check calls
 * IsValid first, so a row that already fails shows only the blocking message.
 */
using DevExpress.XtraEditors.DXErrorProvider;

namespace PelveRel.Model.DocumentCtrlEdit
{
    /// <summary>
    /// Строка ПДВ по годам для загрязняющего атмосферу вещества документа 2.007.4 (по кварталам и за год)
    /// </summary>
    public class EmissPdvYearModel : ModelBase
    {
        string id;
        public string Id
        {
            get { return id; }
            set { if (id != value) { id = value; RaisePropertyChanged("Id"); } }
        }
        string emissPollutantId;
        public string EmissPollutantId
        {
            get { return emissPollutantId; }
            set { if (emissPollutantId != value) { emissPollutantId = value; RaisePropertyChanged("EmissPollutantId"); } }
        }
        int? pdvYear;
        public int? PDVYear
        {
            get { return pdvYear; }
            set { if (pdvYear != value) { pdvYear = value; RaisePropertyChanged("PDVYear"); } }
        }
        decimal? epdv1;
        public decimal? EPDV1
        {
            get { return epdv1; }
            set { if (epdv1 != value) { epdv1 = value; RaisePropertyChanged("EPDV1"); } }
        }
        decimal? epdv2;
        public decimal? EPDV2
        {
            get { return epdv2; }
            set { if (epdv2 != value) { epdv2 = value; RaisePropertyChanged("EPDV2"); } }
        }
        decimal? epdv3;
        public decimal? EPDV3
        {
            get { return epdv3; }
            set { if (epdv3 != value) { epdv3 = value; RaisePropertyChanged("EPDV3"); } }
        }
        decimal? epdv4;
        public decimal? EPDV4
        {
            get { return epdv4; }
            set { if (epdv4 != value) { epdv4 = value; RaisePropertyChanged("EPDV4"); } }
        }
        decimal? epdvTy;
        public decimal? EPDVTy
        {
            get { return epdvTy; }
            set { if (epdvTy != value) { epdvTy = value; RaisePropertyChanged("EPDVTy"); } }
        }

        /// <summary>
        /// Предупреждение, не мешающее сохранению строки: сумма ПДВ за кварталы не совпадает с ПДВ за год.
        /// null - предупреждения нет (или строка не проходит IsValid, тогда сообщает IsValid).
        /// </summary>
        public string GetInValidErrorContinue
        {
            get
            {
                // There is nothing to compare when the yearly value is null or all four quarters
                // are null; the ?? chain is null only in that second case. A null quarter counts
                // as 0, so quarters 1, 2, null and 3 sum to 6: with EPDVTy 6 the result is null,
                // with 7 the message. Decimal equality compares values, so 6.0 and 6.00 match.
                if (!IsValid() || EPDVTy == null || (EPDV1 ?? EPDV2 ?? EPDV3 ?? EPDV4) == null
                    || (EPDV1 ?? 0) + (EPDV2 ?? 0) + (EPDV3 ?? 0) + (EPDV4 ?? 0) == EPDVTy)
                    return null;
                return "Сумма ПДВ за кварталы не равна ПДВ за год, т/год.";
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
            // An empty id fails the row on every call. The text is written only when info is given
            // and the check is for the whole model (an empty name) or for EmissPollutantId. A
            // check for EPDV1, for example, returns false and writes no text.
            if (string.IsNullOrEmpty(EmissPollutantId))
            {
                valid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "EmissPollutantId" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo() { ErrorText = "Загрязняющее вещество - обязательное поле.", ErrorType = ErrorType.Critical }, null);
            }
            return valid;
        }
    }
}
