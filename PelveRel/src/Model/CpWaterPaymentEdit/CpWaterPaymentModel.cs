/*
 * Edits one water-discharge payment record, either loaded by id through CpWaterPaymentLogic or
 * started fresh with the next line number for a calculation total. GetData sets the total id and
 * start date, then hands off to CreateNew or ChangeExisting, and both end in Refresh. Refresh
 * reloads the related lists (outlets, documents, fact rows, pollutants), recalculates coefficients
 * through the main calculator and sums totals from the fact rows. IsCalcPaymentClose is set first
 * and decides which source each list and value comes from. Every property notification marks
 * IsChanged unless the property carries [Cancel].
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelveRel.Model.Shared;
using FenbeZa.BusinessLayer.ApplicationFacade;
using PelveRel.Utils;
using PelveRel.ViewModel;
using System.Windows;
using CaltaVia;
using System.Diagnostics;
using System.Windows.Media;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using CaltaVia.ApplicationFacade;
using PelveRel.Model.Shared.Calculate;

namespace PelveRel.Model.CpWaterPaymentEdit
{
    /// <summary>
    /// Bindable model whose public properties feed the edit view. It passes itself to the business
    /// layer as ICObjectInfo so outlet details can be written into it, and it is also handed to
    /// CpWaterPaymentLogic.Update when the stored coefficients are out of date.
    /// </summary>
    public class CpWaterPaymentModel : ModelBase, ICpWaterPaymentData, ISave, ICObjectInfo
    {

        #region binding properties

        /// <summary>
        /// Set by the RaisePropertyChanged override below. It carries [Cancel] so that changing it
        /// does not mark itself again.
        /// </summary>
        [Cancel, StopNotify]
        public bool IsChanged { get; set; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _Id;
        /// <summary>
        /// Id
        /// </summary>
        public string Id
        {
            get { return _Id; }
            set
            {
                if (_Id != value)
                {
                    _Id = value;
                    RaisePropertyChanged("Id");
                }
            }
        }


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _OrganizationId;
        /// <summary>
        /// Код организации с которой вводится документ
        /// </summary>
        public string OrganizationId
        {
            get { return _OrganizationId; }
            set
            {
                if (_OrganizationId != value)
                {
                    _OrganizationId = value;
                    RaisePropertyChanged("OrganizationId");
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _LineNum;
        /// <summary>
        /// Порядковый номер сброса
        /// </summary>
        public short LineNum
        {
            get { return _LineNum; }
            set
            {
                if (_LineNum != value)
                {
                    _LineNum = value;
                    RaisePropertyChanged("LineNum");
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte _WoLim;
        /// <summary>
        /// Признак Сброса в пределах лимита
        /// </summary>
        public byte WoLim
        {
            get { return _WoLim; }
            set
            {
                if (_WoLim != value)
                {
                    _WoLim = value;
                    RaisePropertyChanged("WoLim");
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _CfEsWt;
        /// <summary>
        /// Ценз
        /// </summary>
        public decimal CfEsWt
        {
            get { return _CfEsWt; }
            set
            {
                if (_CfEsWt != value)
                {
                    _CfEsWt = value;
                    RaisePropertyChanged("CfEsWt");
                }
            }
        }

        /// <summary>
        /// Recalculated value the editable CfEsWt is compared with; the brush, the warning and
        /// ValidateCoeffs read it. It is private, so no property-change notification is ever raised
        /// for it.
        /// </summary>
        [Cancel]
        private decimal CfEsWtValid { get; set; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _CfPa;
        public decimal CfPa
        {
            get { return _CfPa; }
            set
            {
                if (_CfPa != value)
                {
                    _CfPa = value;
                    RaisePropertyChanged("CfPa");
                }
            }
        }


        /// <summary>
        /// Recalculated CfPa from the main calculator, compared with the editable CfPa to colour
        /// its box and show the warning.
        /// </summary>
        [Cancel]
        private decimal CfPaValid { get; set; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _CfPi;
        public decimal CfPi
        {
            get { return _CfPi; }
            set
            {
                if (_CfPi != value)
                {
                    _CfPi = value;
                    RaisePropertyChanged("CfPi");
                }
            }
        }

        /// <summary>
        /// Recalculated CfPi. Unlike the other three, it has no brush and does not count toward
        /// IsCoeffWarningVisible; only ValidateCoeffs copies it over.
        /// </summary>
        [Cancel]
        private decimal CfPiValid { get; set; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? _CfNd;
        public decimal? CfNd
        {
            get { return _CfNd; }
            set
            {
                if (_CfNd != value)
                {
                    _CfNd = value;
                    RaisePropertyChanged("CfNd");
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? _CfVr;
        public decimal? CfVr
        {
            get { return _CfVr; }
            set
            {
                if (_CfVr != value)
                {
                    _CfVr = value;
                    RaisePropertyChanged("CfVr");
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? _MgFon;
        public decimal? MgFon
        {
            get { return _MgFon; }
            set
            {
                if (_MgFon != value)
                {
                    _MgFon = value;
                    RaisePropertyChanged("MgFon");
                }
            }
        }

        /// <summary>
        /// Recalculated MgFon, read from the selected outlet's row in ListCobject.DataByOrg; it is
        /// 0 when no outlet is chosen.
        /// </summary>
        [Cancel]
        private decimal? MgFonValid { get; set; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _LocAddr;
        public string LocAddr
        {
            get { return _LocAddr; }
            set
            {
                if (_LocAddr != value)
                {
                    _LocAddr = value;
                    RaisePropertyChanged("LocAddr");
                }
            }
        }






        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int? _ObjOrdNum;
        public int? ObjOrdNum
        {
            get { return _ObjOrdNum; }
            set
            {
                if (_ObjOrdNum != value)
                {
                    _ObjOrdNum = value;
                    RaisePropertyChanged("ObjOrdNum");
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _ObjName;
        public string ObjName
        {
            get { return _ObjName; }
            set
            {
                if (_ObjName != value)
                {
                    _ObjName = value;
                    RaisePropertyChanged("ObjName");
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<EntypesRowModel> _ObjCategoryList;
        public List<EntypesRowModel> ObjCategoryList
        {
            get { return _ObjCategoryList; }
            set
            {
                if (_ObjCategoryList != value)
                {
                    _ObjCategoryList = value;
                    RaisePropertyChanged("ObjCategoryList");
                }
            }
        }

        /// <summary>
        /// Has no DebuggerBrowsable attribute and, unlike the other setters, writes the field only
        /// inside ChangeObjCategory, which also fills ObjCategoryStr.
        /// </summary>
        private byte? _ObjCategory;
        public byte? ObjCategory
        {
            get { return _ObjCategory; }
            set
            {
                if (_ObjCategory != value)
                {
                    if (ChangeObjCategory(value)) RaisePropertyChanged("ObjCategory");
                }
            }
        }


        /// <summary>
        /// Compares old and new as nullable ints and returns false when they match, so no
        /// notification is raised. When the value is non-null it must be a Code that exists in
        /// ObjCategoryList, because First throws InvalidOperationException if no row matches.
        /// </summary>
        private bool ChangeObjCategory(byte? value)
        {
            int? intNew = value == null ? null : (int?)Convert.ToInt32(value);
            int? intOld = ObjCategory == null ? null : (int?)Convert.ToInt32(ObjCategory);
            if (intNew == intOld) return false;

            _ObjCategory = value;
            // The display name comes from the category list built in the constructor. For example,
            // assigning 2 copies the Name of the row whose Code is 2, and null clears the name.
            ObjCategoryStr = _ObjCategory == null ? null : ObjCategoryList.First(t => t.Code == _ObjCategory).Name;
            return true;

        }



        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _ObjCategoryStr;
        public string ObjCategoryStr
        {
            get { return _ObjCategoryStr; }
            set
            {
                if (_ObjCategoryStr != value)
                {
                    _ObjCategoryStr = value;
                    RaisePropertyChanged("ObjCategoryStr");
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _EoObjName;
        public string EoObjName
        {
            get { return _EoObjName; }
            set
            {
                if (_EoObjName != value)
                {
                    _EoObjName = value;
                    RaisePropertyChanged("EoObjName");
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _ObjCode;
        public string ObjCode
        {
            get { return _ObjCode; }
            set
            {
                if (_ObjCode != value)
                {
                    _ObjCode = value;
                    RaisePropertyChanged("ObjCode");
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _ObjLocAddr;
        public string ObjLocAddr
        {
            get { return _ObjLocAddr; }
            set
            {
                if (_ObjLocAddr != value)
                {
                    _ObjLocAddr = value;
                    RaisePropertyChanged("ObjLocAddr");
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _CObjectParentId;
        public string CObjectParentId
        {
            get { return _CObjectParentId; }
            set
            {
                if (_CObjectParentId != value)
                {
                    _CObjectParentId = value;
                    RaisePropertyChanged("CObjectParentId");
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _Year;
        /// <summary>
        /// Расчетный год
        /// </summary>
        public short Year
        {
            get { return _Year; }
            set
            {
                if (_Year != value)
                {
                    _Year = value;
                    RaisePropertyChanged("Year");
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _CpTotalOkatoId;
        public string CpTotalOkatoId
        {
            get { return _CpTotalOkatoId; }
            set
            {
                if (_CpTotalOkatoId != value)
                {
                    _CpTotalOkatoId = value;
                    RaisePropertyChanged("CpTotalOkatoId");
                }
            }
        }

        /// <summary>
        /// Has no DebuggerBrowsable attribute. Assigning through the setter triggers business-layer
        /// loads, so GetData, CreateNew and ChangeExisting write _CObjectId directly and raise the
        /// notification by hand.
        /// </summary>
        private string _CObjectId;
        public string CObjectId
        {
            get { return _CObjectId; }
            set
            {
                if (_CObjectId != value)
                {
                    if (value == _CObjectId) return;
                    _CObjectId = value;
                    // Runs before the CObjectId notification is raised, so by the time bound views
                    // re-read CObjectId the coefficients and address already belong to the new
                    // outlet.
                    AfterCahngeCObject();
                    RaisePropertyChanged("CObjectId");
                }
            }
        }


        /// <summary>
        /// вызывается после успешной проверки на изменение выпуска,
        /// </summary>
        private void AfterCahngeCObject()
        {
            // Passes this model as ICObjectInfo so the business layer can fill in outlet details
            // for the new _CObjectId.
            TheBusinessLayer.CObjectLogic.GetInfo(_CObjectId, this);
            // Loads the outlet into the calculation layer before RefreshCoeff queries the main
            // calculator with the same CObjectId.
            TheBusinessLayer.CalculateLogic.CLLoadCObject(_CObjectId);
            // If fact rows already exist, RefreshCoeff keeps the user's coefficients and only
            // raises the warning. With no rows, it overwrites them with the recalculated values.
            RefreshCoeff();
            RefreshLocAddress();
            RaisePropertyChanged("IsCObjectTerr");
            RaisePropertyChanged("IsCobjectOther");
            RaisePropertyChanged("IsEnabledAutoCreateFact");
        }





        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _IsCalcPaymentClose;
        [Cancel]
        public bool IsCalcPaymentClose
        {
            get { return _IsCalcPaymentClose; }
            set
            {
                if (_IsCalcPaymentClose != value)
                {
                    _IsCalcPaymentClose = value;
                    RaisePropertyChanged("IsCalcPaymentClose");
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _RptPeriod;
        public int RptPeriod
        {
            get { return _RptPeriod; }
            set
            {
                if (_RptPeriod != value)
                {
                    _RptPeriod = value;
                    RaisePropertyChanged("RptPeriod");
                }
            }
        }





        /// <summary>
        /// Lazily created outlet list. The first read calls RefreshCobjects, so OrganizationId,
        /// CpTotalOkatoId and IsCalcPaymentClose should be set before it is bound.
        /// </summary>
        private CObjectShared _ListCobject;
        public CObjectShared ListCobject
        {
            get
            {
                if (_ListCobject == null)
                    RefreshCobjects();
                return _ListCobject;
            }
        }

        private DocumentCtrlShared _ListDocuments;
        public DocumentCtrlShared ListDocuments
        {
            get
            {
                if (_ListDocuments == null)
                    RefreshDocuments();
                return _ListDocuments;
            }
        }

        /// <summary>
        /// Lazily loaded fact rows for this Id. Many getters and the total sums read
        /// ListCpWaterFact.Data, so reading any of them can trigger the load.
        /// </summary>
        private CpWaterFactShared _ListCpWaterFact;
        [Cancel]
        public CpWaterFactShared ListCpWaterFact
        {
            get
            {
                if (_ListCpWaterFact == null)
                    RefreshCpWaterFacts();
                return _ListCpWaterFact;
            }
        }

        private OrgAquaPollutantShared _ListOrgAquaPollutant;
        public OrgAquaPollutantShared ListOrgAquaPollutant
        {
            get
            {
                if (_ListOrgAquaPollutant == null)
                    RefreshOrgAquaPollutant();
                return _ListOrgAquaPollutant;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<decimal> _ListCfFb;
        /// <summary>
        /// Список коэффициентов Фбнорм
        /// </summary>
        public List<decimal> ListCfFb
        {
            get { return _ListCfFb; }
            set
            {
                if (_ListCfFb != value)
                {
                    _ListCfFb = value;
                    RaisePropertyChanged("ListCfFb");
                }
            }
        }

        /// <summary>
        /// Sum of the SPDS column over the fact rows, refreshed by RefreshTotalSum. Because it has
        /// [Cancel], recomputing it does not mark the record as changed.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _TSPDS;
        [Cancel]
        public decimal TSPDS
        {
            get { return _TSPDS; }
            set
            {
                if (_TSPDS != value)
                {
                    _TSPDS = value;
                    RaisePropertyChanged("TSPDS");
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _TSLim;
        [Cancel]
        public decimal TSLim
        {
            get { return _TSLim; }
            set
            {
                if (_TSLim != value)
                {
                    _TSLim = value;
                    RaisePropertyChanged("TSLim");
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _TSSvLim;
        [Cancel]
        public decimal TSSvLim
        {
            get { return _TSSvLim; }
            set
            {
                if (_TSSvLim != value)
                {
                    _TSSvLim = value;
                    RaisePropertyChanged("TSSvLim");
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _TSWater;
        [Cancel]
        public decimal TSWater
        {
            get { return _TSWater; }
            set
            {
                if (_TSWater != value)
                {
                    _TSWater = value;
                    RaisePropertyChanged("TSWater");
                }
            }
        }

        /// <summary>
        /// Period start date. GetData sets it before anything else, and the coefficient calls and
        /// GetCfFbList depend on it, so it must be set before CreateNew, ChangeExisting or
        /// RefreshCoeff run.
        /// </summary>
        public DateTime BeginDate;



        /// <summary>
        /// The outlet can only be changed while no fact rows exist. As soon as one is added this
        /// returns false.
        /// </summary>
        [Cancel]
        public bool IsEnabledCobject
        {
            get
            {
                // Reading ListCpWaterFact runs the lazy load, so the null check on the list itself
                // is only a guard.
                return ListCpWaterFact == null || !ListCpWaterFact.Data.Any();
            }
        }



        /// <summary>
        /// можно ли запускать пересчет
        /// </summary>
        [Cancel]
        public bool IsEnabledAutoCreateFact
        {
            get
            {
                return CObjectId != null;
            }
        }


        /// <summary>
        /// можно ли запускать пересчет
        /// </summary>
        [Cancel]
        public bool IsEnabledReCreateFact
        {
            get
            {
                // Recalculation is offered only in an open period that already has fact rows. A
                // closed period always returns false.
                return !IsCalcPaymentClose && ListCpWaterFact != null && ListCpWaterFact.Data.Any();
            }
        }

        /// <summary>
        /// если территория, то будет доступно автозаполнение ЗВ по документам
        /// </summary>
        [Cancel]
        public bool IsCObjectTerr
        {
            get
            {
                // Queries the business layer on every read. An outlet counts as a territory when
                // its Type is 1, and no outlet gives false.
                return CObjectId != null && TheBusinessLayer.CObjectLogic.GetCObject(CObjectId, (CObjectEntity a) => a.Type) == 1;
            }
        }

        /// <summary>
        /// если не территория, то будут доступны нормативы и объем прочих сбросов
        /// </summary>
        [Cancel]
        public bool IsCobjectOther
        {
            get
            {
                return CObjectId != null && !IsCObjectTerr;
            }
        }

        /// <summary>
        /// для прогнозного периода будет "ожидаемый сброс", для отчетного "фактический сброс"
        /// </summary>
        [Cancel]
        public string LabelFact
        {
            get
            {
                // Any RptPeriod other than 5, including 0 before data is loaded, gives the
                // actual-discharge label.
                return RptPeriod == 5 ? "Ожидаемый сброс,\nвсего" : "Фактический сброс,\nвсего";
            }
        }

        /// <summary>
        /// цвет текстбокса
        /// </summary>
        [Cancel]
        public SolidColorBrush CfEsWtBrush
        {
            get
            {
                // Returns null, the default look, when the period is closed or the value matches
                // the recalculated one. Otherwise it highlights the box; for example, a stored 1.0
                // against a recalculated 1.1 is highlighted.
                return IsCalcPaymentClose || CfEsWt == CfEsWtValid ? null : AppHelper.NotValidBrush;
            }
        }


        /// <summary>
        /// цвет текстбокса
        /// </summary>
        [Cancel]
        public SolidColorBrush CfPaBrush
        {
            get
            {
                return IsCalcPaymentClose || CfPa == CfPaValid ? null : AppHelper.NotValidBrush;
            }
        }

        /// <summary>
        /// цвет текстбокса
        /// </summary>
        [Cancel]
        public SolidColorBrush MgFonBrush
        {
            get
            {
                return IsCalcPaymentClose || MgFon == MgFonValid ? null : AppHelper.NotValidBrush;
            }
        }


        [Cancel]
        public Visibility IsCoeffWarningVisible
        {
            get
            {
                // Shown only in an open period when at least one of CfPa, CfEsWt or MgFon differs
                // from its recalculated value. CfPi is not part of this test.
                return !IsCalcPaymentClose && (CfPa != CfPaValid || CfEsWt != CfEsWtValid || MgFon != MgFonValid) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Besides notifying, this marks the record as changed for any property without [Cancel].
        /// Every name passed in must be a public property of this type: GetProperty with no binding
        /// flags finds only public members, and a name it misses yields null, which is then
        /// dereferenced.
        /// </summary>
        public override void RaisePropertyChanged(string fieldName)
        {
            base.RaisePropertyChanged(fieldName);
            // Once IsChanged is true, the short-circuit skips the reflection lookup on later
            // notifications. Only ChangeExisting, or a direct assignment, clears the flag again.
            if (!IsChanged && !GetType().GetProperty(fieldName).GetCustomAttributes(typeof(CancelAttribute), true).Any()) IsChanged = true;
        }


        #endregion


        #region constructor
        /// <summary>
        /// конструктор, используемый для проверки
        /// </summary>
        public CpWaterPaymentModel()
        {
            // The category list must exist before ObjCategory is assigned, because
            // ChangeObjCategory looks names up in it. The object initializer in GetData relies on
            // this, since the constructor runs before the initializer sets ObjCategory.
            ObjCategoryList = EntypesModel.GetData(23).Where(t => t.Code < 5).ToList();
        }
        #endregion

        #region commands

        #region RefreshTotal

        /// <summary>
        /// Each total follows the same pattern: with no fact rows it is 0, otherwise it is the
        /// column sum.
        /// </summary>
        private void RefreshTotalSPDS()
        {
            // Sum over a nullable column skips null entries, so SPDS values 10, null and 5 give
            // 15. The ?? 0 guards the nullable result.
            TSPDS = ListCpWaterFact.Data == null || !ListCpWaterFact.Data.Any() ? 0 : ListCpWaterFact.Data.Sum(t => t.SPDS) ?? 0;
        }

        private void RefreshTotalSLim()
        {
            TSLim = ListCpWaterFact.Data == null || !ListCpWaterFact.Data.Any() ? 0 : ListCpWaterFact.Data.Sum(t => t.SLim) ?? 0;
        }

        private void RefreshTotalSSvLim()
        {
            TSSvLim = ListCpWaterFact.Data == null || !ListCpWaterFact.Data.Any() ? 0 : ListCpWaterFact.Data.Sum(t => t.SSvLim) ?? 0;
        }

        private void RefreshTotalSWater()
        {
            // The SWater sum has no ?? 0 fallback, unlike the other three totals.
            TSWater = ListCpWaterFact.Data == null || !ListCpWaterFact.Data.Any() ? 0 : ListCpWaterFact.Data.Sum(t => t.SWater);
        }


        /// <summary>
        /// Recomputes all four totals from the current fact rows. Callers run it after the rows are
        /// reloaded, as Refresh does.
        /// </summary>
        public void RefreshTotalSum()
        {
            RefreshTotalSLim();
            RefreshTotalSPDS();
            RefreshTotalSSvLim();
            RefreshTotalSWater();
        }


        #endregion

        /// <summary>
        /// Обновляет список доступных к сбросу выпусков.
        /// </summary>
        private void RefreshCobjects()
        {
            // Reuses one list instance and reloads it in place, so views bound to ListCobject keep
            // the same object.
            if (_ListCobject == null)
                _ListCobject = new CObjectShared();
            // In a closed period the outlets are fetched by organization alone; in an open one
            // they are also filtered by CpTotalOkatoId.
            if (IsCalcPaymentClose)
                _ListCobject.GetDataNotWasteByOrg(OrganizationId);
            else
                _ListCobject.GetDataNotWasteByOrg(OrganizationId, CpTotalOkatoId);
            RaisePropertyChanged("ListCobject");
        }

        /// <summary>
        /// Обновляет список документов сброса
        /// </summary>
        public void RefreshDocuments()
        {
            if (_ListDocuments == null)
                _ListDocuments = new DocumentCtrlShared();
            // Documents are fetched for this record's Id together with the current CObjectId, so a
            // new record (Id null) or no selected outlet are both passed through unchanged.
            _ListDocuments.GetDocumentsByWaterId(Id, CObjectId);
            RaisePropertyChanged("ListDocuments");
        }

        /// <summary>
        /// Обновить список сбросов поверхностных вод
        /// </summary>
        public void RefreshCpWaterFacts()
        {
            if (_ListCpWaterFact == null)
                _ListCpWaterFact = new CpWaterFactShared();
            // The closed flag is passed along with the Id, so a closed and an open period can load
            // different rows for the same record.
            _ListCpWaterFact.GetData(Id, IsCalcPaymentClose);
            RaisePropertyChanged("ListCpWaterFact");
        }

        private void RefreshOrgAquaPollutant()
        {
            if (_ListOrgAquaPollutant == null)
                _ListOrgAquaPollutant = new OrgAquaPollutantShared();
            // In a closed period, the pollutant list is built from the record's own fact rows,
            // projecting OrgPollutantId and NoneRFIName into rows. In an open period, it comes
            // from the organization's mapping.
            if (IsCalcPaymentClose)//если ждем отчетный, то берем сообственные ЗВ из сбросов
                _ListOrgAquaPollutant.DataInEmiss =
                    new ObservableCollection<OrgAquaPollutantRowModel>(
                        TheBusinessLayer.CpWaterFactLogic.GetCpWaterFactsFilter<OrgAquaPollutantRowModel>(Id,
                        f => f.Select(t => new OrgAquaPollutantRowModel
                        {
                            OrgPolId = t.OrgPollutantId,
                            Name = t.NoneRFIName,
                        })));
            else//иначе берем из сопоставления
                _ListOrgAquaPollutant.GetDataInEmiss(OrganizationId);
            RaisePropertyChanged("ListOrgAquaPollutant");
        }



        /// <summary>
        /// копненты ширина буфер зоны фактические
        /// </summary>
        private void RefreshCfPa()
        {
            // Asks the main calculator for the value at BeginDate for the current outlet, then
            // raises CfPaBrush so the box colour reflects the new comparison.
            BelteVo.IMainCalc calc = FenbeZa.BusinessLayer.Common.CLMain.GetMainCalc();
            CfPaValid = Convert.ToDecimal(calc.GetCfPa(BeginDate, CObjectId));
            RaisePropertyChanged("CfPaBrush");
        }

        /// <summary>
        /// коэффициент индексации
        /// </summary>
        private void RefreshCfPi()
        {
            BelteVo.IMainCalc calc = FenbeZa.BusinessLayer.Common.CLMain.GetMainCalc();
            // No brush exists for CfPi, so no extra notification is raised here.
            CfPiValid = Convert.ToDecimal(calc.GetCfPi(CObjectId, BeginDate));
        }

        /// <summary>
        /// коэфициент поверхностная вода
        /// </summary>
        private void RefreshCfEsWt()
        {
            BelteVo.IMainCalc calc = FenbeZa.BusinessLayer.Common.CLMain.GetMainCalc();
            CfEsWtValid = Convert.ToDecimal(calc.GetCfEsWt(CObjectId, CpTotalOkatoId, BeginDate));
            // Uses the outlet, the total id and BeginDate. Raising CfEsWtBrush re-evaluates the
            // highlight.
            RaisePropertyChanged("CfEsWtBrush");
        }

        private void RefreshMgFon()
        {
            // With an outlet selected, its Id must appear exactly once in ListCobject.DataByOrg.
            // SingleOrDefault throws on duplicates, and a missing row leaves null, which is then
            // dereferenced.
            MgFonValid = CObjectId == null ? 0 : ListCobject.DataByOrg.SingleOrDefault(o => o.Id == CObjectId).MgFon;
            RaisePropertyChanged("MgFonBrush");
        }



        private void RefreshLocAddress()
        {
            // The address is reloaded only in an open period, so a closed record keeps its stored
            // LocAddr. Clearing the outlet also clears the address.
            if (!IsCalcPaymentClose)
                LocAddr = CObjectId == null ? null : TheBusinessLayer.CObjectLogic.GetCObject(CObjectId, a => a.Location);
        }

        /// <summary>
        /// пересчитывает и выставляет все параметры, которые расчитываются автоматом - коэффициенты и лимит массы, объем сброса не меняет
        /// </summary>
        public void RefreshCoeff()
        {
            // All four recalculated values are refreshed before anything compares them, because
            // both the warning and ValidateCoeffs read every one of them.
            RefreshCfPa();
            RefreshCfPi();
            RefreshCfEsWt();
            RefreshMgFon();
            // When fact rows exist, the user's values stay and only the warning is re-evaluated.
            // When there are none, ValidateCoeffs overwrites them silently.
            if (ListCpWaterFact.Data.Any())
                RaisePropertyChanged("IsCoeffWarningVisible");
            else
                ValidateCoeffs();
        }



        [Cancel]
        public string AutoButtonLabel
        {
            get
            {
                // The label switches to the recalculate wording once fact rows exist.
                return ListCpWaterFact.Data != null && ListCpWaterFact.Data.Any() ? "Пересчитать, обновить ЗВ" : "Подставить ЗВ";
            }
        }

        [Cancel]
        public string AutoButtonTooltip
        {
            get
            {
                return ListCpWaterFact.Data != null && ListCpWaterFact.Data.Any()
                        ? "Обновить список ЗВ по документам (только добавление), пересчитать нормативы, коэффициенты и суммы платы"
                        : "Сформировать спикок ЗВ из документов, подставить нормативы и коэффициенты"
                    ;
            }
        }

        #region methods

        /// <summary>
        /// Заполнение окна данными, если Id - существующает значение, то получится изменение существующей записи, если null - будет добавление новой
        /// </summary>
        public void GetData(string id, string cpTotalOkatoId)
        {
            // CpTotalOkatoId and BeginDate come first because CreateNew, ChangeExisting and the
            // coefficient calls all read them.
            CpTotalOkatoId = cpTotalOkatoId;
            // The false flag passed here is also passed to CLLoadTotalOkato on the next line.
            BeginDate = TheBusinessLayer.CalculateLogic.GetCpBeginDate(cpTotalOkatoId, false);
            TheBusinessLayer.CalculateLogic.CLLoadTotalOkato(CpTotalOkatoId, false);//начало расчетов для расчетов
            // Loads the stored calculation for an existing record before ChangeExisting triggers
            // coefficient refreshes that may read it.
            if (id != null)//если идет изменение, при этом расчеты закрыты, загружаем его, т.к. данные будут нужны при последующих вычислениях
                TheBusinessLayer.CpWaterPaymentLogic.CLLoadCalc(id, true);

            if (id == null)
            {
                //если ид нет, то получаем следующий номер
                CreateNew(cpTotalOkatoId);
            }
            else
            {
                // The initializer writes _CObjectId directly, so building this temporary copy does
                // not run AfterCahngeCObject. Its period fields come from the linked CalcPayment
                // of the total.
                CpWaterPaymentModel data = TheBusinessLayer.CpWaterPaymentLogic.GetCpWaterPayment<CpWaterPaymentModel>(id,
                    cp => new CpWaterPaymentModel
                    {
                        Id = cp.Id,
                        _CObjectId = cp.CObjectId,
                        CpTotalOkatoId = cp.CpTotalOkatoId,
                        LineNum = cp.LineNum,
                        WoLim = cp.WoLim,
                        LocAddr = cp.LocAddr,

                        Year = cp.CpTotalOkato.CalcPayment.RptYear,
                        RptPeriod = cp.CpTotalOkato.CalcPayment.RptPeriod,
                        IsCalcPaymentClose = cp.CpTotalOkato.CalcPayment.CpmClose,
                        OrganizationId = cp.CpTotalOkato.CalcPayment.OrganizationId,

                        CfNd = cp.CpTotalOkato.CalcPayment.CfNd,
                        CfVr = cp.CpTotalOkato.CalcPayment.CfVr,

                        CfPa = cp.CfPa,
                        CfPi = cp.CfPi,
                        CfEsWt = cp.CfEsWt,

                        MgFon = cp.MgFon,

                        ObjOrdNum = cp.ObjOrdNum,
                        ObjName = cp.ObjName,
                        ObjCategory = cp.ObjCategory,
                        EoObjName = cp.EoObjName,
                        ObjCode = cp.ObjCode,
                        ObjLocAddr = cp.ObjLocAddr
                    });
                // Copies the loaded values into this instance, runs Refresh and then clears
                // IsChanged.
                ChangeExisting(data);

                // Refresh has already run RefreshCoeff. With no fact rows, ValidateCoeffs copied
                // the recalculated values into this model while data still holds the stored ones.
                // Any mismatch therefore means the stored record is stale, and this model is
                // written back.
                if (!IsCalcPaymentClose && !ListCpWaterFact.Data.Any() && (data.CfPa != CfPaValid || data.CfPi != CfPi || data.CfEsWt != CfEsWtValid || data.MgFon != MgFonValid))
                    //если редактируем в открытом периоде, нет ЗВ, а коэффициенты различаются, значит изменились еще документы для коэффициентов, которые должны бы быть
                    //сразу записаны, проверяем, что только коэффициенты (при открытой вкладке записано верное значение)
                    TheBusinessLayer.CpWaterPaymentLogic.Update(this);
            }
        }


        private void CreateNew(string cpTotalOkatoId)
        {
            // _CObjectId is cleared directly so that no outlet loading is triggered, then the
            // notification is raised by hand.
            Id = null;
            _CObjectId = null;
            RaisePropertyChanged("CObjectId");
            MgFon = 0;
            // The line number is the next free one for this total, as returned by
            // CpWaterPaymentLogic.
            LineNum = TheBusinessLayer.CpWaterPaymentLogic.GetNextLineNumberInCpWaterPayment(cpTotalOkatoId);
            WoLim = 0;
            // Relies on BeginDate, which GetData set beforehand.
            ListCfFb = TheBusinessLayer.CalculateLogic.GetCfFbList(BeginDate);
            CalcPaymentRowModel data = TheBusinessLayer.CalcPaymentLogic.GetRptPeriodIsClose(cpTotalOkatoId, o => new CalcPaymentRowModel { CpmClose = o.CpmClose, RptYear = o.RptYear, RptPeriod = o.RptPeriod, OrgId = o.Organization.Id });
            Year = data.RptYear;
            RptPeriod = data.RptPeriod;
            ObjOrdNum = null;
            ObjName = null;
            ObjCategory = null;
            EoObjName = null;
            ObjCode = null;
            ObjLocAddr = null;

            // The closed flag and OrganizationId must be set before Refresh, because the list
            // loaders and coefficient logic branch on them.
            IsCalcPaymentClose = data.CpmClose;
            OrganizationId = data.OrgId;


            // IsChanged is not cleared here, so a new record leaves Refresh already marked as
            // changed.
            Refresh();
        }

        private void ChangeExisting(CpWaterPaymentModel data)
        {
            #region data
            Id = data.Id;
            // Writing the field skips the setter's business-layer calls. The manual notification
            // updates bindings but also marks IsChanged, which is cleared at the end.
            _CObjectId = data._CObjectId;
            RaisePropertyChanged("CObjectId");
            OrganizationId = data.OrganizationId;
            IsCalcPaymentClose = data.IsCalcPaymentClose;
            RptPeriod = data.RptPeriod;

            CfPa = data.CfPa;
            CfPi = data.CfPi;
            CfEsWt = data.CfEsWt;

            MgFon = data.MgFon;

            CfNd = data.CfNd;
            CfVr = data.CfVr;


            LineNum = data.LineNum;
            WoLim = data.WoLim;
            LocAddr = data.LocAddr;
            // Recomputed from BeginDate rather than copied, since the loaded copy never fills
            // ListCfFb.
            ListCfFb = TheBusinessLayer.CalculateLogic.GetCfFbList(BeginDate);
            // In a closed period, the outlet details saved with the record are used. In an open
            // one, GetInfo fills them from the current outlet.
            if (data.IsCalcPaymentClose)
            {
                ObjOrdNum = data.ObjOrdNum;
                ObjName = data.ObjName;
                ObjCategory = data.ObjCategory;
                EoObjName = data.EoObjName;
                ObjCode = data.ObjCode;
                ObjLocAddr = data.ObjLocAddr;
            }
            else
                TheBusinessLayer.CObjectLogic.GetInfo(_CObjectId, this);
            Year = data.Year;
            #endregion

            Refresh();
            // Refresh raises notifications for properties without [Cancel], such as ListCobject
            // and ListDocuments, so the flag is reset after it; a freshly loaded record then
            // starts unchanged.
            IsChanged = false;
        }

        /// <summary>
        /// обновляет все списки и коэффициенты для полей материнского объекта
        /// </summary>
        private void Refresh()
        {
            // Outlets, documents and fact rows load first, because RefreshCoeff, RefreshMgFon and
            // the totals below read them.
            RefreshCobjects();
            RefreshDocuments();
            RefreshCpWaterFacts();
            // A closed period keeps its stored coefficients and only re-evaluates the brushes. An
            // open period recalculates them when an outlet is selected.
            if (IsCalcPaymentClose)
            {//для закрытого периода выставляет как было
                RaisePropertyChanged("CfPaBrush");
                RaisePropertyChanged("CfEsWtBrush");
                RaisePropertyChanged("MgFonBrush");
                RaisePropertyChanged("IsCoeffWarningVisible");
            }
            else if (!string.IsNullOrEmpty(CObjectId))
                //иначе грузим коэффициенты, только если выпуск выбран
                RefreshCoeff();
            // Runs after the fact rows are loaded, because the closed-period branch builds
            // pollutants from those rows.
            RefreshOrgAquaPollutant();
            // Totals are summed only after the fact rows have been reloaded.
            RefreshTotalSum();
            RefreshLocAddress();


            // These derived properties have no backing fields, so they are re-announced for the
            // view to re-read after a reload.
            RaisePropertyChanged("IsEnabledCobject");
            RaisePropertyChanged("IsEnabledAutoCreateFact");
            RaisePropertyChanged("IsCobjectOther");
            RaisePropertyChanged("IsCObjectTerr");
            RaisePropertyChanged("LabelFact");
            RaisePropertyChanged("AutoButtonLabel");
            RaisePropertyChanged("AutoButtonTooltip");
        }

        /// <summary>
        /// перезаписывает коэффициенты на правильные, не вызывая вычисления, если объема сброса не заведено, надо вызывать после того, как все коэффициенты будут расчитаны
        /// </summary>
        public void ValidateCoeffs()
        {
            // Copies each recalculated value over its editable one. For example, a CfPa of 1.0
            // with a recalculated 1.1 becomes 1.1, and its brush is cleared.
            if (CfEsWt != CfEsWtValid)
            {
                CfEsWt = CfEsWtValid;
                RaisePropertyChanged("CfEsWtBrush");
            }
            if (CfPa != CfPaValid)
            {
                CfPa = CfPaValid;
                RaisePropertyChanged("CfPaBrush");
            }
            // CfPi has no brush, so only the value is replaced.
            if (CfPi != CfPiValid)
                CfPi = CfPiValid;
            if (MgFon != MgFonValid)
            {
                MgFon = MgFonValid;
                RaisePropertyChanged("MgFonBrush");
            }

            //перегрузка подсказки
            RaisePropertyChanged("IsCoeffWarningVisible");
        }
        #endregion
        #endregion


        #region methods valid

        /// <summary>
        /// The only rule checked is that an outlet is chosen, so the result is false whenever
        /// CObjectId is null or empty.
        /// </summary>
        public override bool IsValid(DevExpress.XtraEditors.DXErrorProvider.ErrorInfo info = null, string propertyName = null)
        {
            bool result = true;
            // A null property name is treated as an empty one, which is also among the names
            // checked below.
            if (propertyName == null)
                propertyName = string.Empty;

            if (string.IsNullOrEmpty(CObjectId))
            {
                result = false;
                // The error text is added only when ErrorInfoBuilder.IsNeedToWriteInfo accepts the
                // requested name against the empty name and "CObjectId". The result is false
                // either way.
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "CObjectId" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new DevExpress.XtraEditors.DXErrorProvider.ErrorInfo() { ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical, ErrorText = "Выпуск/производственная территория - обязательное поле." });
            }

            return result;
        }

        public override void BeginEdit()
        {
        }

        public override void CancelEdit()
        {
        }

        public override void EndEdit()
        {
        }

        #endregion

    }
}
