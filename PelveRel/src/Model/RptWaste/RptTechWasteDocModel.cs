/*
 * Represents one permit row of a technical waste report; each setter stores and notifies only when
 * the value differs, and IsValid accepts the row only when a permit Id is chosen.
 */
using System;
using DevExpress.XtraEditors.DXErrorProvider;

namespace PelveRel.Model.RptWaste
{
    /// <summary>
    /// Разрешение в техническом отчете: Id - разрешение, RptDocId - запись разрешения в отчете.
    /// </summary>
    public class RptTechWasteDocModel : ModelBase
    {
        private string _Id;
        private string _RptDocId;
        private byte? _SignConst;
        private DateTime? _ExtBDate;
        private DateTime? _ExtEDate;

        /// <summary>
        /// RptTechWasteModel.Refresh fills Id from the stored row's DocId and RptDocId from that
        /// row's own Id.
        /// </summary>
        public string Id { get { return _Id; } set { if (_Id != value) { _Id = value; RaisePropertyChanged("Id"); } } }
        public string RptDocId { get { return _RptDocId; } set { if (_RptDocId != value) { _RptDocId = value; RaisePropertyChanged("RptDocId"); } } }
        /// <summary>Знак отсутствия данных за отчетный период</summary>
        public byte? SignConst { get { return _SignConst; } set { if (_SignConst != value) { _SignConst = value; RaisePropertyChanged("SignConst"); } } }
        public DateTime? ExtBDate { get { return _ExtBDate; } set { if (_ExtBDate != value) { _ExtBDate = value; RaisePropertyChanged("ExtBDate"); } } }
        public DateTime? ExtEDate { get { return _ExtEDate; } set { if (_ExtEDate != value) { _ExtEDate = value; RaisePropertyChanged("ExtEDate"); } } }

        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            // Any non-empty Id passes; otherwise the result is false whether or not an entry is
            // written, and the entry is added only when the builder accepts "Id" or the empty key.
            if (!string.IsNullOrEmpty(Id)) return true;
            if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "Id" }, propertyName ?? string.Empty))
                ErrorInfoBuilder.AddInfo(info, new ErrorInfo { ErrorType = ErrorType.Critical, ErrorText = "Разрешение - обязательное поле." });
            return false;
        }
    }
}
