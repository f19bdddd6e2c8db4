/*
 * Holds the editable state of one waste-disposal object (created with CObjectType.WasteDump) and
 * raises a property-change notification whenever a property actually changes. GetData builds an
 * instance from the business layer: it maps the stored fields, adds the first coordinate, spreads
 * three integer codes into per-item lookup lists and loads the facts, then clears IsChanged.
 * Related collections (territory, allocations, capacities, pollutants, facts) are fetched lazily:
 * each getter calls its Refresh method on first read. Those loads use Id or OrganizationId, so
 * those values must be set before the first read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PelveRel.Model.Shared;
using PelveRel.Utils;
using FenbeZa.BusinessLayer.ApplicationFacade;
using CaltaVia;
using System.Collections.ObjectModel;

namespace PelveRel.Model.CObjectEdit
{
    /// <summary>
    /// Passes CObjectType.WasteDump to the base constructor in both constructors, so every instance
    /// of this model carries that object type.
    /// </summary>
    public class WasteObjectModel : CObjectBaseModel, IWasteObjectData
    {
        private string _RegNumWSO;
        /// <summary>
        /// Every setter in this class follows the same pattern. It compares with != and notifies
        /// only on a real change, so assigning an equal value raises nothing. For list properties
        /// the comparison is by reference, so refilling the same list instance raises nothing.
        /// </summary>
        public string RegNumWSO { get { return _RegNumWSO; } set { if (_RegNumWSO != value) { _RegNumWSO = value; RaisePropertyChanged("RegNumWSO"); } } }
        private bool _IndZone;
        public bool IndZone { get { return _IndZone; } set { if (_IndZone != value) { _IndZone = value; RaisePropertyChanged("IndZone"); } } }
        private bool _IndSpec;
        public bool IndSpec { get { return _IndSpec; } set { if (_IndSpec != value) { _IndSpec = value; RaisePropertyChanged("IndSpec"); } } }

        /// <summary>
        /// Used by the object initializer in GetData. Init runs before the initializer assigns
        /// fields, so the lookup lists already exist when GetData writes bit values into them. No
        /// defaults are set here, because a loaded record supplies its own values.
        /// </summary>
        public WasteObjectModel() : base(CObjectType.WasteDump)
        {
            Init();
        }

        /// <summary>
        /// Starts a new object for an organization. NasPointDir, OROOrder and LicName get starting
        /// values before Init loads the lookup lists; a loaded record would overwrite all three.
        /// </summary>
        public WasteObjectModel(string orgId) : base(orgId, CObjectType.WasteDump)
        {
            NasPointDir = 1;
            OROOrder = 4;
            LicName = "Лицензия на деятельность по сбору, использованию, обезвреживанию, транспортировке, размещению отходов 1-4 класса опасности";

            Init();
        }

        /// <summary>
        /// Fills the five lookup lists from EntypesModel by fixed codes. The three lists from
        /// GetWasteData must be populated before GetData, because it indexes into them by position.
        /// </summary>
        private void Init()
        {
            ListNasPointDirection = EntypesModel.GetData(12);
            ListRecultInfo = EntypesModel.GetWasteData(13);
            ListOROOrder = EntypesModel.GetData(14);
            ListPrtSysInfo = EntypesModel.GetWasteData(15);
            ListMonitorInfo = EntypesModel.GetWasteData(16);
        }

        /// <summary>
        /// Created and filled on the first read of CobjectTerr, then cached. Later reads return the
        /// same instance without reloading.
        /// </summary>
        private CObjectShared _CobjectTerr;
        public CObjectShared CobjectTerr
        {
            get
            {
                if (_CobjectTerr == null)
                    RefreshCobjectTerr();
                return _CobjectTerr;
            }
        }

        private string _GRORONum;
        public string GRORONum { get { return _GRORONum; } set { if (_GRORONum != value) { _GRORONum = value; RaisePropertyChanged("GRORONum"); } } }
        private int? _GROROOrderNum;
        public int? GROROOrderNum { get { return _GROROOrderNum; } set { if (_GROROOrderNum != value) { _GROROOrderNum = value; RaisePropertyChanged("GROROOrderNum"); } } }
        private string _GRORODocNum;
        public string GRORODocNum { get { return _GRORODocNum; } set { if (_GRORODocNum != value) { _GRORODocNum = value; RaisePropertyChanged("GRORODocNum"); } } }
        private DateTime? _GRORODocDate;
        public DateTime? GRORODocDate { get { return _GRORODocDate; } set { if (_GRORODocDate != value) { _GRORODocDate = value; RaisePropertyChanged("GRORODocDate"); } } }
        private string _UchNumORO;
        public string UchNumORO { get { return _UchNumORO; } set { if (_UchNumORO != value) { _UchNumORO = value; RaisePropertyChanged("UchNumORO"); } } }
        private string _OROName;
        public string OROName { get { return _OROName; } set { if (_OROName != value) { _OROName = value; RaisePropertyChanged("OROName"); } } }
        private DateTime? _InvDate;
        public DateTime? InvDate { get { return _InvDate; } set { if (_InvDate != value) { _InvDate = value; RaisePropertyChanged("InvDate"); } } }
        private string _NasPoint;
        public string NasPoint { get { return _NasPoint; } set { if (_NasPoint != value) { _NasPoint = value; RaisePropertyChanged("NasPoint"); } } }
        private byte? _NasPointDir;
        public byte? NasPointDir { get { return _NasPointDir; } set { if (_NasPointDir != value) { _NasPointDir = value; RaisePropertyChanged("NasPointDir"); } } }
        private decimal? _NasPointDis;
        public decimal? NasPointDis { get { return _NasPointDis; } set { if (_NasPointDis != value) { _NasPointDis = value; RaisePropertyChanged("NasPointDis"); } } }
        private string _VodObj;
        public string VodObj { get { return _VodObj; } set { if (_VodObj != value) { _VodObj = value; RaisePropertyChanged("VodObj"); } } }
        private decimal? _VodObjDis;
        public decimal? VodObjDis { get { return _VodObjDis; } set { if (_VodObjDis != value) { _VodObjDis = value; RaisePropertyChanged("VodObjDis"); } } }
        private byte? _OROOrderValue;
        public byte? OROOrder { get { return _OROOrderValue; } set { if (_OROOrderValue != value) { _OROOrderValue = value; RaisePropertyChanged("OROOrder"); } } }
        private DateTime? _RecDate;
        public DateTime? RecDate { get { return _RecDate; } set { if (_RecDate != value) { _RecDate = value; RaisePropertyChanged("RecDate"); } } }
        private int? _RecType;
        public int? RecType { get { return _RecType; } set { if (_RecType != value) { _RecType = value; RaisePropertyChanged("RecType"); } } }
        private decimal? _OROArea;
        public decimal? OROArea { get { return _OROArea; } set { if (_OROArea != value) { _OROArea = value; RaisePropertyChanged("OROArea"); } } }
        private int? _PrtSys;
        public int? PrtSys { get { return _PrtSys; } set { if (_PrtSys != value) { _PrtSys = value; RaisePropertyChanged("PrtSys"); } } }
        private string _SubjectId;
        public string SubjectId { get { return _SubjectId; } set { if (_SubjectId != value) { _SubjectId = value; RaisePropertyChanged("SubjectId"); } } }
        private string _OROTypeId;
        public string OROTypeId { get { return _OROTypeId; } set { if (_OROTypeId != value) { _OROTypeId = value; RaisePropertyChanged("OROTypeId"); } } }
        private string _ProjName;
        public string ProjName { get { return _ProjName; } set { if (_ProjName != value) { _ProjName = value; RaisePropertyChanged("ProjName"); } } }
        private string _ProjNum;
        public string ProjNum { get { return _ProjNum; } set { if (_ProjNum != value) { _ProjNum = value; RaisePropertyChanged("ProjNum"); } } }
        private DateTime? _ProjDate;
        public DateTime? ProjDate { get { return _ProjDate; } set { if (_ProjDate != value) { _ProjDate = value; RaisePropertyChanged("ProjDate"); } } }
        private decimal? _OROCapSumM;
        public decimal? OROCapSumM { get { return _OROCapSumM; } set { if (_OROCapSumM != value) { _OROCapSumM = value; RaisePropertyChanged("OROCapSumM"); } } }
        private decimal? _OROCapSumT;
        public decimal? OROCapSumT { get { return _OROCapSumT; } set { if (_OROCapSumT != value) { _OROCapSumT = value; RaisePropertyChanged("OROCapSumT"); } } }
        private decimal? _OROAllocSumM;
        public decimal? OROAllocSumM { get { return _OROAllocSumM; } set { if (_OROAllocSumM != value) { _OROAllocSumM = value; RaisePropertyChanged("OROAllocSumM"); } } }
        private decimal? _OROAllocSumT;
        public decimal? OROAllocSumT { get { return _OROAllocSumT; } set { if (_OROAllocSumT != value) { _OROAllocSumT = value; RaisePropertyChanged("OROAllocSumT"); } } }
        private int? _MonitorKnd;
        public int? MonitorKnd { get { return _MonitorKnd; } set { if (_MonitorKnd != value) { _MonitorKnd = value; RaisePropertyChanged("MonitorKnd"); } } }
        private bool _IsNvos;
        public bool IsNvos { get { return _IsNvos; } set { if (_IsNvos != value) { _IsNvos = value; RaisePropertyChanged("IsNvos"); } } }
        private string _LicName;
        public string LicName { get { return _LicName; } set { if (_LicName != value) { _LicName = value; RaisePropertyChanged("LicName"); } } }
        private string _LicNum;
        public string LicNum { get { return _LicNum; } set { if (_LicNum != value) { _LicNum = value; RaisePropertyChanged("LicNum"); } } }
        private DateTime? _LicDate;
        public DateTime? LicDate { get { return _LicDate; } set { if (_LicDate != value) { _LicDate = value; RaisePropertyChanged("LicDate"); } } }
        private string _LICRPNId;
        public string LICRPNId { get { return _LICRPNId; } set { if (_LICRPNId != value) { _LICRPNId = value; RaisePropertyChanged("LICRPNId"); } } }

        /// <summary>
        /// Each list item's Value mirrors one element of the array that AppHelper.GetBits produces
        /// from PrtSys, RecType or MonitorKnd respectively. Only that loading direction appears
        /// here.
        /// </summary>
        private List<EntypesWasteModel> _PrtSysInfo;
        public List<EntypesWasteModel> ListPrtSysInfo { get { return _PrtSysInfo; } set { if (_PrtSysInfo != value) { _PrtSysInfo = value; RaisePropertyChanged("ListPrtSysInfo"); } } }
        private List<EntypesWasteModel> _RecultInfo;
        public List<EntypesWasteModel> ListRecultInfo { get { return _RecultInfo; } set { if (_RecultInfo != value) { _RecultInfo = value; RaisePropertyChanged("ListRecultInfo"); } } }
        private List<EntypesWasteModel> _MonitorInfo;
        public List<EntypesWasteModel> ListMonitorInfo { get { return _MonitorInfo; } set { if (_MonitorInfo != value) { _MonitorInfo = value; RaisePropertyChanged("ListMonitorInfo"); } } }

        private List<EntypesRowModel> _NasPointDirection;
        public List<EntypesRowModel> ListNasPointDirection { get { return _NasPointDirection; } set { if (_NasPointDirection != value) { _NasPointDirection = value; RaisePropertyChanged("ListNasPointDirection"); } } }
        private List<EntypesRowModel> _OROOrder;
        public List<EntypesRowModel> ListOROOrder { get { return _OROOrder; } set { if (_OROOrder != value) { _OROOrder = value; RaisePropertyChanged("ListOROOrder"); } } }

        /// <summary>
        /// Returns the shared SubjectCodesShared.Data on every read; no copy is kept in this model.
        /// </summary>
        public List<RowModelBase> ListSubjectCodes
        {
            get { return SubjectCodesShared.Data; }
        }
        public List<RowModelBase> ListOROTypes
        {
            get { return OROTypeShared.Data; }
        }
        /// <summary>
        /// Территориальные органы Росприроднадзора для выбора органа, выдавшего лицензию (LICRPNId).
        /// </summary>
        public List<RPNAgencyRowModel> ListRPNAgency { get { return RPNAgencyModel.Data; } }

        public List<UnitMeasureRowModel> ListUnitMeasures
        {
            get { return UnitMeasureModel.Data; }
           
        }

        /// <summary>
        /// Private auto-properties serve as backing stores for the lazy getters below. Null means
        /// the data has not been loaded yet.
        /// </summary>
        private OROAllocationShared _OROAllocations { get; set; }
        /// <summary>
        /// On the first read this loads the allocations of this object by Id. If Id is still empty
        /// at that moment, the load is done with the empty value and the result is cached anyway.
        /// </summary>
        public OROAllocationShared OROAllocations
        {
            get
            {
                if (_OROAllocations == null)
                    RefreshOROAllocations();
                return _OROAllocations;
            }
        }

        private OROCapacityShared _OROCapacities { get; set; }
        public OROCapacityShared OROCapacities
        {
            get
            {
                if (_OROCapacities == null)
                    RefreshOROCapacities();
                return _OROCapacities;
            }
        }

        /// <summary>
        /// Filled by RefreshOrgWastePollutions, which is loaded per object Id.
        /// ListOrgWastePollutant is a separate instance of the same type that is loaded per
        /// organization instead.
        /// </summary>
        private OrgWastePollutantShared _OrgWastePollutions { get; set; }
        public OrgWastePollutantShared OrgWastePollutions
        {
            get
            {
                if (_OrgWastePollutions == null)
                    RefreshOrgWastePollutions();
                return _OrgWastePollutions;
            }
        }

        /// <summary>
        /// The null check lets the method reuse an existing container. In practice it only runs
        /// from the getter when the field is null, so the territory list is loaded once per model.
        /// </summary>
        private void RefreshCobjectTerr()
        {
            if (_CobjectTerr == null)
                _CobjectTerr = new CObjectShared();
            // Loads by OrganizationId rather than by this object's Id, so the territory data
            // depends on the organization and not on the waste object itself.
            _CobjectTerr.GetDataTerritoryByOrg(OrganizationId, false);
        }

        private void RefreshOROAllocations()
        {
            if (_OROAllocations == null)
                _OROAllocations = new OROAllocationShared();
            _OROAllocations.GetDataByCobjectId(Id);
        }

        private void RefreshOROCapacities()
        {
            if (_OROCapacities == null)
                _OROCapacities = new OROCapacityShared();
            _OROCapacities.GetDataByCobjectId(Id);
        }

        /// <summary>
        /// Public, unlike the other Refresh methods, so callers can reload the pollutant list for
        /// the current Id. The existing instance is reused, so anything bound to OrgWastePollutions
        /// keeps the same object.
        /// </summary>
        public void RefreshOrgWastePollutions()
        {
            if (_OrgWastePollutions == null)
                _OrgWastePollutions = new OrgWastePollutantShared();
            _OrgWastePollutions.GetDataWasteOrgPollutantByCobjectId(Id);
        }

        private OrgWastePollutantShared _ListOrgWastePollutant;
        public OrgWastePollutantShared ListOrgWastePollutant
        {
            get
            {
                if (_ListOrgWastePollutant == null)
                    RefreshOrgWastePollutant();
                return _ListOrgWastePollutant;
            }
        }
        /// <summary>
        /// Loads by OrganizationId through GetDataInEmiss with a second argument of 0. This gives
        /// an organization-level list, distinct from the per-object OrgWastePollutions.
        /// </summary>
        private void RefreshOrgWastePollutant()
        {
            if (_ListOrgWastePollutant == null)
                _ListOrgWastePollutant = new OrgWastePollutantShared();
            _ListOrgWastePollutant.GetDataInEmiss(OrganizationId, 0);
        }

        /// <summary>
        /// Builds a fully loaded model for the given Id. First the business layer projects the
        /// stored record into a new instance, then coordinates, bit lists and facts are added.
        /// IsChanged is cleared last, so the change tracking ignores all of these loading
        /// assignments.
        /// </summary>
        public static WasteObjectModel GetData(string Id)
        {
            // The projection maps the record's SubjId into SubjectId. Every other field keeps the
            // same name on both sides.
            WasteObjectModel Data = TheBusinessLayer.WasteObjectLogic.GetWasteObject<WasteObjectModel>(Id,
                o => new WasteObjectModel
                {
                    Id = o.Id,
                    OrganizationId = o.OrganizationId,
                    Type = o.Type,
                    Name = o.Name,
                    OkatoId = o.OkatoId,
                    Location = o.Location,
                    Exploitation = o.Exploitation,
                    RegNumWSO = o.RegNumWSO,
                    OROOrder = o.OROOrder,
                    IndSpec = o.IndSpec,
                    IndZone = o.IndZone,
                    ProtectArea = o.ProtectArea,
                    MedArea = o.MedArea,
                    NorthArea = o.NorthArea,
                    BaikalArea = o.BaikalArea,
                    EcoDisZone = o.EcoDisZone,
                    ParentId = o.ParentId,
                    SeaId = o.SeaId,
                    SeaType = o.SeaType,
                    GRORODocDate = o.GRORODocDate,
                    GRORODocNum = o.GRORODocNum,
                    GRORONum = o.GRORONum,
                    GROROOrderNum = o.GROROOrderNum,
                    UchNumORO = o.UchNumORO,
                    InvDate = o.InvDate,
                    OROName = o.OROName,
                    ExplDate = o.ExplDate,
                    SubjectId = o.SubjId,
                    NasPoint = o.NasPoint,
                    NasPointDir = o.NasPointDir,
                    NasPointDis = o.NasPointDis,
                    VodObj = o.VodObj,
                    VodObjDis = o.VodObjDis,
                    OROTypeId = o.OROTypeId,
                    DocName = o.DocName,
                    DocDate = o.DocDate,
                    DocNum = o.DocNum,
                    ProjName = o.ProjName,
                    ProjDate = o.ProjDate,
                    ProjNum = o.ProjNum,
                    GEEDate = o.GEEDate,
                    GEENameZak = o.GEENameZak,
                    GEENum = o.GEENum,
                    GEEOrg = o.GEEOrg,
                    RecDate = o.RecDate,
                    RecType = o.RecType,
                    OROArea = o.OROArea,
                    OROCapSumM = o.OROCapSumM,
                    OROCapSumT = o.OROCapSumT,
                    OROAllocSumM = o.OROAllocSumM,
                    OROAllocSumT = o.OROAllocSumT,
                    PrtSys = o.PrtSys,
                    MonitorKnd = o.MonitorKnd,
                    IsNvos = o.IsNvos,
                    LicDate = o.LicDate,
                    LicNum = o.LicNum,
                    LICRPNId = o.LICRPNId,
                    LicName = o.LicName
                });
            // Only the first coordinate returned is used. When none exist, X and Y keep whatever
            // the instance already holds.
            var coord = TheBusinessLayer.CObjectLogic.GetCoords<CoordModel>(Data.Id, o => o.Select(a => new CoordModel { X = a.X, Y = a.Y })).FirstOrDefault();
            if (coord != null)
            {
                Data.X = coord.X;
                Data.Y = coord.Y;
            }

            // A null PrtSys is treated as 0. Element i of the returned array is written to
            // ListPrtSysInfo item i. For example, an array [1, 0, 1] sets the Value of the first
            // three items to 1, 0 and 1 and leaves any later items unchanged.
            int[] QPrtSys = AppHelper.GetBits(Data.PrtSys ?? 0);
            for (int i = 0; i < QPrtSys.Count(); i++)
                Data.ListPrtSysInfo[i].Value = QPrtSys[i];

            // The same index-by-index spreading, applied to RecType and ListRecultInfo, with null
            // read as 0.
            int[] QRecult = AppHelper.GetBits(Data.RecType ?? 0);
            for (int i = 0; i < QRecult.Count(); i++)
                Data.ListRecultInfo[i].Value = QRecult[i];

            // The same spreading for MonitorKnd into ListMonitorInfo, with null read as 0.
            int[] QMonitor = AppHelper.GetBits(Data.MonitorKnd ?? 0);
            for (int i = 0; i < QMonitor.Count(); i++)
                Data.ListMonitorInfo[i].Value = QMonitor[i];

            // Loads the facts eagerly while Id is set. This runs before IsChanged is reset, so it
            // does not count as an edit.
            Data.RefreshFacts();
            // Must stay after all the loading assignments above; otherwise the freshly loaded
            // object would appear modified.
            Data.IsChanged = false;
            return Data;
        }

        /// <summary>
        /// Null until the first read or until GetData runs. The getter then fills it through
        /// RefreshFacts.
        /// </summary>
        private ObservableCollection<ORegFactModel> _Facts;
        public ObservableCollection<ORegFactModel> Facts
        {
            get
            {
                if (_Facts == null)
                    RefreshFacts();
                return _Facts;
            }
        }
        /// <summary>
        /// Each call assigns a new collection. Code holding the previous instance keeps the old
        /// items, and no change notification is raised for Facts.
        /// </summary>
        private void RefreshFacts()
        {
            // An unsaved object with a null or empty Id gets an empty collection without querying
            // the business layer. Otherwise each stored fact is projected, with OrgPollutantId
            // going to OrgPolId and Razm going to p1.
            if (String.IsNullOrEmpty(Id))
                _Facts = new ObservableCollection<ORegFactModel>();
            else
                _Facts = new ObservableCollection<ORegFactModel>(TheBusinessLayer.WasteObjectLogic.GetWasteFacts<ORegFactModel>(Id, t => t.Select(a=> new ORegFactModel { Id= a.Id, OrgPolId = a.OrgPollutantId, p1=a.Razm})));
        }

    }
}
