/*
 * Holds an editable report model that loads from the business layer, keeps two derived totals
 * current as inputs change, and validates them. GetData builds the model by writing backing
 * members directly, then Refresh runs the base refresh, SetRptOkatoById and a reload of the fact
 * rows into Facts. Setting UsedRecult, UsedImprove or UsedOther recomputes UsedTotal, and a
 * changed UsedTotal, StoredBegin or RemovedV recomputes StoredEnd, so one edit can ripple through
 * both totals. Both formulas come from Rpt2TPRecultLogic. IsValid rejects a negative UsedTotal or
 * StoredEnd.
 */
using PelveRel.Model.Shared;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;
using DevExpress.Xpf.Grid;
using DevExpress.XtraEditors.DXErrorProvider;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Forms;


namespace PelveRel.Model.RptWaste
{
    public class Rpt2TPRecultModel : RptModelBase,
        IRpt2TPRecultData, IRptBase
    {
        /// <summary>
        /// Used as the factory target in GetData, so it only fills ListDisturbType and leaves every
        /// report value to the object initializer.
        /// </summary>
        public Rpt2TPRecultModel()
        {
            ListDisturbType = EntypesModel.GetData(32);
        }

        /// <summary>
        /// Sets up a new, unsaved report for one organization; Id stays unset, so a later
        /// RefreshFacts returns before loading anything.
        /// </summary>
        public Rpt2TPRecultModel(string orgId)
        {
            Type = 25;
            OrganizationId = orgId;
            ListDisturbType = EntypesModel.GetData(32);
            // Going 31 days back makes a report created early in January default to the year just
            // ended, while one created in mid-year keeps the current year.
            var dt = DateTime.Now.AddDays(-31.0);
            // Writes the backing member rather than a setter.
            _DocYear = (Int16)(dt.Year);
            CopyParentAttr();
        }

        public static Rpt2TPRecultModel GetData(string Id)
        {
            // When RptClose is true, names and registration codes come from the report's own saved
            // copies; otherwise they are read live from the linked Organization and RPN records.
            // Inputs such as _StoredBegin and _UsedRecult go to backing members so their setters
            // do not run CalcStoredEnd or CalcUsedTotal and overwrite the stored totals during
            // loading.
            Rpt2TPRecultModel d = TheBusinessLayer.Rpt2TPRecultLogic.GetRpt2TPRecult<Rpt2TPRecultModel>
                (Id, (Rpt2TPRecultEntity rpt) => new Rpt2TPRecultModel()
                {
                    //CopyModelBase
                    Id = rpt.Id,
                    Type = rpt.Type,
                    FName = rpt.RptClose ? rpt.FName : rpt.Organization.Fname,
                    SName = rpt.RptClose ? rpt.SName : rpt.Organization.Sname,
                    Rosprir = rpt.RptClose ? rpt.Rosprir : rpt.RPN.FName,
                    AddrStr = rpt.AddrStr,
                    AppStr = rpt.AppStr,
                    _DocYear = rpt.DocYear,
                    DocDate = rpt.DocDate,
                    Inn = rpt.RptClose ? rpt.Inn : rpt.Organization.Inn,
                    Kpp = rpt.RptClose ? rpt.Kpp : rpt.Organization.Kpp,
                    Ogrn = rpt.RptClose ? rpt.Ogrn : rpt.Organization.Ogrn,
                    Okpo = rpt.RptClose ? rpt.Okpo : rpt.Organization.Okpo,
                    Phone = rpt.Phone,
                    Official = rpt.Official,
                    FioOfficial = rpt.FioOfficial,
                    CreateDate = rpt.CreateDate,
                    RpnId = rpt.RPNId,
                    RptClose = rpt.RptClose,
                    EDocId = rpt.EDocId,
                    RptPages = rpt.RptPages,
                    RptRegNum = rpt.RptRegNum,
                    OrganizationId = rpt.OrganizationId,
                    OkatoId = rpt.OkatoId,
                    _RptOkatoId = rpt.RptOkatoId,

                    //rpt2TPRecult
                    _StoredBegin = rpt.StoredBegin,
                    RemovedS = rpt.RemovedS,
                    _RemovedV = rpt.RemovedV,
                    _UsedTotal = rpt.UsedTotal,
                    _UsedRecult = rpt.UsedRecult,
                    _UsedImprove = rpt.UsedImprove,
                    _UsedOther = rpt.UsedOther,
                    Improved = rpt.Improved,
                    StoredEnd = rpt.StoredEnd,
                    CObjectId = rpt.CObjectId
                });
            // Refresh needs the Id set by the initializer, because RefreshFacts returns early when
            // Id is empty.
            d.Refresh();
            // Reset after Refresh so the newly loaded model starts out unmodified.
            d.IsChanged = false;
            return d;
        }
        #region StoredBegin
        /// <summary>
        /// Private auto-property acting as the backing store, which lets GetData assign the loaded
        /// value without triggering the recalculation in StoredBegin's setter.
        /// </summary>
        private Nullable<decimal> _StoredBegin { get; set; }
        public Nullable<decimal> StoredBegin
        {
            get { return _StoredBegin; }
            set
            {
                if (StoredBegin != value)
                {
                    _StoredBegin = value;

                    // The new value is stored before recalculating, because CalcStoredEnd reads
                    // _StoredBegin and not the incoming value.
                    CalcStoredEnd();

                    // Runs after the recalculation, so StoredEnd's change notification is raised
                    // before this property's own.
                    RaisePropertyChanged("StoredBegin");
                }
            }
        }
        #endregion
        #region RemovedS
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Nullable<decimal> _RemovedS;
        /// <summary>
        /// Unlike RemovedV, this value takes no part in any calculation and its setter only stores
        /// and notifies.
        /// </summary>
        public Nullable<decimal> RemovedS
        {
            get { return _RemovedS; }
            set
            {
                if (_RemovedS != value)
                {
                    _RemovedS = value;
                    RaisePropertyChanged("RemovedS");
                }
            }
        }
        #endregion
        #region RemovedV
        private Nullable<decimal> _RemovedV { get; set; }
        public Nullable<decimal> RemovedV
        {
            get { return _RemovedV; }
            set
            {
                if (RemovedV != value)
                {
                    _RemovedV = value;

                    CalcStoredEnd();

                    RaisePropertyChanged("RemovedV");
                }
            }
        }
        #endregion
        #region UsedTotal
        private Nullable<decimal> _UsedTotal { get; set; }
        /// <summary>
        /// Can be set directly, but any later change to UsedRecult, UsedImprove or UsedOther
        /// replaces it with the recomputed sum of those inputs.
        /// </summary>
        public Nullable<decimal> UsedTotal
        {
            get { return _UsedTotal; }
            set
            {
                // If the recomputed total equals the current one, nothing happens and StoredEnd is
                // not recalculated.
                if (UsedTotal != value)
                {
                    _UsedTotal = value;

                    CalcStoredEnd();

                    RaisePropertyChanged("UsedTotal");
                }
            }
        }

        /// <summary>
        /// Reads the three backing members and assigns through the StoredEnd setter, so a
        /// notification is raised only when the result differs.
        /// </summary>
        private void CalcStoredEnd()
        {
            StoredEnd = TheBusinessLayer.Rpt2TPRecultLogic.CalcStoredEnd(_StoredBegin, _RemovedV, _UsedTotal);
        }
        #endregion
        #region UsedRecult
        private Nullable<decimal> _UsedRecult { get; set; }
        public Nullable<decimal> UsedRecult
        {
            get { return _UsedRecult; }
            set
            {
                if (UsedRecult != value)
                {
                    _UsedRecult = value;

                    // Goes through UsedTotal's setter, so an edit here can in turn recalculate
                    // StoredEnd.
                    CalcUsedTotal();

                    RaisePropertyChanged("UsedRecult");
                }
            }
        }
        #endregion
        #region UsedImprove
        private Nullable<decimal> _UsedImprove { get; set; }
        public Nullable<decimal> UsedImprove
        {
            get { return _UsedImprove; }
            set
            {
                if (UsedImprove != value)
                {
                    _UsedImprove = value;

                    CalcUsedTotal();

                    RaisePropertyChanged("UsedImprove");
                }
            }
        }
        #endregion
        #region UsedOther
        private Nullable<decimal> _UsedOther { get; set; }
        public Nullable<decimal> UsedOther
        {
            get { return _UsedOther; }
            set
            {
                if (UsedOther != value)
                {
                    _UsedOther = value;

                    CalcUsedTotal();

                    RaisePropertyChanged("UsedOther");
                }
            }
        }

        /// <summary>
        /// The result is assigned to the public UsedTotal, not _UsedTotal, which is what carries
        /// the change on to CalcStoredEnd.
        /// </summary>
        private void CalcUsedTotal()
        {
            UsedTotal = TheBusinessLayer.Rpt2TPRecultLogic.CalcUsedTotal(_UsedRecult, _UsedImprove, _UsedOther);
        }
        #endregion
        #region Improved
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Nullable<decimal> _Improved;
        /// <summary>
        /// Not used by either calculation.
        /// </summary>
        public Nullable<decimal> Improved
        {
            get { return _Improved; }
            set
            {
                if (_Improved != value)
                {
                    _Improved = value;
                    RaisePropertyChanged("Improved");
                }
            }
        }
        #endregion
        #region StoredEnd
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Nullable<decimal> _StoredEnd;
      
        // Вычисл. от StoredBegin, RemovedV и UsedTotal
        public Nullable<decimal> StoredEnd
        {
            get { return _StoredEnd; }
            // Has no recalculation of its own, so a value written here stays until StoredBegin,
            // RemovedV or UsedTotal changes again.
            set
            {
                if (_StoredEnd != value)
                {
                    _StoredEnd = value;
                    RaisePropertyChanged("StoredEnd");
                }
            }
        }
        #endregion
        #region Facts
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ObservableCollection<Rpt2TPRecultFactModel> _Facts;
        /// <summary>
        /// Refilled by RefreshFacts, which replaces the whole collection instead of adding rows to
        /// the existing one.
        /// </summary>
        public ObservableCollection<Rpt2TPRecultFactModel> Facts
        {
            get { return _Facts; }
            set
            {
                if (_Facts != value)
                {
                    _Facts = value;
                    RaisePropertyChanged("Facts");
                }
            }
        }
        #endregion
        #region ListDisturbType
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<EntypesRowModel> _ListDisturbType;
        public List<EntypesRowModel> ListDisturbType
        {
            get { return _ListDisturbType; }
            set
            {
                if (_ListDisturbType != value)
                {
                    _ListDisturbType = value;
                    RaisePropertyChanged("ListDisturbType");
                }
            }
        }
        #endregion

        /// <summary>
        /// The base refresh runs first, then the OKATO lookup, then the fact rows are reloaded.
        /// </summary>
        protected override void Refresh()
        {
            base.Refresh();
            this.SetRptOkatoById();
            this.RefreshFacts();
        }

        public void RefreshFacts()
        {
            // Clearing first empties the old collection for anything still bound to it, even when
            // the early return below leaves no replacement.
            if (this.Facts != null)
                this.Facts.Clear();   
            // A report with no Id has no stored facts, so Facts stays null or as the emptied old
            // collection.
            if (String.IsNullOrEmpty(this.Id))
                return;

            
            // Computed fact fields are written to their backing members so loading does not set
            // off their recalculations, and each row starts with IsChanged false.
            this.Facts = new ObservableCollection<Rpt2TPRecultFactModel>(TheBusinessLayer.Rpt2TPRecultFactLogic.GetRpt2TPRecultFacts<Rpt2TPRecultFactModel>(this.Id,
                            q => q.Select(f => new Rpt2TPRecultFactModel()
                            {
                                Id = f.Id,
                                DisturbType = f.DisturbType,

                                _DisturbBeginAll = f.DisturbBeginAll,
                                _ProcessingBegin = f.ProcessingBegin,
                                _DisturbAll = f.DisturbAll,
                                _WorkedDisturb = f.WorkedDisturb,
                                _All = f.All,
                                _Arable = f.Arable,
                                _Agricult = f.Agricult,
                                _Forest = f.Forest,
                                _Waters = f.Waters,
                                DisturbEndAll = f.DisturbEndAll,
                                ProcessingEnd = f.ProcessingEnd,
                                Rpt2TPRecultId = f.Rpt2TPRecultId,
                                IsChanged = false,
                            })));
        }
        /// <summary>
        /// The base result is combined with the local checks, and each failing check sets valid to
        /// false whether or not its message gets written.
        /// </summary>
        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            bool valid = base.IsValid(info, propertyName);
            // A null name is mapped to the empty string so it matches the empty-string entry in
            // the name lists passed below.
            if (propertyName == null) propertyName = string.Empty;

            // A lifted comparison on a null value is false, so a null UsedTotal passes this check.
            if (UsedTotal < 0)
            {
                valid = false;
                // The message is added only when IsNeedToWriteInfo approves, given the empty
                // string and "UsedTotal" as the names to match against propertyName.
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "UsedTotal" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo()
                    {
                        ErrorType = ErrorType.Critical,
                        ErrorText = "'Использовано плодородного слоя почвы, всего' не может быть меньше нуля."
                    });
            }
            // As above, a null StoredEnd does not fail this check.
            if (StoredEnd < 0)
            {
                valid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "StoredEnd" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo()
                    {
                        ErrorType = ErrorType.Critical,
                        ErrorText = "'Наличие заскладированного плодородного слоя почвы на конец периода' не может быть меньше нуля."
                    });
            }
            return valid;
        }

    }
}
