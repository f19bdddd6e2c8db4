/*
 * Keeps one row of a waste-utilisation calculation up to date as the user edits it. Its setters
 * recalculate the derived amounts and raise change notifications. Changing the OKPD or TNVD code,
 * the group or the packaging material runs SetRatio, which copies Util.Ratio into Ratio and loads
 * a rate record into RecId and Rate. Ratio and GoodsValue feed GoodsUtilValue, while Rate and
 * WasteNNUtilValue feed SumEco, so each edit carries forward without the caller running the
 * calculations. Each underscore-prefixed property holds the raw value and raises only its own
 * notification; its unprefixed twin also triggers the dependent recalculation.
 */
using PelveRel.Model.Shared;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.RptWaste
{
    public class RptCalcUtilFactModel : RptGoodsFactModelBase, IRptCalcUtilFactData
    {
        private decimal m_Ratio;
        private string m_RecId;
        private decimal m_Rate;
        private decimal? m_GoodsUtilValue;
        private decimal? m_WasteUtilValue;
        private decimal? m_WasteNNUtilValue;
        private decimal? m_SumEco;

        #region Outward

        /// <summary>
        /// Edits go through AfterChangeOkpdTnvd rather than straight to OkpdId, so a code change
        /// can refresh the ratio and rate before the view is notified.
        /// </summary>
        public string OkpdIdView
        {
            get => OkpdId;
            set
            {
                if (OkpdIdView != value)
                {
                    
                    if (value != OkpdId)
                    {
                        AfterChangeOkpdTnvd(true, value);
                        
                        RaisePropertyChanged(nameof(OkpdIdView));
                    }
                }
            }
        }
        
        public string TnvdIdView
        {
            get => TnvdId;
            set
            {
                if (TnvdIdView != value)
                {
                    if (value != TnvdId)
                    {
                        AfterChangeOkpdTnvd(false, value);
                        
                        RaisePropertyChanged(nameof(TnvdIdView));
                    }
                }
            }
        }

        /// <summary>
        /// Shared by the OKPD and TNVD views; isOkpd picks which of the two codes receives the
        /// value.
        /// </summary>
        private void AfterChangeOkpdTnvd(bool isOkpd, string value)
        {
            // Captured before the assignment so the check below can tell whether assigning the
            // code changed GroupId; the casts to int? compare two nullable shorts, with null equal
            // to null.
            var oldGroupId = GroupId;
            
            if (isOkpd)
                OkpdId = value;
            else
                TnvdId = value;
            
            //Если работаем с 2018 годом и староая группа соответсвует полю в выбранной записи справочника, то запросы к БД не отправляем
            if (Rpt.DocYear >= 2018 && (int?) oldGroupId == (int?) GroupId) return;
            
            // Reached on every code change for documents before 2018, and for 2018 or later only
            // when GroupId moved, for example from 3 to null.
            SetRatio();
        }

        //Для обработки изменения поставщика услуг удаления
        public short? GroupIdView
        {
            get => GroupId;
            set
            {
                if (GroupIdView != value)
                {
                    // AfterChangeGroup repeats the equality check, so the ratio is reloaded only
                    // when the new group differs from GroupId.
                    AfterChangeGroup(value);
                    RaisePropertyChanged(nameof(GroupIdView));
                }
            }
        }
        private void AfterChangeGroup(short? value)
        {
            if ((int?) value == (int?) GroupId) return;
            
            GroupId = value;
            
            // For 2018 and later documents the group selects the rate, so Rate and SumEco are
            // refreshed through SetRatio.
            SetRatio();
        }
        
        //Для обработки изменения упаковочного материала
        public string PMId
        {
            get => PackMaterialId;
            set
            {
                if (PMId != value)
                {
                    if (value != PackMaterialId)
                    {
                        PackMaterialId = value;
                        // A new packaging material reloads the ratio and rate the same way a code
                        // or group change does.
                        SetRatio();
                        RaisePropertyChanged(nameof(PMId));
                    }
                }
            }
        }
        
        /// <summary>
        /// Ratio and Rate drive separate results: assigning Ratio recalculates GoodsUtilValue, and
        /// assigning Rate recalculates SumEco, each only when the value actually changes.
        /// </summary>
        private void SetRatio()
        {
            Ratio = Util.Ratio;

            //Ранее, то есть до 2018 года, выбиралась ставка по поставщику услуг удаления, который работает
            //Начиная с 2018 его выбить не возможно, так как _Rpt.Municipal нет, поэтому выбирается с groupId = 0
            var res = TheBusinessLayer.RptBaseLogic.GetRateEnvCharge(Util.Year,
                Rpt.DocYear >= 2018 ? GroupId.GetValueOrDefault() : Util.GroupId,
                (RateEnvChargeEntity t) => new UtilModel
                {
                    Id = t.Id,
                    Ratio = t.Rate
                });

            // RecId and Rate come from the UtilModel built above, whose Ratio field carries the
            // record's Rate rather than a ratio. For DocYear 2018 or later the query used GroupId
            // with null read as 0; otherwise it used Util.GroupId.
            RecId = res.Id;
            Rate = res.Ratio;
        }
        
        
        public decimal? GoodsValueView
        {
            get => GoodsValue;
            set
            {
                if (GoodsValueView != value)
                {
                    if (value != GoodsValue)
                    {
                        GoodsValue = value;
                        // GoodsValue is written first because CaclGoodsUtilValue reads it rather
                        // than the incoming value.
                        CaclGoodsUtilValue();
                        
                        RaisePropertyChanged(nameof(GoodsValueView));
                    }
                }
            }
        }

        #endregion
        
        /// <summary>
        /// Raw ratio store; writing it notifies only _Ratio and does not recalculate
        /// GoodsUtilValue, so callers that need the recalculation set Ratio.
        /// </summary>
        public decimal _Ratio { get => m_Ratio; set {if(m_Ratio != value){m_Ratio = value; RaisePropertyChanged(nameof(_Ratio));}} }
        
        public decimal Ratio
        {
            get => _Ratio;
            set
            {
                if (Ratio != value)
                {
                    if (value != _Ratio)
                    {
                        // _Ratio must be assigned before the calculation, which reads _Ratio
                        // rather than value.
                        _Ratio = value;
                        CaclGoodsUtilValue();
                        
                        RaisePropertyChanged(nameof(Ratio));
                    }
                }
            }
        }
        
        /// <summary>
        /// Id of the rate record found by SetRatio.
        /// </summary>
        public string RecId { get => m_RecId; set {if (m_RecId != value){m_RecId = value; RaisePropertyChanged(nameof(RecId));}} }
        
        /// <summary>
        /// Raw rate store, like _Ratio: setting it skips the SumEco recalculation that Rate
        /// performs.
        /// </summary>
        public decimal _Rate { get => m_Rate; set {if(m_Rate != value){m_Rate = value; RaisePropertyChanged(nameof(_Rate));}} }

        /// <summary>
        /// Ставка
        /// </summary>
        public decimal Rate
        {
            get => _Rate;
            set
            {
                if (Rate != value)
                {
                    if (value != _Rate)
                    {
                        // Assigned before CaclSumEco, which reads _Rate.
                        _Rate = value;
                        CaclSumEco();
                        RaisePropertyChanged(nameof(Rate));
                    }
                }
            }
        }

        /// <summary>
        /// Стоимость тнвэд/5мед
        /// </summary>
        public decimal? GoodsUtilValue { get => m_GoodsUtilValue; set {if(m_GoodsUtilValue != value){m_GoodsUtilValue = value; RaisePropertyChanged(nameof(GoodsUtilValue));}} }

        /// <summary>
        /// Отходы - Стоимость размещения
        /// </summary>
        public decimal? WasteUtilValue { get => m_WasteUtilValue; set {if(m_WasteUtilValue != value){m_WasteUtilValue = value; RaisePropertyChanged(nameof(WasteUtilValue));}} }

        /// <summary>
        /// Отходы - Неучтенные - Кол *Ставка /1000
        /// </summary>
        public decimal? _WasteNNUtilValue { get => m_WasteNNUtilValue; set {if(m_WasteNNUtilValue != value){m_WasteNNUtilValue = value; RaisePropertyChanged(nameof(_WasteNNUtilValue));}} }
        
        /// <summary>
        /// Отходы - Неучтенные - Кол *Ставка /1000
        /// </summary>
        public decimal? WasteNNUtilValue
        {
            get => _WasteNNUtilValue;
            set
            {
                if (WasteNNUtilValue != value)
                {
                    if (value != _WasteNNUtilValue)
                    {
                        // Assigned first since CaclSumEco reads _WasteNNUtilValue.
                        _WasteNNUtilValue = value;
                        CaclSumEco();
                        RaisePropertyChanged(nameof(WasteNNUtilValue));
                    }
                }
            }
        }
        
        //Расчет стоимости тнвэд/5мед
        private void CaclGoodsUtilValue()
        {
            // Hands the stored goods value and ratio to the business layer; a null GoodsValue is
            // passed on as is.
            GoodsUtilValue = TheBusinessLayer.RptCalcUtilFactLogic.CalcGoodsUtilValue(GoodsValue,_Ratio);
        }

        //В документе, а не в справочнике
        //Отходы - Стоимость размещения =Кол * Ставка /1000
        private void CaclSumEco()
        {
            // The row's UnitMeasureId is passed alongside the rate and the unaccounted quantity.
            SumEco = TheBusinessLayer.RptCalcUtilFactLogic.CalcSumEco(_Rate,_WasteNNUtilValue,UnitMeasureId);
        }
        
        /// <summary>
        /// Отходы - Стоимость размещения
        /// </summary>
        public decimal? SumEco { get => m_SumEco; set {if(m_SumEco != value){m_SumEco = value; RaisePropertyChanged(nameof(SumEco));}} }
    }
}
