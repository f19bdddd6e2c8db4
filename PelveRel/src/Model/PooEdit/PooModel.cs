/*
 * Edit model for one emission source of an organization, together with its fuel use and emissions.
 * GetData fills the scalar properties from PooLogic.GetPoo, then drops the cached child lists and
 * announces them. ListFuels, ListEmisses and ListOrgAeroPollutant then reload for the new source
 * the next time they are read. The lookup lists ListOkato, ListOkved and ListFuel return shared
 * data, and ListGasClean queries the business layer. ClearFields empties the fields that do not
 * apply to the current Type, keeping either the mobile or the stationary group.
 */
using System.Collections.ObjectModel;
using System.Linq;
using FenbeZa.BusinessLayer.ApplicationFacade;
using PelveRel.ViewModel;

namespace PelveRel.Model.PooEdit
{
	/// <summary>
	/// Модель для редактирования ПОО (источника выбросов) с его топливом и выбросами
	/// </summary>
	public class PooModel : PooModelBase, IPooData, ISave
	{
        private byte _Type;
        /// <summary>
        /// Тип источника (6 - передвижной)
        /// </summary>
        public byte Type { get { return _Type; } set { if (_Type != value) { _Type = value; RaisePropertyChanged("Type"); } } }
        private string _OkatoId;
        public string OkatoId { get { return _OkatoId; } set { if (_OkatoId != value) { _OkatoId = value; RaisePropertyChanged("OkatoId"); } } }
        private string _OkvedId;
        public string OkvedId { get { return _OkvedId; } set { if (_OkvedId != value) { _OkvedId = value; RaisePropertyChanged("OkvedId"); } } }
        private string _GasCleanId;
        public string GasCleanId { get { return _GasCleanId; } set { if (_GasCleanId != value) { _GasCleanId = value; RaisePropertyChanged("GasCleanId"); } } }
        private decimal? _Lat;
        public decimal? Lat { get { return _Lat; } set { if (_Lat != value) { _Lat = value; RaisePropertyChanged("Lat"); } } }
        private decimal? _Lon;
        public decimal? Lon { get { return _Lon; } set { if (_Lon != value) { _Lon = value; RaisePropertyChanged("Lon"); } } }
        private string _AddrIndex;
        public string AddrIndex { get { return _AddrIndex; } set { if (_AddrIndex != value) { _AddrIndex = value; RaisePropertyChanged("AddrIndex"); } } }
        private string _Address;
        public string Address { get { return _Address; } set { if (_Address != value) { _Address = value; RaisePropertyChanged("Address"); } } }
        private string _AddrStreet;
        public string AddrStreet { get { return _AddrStreet; } set { if (_AddrStreet != value) { _AddrStreet = value; RaisePropertyChanged("AddrStreet"); } } }
        /// <summary>
        /// Num through CleanEfficiency, together with GasCleanId, describe a stationary source,
        /// while MovType, MovNum and EcoClass describe a mobile one. ClearFields empties whichever
        /// group does not fit Type.
        /// </summary>
        private short? _Num;
        public short? Num { get { return _Num; } set { if (_Num != value) { _Num = value; RaisePropertyChanged("Num"); } } }
        private decimal? _Height;
        public decimal? Height { get { return _Height; } set { if (_Height != value) { _Height = value; RaisePropertyChanged("Height"); } } }
        private decimal? _Square;
        public decimal? Square { get { return _Square; } set { if (_Square != value) { _Square = value; RaisePropertyChanged("Square"); } } }
        private decimal? _Diameter;
        public decimal? Diameter { get { return _Diameter; } set { if (_Diameter != value) { _Diameter = value; RaisePropertyChanged("Diameter"); } } }
        private string _Area;
        public string Area { get { return _Area; } set { if (_Area != value) { _Area = value; RaisePropertyChanged("Area"); } } }
        private decimal? _Speed;
        public decimal? Speed { get { return _Speed; } set { if (_Speed != value) { _Speed = value; RaisePropertyChanged("Speed"); } } }
        private decimal? _VolumeWaste;
        public decimal? VolumeWaste { get { return _VolumeWaste; } set { if (_VolumeWaste != value) { _VolumeWaste = value; RaisePropertyChanged("VolumeWaste"); } } }
        private decimal? _GasTemp;
        public decimal? GasTemp { get { return _GasTemp; } set { if (_GasTemp != value) { _GasTemp = value; RaisePropertyChanged("GasTemp"); } } }
        private string _CleanName;
        public string CleanName { get { return _CleanName; } set { if (_CleanName != value) { _CleanName = value; RaisePropertyChanged("CleanName"); } } }
        private decimal? _CleanPower;
        public decimal? CleanPower { get { return _CleanPower; } set { if (_CleanPower != value) { _CleanPower = value; RaisePropertyChanged("CleanPower"); } } }
        private decimal? _CleanEfficiency;
        public decimal? CleanEfficiency { get { return _CleanEfficiency; } set { if (_CleanEfficiency != value) { _CleanEfficiency = value; RaisePropertyChanged("CleanEfficiency"); } } }
        private string _Repair;
        public string Repair { get { return _Repair; } set { if (_Repair != value) { _Repair = value; RaisePropertyChanged("Repair"); } } }
        private string _Count;
        public string Count { get { return _Count; } set { if (_Count != value) { _Count = value; RaisePropertyChanged("Count"); } } }
        private byte? _MovType;
        public byte? MovType { get { return _MovType; } set { if (_MovType != value) { _MovType = value; RaisePropertyChanged("MovType"); } } }
        private string _MovNum;
        public string MovNum { get { return _MovNum; } set { if (_MovNum != value) { _MovNum = value; RaisePropertyChanged("MovNum"); } } }
        private byte? _EcoClass;
        public byte? EcoClass { get { return _EcoClass; } set { if (_EcoClass != value) { _EcoClass = value; RaisePropertyChanged("EcoClass"); } } }
        private decimal? _CO2Emiss;
        public decimal? CO2Emiss { get { return _CO2Emiss; } set { if (_CO2Emiss != value) { _CO2Emiss = value; RaisePropertyChanged("CO2Emiss"); } } }

        /// <summary>
        /// Справочники для выбора ОКАТО, ОКВЭД, газоочистки и топлива.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Shared.OkatoRowModel> ListOkato { get { return Shared.OkatoModel.Data; } }
        /// <summary>
        /// ListOkato above and ListOkved return OkatoModel.Data and OkvedModel.Data as they are, so
        /// every PooModel shares those collections. ListFuel below returns FuelModel.Data in the
        /// same way.
        /// </summary>
        public ObservableCollection<Shared.OkvedRowModel> ListOkved { get { return Shared.OkvedModel.Data; } }
        public System.Collections.Generic.IEnumerable<Shared.RowModelBase> ListGasClean
        {
            // This list is not cached: every read calls GeneralLogic.GetGasClean again and maps
            // each row to Id, Code (taken from Type) and Name (taken from Descr).
            get { return TheBusinessLayer.GeneralLogic.GetGasClean(t => t.Select(a => new Shared.RowModelBase { Id = a.Id, Code = a.Type, Name = a.Descr })); }
        }
        public System.Collections.Generic.IEnumerable<Shared.RowModelBase> ListFuel { get { return FuelModel.Data; } }

        private Shared.OrgAeroPollutantShared _listOrgAeroPollutant;
        /// <summary>
        /// ЗВ атмосферного воздуха организации для выбора в выбросах ПОО; загружаются при первом чтении.
        /// </summary>
        public Shared.OrgAeroPollutantShared ListOrgAeroPollutant
        {
            get
            {
                // The list is loaded for OrgId as it stands at the first read, so it has to be
                // reset, as GetData does, when the source changes.
                if (_listOrgAeroPollutant == null)
                {
                    _listOrgAeroPollutant = new Shared.OrgAeroPollutantShared();
                    _listOrgAeroPollutant.GetDataInEmiss(OrgId);
                }
                return _listOrgAeroPollutant;
            }
        }

        private ObservableCollection<PooFuelModel> _listFuels;
        /// <summary>
        /// Расход топлива ПОО; загружается при первом чтении.
        /// </summary>
        public ObservableCollection<PooFuelModel> ListFuels
        {
            get
            {
                // A source without an Id gets an empty list and no query. Otherwise its fuel rows
                // are loaded once, and the same collection is kept until GetData resets it.
                if (_listFuels == null)
                    _listFuels = string.IsNullOrEmpty(Id) ? new ObservableCollection<PooFuelModel>() :
                        new ObservableCollection<PooFuelModel>(TheBusinessLayer.PooLogic.GetFuels(Id, t => t.Select(a => new PooFuelModel
                        {
                            Id = a.Id,
                            PooId = a.PooId,
                            FuelId = a.FuelId,
                            Value = a.Value
                        })));
                return _listFuels;
            }
        }

        private ObservableCollection<PooEmissModel> _listEmisses;
        /// <summary>
        /// Выбросы ПОО; загружаются при первом чтении.
        /// </summary>
        public ObservableCollection<PooEmissModel> ListEmisses
        {
            get
            {
                // The same rule as for ListFuels applies. The business field OrgPollutantId is
                // copied into OrgPolId, the key the emission rows use.
                if (_listEmisses == null)
                    _listEmisses = string.IsNullOrEmpty(Id) ? new ObservableCollection<PooEmissModel>() :
                        new ObservableCollection<PooEmissModel>(TheBusinessLayer.PooLogic.GetEmisses(Id, t => t.Select(a => new PooEmissModel
                        {
                            Id = a.Id,
                            PooId = a.PooId,
                            OrgPolId = a.OrgPollutantId,
                            Value = a.Value,
                            Power = a.Power
                        })));
                return _listEmisses;
            }
        }

        /// <summary>
        /// Получить данные ПОО; списки топлива и выбросов перечитываются при следующем обращении.
        /// </summary>
        public void GetData(string Id)
        {
            // The parameter has the same name as the property, hence this.Id on the next line.
            // Further down, the source's PngValue goes into Value.
            var a = TheBusinessLayer.PooLogic.GetPoo(Id, p => p);
            this.Id = a.Id;
            OrgId = a.OrganizationId;
            CObjectId = a.CObjectId;
            Type = a.Type;
            Process = a.Process;
            Note = a.Note;
            Value = a.PngValue;
            OkatoId = a.OkatoId;
            OkvedId = a.OkvedId;
            GasCleanId = a.GasCleanId;
            Lat = a.Lat;
            Lon = a.Lon;
            AddrIndex = a.AddrIndex;
            Address = a.Address;
            AddrStreet = a.AddrStreet;
            Num = a.Num;
            Height = a.Height;
            Square = a.Square;
            Diameter = a.Diameter;
            Area = a.Area;
            Speed = a.Speed;
            VolumeWaste = a.VolumeWaste;
            GasTemp = a.GasTemp;
            CleanName = a.CleanName;
            CleanPower = a.CleanPower;
            CleanEfficiency = a.CleanEfficiency;
            Repair = a.Repair;
            Count = a.Count;
            MovType = a.MovType;
            MovNum = a.MovNum;
            EcoClass = a.EcoClass;
            CO2Emiss = a.CO2Emiss;
            // The caches are set to null before the notifications, so bound views that re-read
            // these properties load lists for the new Id instead of the previous source's rows.
            _listFuels = null;
            _listEmisses = null;
            _listOrgAeroPollutant = null;
            RaisePropertyChanged("ListFuels");
            RaisePropertyChanged("ListEmisses");
            RaisePropertyChanged("ListOrgAeroPollutant");
            // This runs after OrgId and CObjectId have been set from the loaded source.
            RefreshCObjects();
            // This is cleared last, after every setter above has run, so the freshly loaded source
            // starts out unchanged.
            IsChanged = false;
        }

        /// <summary>
        /// Очищает поля, не относящиеся к типу источника: у передвижного (6) - параметры стационарного
        /// источника и газоочистки, у стационарного - данные передвижного.
        /// </summary>
        public void ClearFields()
        {
            // Type 6 clears the stationary group and the gas-cleaning link, and any other Type
            // clears the mobile group. Lat, Lon, the address fields and CO2Emiss are kept in both
            // cases. A setter raises PropertyChanged only where the value was not already null.
            if (Type == 6)
            {
                Num = null;
                Height = null;
                Square = null;
                Diameter = null;
                Area = null;
                Speed = null;
                VolumeWaste = null;
                GasTemp = null;
                GasCleanId = null;
                CleanName = null;
                CleanPower = null;
                CleanEfficiency = null;
            }
            else
            {
                MovType = null;
                MovNum = null;
                EcoClass = null;
            }
        }
	}
}
