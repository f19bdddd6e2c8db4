/*
 * Builds a waste-utilisation report model and its fact rows from business-layer data. GetData
 * projects the stored report into a new model. For a closed report it takes organisation and
 * nature-agency details from the report's own saved fields, and for an open one from the current
 * Organization and RPN records. It then calls Refresh, which resolves the OKATO entry before
 * reloading facts. RefreshFacts fetches every fact row of the report, links each row back to this
 * report, and splits the rows by ProductType into the Goods and Packs collections.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;


namespace PelveRel.Model.RptWaste
{
    public class RptCalcUtilModel : RptGoodsModelBase, IRptCalcUtil
    {
        public RptCalcUtilModel() {}

        /// <summary>
        /// Passes the organisation id and a fixed report type code to the base constructor.
        /// </summary>
        public RptCalcUtilModel(string orgId)
            : base(orgId, (byte)14) { }

        /// <summary>
        /// Fact rows with ProductType 0. The setter notifies only when a different collection
        /// instance is assigned, so edits inside the collection raise no "Goods" change.
        /// </summary>
        public ObservableCollection<RptCalcUtilFactModel> Goods
        {
            get { return goods; }
            set
            {
                if (goods != value)
                {
                    goods = value;
                    RaisePropertyChanged("Goods");
                }
            }
        }

        /// <summary>
        /// Fact rows with ProductType 1, with the same notify-on-new-instance rule as Goods.
        /// </summary>
        public ObservableCollection<RptCalcUtilFactModel> Packs
        {
            get { return packs; }
            set
            {
                if (packs != value)
                {
                    packs = value;
                    RaisePropertyChanged("Packs");
                }
            }
        }

        #region Static methods

        public static RptCalcUtilModel GetData(string Id)
        {
            // Each `rpt.RptClose ? saved : live` pair freezes a closed report's requisites. A
            // report with RptClose true shows its stored Inn, while an open one shows the
            // organisation's current Inn.
            var item = TheBusinessLayer.RptCalcUtilLogic.GetRptCalcUtil(Id, rpt => new RptCalcUtilModel
            {
                Id = rpt.Id,
                OrganizationId = rpt.OrganizationId,
                Type = rpt.Type,
                _DocYear = rpt.DocYear,
                _RptOkatoId = rpt.RptOkatoId,
                EDocId = rpt.EDocId,
                RptRegNum = rpt.RptRegNum,
                DocDate = rpt.DocDate,
                _RpnId = rpt.RPN.Id,
                Rosprir = rpt.RptClose ? rpt.Rosprir : rpt.RPN.FName,
                FName = rpt.RptClose ? rpt.FName : rpt.Organization.Fname,
                SName = rpt.RptClose ? rpt.SName : rpt.Organization.Sname,
                AddrStr = rpt.AddrStr,
                Inn = rpt.RptClose ? rpt.Inn : rpt.Organization.Inn,
                Kpp = rpt.RptClose ? rpt.Kpp : rpt.Organization.Kpp,
                Ogrn = rpt.RptClose ? rpt.Ogrn : rpt.Organization.Ogrn,
                Okpo = rpt.RptClose ? rpt.Okpo : rpt.Organization.Okpo,
                Chief = rpt.RptClose ? rpt.Chief : rpt.Organization.Chief,
                Phone = rpt.RptClose ? rpt.Phone : rpt.Organization.Phone,
                Fax = rpt.RptClose ? rpt.Fax : rpt.Organization.Fax,
                Email = rpt.RptClose ? rpt.Email : rpt.Organization.Email,
                Official = rpt.Official,
                FioOfficial = rpt.FioOfficial,
                CreateDate = rpt.CreateDate,
                RptClose = rpt.RptClose
            });
            // Loading the facts and OKATO runs through the same setters a user edit would, so
            // IsChanged is reset afterwards to make a freshly loaded report count as unmodified.
            item.Refresh();
            item.IsChanged = false;
            return item;
        }

        protected override void Refresh()
        {
            SetRptOkatoById();
            RefreshFacts();
        }

        public void RefreshFacts()
        {
            // The existing collections are emptied before anything else, so a report with no Id
            // ends up with empty (or still null) Goods and Packs rather than stale rows.
            if (Goods != null) Goods.Clear();
            if (Packs != null) Packs.Clear();
            if (string.IsNullOrEmpty(Id)) return;
            var data =
                new ObservableCollection<RptCalcUtilFactModel>(
                    TheBusinessLayer.RptCalcUtilFactLogic.GetRptCalcUtilFacts(Id,
                        t =>
                            t.Select(f => new RptCalcUtilFactModel
                            {
                                Id = f.Id,
                                RptId = f.RptCalcUtilId,
                                _GroupId = f.GroupId,
                                _PackMaterialId = f.PackMaterialId,
                                _OkpdId = f.OkpdId,
                                _TnvdId = f.TnvdId,
                                Descr = f.OkpdId == null ? f.Tnvd.Name : f.Okpd.Name,
                                UnitMeasureId = f.UnitMeasureId,
                                ProductType = f.ProductType,
                                GoodsValue = f.GoodsValue,
                                UtilId = f.UtilId,
                                Ratio = f.Util.Ratio,
                                RecId = f.RecId,
                                _Rate = f.Rec.Rate,
                                GoodsUtilValue = f.GoodsUtilValue,
                                WasteUtilValue = f.WasteUtilValue,
                                _WasteNNUtilValue = f.WasteNNUtilValue,
                                SumEco = f.SumEco,
                                IsChanged = false
                            }))
                    ).ToList();
            // Each row needs its owning report in Rpt before it is placed in a collection.
            foreach (var f in data)
                f.Rpt = this;
            // Rows are routed only by ProductType. A row whose type is neither 0 nor 1 goes into
            // neither collection. For example, a fact list with types 0, 1, 0 yields two Goods and
            // one Pack.
            Goods = new ObservableCollection<RptCalcUtilFactModel>(data.Where(t => t.ProductType == 0));
            Packs =
                new ObservableCollection<RptCalcUtilFactModel>(data.Where(t => t.ProductType == 1));
        }

        #endregion

        #region Private fields
        private ObservableCollection<RptCalcUtilFactModel> goods;
        private ObservableCollection<RptCalcUtilFactModel> packs;
        #endregion
    }
}
