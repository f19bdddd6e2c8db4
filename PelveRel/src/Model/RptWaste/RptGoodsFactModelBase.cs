/*
 * A report line item that pairs a classification code (OkpdId or TnvdId), a pack material and a
 * group, keeping the choices consistent through cascading lookups. Each setter of these four
 * selections calls a handler that rebuilds InOperator filters from the business-layer map queries
 * for the other selections. The handlers also fill Descr and the Util record, from the code before
 * report year 2018 and from the group from 2018 on. RaisePropertyChanged marks the model as
 * changed, and IsValid applies rules that differ by ProductType and Rpt.DocYear.
 */
using System;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Core;
using DevExpress.XtraEditors.DXErrorProvider;
using PelveRel.Model.Shared;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.RptWaste
{
    public class RptGoodsFactModelBase : ModelBase
    {
        public string Id { get; set; }
        
        public string RptId { get; set; }

        [Cancel]
        public RptGoodsModelBase Rpt { get; set; }

        public decimal? GoodsValue { get; set; }

        public decimal? PackValue { get; set; }

        public decimal? RePackValue { get; set; }

        /// <summary>
        /// Only the values 0 and 1 are tested; 1 selects the pack variants of the code lists and is
        /// passed as true to the map queries.
        /// </summary>
        public byte ProductType { get; set; }

        public string UnitMeasureId { get; set; }

        public string _OkpdId { get; set; }
        // ReSharper disable InconsistentNaming
        public string OkpdId { get { return _OkpdId; } set { if (Equals(value, _OkpdId)) return; _OkpdId = value; if (value != null) _TnvdId = null; AfterChangeOkpdTnvd(1); RaisePropertyChanged("OkpdId"); } }

        public string _TnvdId { get; set; }
        // ReSharper disable InconsistentNaming
        public string TnvdId { get { return _TnvdId; } set { if (Equals(value, _TnvdId)) return; _TnvdId = value; if (value != null) _OkpdId = null; AfterChangeOkpdTnvd(2); RaisePropertyChanged("TnvdId"); } }

        public string Descr { get; set; }

        public string UtilId { get; set; }

        public UtilModel Util { get; set; }

        public string _PackMaterialId { get; set; }
        // ReSharper disable once InconsistentNaming
        public string PackMaterialId { get { return _PackMaterialId; } set { if (Equals(value, _PackMaterialId)) return; _PackMaterialId = value; AfterChangePackMaterial(); RaisePropertyChanged("PackMaterialId"); } }

        public short? _GroupId { get; set; }
        /// <summary>
        /// The setter does not assign the field itself; AfterChangeGroup stores the value and runs
        /// the cascade before the notification is raised.
        /// </summary>
        public short? GroupId { get { return _GroupId; } set { if (_GroupId == value) return; AfterChangeGroup(value); RaisePropertyChanged("GroupId"); } }

        [Cancel]
        public InOperator PackMaterialFilter { get; set; }

        [Cancel]
        public InOperator OkpdFilter { get; set; }

        [Cancel]
        public InOperator TnvdFilter { get; set; }

        [Cancel]
        public InOperator GroupFilter { get; set; }

        public void FilterPackMaterial()
        {
            // With none of the other three selections made, the filter is cleared rather than
            // restricted to an empty set.
            if (_OkpdId == null && _TnvdId == null && _GroupId == null)
                PackMaterialFilter = null;
            else
            {
                var mapIds = ApplicationFacade.TheBusinessLayer.GeneralLogic.GetPackMaterialsByMap(_OkpdId, _TnvdId, _GroupId);
                PackMaterialFilter = new InOperator("Id", mapIds);
            }
        }

        public void FilterOkpdTnvd()
        {
            if (_PackMaterialId == null && _GroupId == null)
                OkpdFilter = TnvdFilter = null;
            else
            {
                // The result holds two id lists: index 0 feeds OkpdFilter and index 1 feeds
                // TnvdFilter.
                var ids = ApplicationFacade.TheBusinessLayer.GeneralLogic.GetOkpdTnvdByMap(ProductType == 1, _PackMaterialId, _GroupId);
                OkpdFilter = new InOperator("Id", ids[0]);
                TnvdFilter = new InOperator("Id", ids[1]);
            }
        }

        public void FilterGroup()
        {
            if (_OkpdId == null && _TnvdId == null && _PackMaterialId == null)
                GroupFilter = null;
            else
            {
                var ids = ApplicationFacade.TheBusinessLayer.GeneralLogic.GetGroupsByMap(ProductType == 1, _OkpdId, _TnvdId, _PackMaterialId);
                GroupFilter = new InOperator("Id", ids);
                // Going through the GroupId setter runs the full group cascade. An empty id list
                // makes First throw, which only the try block in AfterChangeOkpdTnvd catches.
                if (_GroupId == null)
                    GroupId = ids.First();
            }
        }

        private void AfterChangePackMaterial()
        {
            // The code filters are narrowed by pack material only while a group is set; the group
            // filter is always rebuilt.
            if (_GroupId != null)
                FilterOkpdTnvd();
            FilterGroup();
        }

        private void AfterChangeOkpdTnvd(byte type)
        {
            try
            {
                // type 1 means OkpdId changed and type 2 means TnvdId changed.
                var Id = type == 1 ? _OkpdId : _TnvdId;
                if (Id == null) Descr = null;
                else
                {
                    // From 2018 on the list also depends on ProductType; for example type 2,
                    // ProductType 1 and DocYear 2019 give DataTnvdGroupPack2018. Earlier years
                    // ignore ProductType.
                    var okpdTnvd = Rpt.DocYear > 2017 ? 
                        (type == 1 ? (ProductType == 0 ? OkpdModel.DataGroup2018 : OkpdModel.DataGroupPack2018) : (ProductType == 0 ? OkpdModel.DataTnvdGroup2018 : OkpdModel.DataTnvdGroupPack2018)) :
                        (type == 1 ? OkpdModel.DataGroup : OkpdModel.DataTnvdGroup);
                    // First throws if the code is missing from the chosen list; the catch below
                    // then leaves Descr unchanged.
                    Descr = okpdTnvd.First(t => t.Id == Id).Name;
                }
                // From 2018 on Util comes from the group, so a code change only refreshes filters;
                // earlier years look Util up from the code itself.
                if (Rpt.DocYear > 2017)
                {
                    if (_GroupId != null && ProductType == 1)
                        FilterPackMaterial();
                    FilterGroup();
                }
                else
                {
                    if (Id != null)
                    {
                        Util = ApplicationFacade.TheBusinessLayer.RptBaseLogic.GetUtil(type, Id, Rpt.DocYear,
                            t => new UtilModel { Id = t.Id, Year = t.Year, GroupId = t.GroupId, Ratio = t.Ratio, UnitMeasureId = t.UnitMeasureId });
                        UtilId = Util.Id;
                        UnitMeasureId = Util.UnitMeasureId;
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is only shown; the calling setter still raises its notification, so
                // the new code value is kept.
                DXMessageBox.Show(ex.Message, "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        private void AfterChangeGroup(short? value)
        {
            if (value == _GroupId) return;
            _GroupId = value;
            FilterOkpdTnvd();
            // Pack material depends on the group only for ProductType 1.
            if (ProductType == 1)
                FilterPackMaterial();
            if (_GroupId != null)
            {
                // This GetUtil overload looks up by group and year; the null check above makes the
                // zero fallback unused here.
                Util = ApplicationFacade.TheBusinessLayer.RptBaseLogic.GetUtil(GroupId ?? 0, Rpt.DocYear,
                    t => new UtilModel { Id = t.Id, Year = t.Year, GroupId = t.GroupId, Ratio = t.Ratio, UnitMeasureId = t.UnitMeasureId });
                UtilId = Util.Id;
                UnitMeasureId = Util.UnitMeasureId;
            }
        }

        [StopNotify, Cancel]
        public bool IsChanged { get; set; }

        public override void RaisePropertyChanged(string fieldName)
        {
            // fieldName must name a public property of the runtime type, or GetProperty returns
            // null and the attribute read throws. Properties marked Cancel never set the flag, and
            // once set it is not reset here.
            if (!IsChanged && !GetType().GetProperty(fieldName).GetCustomAttributes(typeof(CancelAttribute), true).Any()) IsChanged = true;
            base.RaisePropertyChanged(fieldName);
        }

        /// <summary>
        /// Проверка на валидность полей модели
        /// </summary>
        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            var res = true;
            // A null name is passed on as an empty string, which every key list below includes.
            if (propertyName == null)
                propertyName = string.Empty;
            // The selected TnvdId must exist in the report's list for this ProductType and carry a
            // non-empty Code; a missing id makes First throw.
            if (TnvdId != null && string.IsNullOrEmpty((ProductType == 0 ? Rpt.ListTnvd : Rpt.ListTnvdPack).First(t => t.Id == TnvdId).Code))
            {
                res = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "OkpdlId", "TnvdId" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo { ErrorType = ErrorType.Critical, ErrorText = "Должен быть выбран ТН ВЭД с кодом." }, null);
            }
            // A code is required for ProductType 0 and for any report year before 2018.
            if (OkpdId == null && TnvdId == null && (ProductType == 0 || Rpt.DocYear < 2018))
            {
                res = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "OkpdlId", "TnvdId" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo { ErrorType = ErrorType.Critical, ErrorText = "Должен быть выбран один из кодов ОКПД или ТН ВЭД." }, null);
            }
            // For ProductType 1 from 2018 on, a pack material alone is also enough.
            if (OkpdId == null && TnvdId == null && _PackMaterialId == null && ProductType == 1 && Rpt.DocYear > 2017)
            {
                res = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "OkpdlId", "TnvdId", "PackMaterialId" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo { ErrorType = ErrorType.Critical, ErrorText = "Должен быть выбран код ОКПД или код ТН ВЭД или материал упаковки." }, null);
            }
            // The setters clear each other, but the backing fields are public and can still both
            // be set.
            if (OkpdId != null && TnvdId != null)
            {
                res = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "OkpdlId", "TnvdId" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo { ErrorType = ErrorType.Critical, ErrorText = "Невозможно выбрать одновременно коды ОКПД и ТН ВЭД." }, null);
            }
            // The group is required only from report year 2018.
            if (Rpt.DocYear > 2017 && GroupId == null)
            {
                res = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "GroupId" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo { ErrorType = ErrorType.Critical, ErrorText = "Группа - обязательное поле." }, null);
            }
            // All checks run, so every failing rule adds its own error before the single result is
            // returned.
            return res;
        }
    }
}
