/*
 * Holds the editable fields of one organization object and tracks whether any of them changed
 * since the flag was last cleared. Each property setter ignores equal values and otherwise calls
 * the overridden RaisePropertyChanged. That method looks the property up by reflection and sets
 * IsChanged unless the property has CancelAttribute. The editor's lookup lists are read from
 * shared models. Technologies, watersheds and territories are loaded on first read and then kept;
 * territories use the OrganizationId in effect at that moment. IsValid requires only a name.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using FenbeZa.BusinessLayer.ApplicationFacade;
using DevExpress.XtraEditors.DXErrorProvider;

namespace PelveRel.Model.CObjectEdit
{
    /// <summary>
    /// Общие поля объекта НВОС (производственная территория, выпуск, объект размещения отходов, участок/цех).
    /// Любое изменение свойства без [Cancel] помечает модель измененной.
    /// </summary>
    public class CObjectBaseModel : ModelBase, ICObjectBaseData
    {
        /// <summary>
        /// Новый объект организации данного типа (OBJ_TYPE).
        /// </summary>
        public CObjectBaseModel(string orgId, byte type) : this(type)
        {
            // Runs the type constructor first, so the model already has its Type when
            // OrganizationId is set; both values pass through their setters.
            OrganizationId = orgId;
        }

        public CObjectBaseModel(byte type)
        {
            // This goes through the setter, so for any type other than 0 the new model starts with
            // IsChanged true.
            Type = type;
        }

        /// <summary>
        /// This is an auto-property, so setting it raises no notification, and the override does
        /// not call itself again when it sets the flag.
        /// </summary>
        [Cancel]
        [StopNotify]
        public bool IsChanged { get; set; }

        /// <summary>
        /// Объект - копия другого: при сохранении его табличные части записываются заново.
        /// </summary>
        [Cancel]
        public bool IsCopy { get; set; }

        /// <summary>
        /// Every field below follows one pattern. The setter returns without notifying when the new
        /// value equals the old one; for nullable types, null equals null. Otherwise it stores the
        /// value and raises the property name as a string literal. That literal must match the
        /// property name exactly, because RaisePropertyChanged finds the property by reflection
        /// with it.
        /// </summary>
        private string _Id;
        public string Id { get { return _Id; } set { if (_Id != value) { _Id = value; RaisePropertyChanged("Id"); } } }
        private string _Name;
        public string Name { get { return _Name; } set { if (_Name != value) { _Name = value; RaisePropertyChanged("Name"); } } }
        private string _Location;
        public string Location { get { return _Location; } set { if (_Location != value) { _Location = value; RaisePropertyChanged("Location"); } } }
        /// <summary>
        /// Object type code as in CObjectConst: 1 is a territory, 3 a waste site, 4 a shop; nothing
        /// else in this class reads it.
        /// </summary>
        private byte _Type;
        public byte Type { get { return _Type; } set { if (_Type != value) { _Type = value; RaisePropertyChanged("Type"); } } }
        private byte _Exploitation;
        public byte Exploitation { get { return _Exploitation; } set { if (_Exploitation != value) { _Exploitation = value; RaisePropertyChanged("Exploitation"); } } }
        private bool _UrbanAir;
        public bool UrbanAir { get { return _UrbanAir; } set { if (_UrbanAir != value) { _UrbanAir = value; RaisePropertyChanged("UrbanAir"); } } }
        private bool _ProtectArea;
        public bool ProtectArea { get { return _ProtectArea; } set { if (_ProtectArea != value) { _ProtectArea = value; RaisePropertyChanged("ProtectArea"); } } }
        private bool _MedArea;
        public bool MedArea { get { return _MedArea; } set { if (_MedArea != value) { _MedArea = value; RaisePropertyChanged("MedArea"); } } }
        private bool _NorthArea;
        public bool NorthArea { get { return _NorthArea; } set { if (_NorthArea != value) { _NorthArea = value; RaisePropertyChanged("NorthArea"); } } }
        private bool _BaikalArea;
        public bool BaikalArea { get { return _BaikalArea; } set { if (_BaikalArea != value) { _BaikalArea = value; RaisePropertyChanged("BaikalArea"); } } }
        private bool _EcoDisZone;
        public bool EcoDisZone { get { return _EcoDisZone; } set { if (_EcoDisZone != value) { _EcoDisZone = value; RaisePropertyChanged("EcoDisZone"); } } }
        private decimal? _X;
        public decimal? X { get { return _X; } set { if (_X != value) { _X = value; RaisePropertyChanged("X"); } } }
        private decimal? _Y;
        public decimal? Y { get { return _Y; } set { if (_Y != value) { _Y = value; RaisePropertyChanged("Y"); } } }
        private byte? _FishCat;
        public byte? FishCat { get { return _FishCat; } set { if (_FishCat != value) { _FishCat = value; RaisePropertyChanged("FishCat"); } } }
        private bool? _PopulLoc;
        public bool? PopulLoc { get { return _PopulLoc; } set { if (_PopulLoc != value) { _PopulLoc = value; RaisePropertyChanged("PopulLoc"); } } }
        private bool? _DrinkWTS;
        public bool? DrinkWTS { get { return _DrinkWTS; } set { if (_DrinkWTS != value) { _DrinkWTS = value; RaisePropertyChanged("DrinkWTS"); } } }
        private decimal? _MGFon;
        public decimal? MGFon { get { return _MGFon; } set { if (_MGFon != value) { _MGFon = value; RaisePropertyChanged("MGFon"); } } }
        /// <summary>
        /// ListTerritory reads this value only on its first access, so a later change does not
        /// reload the territory list.
        /// </summary>
        private string _OrganizationId;
        public string OrganizationId { get { return _OrganizationId; } set { if (_OrganizationId != value) { _OrganizationId = value; RaisePropertyChanged("OrganizationId"); } } }
        private string _OkatoId;
        public string OkatoId { get { return _OkatoId; } set { if (_OkatoId != value) { _OkatoId = value; RaisePropertyChanged("OkatoId"); } } }
        private string _WatershedId;
        public string WatershedId { get { return _WatershedId; } set { if (_WatershedId != value) { _WatershedId = value; RaisePropertyChanged("WatershedId"); } } }
        private string _ParentId;
        public string ParentId { get { return _ParentId; } set { if (_ParentId != value) { _ParentId = value; RaisePropertyChanged("ParentId"); } } }
        private byte? _WsIndType;
        public byte? WsIndType { get { return _WsIndType; } set { if (_WsIndType != value) { _WsIndType = value; RaisePropertyChanged("WsIndType"); } } }
        private string _Iski;
        public string Iski { get { return _Iski; } set { if (_Iski != value) { _Iski = value; RaisePropertyChanged("Iski"); } } }
        private DateTime? _ExplDate;
        public DateTime? ExplDate { get { return _ExplDate; } set { if (_ExplDate != value) { _ExplDate = value; RaisePropertyChanged("ExplDate"); } } }
        private string _DocName;
        public string DocName { get { return _DocName; } set { if (_DocName != value) { _DocName = value; RaisePropertyChanged("DocName"); } } }
        private string _DocNum;
        public string DocNum { get { return _DocNum; } set { if (_DocNum != value) { _DocNum = value; RaisePropertyChanged("DocNum"); } } }
        private DateTime? _DocDate;
        public DateTime? DocDate { get { return _DocDate; } set { if (_DocDate != value) { _DocDate = value; RaisePropertyChanged("DocDate"); } } }
        private string _GEENum;
        public string GEENum { get { return _GEENum; } set { if (_GEENum != value) { _GEENum = value; RaisePropertyChanged("GEENum"); } } }
        private DateTime? _GEEDate;
        public DateTime? GEEDate { get { return _GEEDate; } set { if (_GEEDate != value) { _GEEDate = value; RaisePropertyChanged("GEEDate"); } } }
        private string _GEEOrg;
        public string GEEOrg { get { return _GEEOrg; } set { if (_GEEOrg != value) { _GEEOrg = value; RaisePropertyChanged("GEEOrg"); } } }
        private string _GEENameZak;
        public string GEENameZak { get { return _GEENameZak; } set { if (_GEENameZak != value) { _GEENameZak = value; RaisePropertyChanged("GEENameZak"); } } }
        private byte? _AreaType;
        public byte? AreaType { get { return _AreaType; } set { if (_AreaType != value) { _AreaType = value; RaisePropertyChanged("AreaType"); } } }
        private int? _OrdNum;
        public int? OrdNum { get { return _OrdNum; } set { if (_OrdNum != value) { _OrdNum = value; RaisePropertyChanged("OrdNum"); } } }
        private string _Code;
        public string Code { get { return _Code; } set { if (_Code != value) { _Code = value; RaisePropertyChanged("Code"); } } }
        private string _SeaId;
        public string SeaId { get { return _SeaId; } set { if (_SeaId != value) { _SeaId = value; RaisePropertyChanged("SeaId"); } } }
        private byte? _SeaType;
        public byte? SeaType { get { return _SeaType; } set { if (_SeaType != value) { _SeaType = value; RaisePropertyChanged("SeaType"); } } }

        /// <summary>
        /// Null means not yet loaded. RefreshTechUse replaces it with a new collection and raises
        /// no notification, so a view bound to the old instance sees the new one only if it reads
        /// the property again.
        /// </summary>
        private ObservableCollection<TechUseModel> _listTechUse;
        /// <summary>
        /// Технологии (ТОУ) объекта; загружаются при первом чтении.
        /// </summary>
        public ObservableCollection<TechUseModel> ListTechUse
        {
            get
            {
                // If Id is still empty, the first read stores an empty collection. That collection
                // is not reloaded when Id is set later unless RefreshTechUse is called.
                if (_listTechUse == null)
                    RefreshTechUse();
                return _listTechUse;
            }
        }

        /// <summary>
        /// ОКАТО для выбора OkatoId.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Shared.OkatoRowModel> ListOkato
        {
            // The OKATO and sea lists are returned straight from their shared models, and the
            // enumeration lists come from EntypesModel.GetData on every read; this model keeps
            // none of them.
            get { return Shared.OkatoModel.Data; }
        }

        /// <summary>
        /// Признаки эксплуатации (вид перечисления 5) для выбора Exploitation.
        /// </summary>
        public System.Collections.Generic.List<Shared.EntypesRowModel> ListExploitation
        {
            get { return Shared.EntypesModel.GetData(5); }
        }

        /// <summary>
        /// Виды отраслей для отходов V класса (вид перечисления 10) для выбора WsIndType.
        /// </summary>
        public System.Collections.Generic.List<Shared.EntypesRowModel> ListWsIndType
        {
            get { return Shared.EntypesModel.GetData(10); }
        }

        /// <summary>
        /// Типы площадки (вид перечисления 21, как его читает отчет по территории) для выбора AreaType.
        /// </summary>
        public System.Collections.Generic.List<Shared.EntypesRowModel> ListAreaType
        {
            get { return Shared.EntypesModel.GetData(21); }
        }

        /// <summary>
        /// Моря для выбора SeaId.
        /// </summary>
        public ObservableCollection<Shared.RowModelBase> ListSea
        {
            get { return Shared.SeaModel.Data; }
        }

        private System.Collections.Generic.IEnumerable<Shared.WatershedRowModel> _listWatershed;
        /// <summary>
        /// Бассейны для выбора WatershedId; загружаются при первом чтении.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Shared.WatershedRowModel> ListWatershed
        {
            get
            {
                if (_listWatershed == null)
                {
                    // WatershedModel is filled by GetData before its Data is taken; only Data is
                    // kept, not the model itself.
                    var watersheds = new Shared.WatershedModel();
                    watersheds.GetData();
                    _listWatershed = watersheds.Data;
                }
                return _listWatershed;
            }
        }

        private Shared.CObjectShared _listTerritory;
        /// <summary>
        /// Производственные территории организации для выбора территории объекта (ParentId); загружаются при первом чтении.
        /// </summary>
        public Shared.CObjectShared ListTerritory
        {
            get
            {
                if (_listTerritory == null)
                {
                    // Filled with the territories of the OrganizationId in effect at first read
                    // and kept afterwards, so set OrganizationId before the view reads this list.
                    _listTerritory = new Shared.CObjectShared();
                    _listTerritory.GetDataTerritoryByOrg(OrganizationId);
                }
                return _listTerritory;
            }
        }

        public void RefreshTechUse()
        {
            // An empty or null Id gives an empty list without any query. Otherwise the business
            // layer projects each technology of this object to a TechUseModel with Id, Name, Date
            // and BestTech.
            _listTechUse = string.IsNullOrEmpty(Id)
                ? new ObservableCollection<TechUseModel>()
                : new ObservableCollection<TechUseModel>(TheBusinessLayer.CObjectLogic.GetTechUses(Id, t => t.Select(a => new TechUseModel
                {
                    Id = a.Id,
                    Name = a.Name,
                    Date = a.Date,
                    BestTech = a.BestTech
                })));
        }

        /// <summary>
        /// Every property change reaches here by name. The flag is set only while it is still
        /// false, and only when the named property has no CancelAttribute; inherited attributes
        /// count too.
        /// </summary>
        public override void RaisePropertyChanged(string fieldName)
        {
            base.RaisePropertyChanged(fieldName);
            // GetProperty must find a public property with exactly this name, which comes from the
            // string literals in the setters.
            if (!IsChanged && !GetType().GetProperty(fieldName).GetCustomAttributes(typeof(CancelAttribute), true).Any())
                IsChanged = true;
        }

        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            bool result = true;
            // A null property name becomes the empty string before it is matched against the keys
            // given to IsNeedToWriteInfo.
            if (propertyName == null)
                propertyName = string.Empty;
            // Name is the only required field. An empty or null Name makes the result false
            // whether or not info is supplied. The error text is added only when IsNeedToWriteInfo
            // accepts the requested property against the keys "" and "Name".
            if (string.IsNullOrEmpty(Name))
            {
                result = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "Name" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo { ErrorType = ErrorType.Critical, ErrorText = "Наименование - обязательное поле." });
            }
            return result;
        }
    }
}
