/*
 * Holds editable models for several kinds of rows and for a water object, each a ModelBase
 * descendant whose setters call RaisePropertyChanged only when the new value differs from the
 * stored one. Each model's IsValid checks one required field. When that field is missing it
 * returns false, and it adds a critical message to the given ErrorInfo if ErrorInfoBuilder finds
 * the requested propertyName relevant. WaterObjectModel.GetData builds a model from the business
 * layer, copies the first coordinate pair, loads the fact rows and then sets IsChanged to false.
 * Facts and ListOrgAquaPollutant are filled lazily on first read.
 */
using System;
using System.Linq;
using FenbeZa.BusinessLayer;
using System.Collections.ObjectModel;

using DXErrorProvider = DevExpress.XtraEditors.DXErrorProvider;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;
using PelveRel.Model.Shared;
using DevExpress.XtraEditors.DXErrorProvider;

namespace PelveRel.Model.CObjectEdit
{
    /// <summary>
    /// Row model with Id, PolKind, Name, Power, UnitMeasureId, Type, FactEffic and Year; Name is
    /// the only field that IsValid requires.
    /// </summary>
    public class DispMeansModel : ModelBase
    {
        public string Id
        {
            get { return _id; }
            set
            {
                // The inequality test keeps repeated assignment of the same value from raising a
                // notification; for strings it compares contents, so assigning an equal but
                // separate string instance is silent too.
                if (_id != value)
                {
                    _id = value;
                    RaisePropertyChanged("Id");
                }
            }
        }

        /// <summary>
        /// PolKind is a non-nullable byte, so a new instance starts at 0 and assigning 0 raises no
        /// notification.
        /// </summary>
        public byte PolKind
        {
            get { return _polKind; }
            set
            {
                if (_polKind != value)
                {
                    _polKind = value;
                    RaisePropertyChanged("PolKind");
                }
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// For a nullable decimal, != treats two nulls as equal but null and 0 as different, so
        /// changing null to 0 does raise PropertyChanged.
        /// </summary>
        public decimal? Power
        {
            get { return _power; }
            set
            {
                if (_power != value)
                {
                    _power = value;
                    RaisePropertyChanged("Power");
                }
            }
        }

        public string UnitMeasureId
        {
            get { return _unitMeasureId; }
            set
            {
                if (_unitMeasureId != value)
                {
                    _unitMeasureId = value;
                    RaisePropertyChanged("UnitMeasureId");
                }
            }
        }

        public string Type
        {
            get { return _type; }
            set
            {
                if (_type != value)
                {
                    _type = value;
                    RaisePropertyChanged("Type");
                }
            }
        }

        public decimal? FactEffic
        {
            get { return _FactEffic; }
            set
            {
                if (_FactEffic != value)
                {
                    _FactEffic = value;
                    RaisePropertyChanged("FactEffic");
                }
            }
        }

        public short? Year
        {
            get { return _year; }
            set
            {
                if (_year != value)
                {
                    _year = value;
                    RaisePropertyChanged("Year");
                }
            }
        }
        #region Поля и методы отладки

        /// <summary>
        /// DebuggerBrowsableState.Never hides this backing field in the debugger's variable
        /// windows, so only the property appears there.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _id;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private byte _polKind;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _name;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private decimal? _power;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _unitMeasureId;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _type;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private decimal? _FactEffic;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private short? _year;
        #endregion

        /// <summary>
        /// IsValid computes its result whether or not info is supplied; info and propertyName only
        /// decide whether an ErrorInfo entry is written, and the returned bool is the same either
        /// way.
        /// </summary>
        public override bool IsValid(DXErrorProvider.ErrorInfo info = null, string propertyName = null)
        {
            bool blnResult = true;
            // A null propertyName becomes string.Empty before it reaches
            // ErrorInfoBuilder.IsNeedToWriteInfo, which compares it with the key list passed
            // alongside it.
            if (propertyName == null)
                propertyName = string.Empty;
            // IsNullOrEmpty rejects both null and "", but a name made only of spaces passes this
            // check.
            if (string.IsNullOrEmpty(Name))
            {
                blnResult = false;
                // The key list { string.Empty, "Name" } is what IsNeedToWriteInfo matches against
                // propertyName when it decides whether this message is added.
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "Name" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new DXErrorProvider.ErrorInfo()
                    {
                        ErrorType = DXErrorProvider.ErrorType.Critical,
                        ErrorText = "Наименование - обязательное поле."
                    });
            }
            return blnResult;
        }
    }

    /// <summary>
    /// Fact row with Id, OrgPolId, p1 and p2; WaterObjectModel.RefreshFacts builds these rows and
    /// fills only Id, OrgPolId and p1, so p2 stays null for rows loaded there.
    /// </summary>
    public class ORegFactModel : ModelBase
    {
        public string Id
        {
            get { return _id; }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    RaisePropertyChanged("Id");
                }
            }
        }

        public string OrgPolId
        {
            get { return _orgPolId; }
            set
            {
                if (_orgPolId != value)
                {
                    _orgPolId = value;
                    RaisePropertyChanged("OrgPolId");
                }
            }
        }

        public decimal? p1
        {
            get { return _p1; }
            set
            {
                if (_p1 != value)
                {
                    _p1 = value;
                    RaisePropertyChanged("p1");
                }
            }
        }
        public decimal? p2
        {
            get { return _p2; }
            set
            {
                if (_p2 != value)
                {
                    _p2 = value;
                    RaisePropertyChanged("p2");
                }
            }
        }
        #region Поля и методы отладки
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _id;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _orgPolId;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private decimal? _p1;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private decimal? _p2;
        #endregion

        public override bool IsValid(DXErrorProvider.ErrorInfo info = null, string propertyName = null)
        {
            bool blnResult = true;
            if (propertyName == null)
                propertyName = string.Empty;
            // Only null fails here, so an empty-string OrgPolId passes, unlike the IsNullOrEmpty
            // checks in the other models.
            if (OrgPolId == null)
            {
                blnResult = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "OrgPolId" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new DXErrorProvider.ErrorInfo()
                    {
                        ErrorType = DXErrorProvider.ErrorType.Critical,
                        ErrorText = "Наименование отхода - обязательное поле."
                    });
            }
            return blnResult;
        }

        /// <summary>
        /// The override only calls the base implementation, so notifications from this class behave
        /// the same as in ModelBase.
        /// </summary>
        public override void RaisePropertyChanged(string fieldName)
        {
            base.RaisePropertyChanged(fieldName);
        }
    }

    /// <summary>
    /// Row model for a program or plan with two dates, a cost and a byte code; IsValid checks only
    /// ProgName, so the dates, CapitalCost and ActDirect may each be null or hold any value.
    /// </summary>
    public class ReduceActionModel : ModelBase
    {
        public string Id
        {
            get { return _id; }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    RaisePropertyChanged("Id");
                }
            }
        }

        public string ProgName
        {
            get { return _progName; }
            set
            {
                if (_progName != value)
                {
                    _progName = value;
                    RaisePropertyChanged("ProgName");
                }
            }
        }

        /// <summary>
        /// PlanDateBegin and PlanDateEnd are set independently, and IsValid does not compare them
        /// with each other.
        /// </summary>
        public DateTime? PlanDateBegin
        {
            get { return _planDateBegin; }
            set
            {
                if (_planDateBegin != value)
                {
                    _planDateBegin = value;
                    RaisePropertyChanged("PlanDateBegin");
                }
            }
        }

        public DateTime? PlanDateEnd
        {
            get { return _planDateEnd; }
            set
            {
                if (_planDateEnd != value)
                {
                    _planDateEnd = value;
                    RaisePropertyChanged("PlanDateEnd");
                }
            }
        }

        public decimal? CapitalCost
        {
            get { return _capitalCost; }
            set
            {
                if (_capitalCost != value)
                {
                    _capitalCost = value;
                    RaisePropertyChanged("CapitalCost");
                }
            }
        }

        /// <summary>
        /// ActDirect is a nullable byte, so null is distinct from 0 and switching between them
        /// raises PropertyChanged.
        /// </summary>
        public byte? ActDirect
        {
            get { return _actDirect; }
            set
            {
                if (_actDirect != value)
                {
                    _actDirect = value;
                    RaisePropertyChanged("ActDirect");
                }
            }
        }
        #region Поля и методы отладки
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _id;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _progName;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private DateTime? _planDateBegin;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private DateTime? _planDateEnd;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private decimal? _capitalCost;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private byte? _actDirect;
        #endregion

        public override bool IsValid(DXErrorProvider.ErrorInfo info = null, string propertyName = null)
        {
            bool blnResult = true;
            if (propertyName == null)
                propertyName = string.Empty;
            // A ProgName of null or "" makes the model invalid; any other string, including
            // whitespace, passes.
            if (string.IsNullOrEmpty(ProgName))
            {
                blnResult = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "ProgName" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new DXErrorProvider.ErrorInfo()
                    {
                        ErrorType = DXErrorProvider.ErrorType.Critical,
                        ErrorText = "Наименование программы/плана мероприятий - обязательное поле."
                    });
            }
            return blnResult;
        }
    }

    /// <summary>
    /// Row model whose Date is stored as a plain string, so no parsing or format check happens when
    /// it is set.
    /// </summary>
    public class TechUseModel : ModelBase
    {
        public string Id
        {
            get { return _id; }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    RaisePropertyChanged("Id");
                }
            }
        }
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }
        public string Date
        {
            get { return _date; }
            set
            {
                if (_date != value)
                {
                    _date = value;
                    RaisePropertyChanged("Date");
                }
            }
        }

        public string BestTech
        {
            get { return _bestTech; }
            set
            {
                if (_bestTech != value)
                {
                    _bestTech = value;
                    RaisePropertyChanged("BestTech");
                }
            }
        }
        #region Поля и методы отладки
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _id;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _name;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _date;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _bestTech;
        #endregion

        /// <summary>
        /// Same pattern as DispMeansModel.IsValid: false only when Name is null or empty, with the
        /// message written only when info and propertyName allow it.
        /// </summary>
        public override bool IsValid(DXErrorProvider.ErrorInfo info = null, string propertyName = null)
        {
            bool blnResult = true;
            if (propertyName == null)
                propertyName = string.Empty;
            if (string.IsNullOrEmpty(Name))
            {
                blnResult = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "Name" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new DXErrorProvider.ErrorInfo()
                    {
                        ErrorType = DXErrorProvider.ErrorType.Critical,
                        ErrorText = "Наименование - обязательное поле."
                    });
            }
            return blnResult;
        }
    }

    /// <summary>
    /// Extends CObjectBaseModel with two identifiers and two nullable decimals, plus lazily loaded
    /// fact rows and pollutant data; the common object fields (Id, OrganizationId, X, Y, IsChanged
    /// and others) come from the base class.
    /// </summary>
    public class WaterObjectModel : CObjectBaseModel, IWaterObjectData
    {
        /// <summary>
        /// Both constructors pass the constant 2 to the base class, one with an organization id and
        /// one without; GetData uses the parameterless one inside its projection.
        /// </summary>
        public WaterObjectModel(string orgId) : base(orgId, 2) { }
        public WaterObjectModel() : base(2) { }

        public string WaterPurposeId
        {
            get { return _waterPurposeId; }
            set
            {
                if (_waterPurposeId != value)
                {
                    _waterPurposeId = value;
                    RaisePropertyChanged("WaterPurposeId");
                }
            }
        }

        public string WaterSpeciesId
        {
            get { return _waterSpeciesId; }
            set
            {
                if (_waterSpeciesId != value)
                {
                    _waterSpeciesId = value;
                    RaisePropertyChanged("WaterSpeciesId");
                }
            }
        }

        /// <summary>
        /// LimG and SVLimG are nullable, so a loaded object may leave either one unset.
        /// </summary>
        public decimal? LimG
        {
            get { return _limG; }
            set
            {
                if (_limG != value)
                {
                    _limG = value;
                    RaisePropertyChanged("LimG");
                }
            }
        }

        public decimal? SVLimG
        {
            get { return _svLimG; }
            set
            {
                if (_svLimG != value)
                {
                    _svLimG = value;
                    RaisePropertyChanged("SVLimG");
                }
            }
        }
        #region Поля и методы отладки
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _waterPurposeId;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _waterSpeciesId;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private decimal? _limG;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private decimal? _svLimG;
        #endregion

        /// <summary>
        /// Создание модели существующего объекта
        /// </summary>
        /// <param name="objId">Id объекта</param>
        /// <returns>Модель объекта</returns>
        public static WaterObjectModel GetData(string objId)
        {
            // GetWaterObject receives a projection that copies each listed source field into a new
            // WaterObjectModel; every assignment goes through a setter and raises PropertyChanged,
            // which is why IsChanged is reset at the end.
            WaterObjectModel obj = TheBusinessLayer.WaterObjectLogic.GetWaterObject(objId,
                o => new WaterObjectModel()
                {
                    Id = o.Id,
                    OrganizationId = o.OrganizationId,
                    Type = o.Type,
                    Name = o.Name,
                    OkatoId = o.OkatoId,
                    Location = o.Location,
                    Exploitation = o.Exploitation,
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
                    ParentId = o.ParentId,
                    SeaId = o.SeaId,
                    SeaType = o.SeaType,
                    DocName = o.DocName,
                    DocNum = o.DocNum,
                    DocDate = o.DocDate,
                    OrdNum = o.OrdNum,
                    // для водных объектов
                    WaterPurposeId = o.WaterPurposeId,
                    WaterSpeciesId = o.WaterSpeciesId,
                    LimG = o.LimG,
                    SVLimG = o.SVLimG
                });
            // Coordinates are projected into CoordModel instances and only the first one is kept
            // through FirstOrDefault; any further coordinate rows for the same Id are ignored
            // here.
            CoordModel coord = TheBusinessLayer.CObjectLogic.GetCoords<CoordModel>(id: obj.Id,
                            projectionMethod: ent =>
                                ent.Select(a => new CoordModel()
                                {
                                    X = a.X,
                                    Y = a.Y,
                                })).FirstOrDefault();
            // When no coordinate row exists, coord is null and X and Y keep whatever values the
            // constructor gave them.
            if (coord != null)
            {
                obj.X = coord.X;
                obj.Y = coord.Y;
            }
            // Facts are loaded eagerly here so the returned model already holds the rows for
            // obj.Id and the lazy getter will not need to query.
            obj.RefreshFacts();
            // Cleared last, after all setters, coordinates and facts have run, so a freshly loaded
            // model reports no pending changes.
            obj.IsChanged = false;
            return obj;
        }

        /// <summary>
        /// Назначения воды
        /// </summary>
        public ObservableCollection<RowModelBase> ListWaterPurpose
        {
            get
            {
                // Each read returns whatever WaterPurposeModel.Data holds at that moment; this
                // model keeps no reference of its own.
                return WaterPurposeModel.Data;
            }
        }

        /// <summary>
        /// Виды водопользования
        /// </summary>
        public ObservableCollection<RowModelBase> ListWaterSpecies
        {
            get
            {
                // Same as ListWaterPurpose but backed by WaterSpeciesModel.Data.
                return WaterSpeciesModel.Data;
            }
        }

        #region Для объекта "Качество воды в водном объекте" - факты создание таблицы после заполнения в базе
        /// <summary>
        /// Stays null until Facts is first read or GetData calls RefreshFacts.
        /// </summary>
        private ObservableCollection<ORegFactModel> _Facts;
        public ObservableCollection<ORegFactModel> Facts
        {
            // The first read triggers loading; later reads return the same instance until
            // RefreshFacts runs again.
            get { if (_Facts == null) RefreshFacts(); return _Facts; }
        }
        /// <summary>
        /// RefreshFacts assigns a new collection each time it runs and raises no PropertyChanged
        /// for Facts, so a binding that already holds the old collection keeps seeing the old rows.
        /// </summary>
        private void RefreshFacts()
        {
            // With a null or empty Id, as for an object not yet stored, no query runs and Facts is
            // an empty collection; otherwise each fact maps Id to Id, OrgPollutantId to OrgPolId
            // and SBG to p1.
            _Facts = string.IsNullOrEmpty(Id) ? new ObservableCollection<ORegFactModel>() :
                new ObservableCollection<ORegFactModel>(
                    TheBusinessLayer.WaterObjectLogic.GetWaterFacts(Id, t => t.Select(a => new ORegFactModel()
                    {
                        Id = a.Id,
                        OrgPolId = a.OrgPollutantId,
                        p1 = a.SBG
                    })));
        }
        #endregion

        #region Для объекта "Качество воды в водном объекте" - выбор показателя из уже заполненного в объекте загрязняющего вещества
        /// <summary>
        /// Created on first access and then reused, so later refreshes reload the same
        /// OrgAquaPollutantShared instance instead of replacing it.
        /// </summary>
        private OrgAquaPollutantShared _ListOrgAquaPollutant;
        public OrgAquaPollutantShared ListOrgAquaPollutant
        {
            // The getter calls RefreshOrgAquaPollutant only while the field is null, so the data
            // is loaded once per model unless the refresh is called again.
            get { if (_ListOrgAquaPollutant == null) RefreshOrgAquaPollutant(); return _ListOrgAquaPollutant; }
        }
        private void RefreshOrgAquaPollutant()
        {
            // The instance is created only once; calling this method again keeps the existing
            // object and reloads it.
            if (_ListOrgAquaPollutant == null)
                _ListOrgAquaPollutant = new OrgAquaPollutantShared();
            // Data is requested by OrganizationId, not by this object's Id, so the result depends
            // on the organization being set before the first read of ListOrgAquaPollutant.
            _ListOrgAquaPollutant.GetDataInEmiss(OrganizationId);
        }
        #endregion
    }
}
