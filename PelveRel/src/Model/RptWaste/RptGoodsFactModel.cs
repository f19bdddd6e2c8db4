/*
 * Holds the total and exported amounts for one goods or packaging fact row and keeps the derived
 * net amount in step with them. Setting TotalValue or InclExpValue stores the raw value, asks the
 * business layer to compute the net quantity from both, and writes it to GoodsValue or PackValue
 * according to ProductType. The underscore-prefixed properties store a value without triggering
 * that recalculation. IsValid extends the base validation with two critical cross-field checks.
 */
using System.Runtime.CompilerServices;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;
using DevExpress.XtraEditors.DXErrorProvider;

namespace PelveRel.Model.RptWaste
{
    #region RptGoodsFactModel

    public class RptGoodsFactModel : RptGoodsFactModelBase, IRptGoodsFactData
    {
        #region IRptGoodsFactDataBase

        /// <summary>
        /// Raw storage for the total; setting it here does not recompute GoodsValue or PackValue.
        /// </summary>
        public decimal? _TotalValue
        {
            get { return totalValue; }
            set
            {
                if (totalValue != value)
                {
                    totalValue = value;
                    RaisePropertyChanged("_TotalValue");
                }
            }
        }
        /// <summary>
        /// The new total is stored before CalcGoodsPackValue runs because the calculation reads
        /// _TotalValue and _InclExpValue, not the incoming value.
        /// </summary>
        public decimal? TotalValue
        {
            get { return _TotalValue; }
            set
            {
                if (TotalValue != value)
                {
                    if (value == _TotalValue) return;
                    _TotalValue = value;
                    CalcGoodsPackValue();
                    RaisePropertyChanged("TotalValue");
                }
            }
        }


        /// <summary>
        /// Raw storage for the exported portion, also without recalculation.
        /// </summary>
        public decimal? _InclExpValue
        {
            get { return inclExpValue; }
            set
            {
                if (inclExpValue != value)
                {
                    inclExpValue = value;
                    RaisePropertyChanged("_InclExpValue");
                }
            }
        }
        /// <summary>
        /// Like TotalValue, a changed value is stored first and then the net goods or packaging
        /// amount is recomputed from both fields.
        /// </summary>
        public decimal? InclExpValue
        {
            get { return _InclExpValue; }
            set
            {
                if (InclExpValue != value)
                {
                    if (value == _InclExpValue) return;
                    _InclExpValue = value;
                    CalcGoodsPackValue();
                    RaisePropertyChanged("InclExpValue");
                }
            }
        }


        public string Note
        {
            get { return note; }
            set
            {
                if (note != value)
                {
                    note = value;
                    RaisePropertyChanged("Note");
                }
            }
        }
        #endregion
        #region private

        /// <summary>
        /// The business layer combines total and exported amounts. ProductType 0 selects GoodsValue
        /// as the target, and any other type selects PackValue.
        /// </summary>
        private void CalcGoodsPackValue()
        {
            var goodsPackValue = TheBusinessLayer.RptGoodsFactLogic.CalcGoodsPackValue(_TotalValue, _InclExpValue);
            if (ProductType == 0)
                GoodsValue = goodsPackValue;
            else
                PackValue = goodsPackValue;
        }

        #endregion
        #region Validation

        /// <summary>
        /// The result starts from the base checks and can only be turned to false here. A failed
        /// rule clears the result even when no error text is written for the requested property.
        /// </summary>
        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            var val = base.IsValid(info, propertyName);
            // A null property name becomes empty so it matches the empty entry that the checks
            // below use for whole-object validation.
            if (propertyName == null)
                propertyName = string.Empty;

            // Both values must be present; with total 10 and exported 12 the row is invalid, while
            // a missing total skips the check.
            if ((_InclExpValue > _TotalValue) &&
                (_InclExpValue != null && _TotalValue != null))
            {
                val = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "InclExpValue" }, propertyName))
                {
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo
                    {
                        ErrorType = ErrorType.Critical,
                        ErrorText =
                            "'В том числе вывезено из РФ' не может быть больше 'Всего '" +
                            (ProductType == 0 ? "товаров" : "упаковки") + "."
                    });
                }
            }
            // The recycled-packaging amount is limited by GoodsValue for goods rows and by
            // PackValue for packaging rows. For example, RePackValue 5 against a PackValue of 3
            // fails.
            if ((RePackValue > (ProductType == 0 ? GoodsValue : PackValue)) &&
                (RePackValue != null && (ProductType == 0 ? GoodsValue : PackValue) != null))
            {
                val = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "RePackValue" }, propertyName))
                {
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo
                    {
                        ErrorType = ErrorType.Critical,
                        ErrorText =
                            "'Количество упаковки из вторсырья' не может быть больше 'Количества '" +
                            (ProductType == 0 ? "товаров" : "упаковки") + "."
                    });
                }
            }
            return val;
        }
        #endregion
        #region Private fields

        private decimal? totalValue;
        private decimal? inclExpValue;
        private string note;

        #endregion

        public RptGoodsFactModel()
        {
        }

    }
    #endregion
}
