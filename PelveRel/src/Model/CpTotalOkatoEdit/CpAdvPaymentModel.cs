/*
 * Holds one editable row with three nullable amounts and three string identifiers, one of which,
 * BudgetClassCodeId, must be set for the row to count as valid. Each setter stores a value only
 * when it differs from the current one. It then announces the change through the overridden
 * RaisePropertyChanged, which also announces the computed Sum whenever Q1, Q2 or Q3 changes.
 * IsValid reports false while BudgetClassCodeId is null and can write a critical message into a
 * supplied ErrorInfo.
 */
using FenbeZa.BusinessLayer.ApplicationFacade;
using DevExpress.XtraEditors.DXErrorProvider;
using System.Diagnostics;

namespace PelveRel.Model.CpTotalOkatoEdit
{
    public class CpAdvPaymentModel : ModelBase, ICpAdvPaymentData
    {
        #region Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string id;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? q1;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? q2;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? q3;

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

        public decimal? Q1
        {
            get { return q1; }
            set
            {
                // Returning early on equal values suppresses redundant notifications, and two
                // nulls compare equal, so clearing an already empty amount raises nothing.
                if (q1 == value) return;
                q1 = value;
                RaisePropertyChanged("Q1");
            }
        }

        public decimal? Q2
        {
            get { return q2; }
            set
            {
                if (q2 == value) return;
                q2 = value;
                RaisePropertyChanged("Q2");
            }
        }

        public decimal? Q3
        {
            get { return q3; }
            set
            {
                if (q3 == value) return;
                q3 = value;
                RaisePropertyChanged("Q3");
            }
        }

        /// <summary>
        /// Treats a missing amount as zero, so the total is never null: Q1 = 10, Q2 = null, Q3 = 5
        /// gives 15. Having no backing field, it is refreshed in bindings only by the extra
        /// notification sent from RaisePropertyChanged.
        /// </summary>
        public decimal? Sum { get { return (Q1 ?? 0) + (Q2 ?? 0) + (Q3 ?? 0); } }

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
        /// The result does not depend on info: a null BudgetClassCodeId returns false even when no
        /// message is written.
        /// </summary>
        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            bool isValid = true;

            // Normalizes a missing name so the builder receives a string rather than null.
            if (propertyName == null) propertyName = string.Empty;

            if (BudgetClassCodeId == null)
            {
                isValid = false;
                // The message is added only when the builder's check matches the requested
                // property name against the names this rule covers.
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "BudgetClassCodeId" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo { ErrorType = ErrorType.Critical, ErrorText = "КБК - обязательное поле." });
            }

            return isValid;
        }

        #region Methods

        public override void RaisePropertyChanged(string fieldName)
        {
            // Sum is announced before the changed property itself, because without this
            // notification bindings on the total would keep the old value after one of the three
            // amounts changes.
            if (fieldName == "Q1" || fieldName == "Q2" || fieldName == "Q3") base.RaisePropertyChanged("Sum");
            base.RaisePropertyChanged(fieldName);
        }

        #endregion
    }
}
