/*
 * Drives a report tree screen: the tree of organisations, report groups and reports on one side,
 * and an editing page for the selected node in InnerFrame on the other. One shared instance is
 * reached through ReportInstance; its constructor wires every RelayCommand and loads the tree on a
 * background task. When a node is selected, selectObject picks the page for that node's
 * TypeInTree, loads or builds its model, and calls a BeforeShow helper that re-raises the page's
 * derived properties and sets InnerFrame. The add commands put an empty model for the selected
 * organisation into the same pages. SaveInView then saves whichever page InnerFrame holds, and
 * after an insert AddTreeItem adds and selects the new node without reloading it. Delete, export,
 * search and navigation commands all act on Model.SelectedObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using PelveRel.Model.ReportTree;
using DalsaZo;
using PelveRel.View;
using System.Windows;
using PelveRel.Utils;
using PelveRel.Model.RptWaste;
using FenbeZa.BusinessLayer.ApplicationFacade;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;
using PelveRel.Properties;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using DraroRo;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace PelveRel.ViewModel.ReportTree
{
    /// <summary>
    /// View model behind the report tree tab. It also implements IViewModelReport, and InnerFrame,
    /// AllowAddObject and RaisePropertyChanged come from ViewModelUnderFrmMain.
    /// </summary>
    public class ViewModelReport : ViewModelUnderFrmMain,  IViewModelReport
    {
        /// <summary>
        /// Only reached from ReportInstance. It gives the instance its own new ReportModel.
        /// </summary>
        private ViewModelReport()
            : this(new ReportModel())
        {
        }

        /// <summary>
        /// Builds the commands first, then starts the tree load, so the bindings have commands
        /// before any data arrives.
        /// </summary>
        private ViewModelReport(ReportModel model) : base(model)
        {
            // The same model object goes to the base class and to Model, so both sides work on one
            // ReportModel.
            this.Model = model;
            // SelectObject, BeforeSelectObject, ExportXML, ExportXLS, LinkRPN, Find and
            // InitTreeView have no CanExecute predicate, so they are always enabled. Their
            // handlers depend on Model.SelectedObject or other state being set.
            SelectObject = new RelayCommand(selectObject);
            // Reloads the tree through the existing ReportTreeView collection. Unlike the startup
            // task, it does not replace the collection first.
            InitTreeView = new RelayCommand(p => this.Model.GetDataForTree());
            // All seven add commands share canAddRpt, so they are enabled together whenever any
            // tree node is selected.
            AddRptTechWaste = new RelayCommand(addRptTechWaste, canAddRpt);
            AddRpt2TP = new RelayCommand(addRpt2TP, canAddRpt);
            AddRpt2TPRecult = new RelayCommand(addRpt2TPRecult, canAddRpt);
            AddRptMSP = new RelayCommand(addRptMSP, canAddRpt);
            AddRptGoods = new RelayCommand(addRptGoods, canAddRpt);
            AddRptGoodsUtil = new RelayCommand(addRptGoodsUtil, canAddRpt);
            AddRptCalcUtil = new RelayCommand(addRptCalcUtil, canAddRpt);

            // Delete is guarded by canDelete, which needs a leaf node of a known type (see
            // IsDelRptVisible).
            Delete = new RelayCommand(delete, canDelete);
            ExportXML = new RelayCommand(exportXML);
            ExportXLS = new RelayCommand(exportXLS);
            LinkRPN = new RelayCommand(linkRPN);
            BeforeSelectObject = new RelayCommand(beforeSelectObject);
            // canSave and canCancel are not declared in this class, so their rules live in the
            // base class.
            Save = new RelayCommand(save, canSave);
            Cancel = new RelayCommand(cancel, canCancel);
            Find = new RelayCommand(find);
            // GoToPage takes the target page number as its command parameter. canGoToPage parses
            // that parameter too.
            GoToPage = new RelayCommand(goToPage, canGoToPage);

            // The tab shows a loading caption until the background task finishes. isTabEnabled
            // starts false, so the tab stays disabled until then.
            TabHeader = "Загрузка...";
            // Runs on a thread-pool thread, so the constructor and ReportInstance return before
            // the tree is loaded. A fresh ObservableCollection is assigned before GetDataForTree
            // fills it. Only after loading does the task enable the tab and switch the header to
            // the reports caption.
            Task.Factory.StartNew(() =>
            {
                this.Model.ReportTreeView = new System.Collections.ObjectModel.ObservableCollection<TreeViewItemReportModel>();
                this.Model.GetDataForTree();
                IsTabEnabled = true;
                TabHeader = "Отчеты";
            });
            // These calls run straight after the task is started, not after it completes, so they
            // do not wait for the tree load.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Null until ReportInstance is first read. After that it holds the one view model used for
        /// the report tab.
        /// </summary>
        private static ViewModelReport reportInstance = null;

        public static ViewModelReport ReportInstance
        {
            get
            {
                // The null-coalescing assignment creates the instance on first access. Every later
                // read returns that same object, so the commands, pages and tree state live as
                // long as the process.
                return reportInstance ?? (reportInstance = new ViewModelReport());
            }
        }

        #region=============================Model=================================
        private PelveRel.Model.ReportTree.ReportModel reportModel;

        /// <summary>
        /// Raises a change only when a different ReportModel reference is assigned. Changes inside
        /// the same model do not notify through this property.
        /// </summary>
        public PelveRel.Model.ReportTree.ReportModel Model
        {
            get { return reportModel; }
            set
            {
                if (reportModel != value)
                {
                    reportModel = value;
                    RaisePropertyChanged("Model");
                }
            }
        }
        #endregion

        #region=====================================Формы=========================

        #region=============PageRptTechWaste================
        /// <summary>
        /// Each report page has a private backing auto-property and a lazily creating getter. A
        /// page is built the first time its getter is read and is then reused for every later
        /// report of that type. Showing another report replaces the page's ViewModel.Model, so
        /// state kept on the page itself, such as grid column order, carries over unless reset.
        /// </summary>
        private PelveRel.View.PageRptTechWaste _viewRptTechWaste { get; set; }
        /// <summary>
        /// Reading this getter creates the page if needed, so just checking a page creates it.
        /// </summary>
        private PelveRel.View.PageRptTechWaste viewRptTechWaste
        {
            get 
            {
                if (_viewRptTechWaste == null)
                    _viewRptTechWaste = new PelveRel.View.PageRptTechWaste();
                return _viewRptTechWaste;
            }
        }
        #endregion

        #region=============PageRpt2TP================
        /// <summary>
        /// Same lazy pattern as the technical waste page. This page is reused for all 2-TP reports.
        /// </summary>
        private PelveRel.View.PageRpt2TP _viewRpt2TP { get; set; }
        private PelveRel.View.PageRpt2TP viewRpt2TP
        {
            get
            {
                if (_viewRpt2TP == null)
                    _viewRpt2TP = new PelveRel.View.PageRpt2TP();
                return _viewRpt2TP;
            }
        }
        #endregion

        #region=============PageRpt2TPRecult================
        /// <summary>
        /// Same lazy pattern. It is reused for every 2-TP recultivation report.
        /// </summary>
        private PelveRel.View.PageRpt2TPRecult _viewRpt2TPRecult { get; set; }
        private PelveRel.View.PageRpt2TPRecult viewRpt2TPRecult
        {
            get
            {
                if (_viewRpt2TPRecult == null)
                    _viewRpt2TPRecult = new PelveRel.View.PageRpt2TPRecult();
                return _viewRpt2TPRecult;
            }
        }
        #endregion

        #region=============PageRptMSP================
        /// <summary>
        /// Same lazy pattern. It is reused for every MSP report.
        /// </summary>
        private PelveRel.View.PageRptMSP _viewRptMSP { get; set; }
        private PelveRel.View.PageRptMSP viewRptMSP
        {
            get
            {
                if (_viewRptMSP == null)
                    _viewRptMSP = new PelveRel.View.PageRptMSP();
                return _viewRptMSP;
            }
        }
        #endregion

        #region=============PageRptGoods================
        /// <summary>
        /// Same lazy pattern. It is reused for every goods declaration.
        /// </summary>
        private PelveRel.View.PageRptGoods _viewRptGoods { get; set; }
        private PelveRel.View.PageRptGoods viewRptGoods
        {
            get
            {
                if (_viewRptGoods == null)
                    _viewRptGoods = new PelveRel.View.PageRptGoods();
                return _viewRptGoods;
            }
        }
        #endregion

        #region=============PageRptGoodsUtil================
        /// <summary>
        /// Same lazy pattern. It is reused for every goods utilisation report.
        /// </summary>
        private PelveRel.View.PageRptGoodsUtil _viewRptGoodsUtil { get; set; }
        private PelveRel.View.PageRptGoodsUtil viewRptGoodsUtil
        {
            get
            {
                if (_viewRptGoodsUtil == null)
                    _viewRptGoodsUtil = new PelveRel.View.PageRptGoodsUtil();
                return _viewRptGoodsUtil;
            }
        }
        #endregion

        #region=============PageRptCalcUtil================
        /// <summary>
        /// Same lazy pattern. It is reused for every calculation report.
        /// </summary>
        private PelveRel.View.PageRptCalcUtil _viewRptCalcUtil { get; set; }
        private PelveRel.View.PageRptCalcUtil viewRptCalcUtil
        {
            get
            {
                if (_viewRptCalcUtil == null)
                    _viewRptCalcUtil = new PelveRel.View.PageRptCalcUtil();
                return _viewRptCalcUtil;
            }
        }
        #endregion

        #region=============PageRptJoin================
        /// <summary>
        /// A single join page serves all seven group node types. selectObject gives it a new
        /// RptJoinModel with a different numeric code per group.
        /// </summary>
        private PelveRel.View.PageRptJoin _viewRptJoin { get; set; }
        private PelveRel.View.PageRptJoin viewRptJoin
        {
            get
            {
                if (_viewRptJoin == null)
                    _viewRptJoin = new PelveRel.View.PageRptJoin();
                return _viewRptJoin;
            }
        }
        #endregion

        #endregion

        #region ===============Видимость кнопок=======================
        /// <summary>
        /// True as soon as any node is selected, whatever its type, because IsEditAllowed treats
        /// None as "any type".
        /// </summary>
        public bool IsAddRptVisible
        {
            get
            {
                return IsEditAllowed(TypeInReportTree.None);
            }
        }

        public bool IsDelRptVisible
        {
            get
            {
                // Requires a selected node whose TypeInTree is not None and whose Contents is
                // null. An organisation or group node with a child list, even an empty one, is not
                // deletable, while a report leaf built without Contents is. With nothing selected,
                // the first check is false, so SelectedObject is never dereferenced.
                return IsEditAllowed(TypeInReportTree.None) && Model.SelectedObject.TypeInTree != TypeInReportTree.None && Model.SelectedObject.Contents == null;
            }
        }

        /// <summary>
        /// With None the only test is that something is selected. With any other type the selected
        /// node's TypeInTree must equal it. For example, IsEditAllowed(RptMSP) is false when a 2-TP
        /// report is selected.
        /// </summary>
        private bool IsEditAllowed(TypeInReportTree t)
        {
            return Model.SelectedObject != null && (t == TypeInReportTree.None || Model.SelectedObject.TypeInTree == t);
        }
        #endregion

        #region ===================Свойства формы=======================

        /// <summary>
        /// Stays false until the constructor's background task has loaded the tree.
        /// </summary>
        private bool isTabEnabled;

        public bool IsTabEnabled
        {
            get { return isTabEnabled; }
            set
            {
                if (isTabEnabled != value)
                {
                    isTabEnabled = value;
                    RaisePropertyChanged("IsTabEnabled");
                }
            }
        }

        /// <summary>
        /// Holds the loading caption during the tree load and the reports caption afterwards.
        /// </summary>
        private string tabHeader;

        public string TabHeader
        {
            get { return tabHeader; }
            set
            {
                if (tabHeader != value)
                {
                    tabHeader = value;
                    RaisePropertyChanged("TabHeader");
                }
            }
        }
        #endregion

        #region ICommand

        /// <summary>
        /// Each command property has a private setter that notifies only when the reference
        /// changes. The constructor assigns each one once.
        /// </summary>
        private ICommand selectObjectCommand;

        public ICommand SelectObject
        {
            get { return selectObjectCommand; }
            private set
            {
                if (selectObjectCommand != value)
                {
                    selectObjectCommand = value;
                    RaisePropertyChanged("SelectObject");
                }
            }
        }

        private ICommand initTreeViewCommand;

        public ICommand InitTreeView
        {
            get { return initTreeViewCommand; }
            private set
            {
                if (initTreeViewCommand != value)
                {
                    initTreeViewCommand = value;
                    RaisePropertyChanged("InitTreeView");
                }
            }
        }

        private ICommand saveCommand;

        public ICommand Save
        {
            get { return saveCommand; }
            private set
            {
                if (saveCommand != value)
                {
                    saveCommand = value;
                    RaisePropertyChanged("Save");
                }
            }
        }

        private ICommand addRptTechWasteCommand;

        public ICommand AddRptTechWaste
        {
            get { return addRptTechWasteCommand; }
            private set
            {
                if (addRptTechWasteCommand != value)
                {
                    addRptTechWasteCommand = value;
                    RaisePropertyChanged("AddRptTechWaste");
                }
            }
        }

        private ICommand addRpt2TPCommand;

        public ICommand AddRpt2TP
        {
            get { return addRpt2TPCommand; }
            private set
            {
                if (addRpt2TPCommand != value)
                {
                    addRpt2TPCommand = value;
                    RaisePropertyChanged("AddRpt2TP");
                }
            }
        }

        private ICommand addRpt2TPRecultCommand;

        public ICommand AddRpt2TPRecult
        {
            get { return addRpt2TPRecultCommand; }
            private set 
            {
                if (addRpt2TPRecultCommand != value)
                {
                    addRpt2TPRecultCommand = value;
                    RaisePropertyChanged("AddRpt2TPRecult");
                }
            }
        }

        private ICommand addRptMSPCommand;

        public ICommand AddRptMSP
        {
            get { return addRptMSPCommand; }
            private set
            {
                if (addRptMSPCommand != value)
                {
                    addRptMSPCommand = value;
                    RaisePropertyChanged("AddRptMSP");
                }
            }
        }

        private ICommand addRptGoodsCommand;

        public ICommand AddRptGoods
        {
            get { return addRptGoodsCommand; }
            private set
            {
                if (addRptGoodsCommand != value)
                {
                    addRptGoodsCommand = value;
                    RaisePropertyChanged("AddRptGoods");
                }
            }
        }

        private ICommand addRptGoodsUtilCommand;

        public ICommand AddRptGoodsUtil
        {
            get { return addRptGoodsUtilCommand; }
            private set
            {
                if (addRptGoodsUtilCommand != value)
                {
                    addRptGoodsUtilCommand = value;
                    RaisePropertyChanged("AddRptGoodsUtil");
                }
            }
        }

        private ICommand addRptCalcUtilCommand;

        public ICommand AddRptCalcUtil
        {
            get { return addRptCalcUtilCommand; }
            private set
            {
                if (addRptCalcUtilCommand != value)
                {
                    addRptCalcUtilCommand = value;
                    RaisePropertyChanged("AddRptCalcUtil");
                }
            }
        }
        private ICommand deleteCommand;

        public ICommand Delete
        {
            get { return deleteCommand; }
            private set
            {
                if (deleteCommand != value)
                {
                    deleteCommand = value;
                    RaisePropertyChanged("Delete");
                }
            }
        }

        private ICommand exportXMLCommand;

        public ICommand ExportXML
        {
            get { return exportXMLCommand; }
            private set
            {
                if (exportXMLCommand != value)
                {
                    exportXMLCommand = value;
                    RaisePropertyChanged("ExportXML");
                }
            }
        }

        private ICommand exportXLSCommand;

        public ICommand ExportXLS
        {
            get { return exportXLSCommand; }
            private set
            {
                if (exportXLSCommand != value)
                {
                    exportXLSCommand = value;
                    RaisePropertyChanged("ExportXLS");
                }
            }
        }

        private ICommand linkRPNCommand;

        public ICommand LinkRPN
        {
            get { return linkRPNCommand; }
            private set
            {
                if (linkRPNCommand != value)
                {
                    linkRPNCommand = value;
                    RaisePropertyChanged("LinkRPN");
                }
            }
        }

        private ICommand beforeSelectObjectCommand;

        public ICommand BeforeSelectObject
        {
            get { return beforeSelectObjectCommand; }
            private set
            {
                if (beforeSelectObjectCommand != value)
                {
                    beforeSelectObjectCommand = value;
                    RaisePropertyChanged("BeforeSelectObject");
                }
            }
        }

        private ICommand cancelCommand;

        public ICommand Cancel
        {
            get { return cancelCommand; }
            private set
            {
                if (cancelCommand != value)
                {
                    cancelCommand = value;
                    RaisePropertyChanged("Cancel");
                }
            }
        }

        private ICommand findCommand;

        public ICommand Find
        {
            get { return findCommand; }
            private set
            {
                if (findCommand != value)
                {
                    findCommand = value;
                    RaisePropertyChanged("Find");
                }
            }
        }

        private ICommand goToPageCommand;

        public ICommand GoToPage
        {
            get { return goToPageCommand; }
            private set
            {
                if (goToPageCommand != value)
                {
                    goToPageCommand = value;
                    RaisePropertyChanged("GoToPage");
                }
            }
        }
        #endregion====================================

        #region ============================Команды=============================
        /// <summary>
        /// Makes CanExecute of every add command match the add button visibility, so both follow
        /// the selection.
        /// </summary>
        private bool canAddRpt(object param)
        {
            return IsAddRptVisible;
        }

        /// <summary>
        /// Builds a new, unsaved technical waste report for the selected organisation and shows it
        /// in its page. AllowAddObject (base class) can veto the add, and then nothing changes.
        /// SelectedNote gets the report type caption instead of the node note.
        /// </summary>
        private void addRptTechWaste(object param)
        {
            if (!AllowAddObject())
                return;
            try
            {
                Model.SelectedNote = "Технический отчет по отходам";
                // RootOrg ?? Id: for a node under an organisation, RootOrg gives the owning
                // organisation. When RootOrg is null, the node's own Id is used, for example when
                // the organisation node itself is selected.
                viewRptTechWaste.ViewModel.Model = new RptTechWasteModel(Model.SelectedObject.RootOrg ?? Model.SelectedObject.Id);
                BeforeShowTechWaste();
                // Stores action code 1 on the tree model. SaveInView later reads Model.ActionType
                // to decide between adding a tree node and updating the selected node's note.
                AppHelper.SetActionType(1, Model);
            }
            catch (Exception ex)
            {
                // Any failure while building the model or page is only shown to the user. Steps
                // already done, such as SelectedNote, are not undone.
                DXMessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Same flow as the technical waste add, for a new 2-TP report.
        /// </summary>
        private void addRpt2TP(object param)
        {
            if (!AllowAddObject())
                return;
            try
            {
                Model.SelectedNote = "2-ТП (отходы)";
                viewRpt2TP.ViewModel.Model = new Rpt2TPModel(Model.SelectedObject.RootOrg ?? Model.SelectedObject.Id);
                BeforeShow2TP();
                AppHelper.SetActionType(1, Model);
                // Resets the reused page to its first tab, so a new report does not open on
                // whichever tab the previous report was left on.
                viewRpt2TP.ViewModel.TabIndex = 0;
            }
            catch (Exception ex)
            {
                DXMessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Same flow for a new 2-TP recultivation report, including the reset to the first tab.
        /// </summary>
        private void addRpt2TPRecult(object param)
        {
            if (!AllowAddObject())
                return;
            try
            {
                Model.SelectedNote = "2-ТП (рекультивация)";
                viewRpt2TPRecult.ViewModel.Model = new Rpt2TPRecultModel(Model.SelectedObject.RootOrg ?? Model.SelectedObject.Id);
                BeforeShow2TPRecult();
                AppHelper.SetActionType(1, Model);
                viewRpt2TPRecult.ViewModel.TabIndex = 0;
            }
            catch (Exception ex)
            {
                DXMessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Same flow for a new MSP report. Here the tab reset comes before the action code is
        /// stored.
        /// </summary>
        private void addRptMSP(object param)
        {
            if (!AllowAddObject())
                return;
            try
            {
                Model.SelectedNote = "Отчет МСП по отходам";
                viewRptMSP.ViewModel.Model = new RptMSPModel(Model.SelectedObject.RootOrg ?? Model.SelectedObject.Id);
                BeforeShowMSP();
                viewRptMSP.ViewModel.TabIndex = 0;
                AppHelper.SetActionType(1, Model);
            }
            catch (Exception ex)
            {
                DXMessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Same flow for a new goods declaration.
        /// </summary>
        private void addRptGoods(object param)
        {
            if (!AllowAddObject())
                return;
            try
            {
                Model.SelectedNote = "Декларация о количестве товаров";
                viewRptGoods.ViewModel.Model = new RptGoodsModel(Model.SelectedObject.RootOrg ?? Model.SelectedObject.Id);
                BeforeShowGoods();
                viewRptGoods.ViewModel.TabIndex = 0;
                AppHelper.SetActionType(1, Model);
            }
            catch (Exception ex)
            {
                DXMessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Same flow for a new goods utilisation report.
        /// </summary>
        private void addRptGoodsUtil(object param)
        {
            if (!AllowAddObject())
                return;
            try
            {
                Model.SelectedNote = "Отчет о выполнении нормативов утилизации отходов от использования товаров";
                viewRptGoodsUtil.ViewModel.Model = new RptGoodsUtilModel(Model.SelectedObject.RootOrg ?? Model.SelectedObject.Id);
                BeforeShowGoodsUtil();
                viewRptGoodsUtil.ViewModel.TabIndex = 0;
                AppHelper.SetActionType(1, Model);
            }
            catch (Exception ex)
            {
                DXMessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Same flow for a new calculation report.
        /// </summary>
        private void addRptCalcUtil(object param)
        {
            if (!AllowAddObject())
                return;
            try
            {
                Model.SelectedNote = "Расчет экологического сбора";
                viewRptCalcUtil.ViewModel.Model = new RptCalcUtilModel(Model.SelectedObject.RootOrg ?? Model.SelectedObject.Id);
                BeforeShowCalcUtil();
                viewRptCalcUtil.ViewModel.TabIndex = 0;
                AppHelper.SetActionType(1, Model);
            }
            catch (Exception ex)
            {
                DXMessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Deletes the selected report after confirmation. The tree node is removed only after the
        /// business-layer calls succeed, so a failed delete leaves the tree as it was.
        /// </summary>
        private void delete(object param)
        {
            // Only an explicit No cancels. Any other result from the confirmation box goes on to
            // delete.
            if (AppHelper.GetQuestionDeleteWithNoteMessageBox(Model.SelectedObject.Note) == MessageBoxResult.No)
                return;
            try
            {
                // MSP reports have their TrFacts removed before the report record itself. Other
                // types go straight to RptBaseLogic.Delete.
                if (Model.SelectedObject.TypeInTree == TypeInReportTree.RptMSP)
                    ApplicationFacade.TheBusinessLayer.RptMSPLogic.DeleteTrFacts(Model.SelectedObject.Id);
                ApplicationFacade.TheBusinessLayer.RptBaseLogic.Delete(Model.SelectedObject.Id);
                // Action code 3 is stored before DeleteSelected, while SelectedObject still points
                // at the deleted node.
                AppHelper.SetActionType(3, Model);
                Model.DeleteSelected();
            }
            catch (Exception ex)
            {
                // The error box gets the node's note and the exception message. SelectedObject is
                // still the node that was meant to be deleted.
                AppHelper.GetInvalidDeleteWithNoteMessageBox(Model.SelectedObject.Note, ex.Message);
            }
        }

        /// <summary>
        /// Enabled under the same rule as IsDelRptVisible: a selected leaf with a known type.
        /// </summary>
        private bool canDelete(object param)
        {
            return IsDelRptVisible;
        }

        /// <summary>
        /// Shows the page for the selected tree node. It is skipped while IgnoreSelect is set, as
        /// during AddTreeItem. A non-null param becomes the new selection. A null param re-shows
        /// the current selection, or does nothing if there is none.
        /// </summary>
        protected override void selectObject(object param)
        {
            if (Model.IgnoreSelect)
                return;
            if (param != null)
                Model.SelectedObject = (TreeViewItemReportModel)param;
            else
                if (Model.SelectedObject == null)
                return;
            // The note is recomputed from the model before the page is chosen, whatever the node
            // type.
            Model.SelectedNote = Model.SetNote();
            switch (Model.SelectedObject.TypeInTree)
            {
                case TypeInReportTree.Organization:
                    // The organisation page is shared through AppHelper. Its dependent
                    // properties are raised by hand after GetData, because replacing the data does
                    // not notify them.
                    AppHelper.viewOrganization.ViewModel.Model.GetData(Model.SelectedObject.Id);
                    AppHelper.viewOrganization.ViewModel.RaisePropertyChanged("MergeCpm");
                    AppHelper.viewOrganization.ViewModel.RaisePropertyChanged("ParentOrganizationId");
                    AppHelper.viewOrganization.ViewModel.RaisePropertyChanged("IsParentEnabled");
                    AppHelper.viewOrganization.Visibility = System.Windows.Visibility.Visible;
                    InnerFrame = AppHelper.viewOrganization;
                    break;
                // Report nodes load their saved model by Id into the reused page. The BeforeShow
                // helper then refreshes the page's derived properties and makes it the InnerFrame.
                case TypeInReportTree.RptTechWaste:
                    viewRptTechWaste.ViewModel.Model = RptTechWasteModel.GetData(Model.SelectedObject.Id);
                    BeforeShowTechWaste();
                    break;
                case TypeInReportTree.Rpt2TP:
                    viewRpt2TP.ViewModel.Model = Rpt2TPModel.GetData(Model.SelectedObject.Id);
                    // Only the 2-TP and MSP pages get an extra IsOrg notification after their
                    // model is replaced.
                    viewRpt2TP.ViewModel.RaisePropertyChanged("IsOrg");
                    BeforeShow2TP();
                    break;
                case TypeInReportTree.Rpt2TPRecult:
                    viewRpt2TPRecult.ViewModel.Model = Rpt2TPRecultModel.GetData(Model.SelectedObject.Id);
                    BeforeShow2TPRecult();
                    break;
                case TypeInReportTree.RptMSP:
                    viewRptMSP.ViewModel.Model = RptMSPModel.GetData(Model.SelectedObject.Id);
                    viewRptMSP.ViewModel.RaisePropertyChanged("IsOrg");
                    BeforeShowMSP();
                    break;
                case TypeInReportTree.RptGoods:
                    viewRptGoods.ViewModel.Model = RptGoodsModel.GetData(Model.SelectedObject.Id);
                    BeforeShowGoods();
                    break;
                case TypeInReportTree.RptGoodsUtil:
                    viewRptGoodsUtil.ViewModel.Model = RptGoodsUtilModel.GetData(Model.SelectedObject.Id);
                    BeforeShowGoodsUtil();
                    break;
                case TypeInReportTree.RptCalcUtil:
                    viewRptCalcUtil.ViewModel.Model = RptCalcUtilModel.GetData(Model.SelectedObject.Id);
                    BeforeShowCalcUtil();
                    break;
                // Group nodes all share viewRptJoin. InnerFrame is switched before the new
                // RptJoinModel is assigned, and the model is built from RootOrg alone, without
                // falling back to Id.
                case TypeInReportTree.RptTechWasteAll:
                    InnerFrame = viewRptJoin;
                    viewRptJoin.ViewModel.Model = new RptJoinModel(1, Model.SelectedObject.RootOrg);
                    viewRptJoin.Visibility = Visibility.Visible;
                    break;
                case TypeInReportTree.Rpt2TPAll:
                    InnerFrame = viewRptJoin;
                    viewRptJoin.ViewModel.Model = new RptJoinModel(3, Model.SelectedObject.RootOrg);
                    viewRptJoin.Visibility = Visibility.Visible;
                    break;
                case TypeInReportTree.Rpt2TPRecultAll:
                    InnerFrame = viewRptJoin;
                    viewRptJoin.ViewModel.Model = new RptJoinModel(25, Model.SelectedObject.RootOrg);
                    viewRptJoin.Visibility = Visibility.Visible;
                    break;
                case TypeInReportTree.RptMSPAll:
                    InnerFrame = viewRptJoin;
                    viewRptJoin.ViewModel.Model = new RptJoinModel(2, Model.SelectedObject.RootOrg);
                    viewRptJoin.Visibility = Visibility.Visible;
                    break;
                case TypeInReportTree.RptGoodsAll:
                    InnerFrame = viewRptJoin;
                    viewRptJoin.ViewModel.Model = new RptJoinModel(4, Model.SelectedObject.RootOrg);
                    viewRptJoin.Visibility = Visibility.Visible;
                    break;
                case TypeInReportTree.RptGoodsUtilAll:
                    InnerFrame = viewRptJoin;
                    viewRptJoin.ViewModel.Model = new RptJoinModel(5, Model.SelectedObject.RootOrg);
                    viewRptJoin.Visibility = Visibility.Visible;
                    break;
                case TypeInReportTree.RptCalcUtilAll:
                    InnerFrame = viewRptJoin;
                    viewRptJoin.ViewModel.Model = new RptJoinModel(6, Model.SelectedObject.RootOrg);
                    viewRptJoin.Visibility = Visibility.Visible;
                    break;
            }
            // Node types with no case, such as None, leave InnerFrame as it was. Whenever a frame
            // is present, any pending action on the model is reset to None, so a new report left
            // unsaved is no longer treated as an insert after the selection moves.
            if (InnerFrame != null)
                Model.ActionType = PelveRel.Utils.Action.None;
            // Add and delete visibility depend on the new selection, so both are re-raised after
            // every handled selection.
            RaisePropertyChanged("IsAddRptVisible");
            RaisePropertyChanged("IsDelRptVisible");
        }

        /// <summary>
        /// Shared by the add and select paths. It notifies the page bindings that depend on the
        /// newly assigned model, makes the page visible and puts it in InnerFrame.
        /// </summary>
        private void BeforeShowTechWaste()
        {
            viewRptTechWaste.ViewModel.RaisePropertyChanged("RptClose");
            viewRptTechWaste.ViewModel.RaisePropertyChanged("IsReadOnly");
            viewRptTechWaste.Visibility = Visibility.Visible;
            InnerFrame = viewRptTechWaste;
        }

        /// <summary>
        /// Besides notifying the 2-TP page's dependent bindings, it restores the default column
        /// order of its facts grid.
        /// </summary>
        private void BeforeShow2TP()
        {
            viewRpt2TP.ViewModel.RaisePropertyChanged("DocYear");
            viewRpt2TP.ViewModel.RaisePropertyChanged("RptClose");
            viewRpt2TP.ViewModel.RaisePropertyChanged("CObjectId");
            viewRpt2TP.ViewModel.RaisePropertyChanged("IsReadOnly");
            viewRpt2TP.ViewModel.RaisePropertyChanged("Is2017Visible");
            viewRpt2TP.ViewModel.RaisePropertyChanged("UseHeader");
            viewRpt2TP.ViewModel.RaisePropertyChanged("DefusedHeader");
            // The page instance is reused, so columns the user dragged stay moved. Setting each
            // column's VisibleIndex to its collection index restores declared order: a column at
            // index 3 that was dragged to the front goes back to position 3.
            for (int i = 0; i < viewRpt2TP.dgFacts.Columns.Count; i++)
                viewRpt2TP.dgFacts.Columns[i].VisibleIndex = i;
            viewRpt2TP.Visibility = Visibility.Visible;
            InnerFrame = viewRpt2TP;
        }

        /// <summary>
        /// Notifies the recultivation page's closed, object and read-only bindings, then shows it.
        /// </summary>
        private void BeforeShow2TPRecult()
        {
            viewRpt2TPRecult.ViewModel.RaisePropertyChanged("RptClose");
            viewRpt2TPRecult.ViewModel.RaisePropertyChanged("CObjectId");
            viewRpt2TPRecult.ViewModel.RaisePropertyChanged("IsReadOnly");
            viewRpt2TPRecult.Visibility = Visibility.Visible;
            InnerFrame = viewRpt2TPRecult;
        }

        /// <summary>
        /// Notifies the MSP page's closed, object and read-only bindings, then shows it.
        /// </summary>
        private void BeforeShowMSP()
        {
            viewRptMSP.ViewModel.RaisePropertyChanged("RptClose");
            viewRptMSP.ViewModel.RaisePropertyChanged("CObjectId");
            viewRptMSP.ViewModel.RaisePropertyChanged("IsReadOnly");
            viewRptMSP.Visibility = Visibility.Visible;
            InnerFrame = viewRptMSP;
        }

        /// <summary>
        /// Also restores the declared column order in both the goods grid and the packaging grid of
        /// the reused page.
        /// </summary>
        private void BeforeShowGoods()
        {
            viewRptGoods.ViewModel.RaisePropertyChanged("RptClose");
            viewRptGoods.ViewModel.RaisePropertyChanged("IsReadOnly");
            viewRptGoods.ViewModel.RaisePropertyChanged("ClearButton");
            viewRptGoods.ViewModel.RaisePropertyChanged("Is2018");
            for (int i = 0; i < viewRptGoods.dgGoods.Columns.Count; i++)
                viewRptGoods.dgGoods.Columns[i].VisibleIndex = i;
            for (int i = 0; i < viewRptGoods.dgPack.Columns.Count; i++)
                viewRptGoods.dgPack.Columns[i].VisibleIndex = i;
            viewRptGoods.Visibility = Visibility.Visible;
            InnerFrame = viewRptGoods;
        }

        /// <summary>
        /// Same steps as BeforeShowGoods, applied to the goods utilisation page and its two grids.
        /// </summary>
        private void BeforeShowGoodsUtil()
        {
            viewRptGoodsUtil.ViewModel.RaisePropertyChanged("RptClose");
            viewRptGoodsUtil.ViewModel.RaisePropertyChanged("IsReadOnly");
            viewRptGoodsUtil.ViewModel.RaisePropertyChanged("ClearButton");
            viewRptGoodsUtil.ViewModel.RaisePropertyChanged("Is2018");
            for (int i = 0; i < viewRptGoodsUtil.dgGoods.Columns.Count; i++)
                viewRptGoodsUtil.dgGoods.Columns[i].VisibleIndex = i;
            for (int i = 0; i < viewRptGoodsUtil.dgPack.Columns.Count; i++)
                viewRptGoodsUtil.dgPack.Columns[i].VisibleIndex = i;
            viewRptGoodsUtil.Visibility = Visibility.Visible;
            InnerFrame = viewRptGoodsUtil;
        }

        /// <summary>
        /// Same steps as BeforeShowGoods, applied to the calculation page and its two grids.
        /// </summary>
        private void BeforeShowCalcUtil()
        {
            viewRptCalcUtil.ViewModel.RaisePropertyChanged("RptClose");
            viewRptCalcUtil.ViewModel.RaisePropertyChanged("IsReadOnly");
            viewRptCalcUtil.ViewModel.RaisePropertyChanged("ClearButton");
            viewRptCalcUtil.ViewModel.RaisePropertyChanged("Is2018");
            for (int i = 0; i < viewRptCalcUtil.dgGoods.Columns.Count; i++)
                viewRptCalcUtil.dgGoods.Columns[i].VisibleIndex = i;
            for (int i = 0; i < viewRptCalcUtil.dgPack.Columns.Count; i++)
                viewRptCalcUtil.dgPack.Columns[i].VisibleIndex = i;
            viewRptCalcUtil.Visibility = Visibility.Visible;
            InnerFrame = viewRptCalcUtil;
        }

        /// <summary>
        /// Opens the XML export dialog for the selected report. The report must be closed, and for
        /// the listed types it must pass its page's validation first. Validation runs through the
        /// page view model, which selectObject loaded for the selected node.
        /// </summary>
        private void exportXML(object param)
        {
            try
            {
                // Stays 0 for node types with no case below, such as the technical waste report,
                // and that 0 is what the export model receives.
                byte documentId = 0;
                // An open report stops the export with a message asking the user to set the closed
                // flag on its title page.
                if (!Model.SelectedObject.IsClose)
                {
                    DXMessageBox.Show("Выбранный отчет не закрыт!" + Environment.NewLine + "Установите признак 'Отчет закрыт' на титуле отчета.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                switch (Model.SelectedObject.TypeInTree)
                {
                    case TypeInReportTree.Rpt2TP:
                        // IsValid(true, false) returns false for an invalid report, and the export
                        // stops without opening the dialog.
                        if (!viewRpt2TP.ViewModel.IsValid(true, false))
                            return;
                        documentId = 3;
                        break;
                    case TypeInReportTree.Rpt2TPRecult:
                        if (!viewRpt2TPRecult.ViewModel.IsValid(true, false))
                            return;
                        documentId = 25;
                        break;
                    case TypeInReportTree.RptMSP:
                        if (!viewRptMSP.ViewModel.IsValid(true, false))
                            return;
                        documentId = 4;
                        break;
                    case TypeInReportTree.RptGoods:
                        if (!viewRptGoods.ViewModel.IsValid(true, false))
                            return;
                        documentId = 15;
                        break;
                    case TypeInReportTree.RptGoodsUtil:
                        if (!viewRptGoodsUtil.ViewModel.IsValid(true, false))
                            return;
                        documentId = 16;
                        break;
                    case TypeInReportTree.RptCalcUtil:
                        if (!viewRptCalcUtil.ViewModel.IsValid(true, false))
                            return;
                        documentId = 14;
                        break;
                }
                // Shown modally and owned by the main window. ExportXMLRptModel gets the document
                // code chosen above and the selected report Id.
                frmExportXML form = new frmExportXML();
                PelveRel.Model.ExportXMLRptModel model = new PelveRel.Model.ExportXMLRptModel(documentId, Model.SelectedObject.Id);
                form.DataContext = model;
                form.Owner = System.Windows.Application.Current.MainWindow;
                form.ShowDialog();
            }
            catch (Exception ex)
            {
                DXMessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Exports the selected report to an Excel file the user picks, then opens it. The wait
        /// cursor is set on InnerFrame for the whole call and restored in finally.
        /// </summary>
        private void exportXLS(object param)
        {
            try
            {
                if (InnerFrame != null)
                    InnerFrame.Cursor = System.Windows.Input.Cursors.Wait;
                SaveFileDialog SaveDialog = new SaveFileDialog();
                SaveDialog.Title = "Выгрузить отчет в ...";
                SaveDialog.AddExtension = true;
                SaveDialog.DefaultExt = ".xls";
                SaveDialog.Filter = "Файлы Excel (*.xls)|*.xls";
                // Starts in the folder saved from the last successful export.
                SaveDialog.InitialDirectory = Settings.Default.XLSExportPath;
                // Only the listed report types get a suggested file name from GetFileName. For
                // other types the dialog opens with none.
                switch (Model.SelectedObject.TypeInTree)
                {
                    case TypeInReportTree.Rpt2TP:
                        SaveDialog.FileName = BelneVia.TheExportXLS.ExportXLSLogic.GetFileName(Model.SelectedObject.Id, 3);
                        break;
                    case TypeInReportTree.Rpt2TPRecult:
                        SaveDialog.FileName = BelneVia.TheExportXLS.ExportXLSLogic.GetFileName(Model.SelectedObject.Id, 25);
                        break;
                    case TypeInReportTree.RptMSP:
                        SaveDialog.FileName = BelneVia.TheExportXLS.ExportXLSLogic.GetFileName(Model.SelectedObject.Id, 4);
                        break;
                    case TypeInReportTree.RptGoods:
                        SaveDialog.FileName = BelneVia.TheExportXLS.ExportXLSLogic.GetFileName(Model.SelectedObject.Id, 15);
                        break;
                    case TypeInReportTree.RptGoodsUtil:
                        SaveDialog.FileName = BelneVia.TheExportXLS.ExportXLSLogic.GetFileName(Model.SelectedObject.Id, 16);
                        break;
                    case TypeInReportTree.RptCalcUtil:
                        SaveDialog.FileName = BelneVia.TheExportXLS.ExportXLSLogic.GetFileName(Model.SelectedObject.Id, 14);
                        break;
                }
                if (SaveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Keeps the chosen folder with a trailing backslash, so the next dialog starts
                    // there.
                    Settings.Default.XLSExportPath = Path.GetDirectoryName(SaveDialog.FileName) + "\\";
                    Settings.Default.Save();
                    // A WinForms file dialog can leave the process current directory at the chosen
                    // folder. Resetting it to the executable's folder keeps relative paths
                    // resolving against the program folder during the export.
                    Directory.SetCurrentDirectory(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName));
                    switch (Model.SelectedObject.TypeInTree)
                    {
                        case TypeInReportTree.Rpt2TP:
                            BelneVia.TheExportXLS.ExportXLSLogic.Export2TP(Model.SelectedObject.Id, SaveDialog.FileName);
                            break;
                        case TypeInReportTree.Rpt2TPRecult:
                            BelneVia.TheExportXLS.ExportXLSLogic.Export2TPRecult(Model.SelectedObject.Id, SaveDialog.FileName);
                            break;
                        case TypeInReportTree.RptMSP:
                            BelneVia.TheExportXLS.ExportXLSLogic.ExportMSP(Model.SelectedObject.Id, SaveDialog.FileName);
                            break;
                        case TypeInReportTree.RptGoods:
                            // The exporter is chosen by the report year on the page model. DocYear
                            // 2018 or later uses the 2018 layout; 2017 or earlier uses the older
                            // one. The same rule applies to goods utilisation and calculation
                            // reports.
                            if (viewRptGoods.ViewModel.Model.DocYear > 2017)
                                BelneVia.TheExportXLS.ExportXLSLogic.ExportGoods2018(Model.SelectedObject.Id, SaveDialog.FileName);
                            else
                                BelneVia.TheExportXLS.ExportXLSLogic.ExportGoods(Model.SelectedObject.Id, SaveDialog.FileName);
                            break;
                        case TypeInReportTree.RptGoodsUtil:
                            if (viewRptGoodsUtil.ViewModel.Model.DocYear > 2017)
                                BelneVia.TheExportXLS.ExportXLSLogic.ExportGoodsUtil2018(Model.SelectedObject.Id, SaveDialog.FileName);
                            else
                                BelneVia.TheExportXLS.ExportXLSLogic.ExportGoodsUtil(Model.SelectedObject.Id, SaveDialog.FileName);
                            break;
                        case TypeInReportTree.RptCalcUtil:
                            if (viewRptCalcUtil.ViewModel.Model.DocYear > 2017)
                                BelneVia.TheExportXLS.ExportXLSLogic.ExportCalcUtil2018(Model.SelectedObject.Id, SaveDialog.FileName);
                            else
                                BelneVia.TheExportXLS.ExportXLSLogic.ExportCalcUtil(Model.SelectedObject.Id, SaveDialog.FileName);
                            break;
                    }
                    // Opens the saved file with the program the shell associates with it. This
                    // happens only after the dialog returned OK.
                    Process.Start(SaveDialog.FileName);
                }
            }
            catch (Exception ex)
            {
                DXMessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Runs on success, cancel and error alike, so the wait cursor is always cleared if
                // InnerFrame exists.
                if (InnerFrame != null)
                    InnerFrame.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }

        private void linkRPN(object param)
        {
            // Opens the address held in AppHelper.RPNUrl through CommonHelper.OpenUrl.
            DalsaZo.CommonHelper.OpenUrl(AppHelper.RPNUrl);
        }

        private void find(object param)
        {
            // A null or empty search text does nothing. Otherwise the model runs the search
            // itself.
            if (!string.IsNullOrEmpty(Model.FindText))
                Model.Find();
        }

        private void goToPage(object param)
        {
            // param carries the page number as text. Int32.Parse throws on non-numeric text. The
            // target page gets the owning organisation Id, or the node's own Id when RootOrg is
            // null.
            AppHelper.goToPage(Int32.Parse(param.ToString()), Model.SelectedObject.RootOrg ?? Model.SelectedObject.Id);
        }

        private bool canGoToPage(object param)
        {
            // Page 1 is disabled while the calculation tree on the main window's view model is
            // empty. Any other page number is always enabled. The parameter must parse as an
            // integer here as well.
            if (Int32.Parse(param.ToString()) == 1 && (System.Windows.Application.Current.MainWindow.DataContext as ViewModelFrmMain).InnerCalculateFrame.ViewModel.Model.CalculateTreeView.Count == 0)
                return false;
            else
                return true;
        }
        #endregion

        /// <summary>
        /// Returns the owning organisation Id, or the node's own Id when RootOrg is null, the same
        /// fallback the add commands use.
        /// </summary>
        private string GetHierarhyParentId()
        {
            return Model.SelectedObject.RootOrg ?? Model.SelectedObject.Id;
        }

        /// <summary>
        /// After a successful insert, puts the new report under its organisation in the tree and
        /// selects it without reloading. The organisation node must exist in ReportTreeView: First
        /// throws when no root Id matches RootOrg. The group node for groupType is reused if
        /// present, otherwise created.
        /// </summary>
        public  void AddTreeItem(string selectedId, TypeInReportTree groupType, string groupNote, TypeInReportTree itemType)
        {
            TreeViewItemReportModel root = Model.ReportTreeView.First(t => t.Id == Model.SelectedObject.RootOrg);
            // The root and the group are expanded, so the new node is visible once the tree
            // refreshes.
            root.IsExpanded = true;
            TreeViewItemReportModel group = root.Contents.FirstOrDefault(t => t.TypeInTree == groupType);
            if (group == null)
            {
                // A missing group gets the folder image, groupNote as its caption and an empty
                // child list, and belongs to the same organisation as the selection.
                group = new TreeViewItemReportModel() { Note = groupNote, TypeInTree = groupType, ParentId = Model.SelectedObject.RootOrg, RootOrg = Model.SelectedObject.RootOrg, Image = "pack://application:,,,/PelveRel;component/Images/generic_folder.png", Contents = new List<TreeViewItemReportModel>() };
                root.Contents.Add(group);
                // Rebuilds the organisation's child list ordered by the TypeInTree enum values, so
                // a newly created group lands in its fixed position and not at the end.
                root.Contents = root.Contents.OrderBy(t => t.TypeInTree).ToList();
            }
            group.IsExpanded = true;
            // Image holds only the images folder prefix here. The switch appends the file name, so
            // a closed 2-TP report ends with "Images/closeCalcpayment.png" and an open one with
            // "Images/2tp.png".
            TreeViewItemReportModel currentSelectedItem = new TreeViewItemReportModel() { Id = selectedId, TypeInTree = itemType, RootOrg = Model.SelectedObject.RootOrg, Image = "pack://application:,,,/PelveRel;component/Images/", IsSelected = true };
            switch (itemType)
            {
                case TypeInReportTree.RptTechWaste:
                    // GetNoteTree loads the caption and closed flag for the new Id into the
                    // model's per-type object, and the values are then copied from there. Item
                    // types with no case keep a null note and the bare folder prefix as their
                    // image.
                    Model.rptTechWastes.GetNoteTree(selectedId);
                    currentSelectedItem.Note = Model.rptTechWastes.Note;
                    currentSelectedItem.Image += Model.rptTechWastes.IsClose ? "closeCalcpayment.png" : "tech.png";
                    break;
                case TypeInReportTree.Rpt2TP:
                    Model.rpt2TPs.GetNoteTree(selectedId);
                    currentSelectedItem.Note = Model.rpt2TPs.Note;
                    currentSelectedItem.Image += Model.rpt2TPs.IsClose ? "closeCalcpayment.png" : "2tp.png";
                    break;
                case TypeInReportTree.Rpt2TPRecult:
                    Model.rpt2TPRecults.GetNoteTree(selectedId);
                    currentSelectedItem.Note = Model.rpt2TPRecults.Note;
                    currentSelectedItem.Image += Model.rpt2TPRecults.IsClose ? "closeCalcpayment.png" : "2tprecult.png";
                    break;
                case TypeInReportTree.RptMSP:
                    Model.rptMSPs.GetNoteTree(selectedId);
                    currentSelectedItem.Note = Model.rptMSPs.Note;
                    currentSelectedItem.Image += Model.rptMSPs.IsClose ? "closeCalcpayment.png" : "msp.png";
                    break;
                case TypeInReportTree.RptGoods:
                    Model.rptGoods.GetNoteTree(selectedId);
                    currentSelectedItem.Note = Model.rptGoods.Note;
                    currentSelectedItem.Image += Model.rptGoods.IsClose ? "closeCalcpayment.png" : "goods.png";
                    break;
                case TypeInReportTree.RptGoodsUtil:
                    Model.rptGoodsUtil.GetNoteTree(selectedId);
                    currentSelectedItem.Note = Model.rptGoodsUtil.Note;
                    currentSelectedItem.Image += Model.rptGoodsUtil.IsClose ? "closeCalcpayment.png" : "goodsutil.png";
                    break;
                case TypeInReportTree.RptCalcUtil:
                    Model.rptCalcUtil.GetNoteTree(selectedId);
                    currentSelectedItem.Note = Model.rptCalcUtil.Note;
                    currentSelectedItem.Image += Model.rptCalcUtil.IsClose ? "closeCalcpayment.png" : "calcutil.png";
                    break;
            }
            // The new item is added at the end of the group, without sorting.
            group.Contents.Add(currentSelectedItem);
            // IgnoreSelect makes selectObject return at once while the selection moves, so the
            // page just saved is not reloaded from the database. The old node is deselected first
            // so that only the new one shows as selected.
            Model.IgnoreSelect = true;
            Model.SelectedObject.IsSelected = false;
            Model.SelectedObject = currentSelectedItem;
            Model.IgnoreSelect = false;
            (System.Windows.Application.Current.MainWindow.DataContext as ViewModelFrmMain).InnerReportFrame.treeViewReport.Items.Refresh();
        }

        /// <summary>
        /// Saves the page currently in InnerFrame and returns the saved report's Id. The page is
        /// picked by the runtime type name of InnerFrame, so renaming a page class makes it fall
        /// through to the default case. If validation fails or an exception is caught, an empty
        /// string is returned.
        /// </summary>
        public override string SaveInView()
        {
            string resId = string.Empty;
            try
            {
                switch (InnerFrame.GetType().Name)
                {
                    case "PageRptTechWaste":
                        // CanSave false shows the model's Error text and skips saving. resId stays
                        // empty, but the code after the switch still runs.
                        if (!viewRptTechWaste.ViewModel.CanSave())
                            DXMessageBox.Show(viewRptTechWaste.ViewModel.Model.Error, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                        else
                        {
                            resId = viewRptTechWaste.ViewModel.Save();
                            Model.NewTypeInTree = TypeInReportTree.RptTechWaste;
                            // Only an insert with a non-null Id adds a tree node. Edits to an
                            // existing report keep their node and only refresh its note below.
                            if (Model.ActionType == PelveRel.Utils.Action.Insert && resId != null)
                                AddTreeItem(resId, TypeInReportTree.RptTechWasteAll, "Технические отчеты по отходам", TypeInReportTree.RptTechWaste);
                        }
                        break;
                    case "PageRpt2TP":
                        if (!viewRpt2TP.ViewModel.CanSave())
                            DXMessageBox.Show(viewRpt2TP.ViewModel.Model.Error, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                        else
                        {
                            resId = viewRpt2TP.ViewModel.Save();
                            Model.NewTypeInTree = TypeInReportTree.Rpt2TP;
                            if (Model.ActionType == PelveRel.Utils.Action.Insert && resId != null)
                                AddTreeItem(resId, TypeInReportTree.Rpt2TPAll, "2-ТП (отходы)", TypeInReportTree.Rpt2TP);
                        }
                        break;
                    case "PageRpt2TPRecult":
                        if (!viewRpt2TPRecult.ViewModel.CanSave())
                            DXMessageBox.Show(viewRpt2TPRecult.ViewModel.Model.Error, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                        else
                        {
                            resId = viewRpt2TPRecult.ViewModel.Save();
                            Model.NewTypeInTree = TypeInReportTree.Rpt2TPRecult;
                            if (Model.ActionType == PelveRel.Utils.Action.Insert && resId != null)
                                AddTreeItem(resId, TypeInReportTree.Rpt2TPRecultAll, "2-ТП (рекультивация)", TypeInReportTree.Rpt2TPRecult);
                        }
                        break;
                    case "PageRptMSP":
                        if (!viewRptMSP.ViewModel.CanSave())
                            DXMessageBox.Show(viewRptMSP.ViewModel.Model.Error, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                        else
                        {
                            resId = viewRptMSP.ViewModel.Save();
                            Model.NewTypeInTree = TypeInReportTree.RptMSP;
                            if (Model.ActionType == PelveRel.Utils.Action.Insert && resId != null)
                                AddTreeItem(resId, TypeInReportTree.RptMSPAll, "Отчетность МСП по отходам", TypeInReportTree.RptMSP);
                        }
                        break;
                    case "PageRptGoods":
                        if (!viewRptGoods.ViewModel.CanSave())
                            DXMessageBox.Show(viewRptGoods.ViewModel.Model.Error, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                        else
                        {
                            resId = viewRptGoods.ViewModel.Save();
                            Model.NewTypeInTree = TypeInReportTree.RptGoods;
                            if (Model.ActionType == PelveRel.Utils.Action.Insert && resId != null)
                                AddTreeItem(resId, TypeInReportTree.RptGoodsAll, "Декларации о количестве товаров", TypeInReportTree.RptGoods);
                        }
                        break;
                    case "PageRptGoodsUtil":
                        if (!viewRptGoodsUtil.ViewModel.CanSave())
                            DXMessageBox.Show(viewRptGoodsUtil.ViewModel.Model.Error, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                        else
                        {
                            resId = viewRptGoodsUtil.ViewModel.Save();
                            Model.NewTypeInTree = TypeInReportTree.RptGoodsUtil;
                            if (Model.ActionType == PelveRel.Utils.Action.Insert && resId != null)
                                AddTreeItem(resId, TypeInReportTree.RptGoodsUtilAll, "Отчеты о выполнении нормативов утилизации", TypeInReportTree.RptGoodsUtil);
                        }
                        break;
                    case "PageRptCalcUtil":
                        if (!viewRptCalcUtil.ViewModel.CanSave())
                            DXMessageBox.Show(viewRptCalcUtil.ViewModel.Model.Error, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                        else
                        {
                            resId = viewRptCalcUtil.ViewModel.Save();
                            Model.NewTypeInTree = TypeInReportTree.RptCalcUtil;
                            if (Model.ActionType == PelveRel.Utils.Action.Insert && resId != null)
                                AddTreeItem(resId, TypeInReportTree.RptCalcUtilAll, "Расчеты экологического сбора", TypeInReportTree.RptCalcUtil);
                        }
                        break;
                    default:
                        // Pages other than report pages, such as the organisation or join page,
                        // are not saved here. The node type name is returned instead, for example
                        // "Organization".
                        resId = Model.SelectedObject.TypeInTree.ToString();
                        break;
                }
                // Anything not marked as an insert stores action code 2 and refreshes the selected
                // node's caption from the model.
                if (Model.ActionType != PelveRel.Utils.Action.Insert)
                {
                    AppHelper.SetActionType(2, Model);
                    Model.UpdateSelectedObjectNote();
                }
                // A forced collection after each save, the same pair of calls the constructor
                // uses.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch (Exception ex)
            {
                // An InnerFrame that is null, or an exception from a page Save, ends up here.
                // resId keeps whatever value it had reached.
                DXMessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return resId;
        }

        /// <summary>
        /// The Save command handler. It ignores the Id that SaveInView returns.
        /// </summary>
        public override void save(object param)
        {
            SaveInView();
        }
    }
}
