/*
 * Holds one editable row with a single stored nullable amount and three string identifiers, using
 * the same change-notification pattern as the advance-payment model. Each setter writes and
 * announces a value only when it differs from the current one. Unlike in that model, Sum here has
 * its own field and setter, so no extra notification is needed. IsValid fails while
 * BudgetClassCodeId is null and may add a critical message to a supplied ErrorInfo.
 */
using FenbeZa.BusinessLayer.ApplicationFacade;
using DevExpress.XtraEditors.DXErrorProvider;
using System.Diagnostics;

namespace PelveRel.Model.CpTotalOkatoEdit
{
    public class CpDecreaseActModel : ModelBase, ICpDecreaseActData
    {
        #region Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string id;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? sum;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string cpTotalOkatoId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string budgetClassCodeId;
        
        #endregion

        #region Props

        public string Id
        {
            get { return id; }
            set
            {
                if (id == value) return;
                id = value;
                RaisePropertyChanged("Id");
            }
        }
        
        /// <summary>
        /// Null is kept as is, since this row does not substitute zero for a missing amount.
        /// </summary>
        public decimal? Sum
        {
            get { return sum; }
            set
            {
                if (sum == value) return;
                sum = value;
                RaisePropertyChanged("Sum");
            }
        }
        
        public string CpTotalOkatoId
        {
            get { return cpTotalOkatoId; }
            set
            {
                if (cpTotalOkatoId == value) return;
                cpTotalOkatoId = value;
                RaisePropertyChanged("CpTotalOkatoId");
            }
        }

        public string BudgetClassCodeId
        {
            get { return budgetClassCodeId; }
            set
            {
                if (budgetClassCodeId == value) return;
                budgetClassCodeId = value;
                RaisePropertyChanged("BudgetClassCodeId");
            }
        }

        #endregion

        /// <summary>
        /// Follows the same rule as the advance-payment model: it returns false whenever
        /// BudgetClassCodeId is null, and the message is written only if the builder's check
        /// accepts the requested property name.
        /// </summary>
        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            bool isValid = true;

            // Ensures a non-null name reaches the builder.
            if (propertyName == null) propertyName = string.Empty;

            if (BudgetClassCodeId == null)
            {
                isValid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "BudgetClassCodeId" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo { ErrorType = ErrorType.Critical, ErrorText = "КБК - обязательное поле." });
            }

            return isValid;
        }
    }
}
