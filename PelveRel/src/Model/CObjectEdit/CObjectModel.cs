/*
 * Holds the editable state of one object record: scalar fields with change notification, two
 * linked properties for the object code and the not-registered flag, and child lists that load on
 * demand. GetData builds an instance from the business layer through a projection that assigns
 * fields directly, and both constructors load the lookup lists for the category and
 * monitoring-level pickers. Each child list stays null until its getter first runs, which calls
 * the matching Refresh method. Most Refresh methods give an object with no Id an empty list
 * without querying. The dispersal-means and measuring lists each come from one fetch split by
 * PolKind.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PelveRel.Model.OrganizationEdit;
using PelveRel.Model.Shared;
using FenbeZa.BusinessLayer.ApplicationFacade;
using CaltaVia;
using System.Diagnostics;

namespace PelveRel.Model.CObjectEdit
{
    /// <summary>
    /// Adds to the base record model the declaration category, monitoring level, object code and
    /// the lists edited for a single object.
    /// </summary>
    public class CObjectModel : CObjectBaseModel, ICObjectData
    {
        /// <summary>
        /// The backing fields are hidden from debugger views so that only the public properties
        /// show there.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte? _DeclCategory;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte? _EnvMonLevel;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _ProgIECtrl;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _UseWaterRec;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _EnvMonitor;

        /// <summary>
        /// The full OKVED catalogue, cached on first read, as opposed to the rows attached to this
        /// object in the next field.
        /// </summary>
        ObservableCollection<OkvedRowModel> _listOkvedFull;
        ObservableCollection<OkvedRowModel> _listOkved;

        /// <summary>
        /// Each list field below is null until its getter first runs and means "not loaded yet", so
        /// the getter checks for null before calling the loader.
        /// </summary>
        ObservableCollection<CoordModel> _listCoord;

        ObservableCollection<OkpdRowModel> _listOkpd;

        ObservableCollection<ProductionValueModel> _listProductionValue;

        /// <summary>
        /// The whole criteria catalogue, kept apart from the criteria rows stored for this object
        /// in the next field.
        /// </summary>
        ObservableCollection<ClassifCriteriaRowModel> _listClassifCriteriaFull;
        ObservableCollection<ClassifCriteriaRowModel> _listClassifCriteria;

        ObservableCollection<ReduceActionModel> _listReduceAction;
        ObservableCollection<EntypesRowModel> _listActDirect;

        /// <summary>
        /// The three dispersal-means lists are always filled together by RefreshDispMeans, one per
        /// PolKind value 1, 2 and 3.
        /// </summary>
        ObservableCollection<DispMeansModel> _listDispMeansEmiss;
        ObservableCollection<DispMeansModel> _listDispMeansWater;
        ObservableCollection<DispMeansModel> _listDispMeansWaste;

        /// <summary>
        /// Filled together by RefreshMeasuring, for PolKind values 1 and 2.
        /// </summary>
        ObservableCollection<DispMeansModel> _listMeasuringEmiss;
        ObservableCollection<DispMeansModel> _listMeasuringWater;

        public byte? DeclCategory
        {
            get
            {
                return _DeclCategory;
            }
            set
            {
                // The notification fires only when the value really changes, so setting the same
                // value again does not redraw bindings. The setters below follow the same rule.
                if (_DeclCategory != value)
                {
                    _DeclCategory = value;
                    RaisePropertyChanged("DeclCategory");
                }
            }
        }
        public byte? EnvMonLevel
        {
            get
            {
                return _EnvMonLevel;
            }
            set
            {
                if (_EnvMonLevel != value)
                {
                    _EnvMonLevel = value;
                    RaisePropertyChanged("EnvMonLevel");
                }
            }
        }
        public string ProgIECtrl
        {
            get
            {
                return _ProgIECtrl;
            }
            set
            {
                if (_ProgIECtrl != value)
                {
                    _ProgIECtrl = value;
                    RaisePropertyChanged("ProgIECtrl");
                }
            }
        }
        public string UseWaterRec
        {
            get
            {
                return _UseWaterRec;
            }
            set
            {
                if (_UseWaterRec != value)
                {
                    _UseWaterRec = value;
                    RaisePropertyChanged("UseWaterRec");
                }
            }
        }
        public string EnvMonitor
        {
            get
            {
                return _EnvMonitor;
            }
            set
            {
                if (_EnvMonitor != value)
                {
                    _EnvMonitor = value;
                    RaisePropertyChanged("EnvMonitor");
                }
            }
        }

        /// <summary>
        /// Exposes the base Code for editing and keeps it consistent with NotRegObj: a non-empty
        /// code means the object is registered.
        /// </summary>
        public string ObjCode
        {
            get
            {
                return this.Code;
            }
            set
            {
                if (this.ObjCode != value)
                {
                    if (value == this.Code)
                        return;
                    // An empty string is stored as null, so a cleared text box and a missing code
                    // look the same in Code.
                    this.Code = value == "" ? null : value;
                    // Entering a real code clears the not-registered flag. Example: NotRegObj is
                    // true and the user types "A1", so Code becomes "A1", NotRegObj becomes false
                    // and both properties notify. Clearing the code leaves NotRegObj as it was.
                    if (this.Code != null)
                    {
                        _NotRegObj = false;
                        RaisePropertyChanged("NotRegObj");
                    }
                    RaisePropertyChanged("ObjCode");
                }
            }
        }
        /// <summary>
        /// Private so that GetData can load the stored flag without going through the NotRegObj
        /// setter, which would clear Code as a side effect.
        /// </summary>
        private bool? _NotRegObj { get; set; }
        /// <summary>
        /// The other half of the ObjCode pairing: marking the object as not registered removes its
        /// code.
        /// </summary>
        public bool? NotRegObj
        {
            get
            {
                return _NotRegObj;
            }
            set
            {
                if (NotRegObj != value)
                {
                    if (value == _NotRegObj)
                        return;
                    this._NotRegObj = value;
                    // Only true clears Code; setting false or null leaves any existing code in
                    // place and raises only NotRegObj.
                    if (value == true)
                    {
                        this.Code = null;
                        RaisePropertyChanged("ObjCode");
                    }
                    RaisePropertyChanged("NotRegObj");
                }
            }
        }

        /// <summary>
        /// Picker source for DeclCategory, filled by Init when the model is created.
        /// </summary>
        public List<EntypesRowModel> DeclCategoryList
        {
            get
            {
                return _DeclCategoryList;
            }
            set
            {
                if (_DeclCategoryList != value)
                {
                    _DeclCategoryList = value;
                    RaisePropertyChanged("DeclCategoryList");
                }
            }
        }
        public List<EntypesRowModel> EnvMonLevelList
        {
            get
            {
                return _EnvMonLevelList;
            }
            set
            {
                if (_EnvMonLevelList != value)
                {
                    _EnvMonLevelList = value;
                    RaisePropertyChanged("EnvMonLevelList");
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        List<EntypesRowModel> _DeclCategoryList;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        List<EntypesRowModel> _EnvMonLevelList;

        /// <summary>
        /// Used for a new object under the given organization; AreaType starts at 5 before the
        /// lookup lists are loaded.
        /// </summary>
        public CObjectModel(string orgId)
            : base(orgId, 1)
        {
            this.AreaType = 5;
            Init();
        }

        /// <summary>
        /// Used by GetData's projection, so every fetched instance also runs Init and loads its
        /// lookup lists.
        /// </summary>
        public CObjectModel()
            : base(1)
        {
            Init();
        }

        /// <summary>
        /// Loads the lookup lists for the two pickers. The category list keeps only entries of kind
        /// 23 with a code below 5, so an entry with code 5 or more is not offered even if it
        /// exists.
        /// </summary>
        private void Init()
        {
            this.DeclCategoryList = EntypesModel.DataAll.Where(t => t.Kind == 23 && t.Code < 5).ToList();
            this.EnvMonLevelList = EntypesModel.GetData(26);
        }

        #region SQL

        /// <summary>
        /// Reads one object by Id and maps the business-layer record onto a new model. Code and
        /// _NotRegObj are assigned directly rather than through ObjCode and NotRegObj, so the
        /// stored pair is loaded as is and neither setter clears the other. IsChanged is assigned
        /// last in the initializer, so it overrides whatever the preceding property assignments
        /// left in it and the fresh model starts unchanged.
        /// </summary>
        public static CObjectModel GetData(string objId)
        {
            CObjectModel model = TheBusinessLayer.CObjectLogic.GetCObject<CObjectModel>(objId,
                o => new CObjectModel()
                {
                    Id = o.Id,
                    OrganizationId = o.OrganizationId,
                    Type = o.Type,

                    Name = o.Name,
                    OkatoId = o.OkatoId,
                    Location = o.Location,
                    Exploitation = o.Exploitation,
                    UrbanAir = o.UrbanAir,
                    ProtectArea = o.ProtectArea,
                    MedArea = o.MedArea,
                    NorthArea = o.NorthArea,
                    BaikalArea = o.BaikalArea,
                    EcoDisZone = o.EcoDisZone,

                    WatershedId = o.WatershedId,
                    PopulLoc = o.PopulLoc,
                    DrinkWTS = o.DrinkWTS,
                    FishCat = o.FishCat,
                    MGFon = o.MGFon,
                    WsIndType = o.WsIndType,
                    Iski = o.Iski,
                    ExplDate = o.ExplDate,
                    GEENum = o.GEENum,
                    GEEDate = o.GEEDate,
                    GEEOrg = o.GEEOrg,
                    GEENameZak = o.GEENameZak,
                    AreaType = o.AreaType,

                    DeclCategory = o.DeclCategory,
                    EnvMonLevel = o.EnvMonLevel,
                    OrdNum = o.OrdNum,
                    ProgIECtrl = o.ProgIECtrl,

                    Code = o.Code,

                    _NotRegObj = o.NotRegObj,

                    UseWaterRec = o.UseWaterRec,
                    EnvMonitor = o.EnvMonitor,

                    SeaId = o.SeaId,
                    SeaType = o.SeaType,

                    IsChanged = false
                });
            return model;
        }

        /// <summary>
        /// Cached reference to the shared OKVED catalogue, taken from OkvedModel.Data on first
        /// read.
        /// </summary>
        public ObservableCollection<OkvedRowModel> ListOkvedFull
        {
            get
            {
                if (_listOkvedFull == null)
                    _listOkvedFull = OkvedModel.Data;
                return _listOkvedFull;
            }
        }

        /// <summary>
        /// Rows attached to this object; the first read triggers RefreshOkved.
        /// </summary>
        [Cancel]
        public ObservableCollection<OkvedRowModel> ListOkved
        {
            get
            {
                if (_listOkved == null)
                    RefreshOkved();
                return _listOkved;
            }
        }

        /// <summary>
        /// Reloads the object's OKVED rows and replaces the list instead of editing it in place,
        /// then raises ListOkved so bindings pick up the new collection. The row Name comes from
        /// the source Note field.
        /// </summary>
        public void RefreshOkved()
        {
            // A new object without an Id has nothing stored yet, so it gets an empty list and no
            // query runs.
            if (string.IsNullOrEmpty(this.Id))
            {
                _listOkved = new ObservableCollection<OkvedRowModel>();
            }
            else
            {
                _listOkved = new ObservableCollection<OkvedRowModel>(TheBusinessLayer.CObjectLogic.GetOkveds<OkvedRowModel>(this.Id,
                    b => b.Select(a => new OkvedRowModel()
                    {
                        Id = a.Id,
                        Code = a.Code,
                        Name = a.Note
                    })));
            }
            RaisePropertyChanged("ListOkved");
        }

        public ObservableCollection<CoordModel> ListCoord
        {
            get
            {
                if (this._listCoord == null) 
                    RefreshCoord();
                return _listCoord;
            }
        }

        /// <summary>
        /// Reloads the coordinate points with their type and order. It raises no change
        /// notification, so a binding that already holds ListCoord keeps the old collection until
        /// it reads the property again.
        /// </summary>
        public void RefreshCoord()
        {
            if (string.IsNullOrEmpty(this.Id))
            {
                this._listCoord = new ObservableCollection<CoordModel>();
            }
            else
            {
                this._listCoord = new ObservableCollection<CoordModel>(TheBusinessLayer.CObjectLogic.GetCoords<CoordModel>(this.Id,
                    b => b.Select(a => new CoordModel
                    {
                        Id = a.Id,
                        Type = a.Type,
                        X = a.X,
                        Y = a.Y,
                        Order = a.Order
                    })));
            }
        }

        public ObservableCollection<ProductionValueModel> ListProductionValue
        {
            get
            {
                if (_listProductionValue == null)
                    RefreshProductionValue();
                return _listProductionValue;
            }
        }

        /// <summary>
        /// Loads production values for this object by its Id, with 2 as the second argument of the
        /// business-layer call. CObjectId becomes OId on the row. Like RefreshCoord it replaces the
        /// list without a change notification.
        /// </summary>
        public void RefreshProductionValue()
        {
            if (string.IsNullOrEmpty(this.Id))
                _listProductionValue = new ObservableCollection<ProductionValueModel>();
            else
                _listProductionValue = new ObservableCollection<ProductionValueModel>(TheBusinessLayer.OrganizationLogic.GetProductionValue<ProductionValueModel>(this.Id, 2,
                    t => t.Select(
                    a => new ProductionValueModel()
                    {
                        Id = a.Id,
                        Value = a.Value,
                        ProjValue = a.ProjValue,
                        OId = a.CObjectId,
                        OkpdId = a.OkpdId,
                        UnitMeasureId = a.UnitMeasureId,
                        ProjUMId = a.ProjUMId
                    })));
        }

        /// <summary>
        /// Cached reference to the OKPD catalogue used as a lookup for production values.
        /// </summary>
        public ObservableCollection<OkpdRowModel> ListOkpd
        {
            get
            {
                if (_listOkpd == null)
                    _listOkpd = OkpdModel.Data;
                return _listOkpd;
            }
        }

        /// <summary>
        /// Private auto-property holding the unit-of-measure cache, filled from
        /// UnitMeasureModel.Data on first read of ListUnitMeasures.
        /// </summary>
        List<UnitMeasureRowModel> _listUnitMeasures { get; set; }
        public List<UnitMeasureRowModel> ListUnitMeasures
        {
            get
            {
                if (_listUnitMeasures == null)
                    _listUnitMeasures = UnitMeasureModel.Data;
                return _listUnitMeasures;
            }
        }

        /// <summary>
        /// Cached reference to the full classification-criteria catalogue.
        /// </summary>
        public ObservableCollection<ClassifCriteriaRowModel> ListClassifCriteriaFull
        {
            get
            {
                if (_listClassifCriteriaFull == null)
                    _listClassifCriteriaFull = ClassifCriteriaModel.Data;
                return _listClassifCriteriaFull;
            }
        }

        [Cancel]
        public ObservableCollection<ClassifCriteriaRowModel> ListClassifCriteria
        {
            get
            {
                if (_listClassifCriteria == null)
                    RefreshClassifCriteria();
                return _listClassifCriteria;
            }
        }

        /// <summary>
        /// Reloads the criteria rows of this object, or an empty list when it has no Id, and raises
        /// ListClassifCriteria so bindings switch to the new collection.
        /// </summary>
        public void RefreshClassifCriteria()
        {
            if (string.IsNullOrEmpty(this.Id))
            {
                _listClassifCriteria = new ObservableCollection<ClassifCriteriaRowModel>();
            }
            else
            {
                _listClassifCriteria = new ObservableCollection<ClassifCriteriaRowModel>(TheBusinessLayer.CObjectLogic.GetClassifCriteries<ClassifCriteriaRowModel>(this.Id,
                    b => b.Select(a => new ClassifCriteriaRowModel()
                    {
                        Id = a.Id,
                        Category = a.Category,
                        Descr = a.Descr,
                    })));
            }
            RaisePropertyChanged("ListClassifCriteria");
        }

        public ObservableCollection<ReduceActionModel> ListReduceAction
        {
            get
            {
                if (_listReduceAction == null)
                    RefreshReduceAction();
                return _listReduceAction;
            }
        }

        /// <summary>
        /// Loads the reduction actions with their cost, direction and planned dates, or an empty
        /// list for an object with no Id; no change notification is raised.
        /// </summary>
        public void RefreshReduceAction()
        {
            if (string.IsNullOrEmpty(this.Id))
                _listReduceAction = new ObservableCollection<ReduceActionModel>();
            else
                _listReduceAction = new ObservableCollection<ReduceActionModel>(TheBusinessLayer.CObjectLogic.GetReduceActions<ReduceActionModel>(this.Id,
                    t => t.Select(
                    a => new ReduceActionModel()
                    {
                        Id = a.Id,
                        ProgName = a.ProgName,
                        CapitalCost = a.CapitalCost,
                        ActDirect = a.ActDirect,
                        PlanDateBegin = a.PlanDateBegin,
                        PlanDateEnd = a.PlanDateEnd
                    })));
        }

        public ObservableCollection<EntypesRowModel> ListActDirect
        {
            get
            {
                if (_listActDirect == null)
                    RefreshActDirect();
                return _listActDirect;
            }
        }

        /// <summary>
        /// The list is the shared entry list of kind 25 and not data of this object; it is built
        /// only once the object has an Id.
        /// </summary>
        public void RefreshActDirect()
        {
            if (string.IsNullOrEmpty(this.Id))
                return;

            _listActDirect = new ObservableCollection<EntypesRowModel>(EntypesModel.GetData(25));
        }
        /// <summary>
        /// Reading any of the three dispersal-means lists runs RefreshDispMeans, which fills all
        /// three, so the other two getters then find their fields set and do not query again.
        /// </summary>
        public ObservableCollection<DispMeansModel> ListDispMeansEmiss
        {
            get
            {
                if (this._listDispMeansEmiss == null)
                    RefreshDispMeans();
                return this._listDispMeansEmiss;
            }
        }
        public ObservableCollection<DispMeansModel> ListDispMeansWater
        {
            get
            {
                if (this._listDispMeansWater == null)
                    RefreshDispMeans();
                return this._listDispMeansWater;
            }
        }
        public ObservableCollection<DispMeansModel> ListDispMeansWaste
        {
            get
            {
                if (this._listDispMeansWaste == null)
                    RefreshDispMeans();
                return this._listDispMeansWaste;
            }
        }
        /// <summary>
        /// Fetches every dispersal-means row of the object in one call and splits it by PolKind.
        /// Example: rows with PolKind 1, 1, 3 and 4 give two emission rows, no water rows, one
        /// waste row, and the row with 4 appears in no list.
        /// </summary>
        public void RefreshDispMeans()
        {
            if (string.IsNullOrEmpty(this.Id))
            {
                this._listDispMeansEmiss = new ObservableCollection<DispMeansModel>();
                this._listDispMeansWater = new ObservableCollection<DispMeansModel>();
                this._listDispMeansWaste = new ObservableCollection<DispMeansModel>();
            }
            else
            {
                var data = TheBusinessLayer.CObjectLogic.GetDispMeanses<DispMeansModel>(this.Id,
                    t => t.Select(
                    a => new DispMeansModel()
                    {
                        Id = a.Id,
                        PolKind = a.PolKind,
                        Name = a.Name,
                        Power = a.Power,
                        UnitMeasureId = a.UnitMeasureId,
                        Type = a.Type,
                        FactEffic = a.FactEffic
                    }));
                this._listDispMeansEmiss = new ObservableCollection<DispMeansModel>(data.Where(t => t.PolKind == 1));
                this._listDispMeansWater = new ObservableCollection<DispMeansModel>(data.Where(t => t.PolKind == 2));
                this._listDispMeansWaste = new ObservableCollection<DispMeansModel>(data.Where(t => t.PolKind == 3));
            }
        }
        /// <summary>
        /// Reading either measuring list runs RefreshMeasuring, which fills both.
        /// </summary>
        public ObservableCollection<DispMeansModel> ListMeasuringEmiss
        {
            get
            {
                if (this._listMeasuringEmiss == null)
                    RefreshMeasuring();
                return this._listMeasuringEmiss;
            }
        }
        public ObservableCollection<DispMeansModel> ListMeasuringWater
        {
            get
            {
                if (this._listMeasuringWater == null)
                    RefreshMeasuring();
                return this._listMeasuringWater;
            }
        }
        /// <summary>
        /// Fetches the measuring rows in one call and splits them by PolKind 1 and 2 into the
        /// emission and water lists. The rows reuse DispMeansModel but fill Year instead of Power,
        /// UnitMeasureId and FactEffic. Rows with any other PolKind land in neither list.
        /// </summary>
        public void RefreshMeasuring()
        {
            if (string.IsNullOrEmpty(this.Id))
            {
                this._listMeasuringEmiss = new ObservableCollection<DispMeansModel>();
                this._listMeasuringWater = new ObservableCollection<DispMeansModel>();
            }
            else
            {
                var data = TheBusinessLayer.CObjectLogic.GetMeasurings<DispMeansModel>(this.Id,
                    t => t.Select(
                    a => new DispMeansModel()
                    {
                        Id = a.Id,
                        PolKind = a.PolKind,
                        Name = a.Name,
                        Type = a.Type,
                        Year = a.Year
                    }));
                this._listMeasuringEmiss = new ObservableCollection<DispMeansModel>(data.Where(t => t.PolKind == 1));
                this._listMeasuringWater = new ObservableCollection<DispMeansModel>(data.Where(t => t.PolKind == 2));
            }
        }
        #endregion
    }
}
