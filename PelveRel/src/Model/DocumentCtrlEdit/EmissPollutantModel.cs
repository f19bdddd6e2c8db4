/*
 * Holds one pollutant row of a document. It carries the keys to the document and its object, the
 * line number and the organization's pollutant OrgPolId. It also carries the quarterly amounts
 * Evsv1 to Evsv4, plus EvsvGs, the yearly EvsvTy, EpdvGs and EpdvTy. Each setter raises
 * PropertyChanged only when the value actually changes. IsValid is the blocking check and requires
 * OrgPolId. GetInValidErrorContinue is a warning that does not block saving; it compares the
 * quarters with EvsvTy and is read as a flag through IsValidContinue.
 */
using DevExpress.XtraEditors.DXErrorProvider;

namespace PelveRel.Model.DocumentCtrlEdit
{
    /// <summary>
    /// Строка загрязняющего атмосферу вещества документа 2.007.4 (ВСВ по кварталам и за год, ПДВ)
    /// </summary>
    public class EmissPollutantModel : ModelBase
    {
        string id;
        public string Id
        {
            get { return id; }
            set { if (id != value) { id = value; RaisePropertyChanged("Id"); } }
        }
        string docId;
        public string DocId
        {
            get { return docId; }
            set { if (docId != value) { docId = value; RaisePropertyChanged("DocId"); } }
        }
        string docObjId;
        public string DocObjId
        {
            get { return docObjId; }
            set { if (docObjId != value) { docObjId = value; RaisePropertyChanged("DocObjId"); } }
        }
        short lineNum;
        public short LineNum
        {
            get { return lineNum; }
            set { if (lineNum != value) { lineNum = value; RaisePropertyChanged("LineNum"); } }
        }
        string orgPolId;
        public string OrgPolId
        {
            get { return orgPolId; }
            set { if (orgPolId != value) { orgPolId = value; RaisePropertyChanged("OrgPolId"); } }
        }
        decimal? evsv1;
        public decimal? Evsv1
        {
            get { return evsv1; }
            set { if (evsv1 != value) { evsv1 = value; RaisePropertyChanged("Evsv1"); } }
        }
        decimal? evsv2;
        public decimal? Evsv2
        {
            get { return evsv2; }
            set { if (evsv2 != value) { evsv2 = value; RaisePropertyChanged("Evsv2"); } }
        }
        decimal? evsv3;
        public decimal? Evsv3
        {
            get { return evsv3; }
            set { if (evsv3 != value) { evsv3 = value; RaisePropertyChanged("Evsv3"); } }
        }
        decimal? evsv4;
        public decimal? Evsv4
        {
            get { return evsv4; }
            set { if (evsv4 != value) { evsv4 = value; RaisePropertyChanged("Evsv4"); } }
        }
        decimal? evsvGs;
        public decimal? EvsvGs
        {
            get { return evsvGs; }
            set { if (evsvGs != value) { evsvGs = value; RaisePropertyChanged("EvsvGs"); } }
        }
        decimal? evsvTy;
        public decimal? EvsvTy
        {
            get { return evsvTy; }
            set { if (evsvTy != value) { evsvTy = value; RaisePropertyChanged("EvsvTy"); } }
        }
        decimal? epdvGs;
        public decimal? EpdvGs
        {
            get { return epdvGs; }
            set { if (epdvGs != value) { epdvGs = value; RaisePropertyChanged("EpdvGs"); } }
        }
        decimal? epdvTy;
        public decimal? EpdvTy
        {
            get { return epdvTy; }
            set { if (epdvTy != value) { epdvTy = value; RaisePropertyChanged("EpdvTy"); } }
        }

        /// <summary>
        /// Предупреждение, не мешающее сохранению строки: сумма ВСВ за кварталы не совпадает с ВСВ за год.
        /// null - предупреждения нет (или строка не проходит IsValid, тогда сообщает IsValid).
        /// </summary>
        public string GetInValidErrorContinue
        {
            get
            {
                // Only Evsv1 to Evsv4 and EvsvTy are compared; EvsvGs, EpdvGs and EpdvTy play no
                // part. There is no warning when IsValid fails, when EvsvTy is null or when every
                // quarter is null. A null quarter counts as zero, so 0.5, 0.5, 1 and null give 2:
                // EvsvTy 2 returns null and 2.1 returns the message.
                if (!IsValid() || EvsvTy == null || (Evsv1 ?? Evsv2 ?? Evsv3 ?? Evsv4) == null
                    || (Evsv1 ?? 0) + (Evsv2 ?? 0) + (Evsv3 ?? 0) + (Evsv4 ?? 0) == EvsvTy)
                    return null;
                return "Сумма ВСВ за кварталы не равна ВСВ за год, т/год.";
            }
        }

        /// <summary>
        /// This is true whenever the warning getter returns null, and that includes a row that
        /// already fails IsValid. False here therefore means only a sum mismatch.
        /// </summary>
        public bool IsValidContinue
        {
            get { return GetInValidErrorContinue == null; }
        }

        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            bool valid = true;
            if (propertyName == null) propertyName = string.Empty;
            // valid becomes false whenever OrgPolId is null or empty, whatever propertyName is.
            // The message goes to info only for a whole-model check (a null or empty name) or a
            // check of OrgPolId. Checks for the amount columns therefore return false with no
            // text.
            if (string.IsNullOrEmpty(OrgPolId))
            {
                valid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "OrgPolId" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo() { ErrorText = "Наименование ЗВ - обязательное поле.", ErrorType = ErrorType.Critical }, null);
            }
            return valid;
        }
    }
}
