/*
 * Loads a goods-and-packaging report header and its fact rows through the business layer, exposing
 * the rows as two observable collections. GetData builds the header, then Refresh looks up the
 * report's OKATO and reloads the facts, and only after that clears IsChanged. RefreshFacts empties
 * the current collections, fetches every fact of the report, links each one back to this report,
 * and splits them by ProductType into Goods (0) and Packs (1).
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.RptWaste
{
    /// <summary>
    /// Производство и движение упаковки
    /// </summary>
    public class RptGoodsModel : RptGoodsModelBase, IRptBase
    {        
        #region Constructors

        public RptGoodsModel()
        {
        }

        /// <summary>
        /// Passes the organization id and the fixed value 15 to the base constructor.
        /// </summary>
        public RptGoodsModel(string orgId) :
            base(orgId, 15)
        {
        }
        #endregion

        #region Private fields

        private ObservableCollection<RptGoodsFactModel> _goods;

        private ObservableCollection<RptGoodsFactModel> _packs;

        #endregion

        #region Properties

        public ObservableCollection<RptGoodsFactModel> Goods
        {
            get { return this._goods; }
            set
            {
                // Change notification fires only when a different collection reference is
                // assigned, so re-assigning the same instance raises nothing.
                if (this._goods != value)
                {
                    this._goods = value;
                    this.RaisePropertyChanged("Goods");
                }
            }
        }

        public ObservableCollection<RptGoodsFactModel> Packs
        {
            get { return this._packs; }
            set
            {
                if (this._packs != value)
                {
                    this._packs = value;
                    this.RaisePropertyChanged("Packs");
                }
            }
        }

        #endregion

        #region Static methods

        public static RptGoodsModel GetData(string Id)
        {
            // RptClose picks the source for most organization fields: a closed report keeps its
            // own stored values (for example its saved Inn, even if the organization's Inn has
            // since changed), while an open one takes current values from Organization or RPN.
            // AddrStr, Official and FioOfficial always come from the report itself.
            var res = TheBusinessLayer.RptGoodsLogic.GetRptGoods(Id,
                rpt => new RptGoodsModel
                {
                    Id = rpt.Id,
                    OrganizationId = rpt.Organization.Id,
                    Type = rpt.Type,
                    _DocYear = rpt.DocYear,
                    DocPeriod = rpt.DocPeriod,
                    _RptOkatoId = rpt.RptOkatoId,
                    EDocId = rpt.EDocId,
                    RptRegNum = rpt.RptRegNum,
                    DocDate = rpt.DocDate,
                    _RpnId = rpt.RPNId,

                    Rosprir = rpt.RptClose ? rpt.Rosprir : rpt.RPN.FName,
                    FName = rpt.RptClose ? rpt.FName : rpt.Organization.Fname,
                    SName = rpt.RptClose ? rpt.SName : rpt.Organization.Sname,
                    AddrStr = rpt.AddrStr,
                    Phone = rpt.RptClose ? rpt.Phone : rpt.Organization.Phone,
                    Fax = rpt.RptClose ? rpt.Fax : rpt.Organization.Fax,
                    Email = rpt.RptClose ? rpt.Email : rpt.Organization.Email,
                    Inn = rpt.RptClose ? rpt.Inn : rpt.Organization.Inn,
                    Kpp = rpt.RptClose ? rpt.Kpp : rpt.Organization.Kpp,
                    Ogrn = rpt.RptClose ? rpt.Ogrn : rpt.Organization.Ogrn,

                    Okpo = rpt.RptClose ? rpt.Okpo : rpt.Organization.Okpo,
                    Chief = rpt.RptClose ? rpt.Chief : rpt.Organization.Chief,
                    Official = rpt.Official,
                    FioOfficial = rpt.FioOfficial,

                    CreateDate = rpt.CreateDate,
                    RptClose = rpt.RptClose
                });

            // IsChanged is cleared only after Refresh, so the load itself leaves the model
            // reported as unchanged.
            res.Refresh();
            res.IsChanged = false;

            return res;
        }

        #endregion

        #region Methods

        protected override void Refresh()
        {
            // The OKATO lookup runs before the facts are reloaded.
            this.SetRptOkatoById();
            this.RefreshFacts();
        }

        public void RefreshFacts()
        {
            // The old collection instances are emptied, not just dropped, so any binding that
            // still holds them sees them empty.
            if (this.Goods != null)
                this.Goods.Clear();
            if (this.Packs != null)
                this.Packs.Clear();

            // A report with no Id keeps its collections cleared, or null if they were never
            // assigned, and queries nothing.
            if (String.IsNullOrEmpty(this.Id))
                return;

            var mainfacts = TheBusinessLayer.RptGoodsFactLogic.GetRptGoodsFacts(this.Id,
                t => t.Select(f => new RptGoodsFactModel
                {
                    Id = f.Id,
                    RptId = f.RptGoodsId,
                    _OkpdId = f.OkpdId,
                    _TnvdId = f.TnvdId,
                    Descr = f.OkpdId == null ? f.Tnvd.Name : f.Okpd.Name,
                    _PackMaterialId = f.PackMaterialId,
                    _GroupId = f.GroupId,
                    UnitMeasureId = f.UnitMeasureId,
                    ProductType = f.ProductType,
                    GoodsValue = f.GoodsValue,
                    PackValue = f.PackValue,
                    RePackValue = f.RePackValue,
                    TotalValue = f.TotalValue,
                    InclExpValue = f.InclExpValue,
                    Note = f.Note,
                    IsChanged = false
                }));

            // Each fact gets a back-reference to this report.
            foreach(var f in mainfacts)
                f.Rpt = this;

            // Rows whose ProductType is neither 0 nor 1 go into neither collection; a row with
            // ProductType 2, for example, is dropped.
            this.Goods = new ObservableCollection<RptGoodsFactModel>(
                mainfacts.Where(t => t.ProductType == 0));

            this.Packs = new ObservableCollection<RptGoodsFactModel>(
                mainfacts.Where(t => t.ProductType == 1));
        }

        #endregion
    }
}
