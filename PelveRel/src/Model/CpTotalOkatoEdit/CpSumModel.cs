/*
 * Holds one display row made of a budget-class code, a name and eight non-nullable decimal amounts
 * that all start at zero. Each setter stores a value only when it differs from the current one,
 * then raises a notification under that property's own name, so bound views refresh field by
 * field. Unlike the other models here, it implements no data interface and overrides no
 * validation. It also computes no totals, so any relation between the amounts is left to the code
 * that fills the row.
 */
using System.Diagnostics;

namespace PelveRel.Model.CpTotalOkatoEdit
{
    public class CpSumModel : ModelBase
    {
        #region Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string bccCode;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string bccName;

        /// <summary>
        /// Because these amounts are non-nullable, one that was never set reads as 0 rather than
        /// null.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal pdv;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal vsv;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal sLim;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal woCorr;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal decrease;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal corr;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal pay;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal back;

        #endregion

        #region Props

        public string BccCode
        {
            get { return bccCode; }
            set
            {
                // Strings compare by value, so assigning an equal but separate string instance
                // raises no notification.
                if (bccCode == value) return;
                bccCode = value;
                RaisePropertyChanged("BccCode");
            }
        }

        public string BccName
        {
            get { return bccName; }
            set
            {
                if (bccName == value) return;
                bccName = value;
                RaisePropertyChanged("BccName");
            }
        }

        public decimal Pdv
        {
            get { return pdv; }
            set
            {
                // Decimal equality ignores scale. Setting 1.00 after 1.0 counts as unchanged, so
                // no notification is raised and the stored value keeps its earlier single decimal
                // place.
                if (pdv == value) return;
                pdv = value;
                RaisePropertyChanged("Pdv");
            }
        }

        public decimal Vsv
        {
            get { return vsv; }
            set
            {
                if (vsv == value) return;
                vsv = value;
                RaisePropertyChanged("Vsv");
            }
        }

        public decimal SLim
        {
            get { return sLim; }
            set
            {
                if (sLim == value) return;
                sLim = value;
                RaisePropertyChanged("SLim");
            }
        }

        public decimal WoCorr
        {
            get { return woCorr; }
            set
            {
                if (woCorr == value) return;
                woCorr = value;
                RaisePropertyChanged("WoCorr");
            }
        }

        public decimal Decrease
        {
            get { return decrease; }
            set
            {
                if (decrease == value) return;
                decrease = value;
                RaisePropertyChanged("Decrease");
            }
        }

        public decimal Corr
        {
            get { return corr; }
            set
            {
                if (corr == value) return;
                corr = value;
                RaisePropertyChanged("Corr");
            }
        }

        public decimal Pay
        {
            get { return pay; }
            set
            {
                if (pay == value) return;
                pay = value;
                RaisePropertyChanged("Pay");
            }
        }

        /// <summary>
        /// Only equality with the stored value suppresses the notification, so resetting a nonzero
        /// amount to zero still raises a change.
        /// </summary>
        public decimal Back
        {
            get { return back; }
            set
            {
                if (back == value) return;
                back = value;
                RaisePropertyChanged("Back");
            }
        }

        #endregion
    }
}
