/*
 * Edits one organization record: its card fields are notifying properties, GetData either loads a
 * stored record by Id or resets to a blank one, and the child lists (OKVED codes, pollutants,
 * wastes, specific emissions, production values, fuel sulfur, waste objects) are loaded through
 * TheBusinessLayer, either lazily on first read or all together by Refresh. Every setter goes
 * through the overridden RaisePropertyChanged, which flips IsChanged to true for any property
 * without [Cancel]. The control path is GetData, then CreateNew or ChangeExisting, each of which
 * assigns the fields, calls Refresh so the child lists follow the new Id, and only then sets
 * IsChanged to its final value. IsValid gathers required-field and INN/OGRN messages into one
 * ErrorInfo through ErrorInfoBuilder. Derived values such as IsAttachEnabled and waste class names
 * are recomputed when their inputs change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PelveRel.ViewModel;
using PelveRel.Utils;
using System.Windows.Controls;
using System.Diagnostics;
using PelveRel.Model.Shared;
using DalsaZo;
using FenbeZa.BusinessLayer.ApplicationFacade;
using DevExpress.XtraEditors.DXErrorProvider;
using System.IO;
using System.Xml.Serialization;
using System.Windows;
using DevExpress.XtraEditors;
using System.ComponentModel;
using System.Reflection;

namespace PelveRel.Model.OrganizationEdit
{
    /// <summary>
    /// Also serves as a data carrier: GetData builds a second, short-lived OrganizationModel from
    /// the business-layer projection and copies it into this one, so anything added to the
    /// constructor also runs on every load of a stored record.
    /// </summary>
    public class OrganizationModel : ModelBase, IOrganizationData, ISave
    {
        /// <summary>
        /// Null for a record that has not been stored. RefreshOkved and RefreshWastePollutant also
        /// treat an empty string as unsaved and skip their query, RefreshOrganizationFull tests
        /// only for null, and the remaining loaders pass the value to the business layer as it is.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string id;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string fname;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string sname;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool findivid;
        /// <summary>
        /// Read through the Inn property by ValidateInn, whereas IsValid reads the name and
        /// legal-address backing fields directly; the two give the same result because every getter
        /// here returns its field unchanged.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string inn;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string ogrn;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? regDate;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string kpp;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string addjIndex;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string addrJur;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string addjStreet;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string addfIndex;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string addrFact;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string addfStreet;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string phone;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string email;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string fax;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string chief;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string chiefPost;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string phoneChief;
        /// <summary>
        /// Cleared together with acsubDoc by both ChangeFindivid and ChangeSepDivision, so both
        /// document fields are lost whenever either flag moves in its clearing direction and the
        /// matching method is called.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string chsubDoc;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string acntg;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string phoneAcntg;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string acsubDoc;
        /// <summary>
        /// Only the transition to false has a side effect, and only when the caller runs
        /// ChangeSepDivision after the setter.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool sepDivision;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string currAcc;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string bank;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string bic;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string korrAcc;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string okpo;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string okatoPhisId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string okatoJurId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte? wsIndType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string egrulipNum;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? egrulipDate;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string iski;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string okopfId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string unionId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? entryDate;
        /// <summary>
        /// Worked out from the file system rather than loaded: ChangeExisting sets it from
        /// File.Exists on the built zip path, and CreateNew sets it to false.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isAttachSet;
        /// <summary>
        /// For a loaded record this is CommonHelper.AttachPath followed by the Id and ".zip", so
        /// for Id "42" the name ends in "42.zip". CreateNew sets it to null.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string attachFileName;
        /// <summary>
        /// Nullable, but CreateNew sets it to 0 rather than null, so a new record starts with scale
        /// 0.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte? orgScale;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string parentOrganizationId;
        /// <summary>
        /// Created on first use and afterwards refilled in place by RefreshAeroPollutant, never
        /// replaced, so a binding that holds this object keeps seeing the current data.
        /// </summary>
        private OrgAeroPollutantShared _listAeroPollution;
        /// <summary>
        /// Handled the same way as the air list, by RefreshAquaPollutant.
        /// </summary>
        private OrgAquaPollutantShared _listAquaPollution;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<EntypesRowModel> listOrgScaleFull;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<EntypesRowModel> listWasteClassFull;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<EntypesRowModel> listWsIndTypeFull;
        /// <summary>
        /// Rows carry both the current and the 2002 waste classifier Id, code and name, as mapped
        /// in RefreshWastePollutant.
        /// </summary>
        private ObservableCollection<OrgWastePollutantModel> _listWaste;
        private ObservableCollection<SpecificEmissModel> _listSpecificEmiss;
        private ObservableCollection<ProductionValueModel> _listProductionValue;
        private ObservableCollection<FuelSulfurModel> _listFuelSulfur;
        private ObservableCollection<RptObjWasteModel> _listUtilWaste;
        /// <summary>
        /// Stays null until RefreshObjWasteOrgPol loads relations for a type 1 object; while it is
        /// null, that method skips its clearing step.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ObservableCollection<M2MRelModelBase> listUtilWasteOrgPol;
        private ObservableCollection<RptObjWasteModel> _listCollectWaste;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ObservableCollection<M2MRelModelBase> listCollectWasteOrgPol;
        /// <summary>
        /// Has no lazy loader: ListOrganizationFull returns null until Refresh has run
        /// RefreshOrganizationFull, and Refresh is reached only through GetData.
        /// </summary>
        private List<OrganizationRowModel> _listOrganizationFull;
        /// <summary>
        /// Created once and refilled by its own GetData on each RefreshOrganizationFull; the
        /// filtered list is built from its Data.
        /// </summary>
        private OrganizationShared _listOrganization;
        private ObservableCollection<OkvedRowModel> _listOkvedFull;
        private ObservableCollection<OkvedRowModel> _listOkved;
        private ObservableCollection<OkpdRowModel> _listOkpd;
        private ObservableCollection<RowModelBase> _listOkopf;
        /// <summary>
        /// Filled by Refresh only while still null and then kept for the life of the instance;
        /// AquaPayDates behaves the same way.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<DateTime> aeroPayDates;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<DateTime> aquaPayDates;

        /// <summary>
        /// Loads classifier lists 1, 11 and 10 once per instance. Waste class names in
        /// RefreshWastePollutant are looked up in list 11.
        /// </summary>
        public OrganizationModel()
        {
            // Each assignment goes through a setter without [Cancel]. If a returned list is
            // non-null, its notification already sets IsChanged to true here; a loaded model
            // clears it again at the end of ChangeExisting.
            ListOrgScaleFull = EntypesModel.GetData(1);
            ListWasteClassFull = EntypesModel.GetData((int)Entype.WasteClass);
            ListWsIndTypeFull = EntypesModel.GetData(10);
        }
        /// <summary>
        /// [Cancel] keeps assignments to this flag from marking the model dirty, which would
        /// otherwise recurse. [StopNotify] is applied alongside it.
        /// </summary>
        [Cancel]
        [StopNotify]
        public Boolean IsChanged
        {
            get;
            set;
        }
        /// <summary>
        /// Assigning Id reloads nothing by itself. Child lists follow a new Id only when Refresh
        /// runs, which CreateNew and ChangeExisting do after setting it.
        /// </summary>
        public string Id
        {
            get { return id; }
            set
            {
                // The inequality test keeps a same-value assignment from raising a notification
                // and so from setting IsChanged; every simple setter in this class follows the
                // same pattern.
                if (id != value)
                {
                    id = value;
                    RaisePropertyChanged("Id");
                }
            }
        }
        public string Fname
        {
            get { return fname; }
            set
            {
                if (fname != value)
                {
                    fname = value;
                    RaisePropertyChanged("Fname");
                }
            }
        }
        public string Sname
        {
            get { return sname; }
            set
            {
                if (sname != value)
                {
                    sname = value;
                    RaisePropertyChanged("Sname");
                }
            }
        }
        /// <summary>
        /// The setter only stores the flag and notifies. The chief, accountant and parent fields
        /// are cleared only when ChangeFindivid is called afterwards.
        /// </summary>
        public bool Findivid
        {
            get { return findivid; }
            set
            {
                if (findivid != value)
                {
                    findivid = value;
                    RaisePropertyChanged("Findivid");
                }
            }
        }
        /// <summary>
        /// Required: ValidateInn reports both an empty value and a value rejected by
        /// CommonHelper.CheckINN, and IsValid keys either message to "Inn".
        /// </summary>
        public string Inn
        {
            get { return inn; }
            set
            {
                if (inn != value)
                {
                    inn = value;
                    RaisePropertyChanged("Inn");
                }
            }
        }
        /// <summary>
        /// Optional: ValidateOgrn checks it with AppHelper.CheckOGRN only when it is non-empty.
        /// </summary>
        public string Ogrn
        {
            get { return ogrn; }
            set
            {
                if (ogrn != value)
                {
                    ogrn = value;
                    RaisePropertyChanged("Ogrn");
                }
            }
        }
        /// <summary>
        /// CreateNew sets it to today's date with the time part at midnight, so a new record never
        /// starts with a null registration date.
        /// </summary>
        public DateTime? RegDate
        {
            get { return regDate; }
            set
            {
                if (regDate != value)
                {
                    regDate = value;
                    RaisePropertyChanged("RegDate");
                }
            }
        }
        public string Kpp
        {
            get { return kpp; }
            set
            {
                if (kpp != value)
                {
                    kpp = value;
                    RaisePropertyChanged("Kpp");
                }
            }
        }
        /// <summary>
        /// AddjIndex, AddrJur, AddjStreet and OkatoJurId make up the legal address. All four are
        /// required in IsValid, and CopyJurAddress copies them into the actual address.
        /// </summary>
        public string AddjIndex
        {
            get { return addjIndex; }
            set
            {
                if (addjIndex != value)
                {
                    addjIndex = value;
                    RaisePropertyChanged("AddjIndex");
                }
            }
        }
        public string AddrJur
        {
            get { return addrJur; }
            set
            {
                if (addrJur != value)
                {
                    addrJur = value;
                    RaisePropertyChanged("AddrJur");
                }
            }
        }
        public string AddjStreet
        {
            get { return addjStreet; }
            set
            {
                if (addjStreet != value)
                {
                    addjStreet = value;
                    RaisePropertyChanged("AddjStreet");
                }
            }
        }
        public string AddfIndex
        {
            get { return addfIndex; }
            set
            {
                if (addfIndex != value)
                {
                    addfIndex = value;
                    RaisePropertyChanged("AddfIndex");
                }
            }
        }
        /// <summary>
        /// The actual-address fields (AddrFact, AddfIndex, AddfStreet, OkatoPhisId) are optional in
        /// IsValid, and CopyJurAddress overwrites them as a group.
        /// </summary>
        public string AddrFact
        {
            get { return addrFact; }
            set
            {
                if (addrFact != value)
                {
                    addrFact = value;
                    RaisePropertyChanged("AddrFact");
                }
            }
        }
        public string AddfStreet
        {
            get { return addfStreet; }
            set
            {
                if (addfStreet != value)
                {
                    addfStreet = value;
                    RaisePropertyChanged("AddfStreet");
                }
            }
        }
        public string Phone
        {
            get { return phone; }
            set
            {
                if (phone != value)
                {
                    phone = value;
                    RaisePropertyChanged("Phone");
                }
            }
        }
        public string Email
        {
            get { return email; }
            set
            {
                if (email != value)
                {
                    email = value;
                    RaisePropertyChanged("Email");
                }
            }
        }
        public string Fax
        {
            get { return fax; }
            set
            {
                if (fax != value)
                {
                    fax = value;
                    RaisePropertyChanged("Fax");
                }
            }
        }
        public string Chief
        {
            get { return chief; }
            set
            {
                if (chief != value)
                {
                    chief = value;
                    RaisePropertyChanged("Chief");
                }
            }
        }
        public string ChiefPost
        {
            get { return chiefPost; }
            set
            {
                if (chiefPost != value)
                {
                    chiefPost = value;
                    RaisePropertyChanged("ChiefPost");
                }
            }
        }
        public string PhoneChief
        {
            get { return phoneChief; }
            set
            {
                if (phoneChief != value)
                {
                    phoneChief = value;
                    RaisePropertyChanged("PhoneChief");
                }
            }
        }
        public string ChsubDoc
        {
            get { return chsubDoc; }
            set
            {
                if (chsubDoc != value)
                {
                    chsubDoc = value;
                    RaisePropertyChanged("ChsubDoc");
                }
            }
        }
        public string Acntg
        {
            get { return acntg; }
            set
            {
                if (acntg != value)
                {
                    acntg = value;
                    RaisePropertyChanged("Acntg");
                }
            }
        }
        public string PhoneAcntg
        {
            get { return phoneAcntg; }
            set
            {
                if (phoneAcntg != value)
                {
                    phoneAcntg = value;
                    RaisePropertyChanged("PhoneAcntg");
                }
            }
        }
        public string AcsubDoc
        {
            get { return acsubDoc; }
            set
            {
                if (acsubDoc != value)
                {
                    acsubDoc = value;
                    RaisePropertyChanged("AcsubDoc");
                }
            }
        }
        /// <summary>
        /// As with Findivid, the setter has no side effect; ChangeSepDivision must be called after
        /// it to clear the delegation documents and the parent link.
        /// </summary>
        public bool SepDivision
        {
            get { return sepDivision; }
            set
            {
                if (sepDivision != value)
                {
                    sepDivision = value;
                    RaisePropertyChanged("SepDivision");
                }
            }
        }
        public string CurrAcc
        {
            get { return currAcc; }
            set
            {
                if (currAcc != value)
                {
                    currAcc = value;
                    RaisePropertyChanged("CurrAcc");
                }
            }
        }
        public string Bank
        {
            get { return bank; }
            set
            {
                if (bank != value)
                {
                    bank = value;
                    RaisePropertyChanged("Bank");
                }
            }
        }
        public string Bic
        {
            get { return bic; }
            set
            {
                if (bic != value)
                {
                    bic = value;
                    RaisePropertyChanged("Bic");
                }
            }
        }
        public string KorrAcc
        {
            get { return korrAcc; }
            set
            {
                if (korrAcc != value)
                {
                    korrAcc = value;
                    RaisePropertyChanged("KorrAcc");
                }
            }
        }
        public string Okpo
        {
            get { return okpo; }
            set
            {
                if (okpo != value)
                {
                    okpo = value;
                    RaisePropertyChanged("Okpo");
                }
            }
        }
        /// <summary>
        /// Returns OkatoModel.Data on every read, with no cache in this instance and no change
        /// notification of its own.
        /// </summary>
        public IEnumerable<OkatoRowModel> ListOkato
        {
            get
            {
                return OkatoModel.Data;
            }
        }
        public string OkatoPhisId
        {
            get { return okatoPhisId; }
            set
            {
                if (okatoPhisId != value)
                {
                    okatoPhisId = value;
                    RaisePropertyChanged("OkatoPhisId");
                }
            }
        }
        /// <summary>
        /// GetData reads org.OkatoJur.Id without a null check, while OkatoPhis and Parent are
        /// tested for null, so a stored organization is expected to carry a legal OKATO, which
        /// IsValid also requires.
        /// </summary>
        public string OkatoJurId
        {
            get { return okatoJurId; }
            set
            {
                if (okatoJurId != value)
                {
                    okatoJurId = value;
                    RaisePropertyChanged("OkatoJurId");
                }
            }
        }
        /// <summary>
        /// CreateNew resets it to null rather than to a default value.
        /// </summary>
        public byte? WsIndType
        {
            get { return wsIndType; }
            set
            {
                if (wsIndType != value)
                {
                    wsIndType = value;
                    RaisePropertyChanged("WsIndType");
                }
            }
        }
        public string EgrulipNum
        {
            get { return egrulipNum; }
            set
            {
                if (egrulipNum != value)
                {
                    egrulipNum = value;
                    RaisePropertyChanged("EgrulipNum");
                }
            }
        }
        public DateTime? EgrulipDate
        {
            get { return egrulipDate; }
            set
            {
                if (egrulipDate != value)
                {
                    egrulipDate = value;
                    RaisePropertyChanged("EgrulipDate");
                }
            }
        }
        public string Iski
        {
            get { return iski; }
            set
            {
                if (iski != value)
                {
                    iski = value;
                    RaisePropertyChanged("Iski");
                }
            }
        }
        public string OkopfId
        {
            get { return okopfId; }
            set
            {
                if (okopfId != value)
                {
                    okopfId = value;
                    RaisePropertyChanged("OkopfId");
                }
            }
        }
        public string UnionId
        {
            get { return unionId; }
            set
            {
                if (unionId != value)
                {
                    unionId = value;
                    RaisePropertyChanged("UnionId");
                }
            }
        }
        public DateTime? EntryDate
        {
            get { return entryDate; }
            set
            {
                if (entryDate != value)
                {
                    entryDate = value;
                    RaisePropertyChanged("EntryDate");
                }
            }
        }
        /// <summary>
        /// Changing the attachment flag does not count as an edit of the record.
        /// </summary>
        [Cancel]
        public bool IsAttachSet
        {
            get { return isAttachSet; }
            set
            {
                if (isAttachSet != value)
                {
                    isAttachSet = value;
                    RaisePropertyChanged("IsAttachSet");
                }
            }
        }
        /// <summary>
        /// Not marked [Cancel], so unlike IsAttachSet its assignment in ChangeExisting sets
        /// IsChanged like any edited field, until the reset at the end of that method.
        /// </summary>
        public string AttachFileName
        {
            get { return attachFileName; }
            set
            {
                if (attachFileName != value)
                {
                    attachFileName = value;
                    RaisePropertyChanged("AttachFileName");
                }
            }
        }
        public byte? OrgScale
        {
            get { return orgScale; }
            set
            {
                if (orgScale != value)
                {
                    orgScale = value;
                    RaisePropertyChanged("OrgScale");
                }
            }
        }
        /// <summary>
        /// IsAttachEnabled depends on this value, yet this setter raises no IsAttachEnabled
        /// notification; only the Manufacturer and Importer setters and ChangeExisting raise it.
        /// </summary>
        public string ParentOrganizationId
        {
            get { return parentOrganizationId; }
            set
            {
                if (parentOrganizationId != value)
                {
                    parentOrganizationId = value;
                    RaisePropertyChanged("ParentOrganizationId");
                }
            }
        }
        /// <summary>
        /// Attaching a file needs a saved record (Id set), a parent organization, and at least one
        /// of the Manufacturer or Importer flags.
        /// </summary>
        public bool IsAttachEnabled
        {
            get
            {
                // For example, Id "5", parent "7", Manufacturer false and Importer true give true;
                // a new record with a null Id gives false whatever the flags are.
                return Id != null && ParentOrganizationId != null && (Manufacturer || Importer);
            }
        }
        /// <summary>
        /// Private auto-property that backs Manufacturer. GetData's initializer assigns it
        /// directly, so the temporary copy gets the value without raising the IsAttachEnabled or
        /// Manufacturer notifications.
        /// </summary>
        bool _manufacturer { get; set; }
        public bool Manufacturer
        {
            get { return _manufacturer; }
            set
            {
                // The second equality check below repeats this one and can never return early.
                if (Manufacturer != value)
                {
                    if (value == _manufacturer)
                        return;
                    _manufacturer = value;
                    // IsAttachEnabled is notified before Manufacturer, so anything listening sees
                    // both changes in the same setter call.
                    RaisePropertyChanged("IsAttachEnabled");
                    RaisePropertyChanged("Manufacturer");
                }
            }
        }
        /// <summary>
        /// Private auto-property that backs Importer, filled the same way as _manufacturer.
        /// </summary>
        bool _importer { get; set; }
        public bool Importer
        {
            get { return _importer; }
            set
            {
                if (Importer != value)
                {
                    if (value == _importer)
                        return;
                    _importer = value;
                    RaisePropertyChanged("IsAttachEnabled");
                    RaisePropertyChanged("Importer");
                }
            }
        }
        /// <summary>
        /// Reference lists like this one are passed straight through from static model data on
        /// every read and are not cached in this instance.
        /// </summary>
        public IEnumerable<AeroPollutionFinder> ListAeroPollutionFull
        {
            get
            {
                return RAeroPollution344PayModel.Data;
            }
        }
        /// <summary>
        /// Created and filled on first read using the Id current at that moment. A later Id change
        /// is picked up only when Refresh runs.
        /// </summary>
        public OrgAeroPollutantShared ListAeroPollution
        {
            get
            {
                if (_listAeroPollution == null)
                    RefreshAeroPollutant();
                return _listAeroPollution;
            }
        }
        public IEnumerable<AquaPollutionFinder> ListAquaPollutionFull
        {
            get
            {
                return RAquaPollution344PayModel.Data;
            }
        }
        /// <summary>
        /// Created lazily like ListAeroPollution. A first read before Refresh has run raises a
        /// ListAquaPollution notification, which marks the model changed because this property has
        /// no [Cancel].
        /// </summary>
        public OrgAquaPollutantShared ListAquaPollution
        {
            get
            {
                if (_listAquaPollution == null)
                    RefreshAquaPollutant();
                return _listAquaPollution;
            }
        }
        public IEnumerable<WastePollutionFinder> ListWastePollutionFull
        {
            get
            {
                return RWastePollutionModel.Data;
            }
        }
        /// <summary>
        /// A second waste reference list, read from RWastePollutionModel.Data2002; waste rows keep
        /// a separate PolId2002 and code for it.
        /// </summary>
        public IEnumerable<WastePollutionFinder> ListWastePollution2002Full
        {
            get
            {
                return RWastePollutionModel.Data2002;
            }
        }
        /// <summary>
        /// The 344 and 913 air lists, and the water lists below, are each a separate static set
        /// exposed here without any filtering.
        /// </summary>
        public IEnumerable<AeroPollution344Model> ListAeroPollution344
        {
            get
            {
                return RAeroPollution344PayModel.Data344;
            }
        }
        public IEnumerable<AeroPollution344Model> ListAeroPollution913
        {
            get
            {
                return RAeroPollution344PayModel.Data913;
            }
        }
        public IEnumerable<AquaPollution344Model> ListAquaPollution344
        {
            get
            {
                return RAquaPollution344PayModel.Data344;
            }
        }
        public IEnumerable<AquaPollution344Model> ListAquaPollution913
        {
            get
            {
                return RAquaPollution344PayModel.Data913;
            }
        }

        #region StaticLists
        /// <summary>
        /// Set once in the constructor. The setter has no [Cancel], so replacing the list marks the
        /// model changed.
        /// </summary>
        public List<EntypesRowModel> ListOrgScaleFull
        {
            get { return listOrgScaleFull; }
            set
            {
                if (listOrgScaleFull != value)
                {
                    listOrgScaleFull = value;
                    RaisePropertyChanged("ListOrgScaleFull");
                }
            }
        }
        /// <summary>
        /// RefreshWastePollutant looks class names up in this list, so it must be assigned before
        /// any waste load; the constructor does that before any refresh can run.
        /// </summary>
        public List<EntypesRowModel> ListWasteClassFull
        {
            get { return listWasteClassFull; }
            set
            {
                if (listWasteClassFull != value)
                {
                    listWasteClassFull = value;
                    RaisePropertyChanged("ListWasteClassFull");
                }
            }
        }
        public List<EntypesRowModel> ListWsIndTypeFull
        {
            get { return listWsIndTypeFull; }
            set
            {
                if (listWsIndTypeFull != value)
                {
                    listWsIndTypeFull = value;
                    RaisePropertyChanged("ListWsIndTypeFull");
                }
            }
        }
        #endregion StaticLists
        /// <summary>
        /// A first read while the field is null runs RefreshWastePollutant, which raises no
        /// property notification, so reading this property never changes IsChanged.
        /// </summary>
        public ObservableCollection<OrgWastePollutantModel> ListWaste
        {
            get
            {
                if (_listWaste == null)
                    RefreshWastePollutant();
                return _listWaste;
            }
        }
        /// <summary>
        /// A first read while the field is null runs RefreshSpecificEmiss, which raises a
        /// notification and so sets IsChanged; ListProductionValue and ListFuelSulfur below behave
        /// the same way.
        /// </summary>
        public ObservableCollection<SpecificEmissModel> ListSpecificEmiss
        {
            get
            {
                if (_listSpecificEmiss == null)
                    RefreshSpecificEmiss();
                return _listSpecificEmiss;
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
        public ObservableCollection<FuelSulfurModel> ListFuelSulfur
        {
            get
            {
                if (_listFuelSulfur == null)
                    RefreshFuelSulfur();
                return _listFuelSulfur;
            }
        }
        /// <summary>
        /// Reading this property while its field is null runs RefreshObjWaste, which rebuilds both
        /// object lists.
        /// </summary>
        public ObservableCollection<RptObjWasteModel> ListUtilWaste
        {
            get
            {
                if (_listUtilWaste == null)
                    RefreshObjWaste();
                return _listUtilWaste;
            }
        }
        /// <summary>
        /// The relation lists are excluded from dirty tracking, so replacing them after a reload
        /// does not mark the organization changed.
        /// </summary>
        [Cancel]
        public ObservableCollection<M2MRelModelBase> ListUtilWasteOrgPol
        {
            get { return listUtilWasteOrgPol; }
            set
            {
                if (listUtilWasteOrgPol != value)
                {
                    listUtilWasteOrgPol = value;
                    RaisePropertyChanged("ListUtilWasteOrgPol");
                }
            }
        }
        /// <summary>
        /// If this field is null when read, RefreshObjWaste also replaces an already loaded
        /// ListUtilWaste collection with a new instance.
        /// </summary>
        public ObservableCollection<RptObjWasteModel> ListCollectWaste
        {
            get
            {
                if (_listCollectWaste == null)
                    RefreshObjWaste();
                return _listCollectWaste;
            }
        }
        [Cancel]
        public ObservableCollection<M2MRelModelBase> ListCollectWasteOrgPol
        {
            get { return listCollectWasteOrgPol; }
            set
            {
                if (listCollectWasteOrgPol != value)
                {
                    listCollectWasteOrgPol = value;
                    RaisePropertyChanged("ListCollectWasteOrgPol");
                }
            }
        }
        public List<OrganizationRowModel> ListOrganizationFull
        {
            get { return _listOrganizationFull; }
        }
        /// <summary>
        /// Caches the object returned by OkvedModel.Data on first read; RefreshListOkvedFull raises
        /// no notification.
        /// </summary>
        public ObservableCollection<OkvedRowModel> ListOkvedFull
        {
            get
            {
                if (_listOkvedFull == null)
                    RefreshListOkvedFull();
                return _listOkvedFull;
            }
        }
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
        /// Keeps the object returned by OkpdModel.Data on first read and returns that same object
        /// afterwards.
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
        public ObservableCollection<RowModelBase> ListOkopf
        {
            get
            {
                if (_listOkopf == null)
                    RefreshOkopf();
                return _listOkopf;
            }
        }
        /// <summary>
        /// Private auto-property that caches ListUnitMeasures, filled on first read from
        /// UnitMeasureModel.Data.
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
        public IEnumerable<RowModelBase> ListFuel
        {
            get
            {
                return FuelModel.Data;
            }
        }
        /// <summary>
        /// Not marked [Cancel], so the first assignment in Refresh raises a notification that sets
        /// IsChanged. CreateNew and ChangeExisting then overwrite the flag at their end.
        /// </summary>
        public List<DateTime> AeroPayDates
        {
            get { return aeroPayDates; }
            set
            {
                if (aeroPayDates != value)
                {
                    aeroPayDates = value;
                    RaisePropertyChanged("AeroPayDates");
                }
            }
        }
        public List<DateTime> AquaPayDates
        {
            get { return aquaPayDates; }
            set
            {
                if (aquaPayDates != value)
                {
                    aquaPayDates = value;
                    RaisePropertyChanged("AquaPayDates");
                }
            }
        }

        #region Refresh
        /// <summary>
        /// The shared object is kept and refilled in place. The notification tells bindings to
        /// re-read it.
        /// </summary>
        private void RefreshAeroPollutant()
        {
            // The shared holder is created only once, so later calls refill the same object
            // instead of handing bindings a new one.
            if (_listAeroPollution == null)
            {
                _listAeroPollution = new OrgAeroPollutantShared();
            }
            // Passes the current Id, which is null for a new record. The notification that follows
            // sets IsChanged because ListAeroPollution has no [Cancel].
            _listAeroPollution.GetData(Id);
            RaisePropertyChanged("ListAeroPollution");
        }
        /// <summary>
        /// An empty or null Id means the record is not yet saved. The list is then cleared in
        /// place, or created if it is missing, so any existing binding keeps the same collection.
        /// </summary>
        public void RefreshOkved()
        {
            // The first else pairs with the inner null test and the second with the outer Id test,
            // so an unsaved record never reaches the business-layer query.
            if (string.IsNullOrEmpty(Id))
                if (_listOkved == null)
                    _listOkved = new ObservableCollection<OkvedRowModel>();
                else
                    _listOkved.Clear();
            else
            {
                // A saved record gets a brand new collection rather than a refill, so bindings
                // pick it up only through the notification raised below. Each row takes its name
                // from the Okved note and keeps the IsMain flag.
                _listOkved = new ObservableCollection<OkvedRowModel>(
                    TheBusinessLayer.OrganizationLogic.GetOkveds(Id,
                        s => s.Select(a => new OkvedRowModel()
                        {
                            OrgId = a.OrganizationId,
                            Id = a.OkvedId,
                            Code = a.Okved.Code,
                            Name = a.Okved.Note,
                            IsMain = a.IsMain
                        })));
            }
            // Raised on both branches, including the in-place clear, and it sets IsChanged because
            // ListOkved has no [Cancel].
            RaisePropertyChanged("ListOkved");
        }
        private void RefreshOrganizationFull()
        {
            if (_listOrganization == null)
            {
                _listOrganization = new OrganizationShared();
            }
            // The shared data is reloaded on every call, before the filter below is applied.
            _listOrganization.GetData();
            // With Id "X", every row whose Id equals "X" is removed. With a null Id the shared
            // list is used as it is, without a copy.
            _listOrganizationFull = (Id != null) ? _listOrganization.Data.FindAll(o => (!o.Id.Equals(Id))) : _listOrganization.Data;
            RaisePropertyChanged("ListOrganizationFull");
        }
        /// <summary>
        /// Takes OkvedModel.Data as it is. It has no Id dependency, and Refresh does not call it,
        /// so this list is filled only on first read of ListOkvedFull.
        /// </summary>
        private void RefreshListOkvedFull()
        {
            _listOkvedFull = OkvedModel.Data;
        }
        /// <summary>
        /// The Okopf list is replaced on every call without a change notification, so bindings see
        /// the new list only when they read the property again.
        /// </summary>
        public void RefreshOkopf()
        {
            // Each Okopf row keeps only the Id, Code and Name of the business-layer entity.
            _listOkopf = new ObservableCollection<RowModelBase>(TheBusinessLayer.GeneralLogic.GetAllOkopf(t => t.Select(a => new RowModelBase()
            {
                Id = a.Id,
                Code = a.Code,
                Name = a.Name
            })));
        }
        /// <summary>
        /// Works like RefreshAeroPollutant for the water list: one holder per instance, refilled by
        /// Id.
        /// </summary>
        private void RefreshAquaPollutant()
        {
            if (_listAquaPollution == null)
            {
                _listAquaPollution = new OrgAquaPollutantShared();
            }
            _listAquaPollution.GetData(Id);
            RaisePropertyChanged("ListAquaPollution");
        }
        /// <summary>
        /// The collection is created once and then only cleared and refilled, so the bound
        /// collection instance never changes. That is also why no change notification is raised
        /// here.
        /// </summary>
        private void RefreshWastePollutant()
        {
            // ObservableCollection.Clear and Add raise collection-change events, so a bound view
            // follows the refill even though no property notification is raised.
            if (_listWaste == null)
                _listWaste = new ObservableCollection<OrgWastePollutantModel>();
            _listWaste.Clear();
            // A null or empty Id stops here and leaves the list empty.
            if (string.IsNullOrEmpty(Id))
                return;
            // Each row keeps the current waste Id, code and name and, separately, the 2002 Id,
            // code and name; the business-layer class value goes into _Class.
            var list = TheBusinessLayer.OrganizationLogic.GetOrgWastePollutant(Id,
                p => p.Select(a => new OrgWastePollutantModel()
                {
                    Id = a.Id,
                    PolId = a.Waste.Id,
                    PolCodeStr = a.Waste.Code,
                    PolName = a.NoneFKKOName,
                    PolId2002 = a.Waste2002.Id,
                    PolCode2002Str = a.Waste2002.Code,
                    PolName2002 = a.FKKO2002Name,
                    _Class = a.WSType,
                }));
            list.ForEach(d =>
            {
                // The class name is looked up by the waste class code, and a null class is treated
                // as 0. Find returns null when no entry has that code, and reading .Name then
                // throws, so every code that can appear must exist in classifier list 11.
                d.ClassName = ListWasteClassFull.Find(c => c.Code.Equals(d.Class ?? 0)).Name;
                // Rows are added one at a time after their class name is set, so each addition
                // already carries its name.
                _listWaste.Add(d);
            });
        }

        /// <summary>
        /// Reacts only when a waste row's PolId changes. The property name is compared with the
        /// name returned by reflection, which is the literal "PolId".
        /// </summary>
        void wasteListItemChanged(object sender, PropertyChangedEventArgs e)
        {
            // The other properties this handler sets on the row (PolName, PolCodeStr, Class) do
            // not pass this test, so the handler does not run its lookup again through its own
            // assignments.
            if (e.PropertyName == (sender as OrgWastePollutantModel).GetType().GetProperty("PolId").Name)
            {
                var m = sender as OrgWastePollutantModel;
                if (m != null)
                {
                    // The lookup matches the reference data by the row's new PolId.
                    var value = RWastePollutionModel.Data.Where(l => l.Id == m.PolId).Select(l => new
                    {
                        name = l.Name,
                        code = l.CodeStr
                    }).FirstOrDefault();
                    // A PolId with no match clears both the name and the code to null and leaves
                    // the class as it was.
                    m.PolName = (value == null) ? null : value.name;
                    m.PolCodeStr = (value == null) ? null : value.code;
                    // The class comes from the last character of the code: a code ending in "3"
                    // gives 3, and one ending in "0" gives 5 instead of 0. Any other last
                    // character must be a digit for byte.Parse to succeed.
                    if (value != null)
                        m.Class = (m.PolCodeStr.EndsWith("0")) ? (byte?)5 : byte.Parse(m.PolCodeStr.Last().ToString());
                }
            }
        }

        /// <summary>
        /// Loaded by Id even when Id is null, as happens for a new record. The same applies to the
        /// production, fuel and object-waste loads below.
        /// </summary>
        public void RefreshSpecificEmiss()
        {
            // Always builds a new collection, so a binding sees it only through the notification
            // below, which also sets IsChanged.
            _listSpecificEmiss = new ObservableCollection<SpecificEmissModel>(TheBusinessLayer.OrganizationLogic.GetSpecificEmiss(Id,
                        s => s.Select(a => new SpecificEmissModel()
                        {
                            Id = a.Id,
                            Poo = a.Poo,
                            OrgId = a.Organization.Id,
                            OrgPolId = a.OrgPollutant.Id,
                            OkvedId = a.Okved.Id
                        })));
            RaisePropertyChanged("ListSpecificEmiss");
        }

        /// <summary>
        /// Like the other child loaders, it replaces the collection on each call and raises a
        /// notification that also sets IsChanged.
        /// </summary>
        public void RefreshProductionValue()
        {
            // The byte 1 passed here narrows the production values that are fetched.
            _listProductionValue = new ObservableCollection<ProductionValueModel>(TheBusinessLayer.OrganizationLogic.GetProductionValue(Id, (byte)1,
                        p => p.Select(a => new ProductionValueModel()
                        {
                            Id = a.Id,
                            Value = a.Value,
                            OId = a.Organization.Id,
                            OkpdId = a.Okpd.Id,
                            UnitMeasureId = a.UnitMeasure.Id
                        })));
            RaisePropertyChanged("ListProductionValue");
        }

        public void RefreshFuelSulfur()
        {
            // Each fuel row keeps its organization and fuel Ids together with the sulfur, heat and
            // ware values.
            _listFuelSulfur = new ObservableCollection<FuelSulfurModel>(TheBusinessLayer.OrganizationLogic.GetFuelSulfur(Id,
                        f => f.Select(a => new FuelSulfurModel()
                        {
                            Id = a.Id,
                            OrgId = a.Organization.Id,
                            FuelId = a.Fuel.Id,
                            Sulfur = a.Sulfur,
                            Heat = a.Heat,
                            Ware = a.Ware
                        })));
            RaisePropertyChanged("ListFuelSulfur");
        }

        /// <summary>
        /// Both object lists come from one query and are split by Type: 1 goes to the utilisation
        /// list and 2 to the collection list. Rows of any other Type are left out of both. Reading
        /// either property loads both lists.
        /// </summary>
        public void RefreshObjWaste()
        {
            // One query returns the waste objects for this Id, with the descriptive fields, Lat
            // and Lon copied as they come.
            var list = TheBusinessLayer.OrganizationLogic.GetObjWastes(Id,
                r => r.Select(a => new RptObjWasteModel()
                {
                    Id = a.Id,
                    OrgId = a.Organization.Id,
                    OkatoId = a.Okato.Id,
                    Type = a.Type,
                    Name = a.Name,
                    ManufactureDate = a.ManufactureDate,
                    Manufacturer = a.Manufacturer,
                    Appointment = a.Appointment,
                    TypeRecovery = a.TypeRecovery,
                    Capacity = a.Capacity,
                    AccumTerm = a.AccumTerm,
                    Location = a.Location,
                    Lat = a.Lat,
                    Lon = a.Lon
                }));
            // For example, rows with Type 1, 2, 2 and 3 give one utilisation row and two
            // collection rows, and the Type 3 row is dropped.
            _listUtilWaste = new ObservableCollection<RptObjWasteModel>(list.Where(t => t.Type == 1));
            _listCollectWaste = new ObservableCollection<RptObjWasteModel>(list.Where(t => t.Type == 2));
            // Both notifications are raised after both fields are assigned, so a listener on
            // either one sees both lists already rebuilt.
            RaisePropertyChanged("ListUtilWaste");
            RaisePropertyChanged("ListCollectWaste");
        }

        /// <summary>
        /// Type 1 works on the utilisation relation list and any other value works on the
        /// collection list. The old list is cleared first, so a null rptObjWasteId leaves it empty
        /// rather than stale.
        /// </summary>
        public void RefreshObjWasteOrgPol(string rptObjWasteId, byte type)
        {
            // The existing collection is cleared first, so a view still bound to it is emptied
            // even though a new collection replaces it below.
            if (type == 1)
            {
                if (ListUtilWasteOrgPol != null)
                    ListUtilWasteOrgPol.Clear();
            }
            else
            {
                if (ListCollectWasteOrgPol != null)
                    ListCollectWasteOrgPol.Clear();
            }
            // With no object given there is nothing to load, and the relevant list stays empty.
            if (rptObjWasteId == null)
                return;
            // Each relation row keeps only its Id and starts with IsChanged false, so freshly
            // loaded relations do not count as edits.
            var list = TheBusinessLayer.OrganizationLogic.GetObjWasteOrgPols(rptObjWasteId,
                p => p.Select(a => new M2MRelModelBase()
                    {
                        Id = a.Id,
                        IsChanged = false
                    }));
            if (type == 1)
            {
                // A new collection replaces the old one. The setter already raises a notification,
                // so the explicit raise that follows fires a second notification for the same
                // property.
                ListUtilWasteOrgPol = new ObservableCollection<M2MRelModelBase>(list);
                RaisePropertyChanged("ListUtilWasteOrgPol");
            }
            else
            {
                ListCollectWasteOrgPol = new ObservableCollection<M2MRelModelBase>(list);
                RaisePropertyChanged("ListCollectWasteOrgPol");
            }
        }
        #endregion Refresh
        #region Copy methods
        /// <summary>
        /// Overwrites all four actual-address fields with the legal-address values, including null
        /// ones.
        /// </summary>
        public void CopyJurAddress()
        {
            // Each assignment goes through a setter, so any value that actually differs raises a
            // notification and marks the record changed.
            AddrFact = AddrJur;
            OkatoPhisId = OkatoJurId;
            AddfIndex = AddjIndex;
            AddfStreet = AddjStreet;
        }
        public void CopyFullName()
        {
            // Overwrites the short name with the full name even when the short name is already
            // filled or the full name is null.
            Sname = Fname;
        }
        #endregion Copy methods
        #region Change methods
        /// <summary>
        /// For an individual person, the chief, accountant, their documents and phones, and the
        /// parent organization are cleared. Switching back to false restores nothing.
        /// </summary>
        public void ChangeFindivid()
        {
            // Setting these fields to null through the setters marks the record changed when any
            // of them held a value.
            if (Findivid)
            {
                Chief = null;
                ChsubDoc = null;
                PhoneChief = null;
                Acntg = null;
                AcsubDoc = null;
                PhoneAcntg = null;
                ParentOrganizationId = null;
            }
        }
        /// <summary>
        /// Turning off the separate-division flag clears the delegation documents and the parent
        /// link. Turning it on changes nothing.
        /// </summary>
        public void ChangeSepDivision()
        {
            // Unlike ChangeFindivid, this keeps the chief, accountant and phones and clears only
            // the two documents and the parent link.
            if (!SepDivision)
            {
                AcsubDoc = null;
                ChsubDoc = null;
                ParentOrganizationId = null;
            }
        }
        #endregion Change methods
        /// <summary>
        /// Every property setter routes through here, so any real change flips IsChanged to true
        /// unless the property carries [Cancel]. IsChanged itself is [Cancel], which keeps this
        /// from recursing. GetProperty(fieldName) must find a public property with exactly that
        /// name, or the attribute lookup fails on null, so pass only real property names.
        /// </summary>
        public override void RaisePropertyChanged(string fieldName)
        {
            // The base notification is raised first, so listeners see the change before IsChanged
            // is updated.
            base.RaisePropertyChanged(fieldName);
            // The reflection lookup is skipped once IsChanged is already true, so only the first
            // change in an edit session pays for it.
            if (!IsChanged
                    && !GetType().GetProperty(fieldName).GetCustomAttributes(typeof(CancelAttribute), true).Any())
                IsChanged = true;
        }
        /// <summary>
        /// A null Id starts a new record. Any other Id loads that organization through the business
        /// layer and copies it in with ChangeExisting.
        /// </summary>
        public void GetData(string Id)
        {
            // Inside this method the parameter Id hides the Id property, so the test and the query
            // use the argument, not the current record.
            if (Id == null)
                CreateNew();
            else
            {
                // The projection builds a temporary OrganizationModel only as a data carrier. Its
                // constructor also loads the three classifier lists, and its setters mark it
                // changed, but that instance is dropped once ChangeExisting has copied it.
                var model = TheBusinessLayer.OrganizationLogic.GetOrganization(Id, org => new OrganizationModel()
                {
                    Id = org.Id,
                    Fname = org.Fname,
                    Sname = org.Sname,
                    AcsubDoc = org.AcsubDoc,
                    AddfIndex = org.AddfIndex,
                    AddjIndex = org.AddjIndex,
                    AddrFact = org.AddrFact,
                    AddfStreet = org.AddfStreet,
                    AddrJur = org.AddrJur,
                    CurrAcc = org.CurrAcc,
                    ChiefPost = org.ChiefPost,
                    PhoneChief = org.PhoneChief,
                    Ogrn = org.Ogrn,
                    Okpo = org.Okpo,
                    KorrAcc = org.KorrAcc,
                    Kpp = org.Kpp,
                    Acntg = org.Acntg,
                    AddjStreet = org.AddjStreet,
                    PhoneAcntg = org.PhoneAcntg,
                    Phone = org.Phone,
                    OrgScale = org.OrgScale,
                    Fax = org.Fax,
                    Findivid = org.Findivid,
                    Email = org.Email,
                    RegDate = org.RegDate,
                    Inn = org.Inn,
                    ChsubDoc = org.ChsubDoc,
                    Chief = org.Chief,
                    SepDivision = org.SepDivision,
                    Bank = org.Bank,
                    Bic = org.Bic,
                    /*ищем в классификаторах по идентификаторам*/
                    OkatoJurId = org.OkatoJur.Id,
                    OkatoPhisId = (org.OkatoPhis != null) ? org.OkatoPhis.Id : null,
                    ParentOrganizationId = (org.Parent != null) ? org.Parent.Id : null,
                    WsIndType = org.WsIndType,
                    EgrulipNum = org.EgrulipNum,
                    EgrulipDate = org.EgrulipDate,
                    Iski = org.Iski,
                    OkopfId = org.OkopfId,
                    _manufacturer = org.Manufacturer,
                    _importer = org.Importer,
                    UnionId = org.UnionId,
                    EntryDate = org.EntryDate,
                    AttachFileName = CommonHelper.AttachPath + org.Id + ".zip"
                });
                // Copying into this instance rather than replacing it keeps every existing binding
                // to this model.
                ChangeExisting(model);
            }
        }
        /// <summary>
        /// Resets the model to a blank record with defaults: OrgScale 0, registration date today,
        /// both flags false. IsChanged is forced to true at the end, so a new record always counts
        /// as unsaved.
        /// </summary>
        void CreateNew()
        {
            // Id is cleared first so that Refresh at the end runs with a null Id: the Okved and
            // waste lists come out empty, and RefreshOrganizationFull keeps every organization.
            Id = null;
            Fname = null;
            Sname = null;
            AcsubDoc = null;
            AddfIndex = null;
            AddjIndex = null;
            AddrFact = null;
            AddfStreet = null;
            AddrJur = null;
            CurrAcc = null;
            ChiefPost = null;
            PhoneChief = null;
            Ogrn = null;
            Okpo = null;
            KorrAcc = null;
            Kpp = null;
            Acntg = null;
            AddjStreet = null;
            PhoneAcntg = null;
            Phone = null;
            OrgScale = (byte?)0;
            Fax = null;
            Email = null;
            Inn = null;
            ChsubDoc = null;
            Chief = null;
            Bank = null;
            Bic = null;
            OkatoJurId = null;
            OkatoPhisId = null;
            ParentOrganizationId = null;
            RegDate = DateTime.Now.Date;
            Findivid = false;
            SepDivision = false;
            WsIndType = null;
            EgrulipNum = null;
            EgrulipDate = null;
            Iski = null;
            OkopfId = null;
            // Going through the setters means each flag that was true raises IsAttachEnabled,
            // which is false anyway while Id is null.
            Manufacturer = false;
            Importer = false;
            UnionId = null;
            EntryDate = null;
            AttachFileName = null;
            IsAttachSet = false;
            // _listOkved is dropped here, and Refresh then rebuilds it empty because Id is null.
            _listOkved = null;
            Refresh();
            // Setting the flag last fixes the outcome, whichever assignments above actually
            // changed a value.
            IsChanged = true;
        }
        /// <summary>
        /// Copies a freshly loaded record into this instance field by field through the setters, so
        /// bindings get change notifications. IsChanged is reset to false only at the very end,
        /// because every assignment above it sets the flag.
        /// </summary>
        void ChangeExisting(OrganizationModel data)
        {
            // Every field is copied through its setter, so fields that already hold the same value
            // raise no notification and only differing ones do.
            Id = data.Id;
            Fname = data.Fname;
            Sname = data.Sname;
            AcsubDoc = data.AcsubDoc;
            AddfIndex = data.AddfIndex;
            AddjIndex = data.AddjIndex;
            AddrFact = data.AddrFact;
            AddfStreet = data.AddfStreet;
            AddrJur = data.AddrJur;
            CurrAcc = data.CurrAcc;
            ChiefPost = data.ChiefPost;
            PhoneChief = data.PhoneChief;
            Ogrn = data.Ogrn;
            Okpo = data.Okpo;
            KorrAcc = data.KorrAcc;
            Kpp = data.Kpp;
            Acntg = data.Acntg;
            AddjStreet = data.AddjStreet;
            PhoneAcntg = data.PhoneAcntg;
            Phone = data.Phone;
            OrgScale = data.OrgScale;
            Fax = data.Fax;
            Findivid = data.Findivid;
            Email = data.Email;
            RegDate = data.RegDate;
            Inn = data.Inn;
            ChsubDoc = data.ChsubDoc;
            Chief = data.Chief;
            SepDivision = data.SepDivision;
            Bank = data.Bank;
            Bic = data.Bic;
            OkatoJurId = data.OkatoJurId;
            OkatoPhisId = data.OkatoPhisId;
            ParentOrganizationId = data.ParentOrganizationId;
            WsIndType = data.WsIndType;
            EgrulipNum = data.EgrulipNum;
            EgrulipDate = data.EgrulipDate;
            Iski = data.Iski;
            OkopfId = data.OkopfId;
            // Manufacturer and Importer are read from the backing fields of the loaded copy.
            // GetData fills those fields directly in its initializer rather than through the
            // public setters.
            Manufacturer = data._manufacturer;
            Importer = data._importer;
            UnionId = data.UnionId;
            EntryDate = data.EntryDate;
            AttachFileName = data.AttachFileName;
            // The attachment flag is worked out from the file system at load time: it is true only
            // if the zip built in GetData exists on disk.
            IsAttachSet = File.Exists(data.AttachFileName);
            // IsAttachEnabled depends on Id, ParentOrganizationId, Manufacturer and Importer but
            // has no setter of its own, so its notification is raised by hand after all of them
            // are set.
            RaisePropertyChanged("IsAttachEnabled");
            // Refresh runs after Id is assigned because every child list is loaded by the current
            // Id.
            Refresh();
            // Reset only after Refresh, because the list notifications raised there would
            // otherwise leave the freshly loaded record marked changed.
            IsChanged = false;
        }
        /// <summary>
        /// The payment date lists are fetched only once per model instance and kept across later
        /// loads. Every other child list is reloaded on each call.
        /// </summary>
        void Refresh()
        {
            // These two lists do not depend on the organization, which is why they are fetched
            // only while still null.
            if (AeroPayDates == null)
                AeroPayDates = TheBusinessLayer.GeneralLogic.GetAeroPayDates();
            if (AquaPayDates == null)
                AquaPayDates = TheBusinessLayer.GeneralLogic.GetAquaPayDates();
            // RefreshOkved runs with the new Id, so a loaded record gets a new Okved collection
            // and a blank record gets an emptied one.
            RefreshOkved();
            // The organization list leaves out the current record, so an organization cannot
            // choose itself as its parent.
            RefreshOrganizationFull();
            RefreshAeroPollutant();
            RefreshAquaPollutant();
            RefreshWastePollutant();
            RefreshSpecificEmiss();
            RefreshProductionValue();
            RefreshFuelSulfur();
            // Loads both object lists but not their relation lists, which RefreshObjWasteOrgPol
            // fills for one object Id at a time.
            RefreshObjWaste();
        }
        #region Validate methods
        /// <summary>
        /// Every check runs even after one has failed, so a full validation call (propertyName
        /// null, which becomes empty) gathers every error. For a single property, only messages
        /// keyed to that property name or to the empty key are written.
        /// </summary>
        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            // Starts as valid and turns false on the first failed check; later failures only add
            // messages.
            bool isValid = true;
            String validationString = null;
            // Null becomes empty so that IsNeedToWriteInfo matches the empty key used for
            // whole-model validation.
            if (propertyName == null)
                propertyName = string.Empty;
            // Checks the backing fields directly, so the result does not depend on getter logic.
            if (string.IsNullOrEmpty(fname))
            {
                if (isValid)
                    isValid = false;
                // For example, with propertyName "Inn" and an empty full name, isValid still turns
                // false, but no full-name message is written because "Inn" is not in this key
                // array.
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "Fname" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo() { ErrorType = ErrorType.Critical, ErrorText = "Полное название - обязательное поле." });
            }
            if (string.IsNullOrEmpty(sname))
            {
                if (isValid)
                    isValid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "Sname" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo() { ErrorType = ErrorType.Critical, ErrorText = "Краткое название - обязательное поле." });
            }

            // ValidateInn returns null when the INN passes, and any non-null text serves both as
            // the failure signal and as the message.
            validationString = ValidateInn();
            if (!string.IsNullOrEmpty(validationString))
            {
                if (isValid)
                    isValid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "Inn" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo() { ErrorType = ErrorType.Critical, ErrorText = validationString });
            }

            validationString = ValidateOgrn();
            if (!string.IsNullOrEmpty(validationString))
            {
                if (isValid)
                    isValid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "Ogrn" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo() { ErrorType = ErrorType.Critical, ErrorText = validationString });
            }

            if (string.IsNullOrEmpty(addrJur))
            {
                if (isValid)
                    isValid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "AddrJur" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo() { ErrorType = ErrorType.Critical, ErrorText = "Юридический адрес - обязательное поле." });
            }
            if (string.IsNullOrEmpty(addjIndex))
            {
                if (isValid)
                    isValid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "AddjIndex" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo() { ErrorType = ErrorType.Critical, ErrorText = "Индекс юридического адреса - обязательное поле." });
            }
            if (string.IsNullOrEmpty(addjStreet))
            {
                if (isValid)
                    isValid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "AddjStreet" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo() { ErrorType = ErrorType.Critical, ErrorText = "Улица, № дома, корп.(стр.) юридического адреса - обязательное поле." });
            }
            // All messages are Critical, so AddInfo keeps the combined ErrorType at Critical once
            // any message is written, and the texts are joined with line breaks by default.
            if (string.IsNullOrEmpty(okatoJurId))
            {
                if (isValid)
                    isValid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "OkatoJurId" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo() { ErrorType = ErrorType.Critical, ErrorText = "ОКАТО юридического адреса - обязательное поле" });
            }
            // The result covers every check even when propertyName limits which messages are
            // written, so a single-property call can return false because of an unrelated field.
            return isValid;
        }
        /// <summary>
        /// INN is required, and a non-empty value must also pass the CommonHelper check.
        /// </summary>
        string ValidateInn()
        {
            // An empty INN is reported before the format check, so the two messages never appear
            // together.
            if (string.IsNullOrEmpty(Inn))
                return "ИНН - обязательное поле.";
            if (!CommonHelper.CheckINN(Inn))
                return "Введённый ИНН некорректен.";
            return null;
        }
        /// <summary>
        /// OGRN is optional: it is only checked when non-empty.
        /// </summary>
        string ValidateOgrn()
        {
            // A null or empty OGRN passes, and a filled value passes only if AppHelper.CheckOGRN
            // accepts it.
            if (!string.IsNullOrEmpty(Ogrn) && !AppHelper.CheckOGRN(Ogrn))
                return "Введённый ОГРН некорректен.";
            return null;
        }
        #endregion Validate methods
        #region ISave
        /// <summary>
        /// The edit-transaction hooks are no-ops. Change tracking relies on IsChanged alone.
        /// </summary>
        public override void BeginEdit() { }
        public override void CancelEdit() { }
        public override void EndEdit() { }
        #endregion ISave
    }
}
