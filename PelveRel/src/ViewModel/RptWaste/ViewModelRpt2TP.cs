/*
 * Edits one waste report: it holds the report model, builds per-row commands over its list of
 * facts, and checks the report before it can be closed. Grid selection sets CurrentFact. Moving
 * away from a changed, error-free row saves it through SaveFact, which writes each fact on its own
 * through Rpt2TPFactLogic. Save writes the report header through Rpt2TPLogic and first reconciles
 * the facts when the stored year and the edited year fall on opposite sides of the 2016/2017
 * boundary. The bulk-add commands call Save when the view model is dirty and stop if
 * Model.IsChanged is still true afterwards. Setting RptClose validates the report before closing
 * it and reloads the model when it is reopened.
 */
using PelveRel.Model.RptWaste;
using PelveRel.Model.Shared;
using PelveRel.Utils;
using FenbeZa.BusinessLayer;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;
using DalsaZo;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PelveRel.View;
using DevExpress.Xpf.Grid;
namespace PelveRel.ViewModel.RptWaste
{
    /// <summary>
    /// Binds to the page that DocYear casts as PageRpt2TP and reads its dgFacts grid, so it expects
    /// that page to be the current inner report frame.
    /// </summary>
    public class ViewModelRpt2TP: ViewModelRptBase<Rpt2TPModel>
    {
        #region Model

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Rpt2TPModel _Model;

        /// <summary>
        /// Raises a change only when the reference differs; reopening the report replaces the whole
        /// model through this setter so bindings pick up the reloaded data.
        /// </summary>
        public override Rpt2TPModel Model
        {
            get { return _Model; }
            set
            {
                if (_Model != value)
                {
                    _Model = value;
                    RaisePropertyChanged("Model");
                }
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Starts from a new, empty report model.
        /// </summary>
        public ViewModelRpt2TP(): this(new Rpt2TPModel())
        {
            
        }

        /// <summary>
        /// Each command is built once here; only EditFact, DeleteFact and OpenWasteFinder carry a
        /// can-execute check, and the rest are always enabled.
        /// </summary>
        public ViewModelRpt2TP(Rpt2TPModel model): base(model)
        {
            this.Model = model;
            InitFact = new RelayCommand(initFact);
            EditFact = new RelayCommand(editFact, canEditFact);
            AddAllOrgPol = new RelayCommand(addAllOrgPol);
            AddPolByCalc = new RelayCommand(addPolByCalc);
            CalcISPOTX = new RelayCommand(calcISPOTX);
            CalcSOTX = new RelayCommand(calcSOTX);
            CalcTransf = new RelayCommand(calcTransf);
            CalcRazm = new RelayCommand(calcRazm);
            DeleteFact = new RelayCommand(deleteFact, canDeleteFact);
            OpenWasteFinder = new RelayCommand(openWasteFinder, canOpenWasteFinder);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Shown when Model.Is2017 is true; IsNot2017Visible below is its exact complement.
        /// </summary>
        public Visibility Is2017Visible
        {
            get { return Model.Is2017 ? Visibility.Visible : Visibility.Collapsed;}
        }

        public Visibility IsNot2017Visible
        {
            get { return Model.Is2017 ? Visibility.Collapsed : Visibility.Visible; }
        }

        /// <summary>
        /// Model.Is2017 selects the column caption: a three-line caption when true, a single word
        /// when false.
        /// </summary>
        public string UseHeader
        {
            get { return Model.Is2017 ? "Утилизировано" + Environment.NewLine + "отходов" + Environment.NewLine +  "всего" : "Использовано" ; }
        }

        /// <summary>
        /// The base word is always shown; Model.Is2017 only adds two extra lines below it.
        /// </summary>
        public string DefusedHeader {
            get { return "Обезврежено"  + (Model.Is2017 ? Environment.NewLine + "отходов" + Environment.NewLine + "всего" : "") ; }
        }

        /// <summary>
        /// The year selects which columns and captions apply, so every property that reads
        /// Model.Is2017 is raised again after the year is stored.
        /// </summary>
        public short DocYear
        {
            get { return Model.DocYear; }
            set
            {
                if(DocYear != value)
                {
                    if (value == Model.DocYear)
                        return;
                    Model.DocYear = value;
                    RaisePropertyChanged("Is2017Visible");
                    RaisePropertyChanged("IsNot2017Visible");
                    RaisePropertyChanged("UseHeader");
                    RaisePropertyChanged("DefusedHeader");
                    // Reaches the page through the main window's DataContext and resets each
                    // column's VisibleIndex to its position in Columns, e.g. the fourth column
                    // gets 3, so columns shown again after the change reappear in declared order.
                    var view = ((ViewModelFrmMain)Application.Current.MainWindow.DataContext).InnerReportFrame.ViewModel.InnerFrame as PageRpt2TP;
                    for (int i = 0; i < view.dgFacts.Columns.Count; i++)
                        view.dgFacts.Columns[i].VisibleIndex = i;
                    
                    RaisePropertyChanged("DocYear");
                }    
            }
        }

        /// <summary>
        /// Hides the base flag: only closing (true) runs validation, and reopening (false) goes
        /// straight to the base setter and a reload.
        /// </summary>
        public new bool RptClose
        {
            get { return base.RptClose; }
            set
            {
                if (RptClose != value)
                {
                    if (value == base.RptClose)
                        return;
                    if(value)
                    {
                        // Errors gathered: an empty OKVED list, no facts at all, and facts whose
                        // organisation pollutant has an empty PolCodeView.
                        List<string> errors = new List<string>();
                        if (Model.ListOkved.Count < 1)
                            errors.Add("Необходимо указать ОКВЭД!");

                        if (Model.Facts.Count < 1)
                            errors.Add("Необходимо указать хотя бы один отход!");

                        var emptyCodeRecords = string.Empty;
                        foreach (var f in Model.Facts)
                        {
                            // Finds the fact's organisation pollutant by OrgPolId in DataInEmiss;
                            // each fact without a code adds its NoneFKKOName as an indented line.
                            if (string.IsNullOrEmpty(Model.ListOrgWastePollutant.DataInEmiss.First(t=> t.OrgPolId == f.OrgPolId).PolCodeView))
                                emptyCodeRecords += "  " + f.NoneFKKOName + Environment.NewLine;
                        }

                        if (!string.IsNullOrEmpty(emptyCodeRecords))
                            errors.Add("Не указаны коды ФККО для следующих отходов:" + Environment.NewLine + emptyCodeRecords + "Если отход не имеет утвержденного кода ФККО, то необходимо выбрать ближайшую группу (с кодом оканчивающимся на 0) из классификатора." + Environment.NewLine + "Для указания кода ФККО перейдите в реестр, выберите природопользователя и задайте код ФККО на закладке 'Загрязняющие вещества'.");

                        // Any error shows them all at once, separated by blank lines, and returns
                        // without changing base.RptClose or raising RptClose.
                        if (errors.Any())
                        {
                            DXMessageBox.Show(CommonHelper.Concat(Environment.NewLine + Environment.NewLine, errors.ToArray()), "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        
                    }

                    // After the flag is set, closing calls UpdateOrgPol for the report, and
                    // reopening reloads the full model by Id through the Model setter.
                    base.RptClose = value;
                    if(base.RptClose)
                        ApplicationFacade.TheBusinessLayer.Rpt2TPLogic.UpdateOrgPol(Model.Id);
                    else 
                        Model = Rpt2TPModel.GetData(Model.Id);
                    RaisePropertyChanged("RptClose");
                }
                
            }
        }

        #region IsMainOrg
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isMainOrg;

        public bool IsMainOrg { get { return isMainOrg; } set { if (isMainOrg != value) { isMainOrg = value; RaisePropertyChanged("IsMainOrg"); } } }

        /// <summary>
        /// Visible only when IsMainOrg and IsOrg are both true.
        /// </summary>
        public Visibility MergeRptVisible {
            get { return IsMainOrg && IsOrg ? Visibility.Visible : Visibility.Collapsed;}
        }

        #endregion

        #region CurrentFact 

        [Cancel]
        private Rpt2TPFactModel _CurrentFact { get; set; }

        /// <summary>
        /// Before switching, a changed previous row with an empty Error is saved; SaveFact(null)
        /// still sees the old row because _CurrentFact is replaced only afterwards.
        /// </summary>
        public Rpt2TPFactModel CurrentFact
        {
            get { return _CurrentFact; }
            set
            {
                if (CurrentFact != value)
                {
                    if (_CurrentFact != null && _CurrentFact.IsChanged && string.IsNullOrEmpty(CurrentFact.Error))
                        SaveFact(null);
                    _CurrentFact = value;
                    RaisePropertyChanged("CurrentFact");
                }   
            }
        }
        #endregion
        #endregion
        #region Methods

        /// <summary>
        /// Saves only when CanSave and IsValid(false, true) both pass; otherwise nothing is written
        /// and the current Id is returned unchanged.
        /// </summary>
        public string Save()
        {
            if (CanSave() && IsValid(false, true))
            {
                // A new report (null Id) or one with no facts skips reconciliation, because there
                // is no stored year or no rows to adjust.
                if (Model.Id != null && Model.Facts.Any())
                {
                    short year = ApplicationFacade.TheBusinessLayer.Rpt2TPLogic.GetRpt2TP<short>(Model.Id, t=> t.DocYear);
                    if (year != Model.DocYear)
                    {
                        // Example: stored year 2017 and edited year 2016 clears the 2017-only
                        // fields in the store and nulls Proc, ISPOTXRecicl, ISPOTXProc, SOTXProc
                        // and TrProc in memory; the reverse case only updates the Is2017 flags.
                        if (year > 2016 && Model.DocYear < 2017)
                        {
                            ApplicationFacade.TheBusinessLayer.Rpt2TPFactLogic.Clear2017Fields(Model.Id);
                            foreach (var f in Model.Facts)
                            {
                                f.Proc = f.ISPOTXRecicl = f.ISPOTXProc = f.SOTXProc = f.TrProc = null;
                                f.Is2017 = Model.Is2017;
                            }
                        }
                        else if (year < 2017 && Model.DocYear > 2016)
                        {
                            foreach (var f in Model.Facts)
                                f.Is2017 = Model.Is2017;
                        }
                    }
                    
                }
                // Clearing IsChanged after the write is what the bulk commands check to decide
                // whether the save happened.
                ApplicationFacade.TheBusinessLayer.Rpt2TPLogic.CreateOrUpdate(Model);
                Model.IsChanged = false;
            }
            return Model.Id;
        }

        #region InitFact

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICommand _InitFact;

        public ICommand InitFact
        {
            get { return _InitFact; }
            private set
            {
                if (_InitFact != value)
                {
                    _InitFact = value;
                    RaisePropertyChanged("InitFact");
                }
            }
        }

        /// <summary>
        /// Stamps the selected fact with the report Id, FKKO type and Is2017 flag; it requires
        /// CurrentFact to be set.
        /// </summary>
        private void initFact(object param)
        {
            CurrentFact.Rpt2TPWasteId = Model.Id;
            CurrentFact.FKKOType = Model.FKKOType;
            CurrentFact.Is2017 = Model.Is2017;
        }
        #endregion

        #region addAllOrgPolCommand
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICommand _AddAllOrgPol;

        public ICommand AddAllOrgPol
        {
            get { return _AddAllOrgPol; }
            private set
            {
                if (_AddAllOrgPol != value)
                {
                    _AddAllOrgPol = value;
                    RaisePropertyChanged("AddAllOrgPol");
                }
            }
        }

        /// <summary>
        /// A dirty view model is saved first; if Model.IsChanged is still true, the save did not
        /// run, so the command stops before adding rows to an unsaved report.
        /// </summary>
        private void addAllOrgPol(object param)
        {
            if (IsChanged)
            {
                Save();
                if (Model.IsChanged)
                    return;
            }
            // Loads the organisation's waste pollutants, projected to rows with their id, waste
            // code, name and class.
            var orgPollutants = ApplicationFacade.TheBusinessLayer.OrganizationLogic
                .GetOrgWastePollutant(Model.OrganizationId, t => t.Select(a => new OrgWastePollutantRowModel
                    {
                        OrgPolId = a.Id,
                        PolCode = a.Waste.Code,
                        PolName = a.NoneFKKOName,
                        Class = a.WSType.Value
                    }));
            foreach (var p in orgPollutants)
            {
                // Pollutants already present as facts are skipped, so running the command again
                // adds only new ones.
                if (!Model.Facts.Any(t => t.OrgPolId == p.OrgPolId))
                {
                    var fact = new Rpt2TPFactModel
                    {
                        Rpt2TPWasteId = Model.Id,
                        FKKOType = Model.FKKOType,
                        Is2017 = Model.Is2017,
                        OrgPolId = p.OrgPolId,
                        Code = p.PolCode,
                        NoneFKKOName = p.PolName,
                        WSType = p.Class.Value
                    };
                
                    // Each new fact is written to the store before it is added to Facts, so each
                    // added row already has a stored record.
                    ApplicationFacade.TheBusinessLayer.Rpt2TPFactLogic.CreateOrUpdate(fact);
                    Model.Facts.Add(fact);
                }
                
            }
            Model.IsChanged = false;
        }

        #endregion    

        #region AddPolByCalc
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICommand _AddPolByCalc;

        public ICommand AddPolByCalc
        {
            get { return _AddPolByCalc; }
            private set
            {
                if (_AddPolByCalc != value)
                {
                    _AddPolByCalc = value;
                    RaisePropertyChanged("AddPolByCalc");
                }
            }
        }

        /// <summary>
        /// Uses the same save-first guard as addAllOrgPol; AutoCreateFacts returning false leaves
        /// the facts and IsChanged untouched and shows nothing.
        /// </summary>
        private void addPolByCalc(object param)
        {
            if(IsChanged)
            {
                Save();
                if (Model.IsChanged)
                    return;
            }
            if (ApplicationFacade.TheBusinessLayer.Rpt2TPLogic.AutoCreateFacts(Model.Id))
            {
                // The facts are built on the server side, so the list is reloaded from the store
                // before the confirmation message.
                Model.RefreshFacts();
                Model.IsChanged = false;
                DXMessageBox.Show("Проверьте итоги по хранению и захоронению отходов, передаче на использование и обезвреживание." + Environment.NewLine + "При необходимости внесите уточнения в отчет.", "Отчет 2-ТП (отходы) рассчитан", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        #endregion

        #region openWasteFinder
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICommand _OpenWasteFinder;

        public ICommand OpenWasteFinder
        {
            get { return _OpenWasteFinder; }
            private set
            {
                if (_OpenWasteFinder != value)
                {
                    _OpenWasteFinder = value;
                    RaisePropertyChanged("OpenWasteFinder");
                }
            }
        }

        /// <summary>
        /// A null result means the dialog was cancelled, and nothing changes.
        /// </summary>
        private void openWasteFinder(object param)
        {
            var orgpolId = OpenWasteFinderDialog();
            if (orgpolId == null)
                return;
            // With no row selected, a new fact is created, stamped by initFact and added; the
            // previous selection was null, so the CurrentFact setter saves nothing here.
            if (CurrentFact == null)
            {
                CurrentFact = new Rpt2TPFactModel();
                initFact(null);
                Model.Facts.Add(CurrentFact);
            }
            // Assigns the chosen pollutant, saves the fact at once, then raises OrgPolId on the
            // fact so the grid re-reads the row.
            CurrentFact.OrgPolId = orgpolId;
            SaveFact(null);
            CurrentFact.RaisePropertyChanged("OrgPolId");

        }
        #endregion

        #region foolTableCalc

        #region CalcISPOTX
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICommand _CalcISPOTX;
        public ICommand CalcISPOTX
        {
            get { return _CalcISPOTX; }
            private set
            {
                if (_CalcISPOTX != value)
                {
                    _CalcISPOTX = value;
                    RaisePropertyChanged("CalcISPOTX");
                }
            }
        }

        /// <summary>
        /// Forwards to the selected fact's own calculation; with no row selected it does nothing.
        /// The three commands below follow the same pattern.
        /// </summary>
        private void calcISPOTX(object param)
        {
            if(CurrentFact == null)
                return;
            CurrentFact.CalcISPOTX();
        }

        #endregion

        #region CalcSOTX
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICommand _CalcSOTX;
        public ICommand CalcSOTX
        {
            get { return _CalcSOTX; }
            private set
            {
                if (_CalcSOTX != value)
                {
                    _CalcSOTX = value;
                    RaisePropertyChanged("CalcSOTX");
                }
            }
        }

        private void calcSOTX(object param)
        {
            if(CurrentFact == null)
                return;
            CurrentFact.CalcSOTX();
        }

        #endregion

        #region CalcTransf
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICommand _CalcTransf;
        public ICommand CalcTransf
        {
            get { return _CalcTransf; }
            private set
            {
                if (_CalcTransf != value)
                {
                    _CalcTransf = value;
                    RaisePropertyChanged("CalcTransf");
                }
            }
        }

        private void calcTransf(object param)
        {
            if (CurrentFact == null)
                return;
            CurrentFact.CalcTransf();
        }

        #endregion

        #region CalcRazm
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICommand _CalcRazm;
        public ICommand CalcRazm
        {
            get { return _CalcRazm; }
            private set
            {
                if (_CalcRazm != value)
                {
                    _CalcRazm = value;
                    RaisePropertyChanged("CalcRazm");
                }
            }
        }

        private void calcRazm(object param)
        {
            if (CurrentFact == null)
                return;
            CurrentFact.CalcRazm();
        }

        #endregion
        #endregion

        #region EditFact 

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICommand _EditFact;

        public ICommand EditFact
        {
            get { return _EditFact; }
            private set
            {
                if (_EditFact != value)
                {
                    _EditFact = value;
                    RaisePropertyChanged("EditFact");
                }
            }
        }

        /// <summary>
        /// Opens a modal editor over the whole fact list, starting at the selected index, editable
        /// only when the report is not read-only; unsaved rows (empty Id) are ignored.
        /// </summary>
        public void editFact(object param)
        {
            if (CurrentFact == null || string.IsNullOrEmpty(CurrentFact.Id))
                return;

            var frm = new frmRpt2TPFact
            {
                DataContext = new ViewModelRpt2TPFact(Model.Facts, Model.Facts.IndexOf(CurrentFact), Model.Is2017, !IsReadOnly),
                Owner = Application.Current.MainWindow
            };
            frm.ShowDialog();
        }

       
        #endregion

        #region setData

        /// <summary>
        /// Serves both as the grid's row-validation handler and as a direct save with null; the row
        /// is taken from the event only when nothing is selected.
        /// </summary>
        public void SaveFact(GridRowValidationEventArgs e)
        {
            if(CurrentFact == null && e != null && e.Row != null)
                CurrentFact = (Rpt2TPFactModel)e.Row;
            
            // IsChanged is cleared before validation, so an invalid row is not saved again by the
            // CurrentFact setter when the selection moves.
            CurrentFact.IsChanged = false;
            if (CurrentFact.IsValid())
                ApplicationFacade.TheBusinessLayer.Rpt2TPFactLogic.CreateOrUpdate(CurrentFact);
            else
            {
                // An invalid row rejects the grid's validation when called from the grid, and the
                // fact's Error text is shown in both cases.
                if(e != null)
                    e.IsValid = false;
                DXMessageBox.Show(CurrentFact.Error, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion

        #region DeleteFact

        /// <summary>
        /// Editing needs a stored fact, i.e. a selected row with a non-empty Id.
        /// </summary>
        public bool canEditFact(object param)
        {
            return CurrentFact != null && !string.IsNullOrEmpty(CurrentFact.Id);
        }

        /// <summary>
        /// Deleting also needs the report to be editable.
        /// </summary>
        public bool canDeleteFact(object param)
        {
            return !IsReadOnly && canEditFact(null);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICommand _DeleteFact;

        public ICommand DeleteFact
        {
            get { return _DeleteFact; }
            private set
            {
                if (_DeleteFact != value)
                {
                    _DeleteFact = value;
                    RaisePropertyChanged("DeleteFact");
                }
            }
        }


        /// <summary>
        /// IsChanged is cleared before removal, so if removal moves the selection the CurrentFact
        /// setter will not save the deleted row; if Delete throws, the row stays in Facts and the
        /// message is shown instead.
        /// </summary>
        private void deleteFact(object param)
        {
            try
            {
                ApplicationFacade.TheBusinessLayer.Rpt2TPFactLogic.Delete(CurrentFact.Id);
                CurrentFact.IsChanged = false;
                Model.Facts.Remove(CurrentFact);
            }
            catch (Exception ex)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("показатель", ex.Message);
            }
        }
        #endregion
        #endregion
    }
}
