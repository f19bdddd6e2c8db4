/*
 * Builds a report model for goods and packaging utilization and loads it together with its related
 * data. GetData maps one stored report, taking organization details from the report's own columns
 * once it is closed and from the linked organization otherwise. It then calls Refresh, which
 * resolves the OKATO, splits the report's facts into Goods and Packs and rebuilds the document
 * list, and finally resets IsChanged. Utilization ratios load lazily on first read of ListUtils,
 * and fact documents load on demand through RefreshFactDocs.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PelveRel.Model.Shared;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.RptWaste {

  public class RptGoodsUtilModel : RptGoodsModelBase, IRptBase {
    #region Properties
    
    public RptGoodsUtilModel() {
    }

    /// <summary>
    /// Passes the organization id and the constant 16 on to the base model.
    /// </summary>
    public RptGoodsUtilModel(string orgId)
      : base(orgId, 16) {
    }

    private ObservableCollection<RptGoodsUtilFactModel> _goods;
    public ObservableCollection<RptGoodsUtilFactModel> Goods {
      get { return _goods; }
      set {
        // Notification fires only when a different collection instance is assigned; clearing or
        // adding items in place relies on the collection's own change events instead.
        if (_goods != value) {
          _goods = value;
          RaisePropertyChanged("Goods");
        }
      }
    }

    private ObservableCollection<RptGoodsUtilFactModel> _packs;
    public ObservableCollection<RptGoodsUtilFactModel> Packs {
      get { return _packs; }
      set {
        if (_packs != value) {
          _packs = value;
          RaisePropertyChanged("Packs");
        }
      }
    }

    private ObservableCollection<M2MDoc> _factDocs;
    [Cancel]
    public ObservableCollection<M2MDoc> FactDocs {
      get { return _factDocs; }
      set {
        if (_factDocs != value) {
          _factDocs = value;
          RaisePropertyChanged("FactDocs");
        }
      }
    }

    private ObservableCollection<UtilModel> _listUtils;
    /// <summary>
    /// Loads the list lazily on first read; while Id is empty RefreshUtils leaves the field null,
    /// so this getter returns null and tries again on every later read.
    /// </summary>
    public ObservableCollection<UtilModel> ListUtils {
      get {
        if (_listUtils == null)
          RefreshUtils();
        return _listUtils;
      }
    }
    /// <summary>
    /// The Id check only gates the load: the query itself fetches every utilization record, each
    /// projected to its Id, Year and Ratio, without using this report's Id.
    /// </summary>
    public void RefreshUtils() {
      if (string.IsNullOrEmpty(Id))
        return;

      _listUtils = new ObservableCollection<UtilModel>(
        TheBusinessLayer.GeneralLogic.GetAllUtil(
        t => t.Select(a => new UtilModel {
          Id = a.Id,
          Year = a.Year,
          Ratio = a.Ratio,
        })));
    }

    private List<DocumentCtrlSharedRowModel> _listDocsFull;
    public List<DocumentCtrlSharedRowModel> ListDocsFull {
      get { return _listDocsFull; }
      set {
        if (_listDocsFull != value) {
          _listDocsFull = value;
          RaisePropertyChanged("ListDocsFull");
        }
      }
    }
    private ObservableCollection<DocumentCtrlSharedRowModel> _listDocs;
    public ObservableCollection<DocumentCtrlSharedRowModel> ListDocs {
      get { return _listDocs; }
      set {
        if (_listDocs != value) {
          _listDocs = value;
          RaisePropertyChanged("ListDocs");
        }
      }
    }
    /// <summary>
    /// Rebuilds ListDocsFull from two queries: the first is scoped to this report's OrganizationId,
    /// and the second passes null in its place and is appended after it.
    /// </summary>
    public void RefreshDocsFull() {
      if (string.IsNullOrEmpty(Id))
        return;

      ListDocsFull = TheBusinessLayer.DocumentCtrlLogic.GetDocumentsByOrg<DocumentCtrlSharedRowModel>(OrganizationId, new List<string> { "20084", "20085", "20191" },
        t => t.Select(a => new DocumentCtrlSharedRowModel {
          Id = a.Id,
          Type = a.IcType,
          Number = a.Number,
          Date = a.Date,
        }));
      ListDocsFull.AddRange(
      TheBusinessLayer.DocumentCtrlLogic.GetDocumentsByOrg<DocumentCtrlSharedRowModel>(null, new List<string> { "20170", "20192" },
        t => t.Select(a => new DocumentCtrlSharedRowModel {
          Id = a.Id,
          Type = a.IcType,
          Number = a.Number,
          Date = a.Date,
        })));

      // Any type code other than the four tested falls through to "Заключение ГЭЭ", which is the
      // label the two codes from the second query can receive besides "Лицензия".
      foreach (var doc in ListDocsFull) {
        doc.TypeName = doc.Type == "20170" ? "Лицензия" :
          doc.Type == "20084" ? "Договор" :
          doc.Type == "20085" ? "Акт приема-передачи" :
          doc.Type == "20191" ? "Акт утилизации" :
            "Заключение ГЭЭ";
        // For a type "20191" document numbered "7" this yields "Акт утилизации № 7 от " followed
        // by its date formatted as dd.MM.yyyy.
        doc.Note = doc.TypeName + " № " + doc.Number + " от " + doc.Date.ToString("dd.MM.yyyy");
      }
    }

    public static RptGoodsUtilModel GetData(string Id) {
      // Each field in the ternaries comes from the report row when RptClose is true and from the
      // linked RPN or Organization otherwise; AddrStr, Official and FioOfficial always come from
      // the report row.
      var rpt = TheBusinessLayer.RptGoodsUtilLogic.GetRptGoodsUtil(Id, t =>
                                                                         new RptGoodsUtilModel {
                                                                           Id = t.Id,
                                                                           OrganizationId = t.OrganizationId,
                                                                           Type = t.Type,
                                                                           _DocYear = t.DocYear,
                                                                           DocPeriod = t.DocPeriod,
                                                                           _RptOkatoId = t.RptOkatoId,
                                                                           EDocId = t.EDocId,
                                                                           RptRegNum = t.RptRegNum,
                                                                           DocDate = t.DocDate,
                                                                           _RpnId = t.RPNId,
                                                                           Rosprir =
                                                                             t.RptClose
                                                                               ? t.Rosprir
                                                                               : t.RPN.FName,
                                                                           FName = t.RptClose ? t.FName : t.Organization.Fname,
                                                                           SName = t.RptClose ? t.SName : t.Organization.Sname,
                                                                           AddrStr = t.AddrStr,
                                                                           Inn = t.RptClose ? t.Inn : t.Organization.Inn,
                                                                           Kpp = t.RptClose ? t.Kpp : t.Organization.Kpp,
                                                                           Ogrn = t.RptClose ? t.Ogrn : t.Organization.Ogrn,
                                                                           Okpo = t.RptClose ? t.Okpo : t.Organization.Okpo,
                                                                           Chief = t.RptClose ? t.Chief : t.Organization.Chief,
                                                                           Phone = t.RptClose ? t.Phone : t.Organization.Phone,
                                                                           Fax = t.RptClose ? t.Fax : t.Organization.Fax,
                                                                           Email = t.RptClose ? t.Email : t.Organization.Email,
                                                                           Official = t.Official,
                                                                           FioOfficial = t.FioOfficial,
                                                                           CreateDate = t.CreateDate,
                                                                           RptClose = t.RptClose,
                                                                         });
      // Refresh has to run after the projection, since its loaders need Id and OrganizationId to
      // be set.
      rpt.Refresh();
      // Reset after Refresh, so whatever the loaders assign does not leave a freshly loaded report
      // marked as changed.
      rpt.IsChanged = false;
      return rpt;
    }
    /// <summary>
    /// SetRptOkatoById runs first, then the facts, then the document list; all three depend on
    /// fields set by GetData.
    /// </summary>
    protected override void Refresh() {
      SetRptOkatoById();

      RefreshFacts();
      RefreshDocsFull();
    }

    /// <summary>
    /// Clears the existing collections before the Id check, so views bound to them are emptied even
    /// when nothing is reloaded.
    /// </summary>
    public void RefreshFacts() {
      if (Goods != null)
        Goods.Clear();

      if (Packs != null)
        Packs.Clear();

      if (string.IsNullOrEmpty(Id))
        return;

      var facts = TheBusinessLayer.RptGoodsUtilFactLogic.GetRptGoodsUtilFacts(Id,
        t => t.Select(f => new RptGoodsUtilFactModel {
          Id = f.Id,
          RptId = f.RptGoodsUtilId,
          _OkpdId = f.OkpdId,
          _TnvdId = f.TnvdId,
          Descr = f.OkpdId == null ? f.Tnvd.Name : f.Okpd.Name,
          ProductType = f.ProductType,
          _PackMaterialId = f.PackMaterialId,
          _GroupId = f.GroupId,
          UnitMeasureId = f.UnitMeasureId,
          GoodsValue = f.GoodsValue,
          UtilId = f.UtilId,
          _UtilGoods = f.UtilGoods,
          _Ratio = f.Util.Ratio,
          _LowerCoeff = f.LowerCoeff,
          _RePackLCValue = f.RePackLCValue,
          RePackValue = f.RePackValue,
          _RePackRatio = f.RePackRatio,
          PackValue = f.PackValue,
          _TotalPackValue = f.TotalPackValue,
          _WasteValue = f.WasteValue,
          _WasteOverValue = f.WasteOverValue,
          _GoodsUtilValue = f.GoodsUtilValue,
          WasteUtilValue = f.WasteUtilValue,
          WasteNNUtilValue = f.WasteNNUtilValue,
          SelfUtil = f.SelfUtil,
          Note = f.Note,
          IsChanged = false,
        })).ToList();

      // Every fact gets a back-reference to this report before being split, so code working on a
      // fact can reach its parent.
      foreach (var f in facts)
        f.Rpt = this;
      // ProductType 0 goes to Goods and 1 to Packs; a fact with any other value ends up in neither
      // collection.
      Goods = new ObservableCollection<RptGoodsUtilFactModel>(facts.Where(t => t.ProductType == 0));
      Packs = new ObservableCollection<RptGoodsUtilFactModel>(facts.Where(t => t.ProductType == 1));
    }

    /// <summary>
    /// Unlike the Id checks elsewhere, only null stops the load here: an empty factId still runs
    /// the query.
    /// </summary>
    public void RefreshFactDocs(string factId) {
      if (FactDocs != null)
        FactDocs.Clear();

      if (factId == null)
        return;
      FactDocs = new ObservableCollection<M2MDoc>(TheBusinessLayer.RptGoodsUtilFactLogic.GetRptGoodsUtilFactDocs(factId, t =>
        t.Select(d => new M2MDoc {
          Id = d.Id,
          IcType = d.IcType,
          IsChanged = false,
        })));
    }
    #endregion
  }
}
