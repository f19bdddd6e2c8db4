/*
 * Holds one row of a goods-utilization fact report and keeps its derived quantities in step: each
 * editable property writes its value to the base model and then recomputes dependents through
 * TheBusinessLayer.RptGoodsUtilFactLogic. Classifier codes, group and packaging material feed
 * Ratio, and Ratio with GoodsValue feeds UtilGoods. Tare mass, its specific ratio and the lower
 * coefficient feed RePackLCValue and PackValueView, and those feed TotalPackValue, while
 * WasteValue and WasteOverValue feed GoodsUtilValue. CalcWaste ends each branch by filling
 * WasteUtilValue and WasteNNUtilValue. Each cascade runs through public setters, so notifications
 * fire for inner values before outer ones, and the underscored public properties store and notify
 * without recalculating. Rpt.DocYear and ProductType choose which inputs the formulas use.
 */
using System.Diagnostics;
using System.Windows;
using FenbeZa.BusinessLayer.ApplicationFacade;
namespace PelveRel.Model.RptWaste
{
    /// <summary>
    /// The base members used here (OkpdId, TnvdId, GroupId, PackMaterialId, GoodsValue,
    /// RePackValue, PackValue, UnitMeasureId, ProductType, Rpt, Util) are the stored values behind
    /// the View wrappers declared in this class.
    /// </summary>
    public class RptGoodsUtilFactModel : RptGoodsFactModelBase, IRptGoodsUtilFactData
    {
        #region Properties

        #region WasteUtilValue
        /// <summary>
        /// Filled by CalcWaste from the first element of its result; the setter starts no further
        /// recalculation.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? _WasteUtilValue;
        public decimal? WasteUtilValue
        {
            get { return _WasteUtilValue; }
            set
            {
                if (_WasteUtilValue != value)
                {
                    _WasteUtilValue = value;
                    RaisePropertyChanged("WasteUtilValue");
                }
            }
        }
        #endregion
        #region WasteNNUtilValue
        /// <summary>
        /// Filled by CalcWaste from the second element of its result; the setter starts no further
        /// recalculation.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? _WasteNNUtilValue;
        public decimal? WasteNNUtilValue
        {
            get { return _WasteNNUtilValue; }
            set
            {
                if (_WasteNNUtilValue != value)
                {
                    _WasteNNUtilValue = value;
                    RaisePropertyChanged("WasteNNUtilValue");
                }
            }
        }
        #endregion
        #region SelfUtil
        /// <summary>
        /// Plain stored flag; none of the formulas in this class read it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _SelfUtil;
        public bool SelfUtil
        {
            get { return _SelfUtil; }
            set
            {
                if (_SelfUtil != value)
                {
                    _SelfUtil = value;
                    RaisePropertyChanged("SelfUtil");
                }
            }
        }
        #endregion
        #region Note
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _Note;
        public string Note
        {
            get { return _Note; }
            set
            {
                if (_Note != value)
                {
                    _Note = value;
                    RaisePropertyChanged("Note");
                }
            }
        }
        #endregion
        #region OkpdIdView
        /// <summary>
        /// Идентификатор продукции по ОКПД.
        /// </summary>
        public string OkpdIdView
        {
             get
             {
                 return OkpdId;
             }
             // Both guards compare against OkpdId, so assigning the current code does nothing: no
             // Ratio reset and no notification.
             set
             {
                 if (OkpdIdView != value)
                 {
                     if (value != OkpdId)
                     {
                         // The notification is raised only after the code and any Ratio cascade
                         // have been applied.
                         AfterChangeOkpdTnvd(true, value);
                         RaisePropertyChanged("OkpdIdView");
                     }
                 }
             }
        }
        #endregion
        #region TnvdIdView
        /// <summary>
        /// Идентификатор продукции по ТНВЭД.
        /// </summary>
        public string TnvdIdView
        {
            get
            {
                return TnvdId;
            }
            // Mirrors OkpdIdView with isOkpd false; both classifiers share AfterChangeOkpdTnvd, so
            // the Ratio rule is the same for the two codes.
            set
            {
                if (TnvdIdView != value)
                {
                    if (value != TnvdId)
                    {
                        AfterChangeOkpdTnvd(false, value);
                        RaisePropertyChanged("TnvdIdView");
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Выполняет действия,связанные с изменением свойства OkpdId или TnvdId.
        /// </summary>
        /// <param name="isOkpd">Если true - OkpdId, иначе TnvdId</param>
        /// <param name="value">Новое значение</param>
        private void AfterChangeOkpdTnvd(bool isOkpd,string value)
        {
            // GroupId is captured before the code is written so the check below can tell whether
            // setting the code moved the row to another group.
            short? groupIdOld = GroupId;
            if (isOkpd)
                OkpdId = value;
            else
                TnvdId = value;
            // Before 2018 every code change resets Ratio; from 2018 on only a group change does.
            // Example: DocYear 2019 with group 4 before and after keeps the current Ratio, while
            // DocYear 2017 resets it regardless. The int? casts give a lifted comparison, so null
            // to null counts as unchanged and null to a value as changed. Assigning Ratio runs its
            // setter, which recomputes UtilGoods and, for packaging rows, RePackLCValue.
            if (Rpt.DocYear < 2018 || (int?)groupIdOld != (int?)GroupId)
                Ratio = Util.Ratio;
        }
        #region GroupIdView
        /// <summary>
        /// Идентификатор группы.
        /// </summary>
        public short? GroupIdView
        {
            get
            {
                return GroupId;
            }
            set
            {
                if (GroupIdView != value)
                {
                    // AfterChangeGroup returns false when the group is equal, so the notification
                    // follows only a real change.
                    if (AfterChangeGroup(value))
                        RaisePropertyChanged("GroupIdView");
                }
            }
        }
        #endregion
        /// <summary>
        /// Выполняет действия, связанные с изменением свойства GroupId.
        /// </summary>
        /// <param name="value">Новое значение</param>
        /// <returns>True,если произошли действия,иначе false</returns>
        private bool AfterChangeGroup(short? value)
        {
            // Same lifted comparison as in AfterChangeOkpdTnvd; with both values null the method
            // returns false and Ratio is left alone.
            if ((int?)value == (int?)GroupId)
                return false;
            GroupId = value;
            // A direct group change resets Ratio whatever the report year, unlike the classifier
            // path.
            Ratio = Util.Ratio; 
            return true;
        }
        #region PMId
        /// <summary>
        /// Идентификатор упаковочного материала.
        /// </summary>
        public string PMId
        {
             get
             {
                 return PackMaterialId;
             }
            set
            {
                if (PMId != value)
                {
                    if (value != PackMaterialId)
                    {
                        // The material is stored first, then Ratio is reset through its setter,
                        // which starts the UtilGoods and tare recalculation; this happens on every
                        // real change regardless of year.
                        PackMaterialId = value;
                        Ratio = Util.Ratio;
                        RaisePropertyChanged("PMId");
                    }
                }
             }
        }
        #endregion
        #region GoodsValueView
        /// <summary>
        /// Editable wrapper over GoodsValue; a real change recomputes the used quantity and, for
        /// packaging rows, the packaging mass.
        /// </summary>
        public decimal? GoodsValueView
        {
            get
            {
                return GoodsValue;
            }
            set
            {
                if (GoodsValueView != value)
                {
                    if (value != GoodsValue)
                    {
                        // GoodsValue is stored before AfterChangeGoodsValue runs because both
                        // formulas there read it.
                        GoodsValue = value;
                        AfterChangeGoodsValue();
                        RaisePropertyChanged("GoodsValueView");
                    }
                }
            }
        }
        /// <summary>
        /// Выполняет действия, связанные с изменением свойства GoodsValue.
        /// </summary>
        private void AfterChangeGoodsValue()
        {
            // Uses the current _Ratio and UnitMeasureId; assigning through UtilGoods runs
            // CalcWaste for plain goods rows.
            UtilGoods = TheBusinessLayer.RptGoodsUtilFactLogic.CalcUtilGoods(GoodsValue, _Ratio, UnitMeasureId);
            // Only packaging rows derive PackValueView from GoodsValue; that setter then
            // recomputes TotalPackValue.
            if (ProductType == (int)FenbeZa.BusinessLayer.BusinessEntities.RptGoodsProductType.PackGoods)
                PackValueView = TheBusinessLayer.RptGoodsUtilFactLogic.CalcPack(GoodsValue, RePackValue, _Ratio);
        }
        #endregion
        #region _Ratio
        /// <summary>
        /// _Ratio only stores and notifies; Ratio is the recalculating entry point, and each
        /// Util.Ratio assignment in this class goes through Ratio.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _ratio;
        /// <summary>
        /// Коэффициент.
        /// </summary>
        public decimal _Ratio
        {
            get { return _ratio; }
            set
            {
                if (_ratio != value)
                {
                    _ratio = value;
                    RaisePropertyChanged("_Ratio");
                }
            }
        }
        #endregion
        #region Ratio
        /// <summary>
        /// Коэффициент.
        /// </summary>
        public decimal Ratio
        {
            get
            {
                return _Ratio;
            }
            set
            {
                if (Ratio != value)
                {
                    if (value != _Ratio)
                    {
                        // _Ratio is updated before AfterChangeRatio so the formulas read the new
                        // coefficient.
                        _Ratio = value;
                        AfterChangeRatio();
                        RaisePropertyChanged("Ratio");
                    }
                }
            }
        }
        /// <summary>
        /// Выполняет действия, связанные с изменением свойства Ratio.
        /// </summary>
        private void AfterChangeRatio()
        {
            // Same UtilGoods formula as AfterChangeGoodsValue, repeated here because Ratio is one
            // of its inputs.
            UtilGoods = TheBusinessLayer.RptGoodsUtilFactLogic.CalcUtilGoods(GoodsValue, _Ratio, UnitMeasureId);
            // For packaging rows the reduced tare mass also depends on Ratio, and assigning
            // through RePackLCValue recomputes TotalPackValue.
            if (ProductType == (int)FenbeZa.BusinessLayer.BusinessEntities.RptGoodsProductType.PackGoods)
                RePackLCValue = TheBusinessLayer.RptGoodsUtilFactLogic.CalcRePackLC(RePackValue, _Ratio, _LowerCoeff);
        }
        #endregion
        #region _UtilGoods
        /// <summary>
        /// Объем использованного товара.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? _utilGoods;
        /// <summary>
        /// Public store without recalculation; UtilGoods is the setter that also refreshes waste.
        /// </summary>
        public decimal? _UtilGoods
        {
            get { return _utilGoods; }
            set
            {
                if (_utilGoods != value)
                {
                    _utilGoods = value;
                    RaisePropertyChanged("_UtilGoods");
                }
            }
        }
        public decimal? UtilGoods
        {
            get
            {
                return _UtilGoods;
            }
            set
            {
                if (UtilGoods != value)
                {
                    if (value != _UtilGoods)
                    {
                        _UtilGoods = value;
                        // Only plain goods rows compute waste straight from UtilGoods; rows of
                        // other types reach CalcWaste through TotalPackValue.
                        if (ProductType == (int)FenbeZa.BusinessLayer.BusinessEntities.RptGoodsProductType.Goods)
                            CalcWaste();
                        RaisePropertyChanged("UtilGoods");
                    }
                }
            }
        }
        #endregion
        #region RePackValueView
        /// <summary>
        /// Масса/объем тары.
        /// </summary>
        public decimal? RePackValueView
        {
            get
            {
                return RePackValue;
            }
            set
            {
                if (RePackValueView != value)
                {
                    if (value != RePackValue)
                    {
                        // RePackValue is stored first because CalcPack reads it for both the
                        // reduced tare and the packaging value.
                        RePackValue = value;
                        CalcPack();
                        RaisePropertyChanged("RePackValueView");
                    }
                }
            }
        }
        /// <summary>
        /// Выполняет действия, связанные с изменением типа массы/объема тары.
        /// </summary>
        private void CalcPack()
        {
            // Goes through RePackLCValue's setter, so the total is refreshed when the reduced tare
            // changes; the PackValueView assignment on the next line refreshes it again if the
            // packaging value changes.
            RePackLCValue = TheBusinessLayer.RptGoodsUtilFactLogic.CalcRePackLC(RePackValue, _Ratio, _LowerCoeff);
            // Reads GoodsValue and RePackValue with the current _Ratio; the setter runs
            // CalcTotalPack only if the result differs from PackValue.
            PackValueView = TheBusinessLayer.RptGoodsUtilFactLogic.CalcPack(GoodsValue, RePackValue, _Ratio);
        }
        #endregion
        #region _RePackRatio
        /// <summary>
        /// _RePackRatio only stores and notifies; RePackRatio is the setter that derives
        /// LowerCoeff.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? _rePackRatio;
        public decimal? _RePackRatio
        {
            get { return _rePackRatio; }
            set
            {
                if (_rePackRatio != value)
                {
                    _rePackRatio = value;
                    RaisePropertyChanged("_RePackRatio");
                }
            }
        }
        #endregion
        #region RePackRatio
        /// <summary>
        /// Удельный повесовой/объемный показатель массы/объема тары.
        /// </summary>
        public decimal? RePackRatio
        {
            get
            {
                return _RePackRatio;
            }
            set
            {
                if (RePackRatio != value)
                {
                    if (value != _RePackRatio)
                    {
                        // The new ratio is stored before LowerCoeff is derived from it.
                        _RePackRatio = value;
                        AfterChangeRePackRatio();
                        RaisePropertyChanged("RePackRatio");
                    }
                }
            }
        }
        /// <summary>
        /// Выполняет действия, связанные с изменением свойства RePackRatio.
        /// </summary>
        private void AfterChangeRePackRatio()
        {
            // Assigning through LowerCoeff rather than _LowerCoeff makes its setter run CalcPack,
            // so a ratio change reaches RePackLCValue, PackValueView and the totals; if the
            // derived coefficient equals the current one, nothing further is recomputed.
            LowerCoeff = TheBusinessLayer.RptGoodsUtilFactLogic.CalcLowerCoeff(_RePackRatio);
        }
        #endregion
        #region _LowerCoeff
        /// <summary>
        /// Backing store; writing _LowerCoeff leaves RePackLCValue unchanged until CalcPack next
        /// runs.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? _lowerCoeff;
        public decimal? _LowerCoeff
        {
            get { return _lowerCoeff; }
            set
            {
                if (_lowerCoeff != value)
                {
                    _lowerCoeff = value;
                    RaisePropertyChanged("_LowerCoeff");
                }
            }
        }
        #endregion
        #region LowerCoeff
        /// <summary>
        /// Понижающий коэффициент.
        /// </summary>
        public decimal? LowerCoeff
        {
            get
            {
                return _LowerCoeff;
            }
            set
            {
                if (LowerCoeff != value)
                {
                    if (value != _LowerCoeff)
                    {
                        // CalcPack reads _LowerCoeff, so the new coefficient is stored before the
                        // call.
                        _LowerCoeff = value;
                        CalcPack();
                        RaisePropertyChanged("LowerCoeff");
                    }
                }
            }
        }
        #endregion
        #region _RePackLCValue
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? _rePackLCValue;
        /// <summary>
        /// Backing value for RePackLCValue. Writing here does not recalculate the packaging total.
        /// </summary>
        public decimal? _RePackLCValue
        {
            get { return _rePackLCValue; }
            set
            {
                if (_rePackLCValue != value)
                {
                    _rePackLCValue = value;
                    RaisePropertyChanged("_RePackLCValue");
                }
            }
        }
        #endregion
        #region RePackLCValue
        /// <summary>
        /// Масса/объем тары с учетом пониж. коэф.
        /// </summary>
        public decimal? RePackLCValue
        {
            get
            {
                return _RePackLCValue;
            }
            set
            {
                if (RePackLCValue != value)
                {
                    if (value != _RePackLCValue)
                    {
                        // Each real change of the reduced tare recomputes TotalPackValue from the
                        // stored value.
                        _RePackLCValue = value;
                        CalcTotalPack();
                        RaisePropertyChanged("RePackLCValue");
                    }
                }
            }
        }
        #endregion
        #region PackValueView
        /// <summary>
        /// Масса/объем упаковки.
        /// </summary>
        public decimal? PackValueView
        {
            // Wrapper over the base PackValue; in reports up to 2017 PackValue is the second input
            // of CalcTotalPack.
            get
            {
                return PackValue;
            }
            set
            {
                if (PackValueView != value)
                {
                    if (value != PackValue)
                    {
                        // PackValue is stored before CalcTotalPack because that method reads it
                        // for pre-2018 reports.
                        PackValue = value;
                        CalcTotalPack();
                        RaisePropertyChanged("PackValueView");
                    }
                }
            }
        }
        /// <summary>
        /// Выполняет действия, связанные с изменением свойства TotalPackValue.
        /// </summary>
        private void CalcTotalPack()
        {
            // The second input depends on the year: DocYear 2018 gives _UtilGoods, DocYear 2017
            // gives PackValue. Both are read from stored values, so _RePackLCValue and the chosen
            // input must be updated before this runs; the TotalPackValue setter then runs
            // CalcWaste.
            TotalPackValue = TheBusinessLayer.RptGoodsUtilFactLogic.CalcTotalPack(_RePackLCValue, Rpt.DocYear > 2017 ? _UtilGoods : PackValue);
        }
        #endregion
        #region _TotalPackValue
        /// <summary>
        /// Store for TotalPackValue; writing here skips CalcWaste.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? _totalPackValue;
        public decimal? _TotalPackValue
        {
            get { return _totalPackValue; }
            set
            {
                if (_totalPackValue != value)
                {
                    _totalPackValue = value;
                    RaisePropertyChanged("_TotalPackValue");
                }
            }
        }
        #endregion
        #region TotalPackValue
        public decimal? TotalPackValue
        {
            get
            {
                return _TotalPackValue;
            }
            set
            {
                if (TotalPackValue != value)
                {
                    if (value != _TotalPackValue)
                    {
                        // CalcWaste reads _TotalPackValue for every row except plain goods rows
                        // before 2018, so the total is stored first.
                        _TotalPackValue = value;
                        CalcWaste();
                        RaisePropertyChanged("TotalPackValue");
                    }
                }
            }
        }
        #endregion
        #region _WasteValue
        /// <summary>
        /// Backing store for WasteValue; writing here does not refresh GoodsUtilValue.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? _wasteValue;
        public decimal? _WasteValue
        {
            get { return _wasteValue; }
            set
            {
                if (_wasteValue != value)
                {
                    _wasteValue = value;
                    RaisePropertyChanged("_WasteValue");
                }
            }
        }
        #endregion
        #region WasteValue
        /// <summary>
        /// Образовавшихся за отчетный год, тыс. т.
        /// </summary>
        public decimal? WasteValue
        {
            get
            {
                return _WasteValue;
            }
            set
            {
                if (WasteValue != value)
                {
                    if (value != _WasteValue)
                    {
                        // WasteValue and WasteOverValue both feed CalcGoodsUtil, so a change to
                        // either recomputes GoodsUtilValue from the pair.
                        _WasteValue = value;
                        CalcGoodsUtil();
                        RaisePropertyChanged("WasteValue");
                    }
                }
            }
        }
        /// <summary>
        ///  Выполняет действия, связанные с изменением свойства WasteValue.
        /// </summary>
        private void CalcGoodsUtil()
        {
            // Assigned through GoodsUtilValue so that its setter carries the chain on into
            // CalcWaste.
            GoodsUtilValue = TheBusinessLayer.RptGoodsUtilFactLogic.CalcGoodsUtil(_WasteValue, _WasteOverValue);
        }
        #endregion
        #region _WasteOverValue
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? _wasteOverValue;
        /// <summary>
        /// Backing store for WasteOverValue; writing here does not refresh GoodsUtilValue.
        /// </summary>
        public decimal? _WasteOverValue
        {
            get { return _wasteOverValue; }
            set
            {
                if (_wasteOverValue != value)
                {
                    _wasteOverValue = value;
                    RaisePropertyChanged("_WasteOverValue");
                }
            }
        }
        #endregion
        #region WasteOverValue
        /// <summary>
        /// Без исп. прошлых лет, тыс. т.
        /// </summary>
        public decimal? WasteOverValue
        {
            get
            {
                return _WasteOverValue;
            }
            set
            {
                if (WasteOverValue != value)
                {
                    if (value != _WasteOverValue)
                    {
                        _WasteOverValue = value;
                        CalcGoodsUtil();
                        RaisePropertyChanged("WasteOverValue");
                    }
                }
            }
        }
        #endregion
        #region _GoodsUtilValue
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? _goodsUtilValue;
        /// <summary>
        /// Backing store; GoodsUtilValue is the recalculating setter.
        /// </summary>
        public decimal? _GoodsUtilValue
        {
            get { return _goodsUtilValue; }
            set
            {
                if (_goodsUtilValue != value)
                {
                    _goodsUtilValue = value;
                    RaisePropertyChanged("_GoodsUtilValue");
                }
            }
        }
        #endregion
        #region GoodsUtilValue
        /// <summary>
        /// Использовано, тыс. т.
        /// </summary>
        public decimal? GoodsUtilValue
        {
            get
            {
                return _GoodsUtilValue;
            }
            set
            {
                if (GoodsUtilValue != value)
                {
                    if (value != _GoodsUtilValue)
                    {
                        // Stored before CalcWaste, which passes _GoodsUtilValue as its second
                        // argument.
                        _GoodsUtilValue = value;
                        CalcWaste();
                        RaisePropertyChanged("GoodsUtilValue");
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Выполняет действия, связанные с изменением свойства GoodsUtilValue.
        /// </summary>
        private void CalcWaste()
        {
            // The first argument is _UtilGoods only for plain goods rows in reports before 2018;
            // rows of any other type, and every report from 2018, use _TotalPackValue. Example: a
            // goods row in 2017 passes UtilGoods, the same row in 2018 passes the total. Three
            // setters reach this method: UtilGoods, TotalPackValue and GoodsUtilValue.
            decimal[] rezult = TheBusinessLayer.RptGoodsUtilFactLogic.CalcWaste((Rpt.DocYear < 2018 && ProductType == (int)FenbeZa.BusinessLayer.BusinessEntities.RptGoodsProductType.Goods) ? _UtilGoods : _TotalPackValue, _GoodsUtilValue);
            // Element 0 goes to WasteUtilValue and element 1 to WasteNNUtilValue; being plain
            // decimals, they leave both properties holding a value after each run.
            WasteUtilValue = rezult[0];
            WasteNNUtilValue = rezult[1];
        } 
        #endregion
    }
}
