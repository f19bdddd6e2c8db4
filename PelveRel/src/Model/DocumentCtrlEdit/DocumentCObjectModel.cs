/*
 * Holds one object row of a control document, with its right period, its extension period and its
 * approved wastewater volumes. Each setter notifies only when the value differs, and IsValid
 * checks that an object is chosen and that both date pairs are in order.
 */
using System;
using DevExpress.XtraEditors.DXErrorProvider;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.DocumentCtrlEdit
{
    /// <summary>
    /// Строка объекта (выпуска, площадки, объекта размещения отходов) документа, с периодами права и объемами водоотведения
    /// </summary>
    public class DocumentCObjectModel : ModelBase, IDocumentCObjectData
    {
        string id;
        public string Id
        {
            get { return id; }
            // Each setter compares with != before storing, so an equal value, including null
            // replacing null in the nullable fields, raises nothing.
            set { if (id != value) { id = value; RaisePropertyChanged("Id"); } }
        }
        string docId;
        public string DocId
        {
            get { return docId; }
            set { if (docId != value) { docId = value; RaisePropertyChanged("DocId"); } }
        }
        string objId;
        public string ObjId
        {
            get { return objId; }
            set { if (objId != value) { objId = value; RaisePropertyChanged("ObjId"); } }
        }
        string name;
        public string Name
        {
            get { return name; }
            set { if (name != value) { name = value; RaisePropertyChanged("Name"); } }
        }
        string location;
        public string Location
        {
            get { return location; }
            set { if (location != value) { location = value; RaisePropertyChanged("Location"); } }
        }
        byte type;
        public byte Type
        {
            get { return type; }
            set { if (type != value) { type = value; RaisePropertyChanged("Type"); } }
        }
        string nameWB;
        public string NameWB
        {
            get { return nameWB; }
            set { if (nameWB != value) { nameWB = value; RaisePropertyChanged("NameWB"); } }
        }
        decimal? apprWWM3H;
        public decimal? ApprWWM3H
        {
            get { return apprWWM3H; }
            // This is a lifted comparison, so switching between null and a number counts as a
            // change and notifies.
            set { if (apprWWM3H != value) { apprWWM3H = value; RaisePropertyChanged("ApprWWM3H"); } }
        }
        decimal? apprWWM3Y;
        public decimal? ApprWWM3Y
        {
            get { return apprWWM3Y; }
            set { if (apprWWM3Y != value) { apprWWM3Y = value; RaisePropertyChanged("ApprWWM3Y"); } }
        }
        DateTime? dateBeginWO;
        public DateTime? DateBeginWO
        {
            get { return dateBeginWO; }
            set { if (dateBeginWO != value) { dateBeginWO = value; RaisePropertyChanged("DateBeginWO"); } }
        }
        DateTime? dateEndWO;
        public DateTime? DateEndWO
        {
            get { return dateEndWO; }
            set { if (dateEndWO != value) { dateEndWO = value; RaisePropertyChanged("DateEndWO"); } }
        }
        DateTime? extBDate;
        public DateTime? ExtBDate
        {
            get { return extBDate; }
            set { if (extBDate != value) { extBDate = value; RaisePropertyChanged("ExtBDate"); } }
        }
        DateTime? extEDate;
        public DateTime? ExtEDate
        {
            get { return extEDate; }
            set { if (extEDate != value) { extEDate = value; RaisePropertyChanged("ExtEDate"); } }
        }

        /// <summary>
        /// Runs every check without stopping at the first failure, so the result covers all
        /// problems, while messages go to info only where IsNeedToWriteInfo allows them.
        /// </summary>
        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            bool valid = true;
            // A null property name becomes string.Empty, which appears in every check's key list
            // next to that check's own property name.
            if (propertyName == null) propertyName = string.Empty;
            // A null or empty ObjId fails as a critical error reported against ObjId.
            if (string.IsNullOrEmpty(ObjId))
            {
                valid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "ObjId" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo() { ErrorText = "Наименование объекта - обязательное поле.", ErrorType = ErrorType.Critical }, null);
            }
            // The dates are compared only when both are set, so an open-ended period passes.
            // Example: a begin date on the 10th with an end date on the 5th fails, while equal
            // dates pass.
            if (DateBeginWO != null && DateEndWO != null && DateEndWO < DateBeginWO)
            {
                valid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "DateEndWO" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo() { ErrorText = "Дата окончания права должна быть не меньше даты начала права.", ErrorType = ErrorType.Critical }, null);
            }
            // The same rule applies to the extension period, with the error reported against
            // ExtEDate.
            if (ExtBDate != null && ExtEDate != null && ExtEDate < ExtBDate)
            {
                valid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "ExtEDate" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo() { ErrorText = "Дата Продлено по должна быть не меньше даты Продлено с.", ErrorType = ErrorType.Critical }, null);
            }
            // The returned flag depends on neither info nor propertyName; those two only steer
            // which messages are written.
            return valid;
        }
    }
}
