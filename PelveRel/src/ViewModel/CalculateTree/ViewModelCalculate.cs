/*
 * Drives the tab that shows a tree of organizations, their payment calculations, OKATO
 * declarations and per-kind declaration entries, and swaps an inner page to edit whichever node is
 * selected. One shared instance is built on first use. Its constructor wires every command and
 * loads the tree on a background task. Selecting a node goes through selectObject, which loads
 * data into one of the lazily created pages and installs it as InnerFrame; the add commands prime
 * the same pages for a new record. SaveInView dispatches on the installed page, saves through it
 * and, for new objects, grafts a node into the tree with AddTreeItem, while GetHierarhyParentId
 * resolves the organization, calculation or OKATO id that these steps pass along.
 */
using PelveRel.Model.CalcPaymentEdit;

namespace PelveRel.ViewModel.CalculateTree
{
    using System;
    using System.Windows.Input;
    using DalsaZo;
    using PelveRel.Model.CalculateTree;
    using DevExpress.Xpf.Core;
    using System.Windows;
    using System.IO;
    using System.Linq;
    using PelveRel.Model.Shared;
    using System.Diagnostics;
    using PelveRel.Utils;
    using PelveRel.View;
    using BelneVia;
    using System.Collections.Generic;
    using PelveRel.ViewModel.CpStatObjEmiss;
    using PelveRel.ViewModel.CpVehiclesEmiss;
    using PelveRel.ViewModel.CpWaterPayment;
    using PelveRel.ViewModel.CpWastePayment;
    using BelteVo;
    using FenbeZa.BusinessLayer;
    using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;
    using CaltaVia;
    using PelveRel.Model.CpWastePaymentEdit;
    using PelveRel.Model;
    using Action = PelveRel.Utils.Action;

    /// <summary>
    /// 5.3.2 Платы за НВОС. Расчеты
    /// </summary>
    public class ViewModelCalculate : ViewModelUnderFrmMain, IViewModelCalculate
    {
        /// <summary>
        /// Backs CalculateInstance and stays null until the first read of that property builds the
        /// instance.
        /// </summary>
        private static ViewModelCalculate calculateInstance = null;

        /// <summary>
        /// The tree model and the current selection; every visibility rule and every command below
        /// reads SelectedObject from it, so most members assume it is non-null.
        /// </summary>
        private CalculateModel model;

        /// <summary>
        /// Единственный экземпляр модели представления расчетов.
        /// </summary>
        public static ViewModelCalculate CalculateInstance
        {
            // Creates the view model through the private parameterless constructor on first access
            // and returns that same object afterwards, so all callers share one tree, one
            // selection and one set of pages.
            get { return calculateInstance ?? (calculateInstance = new ViewModelCalculate()); }
        }

        /// <summary>
        /// Модель.
        /// </summary>
        public CalculateModel Model
        {
            get { return this.model; }
            set
            {
                // The reference check keeps a reassignment of the same model from raising a change
                // notification.
                if (this.model != value)
                {
                    this.model = value;

                    this.RaisePropertyChanged("Model");
                }
            }
        }

        /// <summary>
        /// 5.3.2.2 Расчет
        /// </summary>
        private PageCalcPayment _viewCalcPayment { get; set; }
        /// <summary>
        /// Page for editing a calculation. It is built on first use and reused on every later
        /// selection, so the page and its view model keep their last loaded state until they are
        /// filled again.
        /// </summary>
        private PageCalcPayment viewCalcPayment
        {
            get
            {
                // The page is created only when a calculation is first selected or added, not when
                // the view model is constructed.
                if (_viewCalcPayment == null)
                    _viewCalcPayment = new PageCalcPayment();
                return _viewCalcPayment;
            }
        }

        /// <summary>
        /// 5.3.2.3 Расчет ОКАТО (суммарная декларация)
        /// </summary>
        private PageCpTotalOkato _viewTotalOkato { get; set; }
        /// <summary>
        /// Same create-once pattern for the OKATO declaration page, used both to create a new OKATO
        /// node and to show an existing one.
        /// </summary>
        private PageCpTotalOkato viewTotalOkato
        {
            get
            {
                if (_viewTotalOkato == null)
                    _viewTotalOkato = new PageCpTotalOkato();
                return _viewTotalOkato;
            }
        }

        /// <summary>
        /// 5.3.2.4.1 Отчет об инвентаризации + декларация
        /// </summary>
        private PageCpStatObjEmiss _viewStat { get; set; }
        /// <summary>
        /// One page serves both stationary-source and associated-gas entries; ApgEmiss on its model
        /// is set before loading to choose the variant.
        /// </summary>
        private PageCpStatObjEmiss viewStat
        {
            get
            {
                if (_viewStat == null)
                    _viewStat = new PageCpStatObjEmiss();
                return _viewStat;
            }
        }

        /// <summary>
        /// 5.3.2.4.2 Отчет о выбросах передвижными
        /// </summary>
        private PageCpVehiclesEmiss _viewVehicle { get; set; }
        /// <summary>
        /// Vehicle emission page, reused for adding and for showing existing vehicle entries.
        /// </summary>
        private PageCpVehiclesEmiss viewVehicle
        {
            get
            {
                if (_viewVehicle == null)
                    _viewVehicle = new PageCpVehiclesEmiss();
                return _viewVehicle;
            }
        }

        /// <summary>
        /// 5.3.2.4.3 Декларация за сбросы
        /// </summary>
        private PageCpWaterPayment _viewWater { get; set; }
        /// <summary>
        /// Water discharge page, reused for adding and showing existing discharge entries.
        /// </summary>
        private PageCpWaterPayment viewWater
        {
            get
            {
                if (_viewWater == null)
                    _viewWater = new PageCpWaterPayment();
                return _viewWater;
            }
        }

        /// <summary>
        /// 5.3.2.4.4 Декларация за размещение отходов
        /// </summary>
        private PageCpWastePayment _viewWaste { get; set; }
        /// <summary>
        /// Unlike the other page accessors this one is public. The page serves both the plain waste
        /// entries and the TKO variant, told apart by WspTko on its model.
        /// </summary>
        public PageCpWastePayment viewWaste
        {
            get
            {
                if (_viewWaste == null)
                    _viewWaste = new PageCpWastePayment();
                return _viewWaste;
            }
        }

        /// <summary>
        /// Summary page for a stationary or associated-gas group folder. selectObject fills it with
        /// the OKATO id from level 3 rather than with a single entry id.
        /// </summary>
        private PageCpStatObjEmissFactJoin _viewStatJoin { get; set; }
        private PageCpStatObjEmissFactJoin viewStatJoin
        {
            get
            {
                if (_viewStatJoin == null)
                    _viewStatJoin = new PageCpStatObjEmissFactJoin();
                return _viewStatJoin;
            }
        }

        /// <summary>
        /// Summary page for the vehicle group folder, filled by the OKATO id.
        /// </summary>
        private PageCpVehiclesEmissFactJoin _viewVehicleJoin { get; set; }
        private PageCpVehiclesEmissFactJoin viewVehicleJoin
        {
            get
            {
                if (_viewVehicleJoin == null)
                    _viewVehicleJoin = new PageCpVehiclesEmissFactJoin();
                return _viewVehicleJoin;
            }
        }

        /// <summary>
        /// Summary page for the water group folder, filled by the OKATO id.
        /// </summary>
        private PageCpWaterFactJoin _viewWaterJoin { get; set; }
        private PageCpWaterFactJoin viewWaterJoin
        {
            get
            {
                if (_viewWaterJoin == null)
                    _viewWaterJoin = new PageCpWaterFactJoin();
                return _viewWaterJoin;
            }
        }

        /// <summary>
        /// Summary page for the waste group folder, filled by the OKATO id.
        /// </summary>
        private PageCpWasteFactJoin _viewWasteJoin { get; set; }
        private PageCpWasteFactJoin viewWasteJoin
        {
            get
            {
                if (_viewWasteJoin == null)
                    _viewWasteJoin = new PageCpWasteFactJoin();
                return _viewWasteJoin;
            }
        }

        #region IsVisible
        /// <summary>
        /// True whenever any node is selected: the closed flag is ignored and no node type is
        /// required, so even the organization node allows a new calculation.
        /// </summary>
        public bool IsAddCalcPaymentVisible
        {
            get
            {
                return this.IsEditAllowed(TypeInCalculateTree.None, true);
            }
        }

        /// <summary>
        /// Requires an open calculation, because the closed flag is honored here, and a node below
        /// the organization level.
        /// </summary>
        public bool IsAddTotalOkatoVisible
        {
            get
            {
                return IsEditAllowed(TypeInCalculateTree.None)
                    && this.Model.SelectedObject.TypeInTree != TypeInCalculateTree.Organization;
            }
        }

        /// <summary>
        /// Narrows IsAddTotalOkatoVisible further: the node must also not be a calculation, so it
        /// lies at OKATO level or deeper, which AddTreeItem relies on when it looks up the OKATO
        /// parent of a new entry.
        /// </summary>
        public bool IsAddPaymentVisible
        {
            get
            {
                return IsAddTotalOkatoVisible
                    && this.Model.SelectedObject.TypeInTree != TypeInCalculateTree.CalcPayment;
            }
        }

        /// <summary>
        /// Only evaluated when IsAddPaymentVisible holds. Finds the selected calculation under its
        /// organization and reads the first four characters of its Note as a year; only years
        /// before 2016 allow vehicle entries. A note starting "2015" gives 2015 &lt; 2016, true;
        /// "2016" gives false. The note must have at least four characters with a numeric start, or
        /// Substring or short.Parse throws. The organization and calculation must also be found, or
        /// First or the member access on Find's result fails.
        /// </summary>
        public bool IsAddCpVehiclesEmissVisible
        {
            get
            {
                return IsAddPaymentVisible
                    && short.Parse(this.Model.CalculateTreeView.First(t => t.Id == this.Model.SelectedObject.RootOrg).Contents
                        .Find(t => t.Id == this.Model.SelectedObject.RootCalcPayment).Note.Substring(0, 4)) < 2016;
            }
        }

        /// <summary>
        /// Needs a selected, editable node, where the closed flag is ignored only for calculation
        /// nodes. The node must then have no Contents list, or be a calculation or an OKATO node.
        /// Examples: a closed calculation qualifies; an entry under a closed calculation does not;
        /// a group folder that holds entries does not.
        /// </summary>
        public bool IsDelVisible
        {
            get
            {
                return this.Model.SelectedObject != null && IsEditAllowed(TypeInCalculateTree.None, this.Model.SelectedObject.TypeInTree == TypeInCalculateTree.CalcPayment)
                    && (!(this.Model.SelectedObject.Contents != null && this.Model.SelectedObject.TypeInTree != TypeInCalculateTree.CalcPayment) 
                        || this.Model.SelectedObject.TypeInTree == TypeInCalculateTree.CpOkato);
            }
        }

        /// <summary>
        /// Ignores the closed flag like adding a calculation but excludes the organization node.
        /// The export uses the level-2 id, which for an organization node would be the
        /// organization's own id.
        /// </summary>
        public bool IsExportXLSVisible
        {
            get
            {
                return this.IsEditAllowed(TypeInCalculateTree.None, true)
                    && this.Model.SelectedObject.TypeInTree != TypeInCalculateTree.Organization;
            }
        }

        /// <summary>
        /// Every caller in this class passes TypeInCalculateTree.None, so only the selection and
        /// closed checks take effect here.
        /// </summary>
        private bool IsEditAllowed(TypeInCalculateTree t, bool ignoreClose = false)
        {
            // On booleans the single | gives the same result as ||. A closed calculation blocks
            // editing unless ignoreClose is true, and a null selection always gives false.
            return this.Model.SelectedObject != null && (!this.Model.SelectedObject.IsCloseCalcPayment|ignoreClose) 
                && (t == TypeInCalculateTree.None || this.Model.SelectedObject.TypeInTree == t);
        }

        /// <summary>
        /// Starts false, so the tab stays unusable until the background load in the constructor
        /// sets it.
        /// </summary>
        private bool isTabEnabled = false;
        /// <summary>
        /// Доступ к закладке.
        /// </summary>
        public bool IsTabEnabled
        {
            get { return this.isTabEnabled; }
            set
            {
                if (isTabEnabled != value)
                {
                    isTabEnabled = value;
                    this.RaisePropertyChanged("IsTabEnabled");
                }
            }
        }

        /// <summary>
        /// Holds a loading caption while the tree is fetched; the background load replaces it when
        /// it finishes.
        /// </summary>
        private string tabHeader;
        /// <summary>
        /// Заголовок для Tab Control.
        /// </summary>
        public string TabHeader
        {
            get { return this.tabHeader; }
            set
            {
                if (this.tabHeader != value)
                {
                    this.tabHeader = value;
                    this.RaisePropertyChanged("TabHeader");
                }
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Инициализирует новый экземпляр класса<see cref="ViewModelCalculate"/>. 
        /// </summary>
        private ViewModelCalculate() : this(new CalculateModel())
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ViewModelCalculate"/>.
        /// </summary>
        /// <param name="model">Модель</param>
        private ViewModelCalculate(CalculateModel model) : base(model)
        {
            // Assigning through the property raises the Model change notification; the same object
            // has already been handed to the base constructor.
            this.Model = model;

            // Each command pairs an action with a can-execute check. Stationary, water and waste
            // adds share canAddPayment, while vehicles use their own year-restricted check.
            AddCalcPayment = new RelayCommand(addCalcPayment, canAddCalcPayment);
            AddCpTotalOkato = new RelayCommand(addCpTotalOkato, canAddCpTotalOkato);
            AddCpStatObjEmiss = new RelayCommand(addCpStatObjEmiss, canAddPayment);
            AddCpVehiclesEmiss = new RelayCommand(addCpVehiclesEmiss, canAddCpVehiclesEmiss);
            AddCpWaterPayment = new RelayCommand(addCpWaterPayment, canAddPayment);
            AddCpWastePayment = new RelayCommand(addCpWastePayment, canAddPayment);
            Delete = new RelayCommand(delete, canDelete);
            Save = new RelayCommand(save, canSave);
            Cancel = new RelayCommand(cancel, canCancel);
            SelectObject = new RelayCommand(selectObject);
            // Re-reading the tree goes straight to the model, with no can-execute check.
            InitTreeView = new RelayCommand(p => this.Model.GetDataForTree());
            ExportXML = new RelayCommand(exportXML);
            ExportXLS = new RelayCommand(exportXLS, canExportXLS);
            LinkRPN = new RelayCommand(linkRPN);
            BeforeSelectObject = new RelayCommand(beforeSelectObject);
            GoToPage = new RelayCommand(goToPage, canGoToPage);
            Find = new RelayCommand(find);

            // The tab shows this caption until the background task below replaces it.
            this.TabHeader = "Загрузка...";

            // Tree data is fetched on a thread-pool task, so construction returns at once. The tab
            // stays disabled and keeps the loading caption until the task has finished the load.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // A fresh collection is assigned before GetDataForTree runs, so the load starts
                // from an empty tree.
                this.Model.CalculateTreeView = new System.Collections.ObjectModel.ObservableCollection<TreeViewItemCalcModel>();
                this.Model.GetDataForTree();

                // Enabling the tab and setting the final caption only after GetDataForTree returns
                // keeps the user out of a half-filled tree.
                IsTabEnabled = true;
                this.TabHeader = "Расчеты / Декларации";
            });

            // Forces a full collection and waits for pending finalizers once construction is done;
            // SaveInView runs the same pair after each save.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
        }
        #endregion

        #region Action commands

        #region SelectObject

        /// <summary>
        /// All command properties below follow one pattern: a backing field set once in the
        /// constructor and a setter that raises a change notification only when a different command
        /// object is assigned.
        /// </summary>
        private ICommand selectObjectCommand;

        /// <summary>
        /// Команда выбора объекта в дереве.
        /// </summary>
        public ICommand SelectObject
        {
            get { return this.selectObjectCommand; }
            protected set
            {
                if (this.selectObjectCommand != value)
                {
                    this.selectObjectCommand = value;
                    this.RaisePropertyChanged("SelectObject");
                }
            }
        }
        #endregion

        #region InitTreeView

        private ICommand initTreeViewCommand;

        /// <summary>
        /// Команда Init TreeView.
        /// </summary>
        public ICommand InitTreeView
        {
            get { return this.initTreeViewCommand; }
            protected set
            {
                if (this.initTreeViewCommand != value)
                {
                    this.initTreeViewCommand = value;
                    this.RaisePropertyChanged("InitTreeView");
                }
            }
        }
        #endregion

        #region AddCpStatObjEmiss

        private ICommand addCpStatObjEmissCommand;

        /// <summary>
        /// Команда Добавить декларацию (в промзонах или при сжигании ПНГ) в текущем периоде.
        /// </summary>
        public ICommand AddCpStatObjEmiss
        {
            get { return this.addCpStatObjEmissCommand; }
            protected set
            {
                if (this.addCpStatObjEmissCommand != value)
                {
                    this.addCpStatObjEmissCommand = value;
                    this.RaisePropertyChanged("AddCpStatObjEmiss");
                }
            }
        }
        #endregion

        #region AddCpWaterPayment

        private ICommand addCpWaterPaymentCommand;

        /// <summary>
        /// Команда Добавить декларацию за сбросы в текущем периоде.
        /// </summary>
        public ICommand AddCpWaterPayment
        {
            get { return this.addCpWaterPaymentCommand; }
            protected set
            {
                if (this.addCpWaterPaymentCommand != value)
                {
                    this.addCpWaterPaymentCommand = value;
                    this.RaisePropertyChanged("AddCpWaterPayment");
                }
            }
        }
        #endregion

        #region AddCalcPayment

        private ICommand addCalcPaymentCommand;

        /// <summary>
        /// Команда Добавить расчет.
        /// </summary>
        public ICommand AddCalcPayment
        {
            get { return this.addCalcPaymentCommand; }
            protected set
            {
                if (this.addCalcPaymentCommand != value)
                {
                    this.addCalcPaymentCommand = value;
                    this.RaisePropertyChanged("AddCalcPayment");
                }
            }
        }
        #endregion

        #region AddCpTotalOkato

        private ICommand addCpTotalOkatoCommand;

        /// <summary>
        /// Команда ОКАТО.
        /// </summary>
        public ICommand AddCpTotalOkato
        {
            get { return this.addCpTotalOkatoCommand; }
            protected set
            {
                if (this.addCpTotalOkatoCommand != value)
                {
                    this.addCpTotalOkatoCommand = value;
                    this.RaisePropertyChanged("AddCpTotalOkato");
                }
            }
        }
        #endregion

        #region AddCpVehiclesEmiss

        private ICommand addCpVehiclesEmissCommand;

        /// <summary>
        /// Команда Добавить декларацию за выбросы передвижных в текущем периоде.
        /// </summary>
        public ICommand AddCpVehiclesEmiss
        {
            get { return this.addCpVehiclesEmissCommand; }
            protected set
            {
                if (this.addCpVehiclesEmissCommand != value)
                {
                    this.addCpVehiclesEmissCommand = value;
                    this.RaisePropertyChanged("AddCpVehiclesEmiss");
                }
            }
        }
        #endregion

        #region AddCpWastePayment

        private ICommand addCpWastePaymentCommand;

        /// <summary>
        /// Команда Добавить декларацию за размещение отходов в текущем периоде.
        /// </summary>
        public ICommand AddCpWastePayment
        {
            get { return this.addCpWastePaymentCommand; }
            protected set
            {
                if (this.addCpWastePaymentCommand != value)
                {
                    this.addCpWastePaymentCommand = value;
                    this.RaisePropertyChanged("AddCpWastePayment");
                }
            }
        }
        #endregion

        #region Delete

        private ICommand deleteCommand;

        /// <summary>
        /// Команда Удалить.
        /// </summary>
        public ICommand Delete
        {
            get { return this.deleteCommand; }
            protected set
            {
                if (this.deleteCommand != value)
                {
                    this.deleteCommand = value;
                    this.RaisePropertyChanged("Delete");
                }
            }
        }
        #endregion Delete

        #region Save

        private ICommand saveCommand;

        /// <summary>
        /// Команда Сохранить.
        /// </summary>
        public ICommand Save
        {
            get { return this.saveCommand; }
            protected set
            {
                if (this.saveCommand != value)
                {
                    this.saveCommand = value;
                    this.RaisePropertyChanged("Save");
                }
            }
        }
        #endregion

        #region Cancel

        private ICommand cancelCommand;

        /// <summary>
        /// Команда Отменить.
        /// </summary>
        public ICommand Cancel
        {
            get { return this.cancelCommand; }
            protected set
            {
                if (this.cancelCommand != value)
                {
                    this.cancelCommand = value;
                    this.RaisePropertyChanged("Cancel");
                }
            }
        }

        #endregion

        #region ExportXML

        private ICommand exportXMLCommand;

        /// <summary>
        /// Команда выгрузить в XML.
        /// </summary>
        public ICommand ExportXML
        {
            get { return this.exportXMLCommand; }
            protected set
            {
                if (this.exportXMLCommand != value)
                {
                    this.exportXMLCommand = value;
                    this.RaisePropertyChanged("ExportXML");
                }
            }
        }
        #endregion

        #region ExportXLS

        private ICommand exportXLSCommand;

        /// <summary>
        /// Команда выгрузить в XLS.
        /// </summary>
        public ICommand ExportXLS
        {
            get { return this.exportXLSCommand; }
            protected set
            {
                if (this.exportXLSCommand != value)
                {
                    this.exportXLSCommand = value;
                    this.RaisePropertyChanged("ExportXLS");
                }
            }
        }
        #endregion

        #region LinkRPN

        private ICommand linkRPNCommand;

        /// <summary>
        /// Команда Перейти в ЛК РПН.
        /// </summary>
        public ICommand LinkRPN
        {
            get { return this.linkRPNCommand; }
            // LinkRPN, GoToPage and Find have private setters, so unlike the other commands a
            // derived class can't replace them.
            private set
            {
                if (this.linkRPNCommand != value)
                {
                    this.linkRPNCommand = value;
                    this.RaisePropertyChanged("LinkRPN");
                }
            }
        }
        #endregion

        #region BeforeSelectObject

        private ICommand beforeSelectObjectCommand;

        /// <summary>
        /// Команда перед выбором объекта.
        /// </summary>
        public ICommand BeforeSelectObject
        {
            get { return this.beforeSelectObjectCommand; }
            protected set
            {
                if (this.beforeSelectObjectCommand != value)
                {
                    this.beforeSelectObjectCommand = value;
                    this.RaisePropertyChanged("BeforeSelectObject");
                }
            }
        }
        #endregion

        #region GoToPage

        private ICommand goToPageCommand;

        /// <summary>
        /// Команда перейти на другую страницу.
        /// </summary>
        public ICommand GoToPage
        {
            get { return this.goToPageCommand; }
            private set
            {
                if (this.goToPageCommand != value)
                {
                    this.goToPageCommand = value;
                    this.RaisePropertyChanged("GoToPage");
                }
            }
        }
        #endregion

        #region Find

        private ICommand findCommand;

        /// <summary>
        /// Команда найти.
        /// </summary>
        public ICommand Find
        {
            get { return this.findCommand; }
            private set
            {
                if (this.findCommand != value)
                {
                    this.findCommand = value;
                    this.RaisePropertyChanged("Find");
                }
            }
        }
        #endregion

        /// <summary>
        /// Добавить расчет с указанными параметрами.
        /// </summary>
        /// <param name="param">Параметр</param>
        private void addCalcPayment(object param)
        {
            // AllowAddObject from the base class is asked first; when it returns false nothing on
            // screen changes.
            if (!this.AllowAddObject())
                return;

            try
            {
                // The new calculation's year is taken three months back from today: in January to
                // March that gives the previous year, in April to December the current one.
                this.Model.SelectedNote = "Расчет / Декларация";

                // Заполняем по умолчанию
                var cpm = new CalcPaymentModel((short)DateTime.Now.AddMonths(-3).Year);

                // 1 - Расчет/декларация
                // 2 - Декларация по ОКАТО
                cpm.Id = null;
                cpm.TypeDoc = 1;

                // The owning organization is the selected node's root organization, or the node
                // itself when no root organization is recorded; its legal address is copied onto
                // the new calculation.
                cpm.OrganizationId = GetHierarhyParentId(1);
                // The organization row must be found: it supplies the address and, further down,
                // the OKATO code for the RPN lookup. That lookup uses the physical code when it is
                // set, otherwise the legal one, and the current calendar year rather than the
                // calculation's year. First throws on an empty result, and the catch below shows
                // that as an error.
                OrganizationRowModel atr = new PelveRel.Model.Shared.OrganizationShared().GetOrganization(cpm.OrganizationId);
                cpm.AddrStr = atr.AddressJur;

                // 1.3 Факторы расчета платы
                cpm.ParentAttrCopy();

                // Определяем значения
                cpm.RPNId = FenbeZa.BusinessLayer.ApplicationFacade.TheBusinessLayer.GeneralLogic.GetRPNIdByOkato(atr.OkatoPhisId ?? atr.OkatoJurId, null, null, 0, (short)(DateTime.Now.Year)).First();


                // The page is shown on its first tab with the new, unsaved model. IsReadOnly and
                // IsDeclarationVisible are raised by hand so the bindings re-read them for that
                // model.
                viewCalcPayment.Visibility = Visibility.Visible;
                this.InnerFrame = this.viewCalcPayment;

                this.viewCalcPayment.ViewModel.TabIndex = 0;
                this.viewCalcPayment.ViewModel.Model = cpm;

                this.viewCalcPayment.ViewModel.RaisePropertyChanged("IsReadOnly");
                this.viewCalcPayment.ViewModel.RaisePropertyChanged("IsDeclarationVisible");

                // Every add command passes 1 here, delete passes 3 and an edit save passes 2.
                AppHelper.SetActionType(1, this.Model);
            }

            catch (Exception e)
            {
                // Failures in the lookups above happen before the frame is switched, so the
                // previous page stays on screen when an error is shown.
                DXMessageBox.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Возвращает возможность добавления нового расчета.
        /// </summary>
        /// <param name="param">Параметр</param>
        /// <returns>true - выбранный тип</returns>
        private bool canAddCalcPayment(object param)
        {
            // The can-execute checks just mirror the IsVisible properties, so enabling and
            // visibility of the buttons follow one rule set.
            return this.IsAddCalcPaymentVisible;
        }

        /// <summary>
        /// Добавить декларацию в разрезе ОКАТО.
        /// </summary>
        /// <param name="param">Параметр</param>
        private void addCpTotalOkato(object param)
        {
            if (!this.AllowAddObject())
                return;

            try
            {
                this.Model.SelectedNote = "ОКАТО";

                // The OKATO declaration is created under the level-2 id: the selected calculation
                // itself, or the root calculation of a deeper node.
                this.viewTotalOkato.ViewModel.Model.CreateNew(this.GetHierarhyParentId(2));
                viewTotalOkato.Visibility = Visibility.Visible;
                this.InnerFrame = this.viewTotalOkato;

                AppHelper.SetActionType(1, this.Model);

                // These flags are raised after the frame switch so the page re-reads them for the
                // new declaration.
                viewTotalOkato.ViewModel.RaisePropertyChanged("IsDeclarationVisible");
                viewTotalOkato.ViewModel.RaisePropertyChanged("IsNotDeclarationVisible");
            }

            catch (Exception e)
            {
                DXMessageBox.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Возвращает возможность добавления сводной декларации по ОКАТО.
        /// </summary>
        /// <param name="param">Параметр</param>
        /// <returns>true - выбранный тип</returns>
        private bool canAddCpTotalOkato(object param)
        {
            return this.IsAddTotalOkatoVisible;
        }

        /// <summary>
        /// Возвращает возможность добавления декларации с указанными параметрами.
        /// </summary>
        /// <param name="param">Параметр</param>
        /// <returns>true - выбранный тип</returns>
        private bool canAddPayment(object param)
        {
            return this.IsAddPaymentVisible;
        }

        /// <summary>
        /// Возвращает возможность добавления декларации за выбросы передвижных.
        /// </summary>
        /// <param name="param">Параметр</param>
        /// <returns>true - выбранный тип</returns>
        private bool canAddCpVehiclesEmiss(object param)
        {
            return this.IsAddCpVehiclesEmissVisible;
        }

        /// <summary>
        /// Добавить декларацию за выбросы стационарных (в промзонах или при сжигании ПНГ) с указанными параметрами.
        /// </summary>
        /// <param name="param">Параметр</param>
        private void addCpStatObjEmiss(object param)
        {
            if (!this.AllowAddObject())
                return;

            try
            {
                // param must parse as a byte. A value of 0 selects the industrial-site variant,
                // and any other value selects the associated-gas one. A null or non-numeric param
                // throws, and the catch shows that as an error.
                byte apgEmiss = byte.Parse(param.ToString());
                this.Model.SelectedNote = apgEmiss == 0 ? "Промплощадка" : "Выбросы при сжигании ПНГ";

                // ApgEmiss is assigned before GetData runs, so loading sees the chosen variant.
                // GetData gets a null entry id and the OKATO id from level 3.
                this.viewStat.ViewModel.Model.ApgEmiss = apgEmiss;
                this.viewStat.ViewModel.Model.GetData(null, this.GetHierarhyParentId(3));
                // Refreshes the page bindings, resets its column order and installs it as
                // InnerFrame.
                this.BeforeShowStatObjEmiss();

                AppHelper.SetActionType(1, this.Model);
            }

            catch (Exception e)
            {
                DXMessageBox.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Добавить декларацию за выбросы передвижными объектами в промзонах с указанными параметрами.
        /// </summary>
        /// <param name="param">Параметр</param>
        private void addCpVehiclesEmiss(object param)
        {
            if (!this.AllowAddObject())
                return;

            try
            {
                // Asks the business layer for a warning about the root calculation. A non-empty
                // text is only shown and does not stop the add.
                string warning = ApplicationFacade.TheBusinessLayer.CalculateLogic.GetCpWarning(this.Model.SelectedObject.RootCalcPayment, true);

                if (!string.IsNullOrEmpty(warning))
                    DXMessageBox.Show(warning, "Внимание", MessageBoxButton.OK, MessageBoxImage.Warning);

                this.Model.SelectedNote = "Выбросы передвижными объектами";
                // Loads an empty vehicle entry under the OKATO id from level 3; no binding refresh
                // or column reset is done for this page.
                this.viewVehicle.ViewModel.Model.GetData(null, this.GetHierarhyParentId(3));

                this.viewVehicle.Visibility = Visibility.Visible;
                this.InnerFrame = this.viewVehicle;

                AppHelper.SetActionType(1, this.Model);
            }

            catch (Exception e)
            {
                DXMessageBox.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Добавить декларацию за сбросы с указанными параметрами.
        /// </summary>
        /// <param name="param">Параметр</param>
        private void addCpWaterPayment(object param)
        {
            if (!this.AllowAddObject())
                return;

            try
            {
                this.Model.SelectedNote = "Выпуск";
                // Loads an empty discharge entry under the OKATO id from level 3 before the page
                // is refreshed and shown.
                this.viewWater.ViewModel.Model.GetData(null, this.GetHierarhyParentId(3));
                this.BeforeShowWaterPayment();

                AppHelper.SetActionType(1, this.Model);
            }

            catch (Exception e)
            {
                DXMessageBox.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Добавить декларацию за размещение отходов с указанными параметрами.
        /// </summary>
        /// <param name="param">Параметр</param>
        private void addCpWastePayment(object param)
        {
            if (!this.AllowAddObject())
                return;

            try
            {
                // Uses the same byte convention as the stationary command: 0 gives an ordinary
                // waste object, and any other value gives the TKO variant.
                byte wspTko = byte.Parse(param.ToString());
                this.Model.SelectedNote = wspTko == 0 ? "Объект негативного воздействия" : "Размещение отходов ТКО";

                this.viewWaste.ViewModel.Model.WspTko = wspTko;
                // Waste data also receives the organization id from level 1, beside the OKATO id.
                this.viewWaste.ViewModel.Model.GetData(null, this.GetHierarhyParentId(3), this.GetHierarhyParentId(1));
                this.BeforeShowWastePayment();

                AppHelper.SetActionType(1, this.Model);
            }

            catch (Exception e)
            {
                DXMessageBox.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Возвращает возможность удаления.
        /// </summary>
        /// <param name="param">Параметр</param>
        /// <returns>true - Выбранный узел</returns>
        private bool canDelete(object param)
        {
            return this.IsDelVisible;
        }

        /// <summary>
        /// Удаляет текущий объект.
        /// </summary>
        /// <param name="param">Параметр</param>
        private void delete(object param)
        {
            // The confirmation text gets a "расчет " prefix for every node type except OKATO. Any
            // answer but Yes cancels without touching data.
            if (AppHelper.GetQuestionDeleteWithNoteMessageBox((this.Model.SelectedObject.TypeInTree == TypeInCalculateTree.CpOkato ? "" : "расчет ") + this.Model.SelectedObject.Note) != MessageBoxResult.Yes)
                return;

            try
            {
                // The business-layer delete is chosen by node type: CpStat and CpApg share one
                // logic, and so do both waste kinds. Types with no case here, such as a group
                // folder without entries, skip the backend call but are still removed from the
                // tree below.
                switch (this.Model.SelectedObject.TypeInTree)
                {
                    case TypeInCalculateTree.CalcPayment:
                        ApplicationFacade.TheBusinessLayer.CalcPaymentLogic.Delete(this.Model.SelectedObject.Id);
                        break;
                    case TypeInCalculateTree.CpOkato:
                        ApplicationFacade.TheBusinessLayer.CpTotalOkatoLogic.Delete(this.Model.SelectedObject.Id);
                        break;
                    case TypeInCalculateTree.CpStat:
                    case TypeInCalculateTree.CpApg:
                        ApplicationFacade.TheBusinessLayer.CpStatObjEmissLogic.Delete(this.Model.SelectedObject.Id);
                        break;
                    case TypeInCalculateTree.CpVehicles:
                        ApplicationFacade.TheBusinessLayer.CpVehiclesEmissLogic.Delete(this.Model.SelectedObject.Id);
                        break;
                    case TypeInCalculateTree.CpWater:
                        ApplicationFacade.TheBusinessLayer.CpWaterPaymentLogic.Delete(this.Model.SelectedObject.Id);
                        break;
                    case TypeInCalculateTree.CpWaste:
                    case TypeInCalculateTree.CpWasteTko:
                        ApplicationFacade.TheBusinessLayer.CpWastePaymentLogic.Delete(this.Model.SelectedObject.Id);
                        break;
                }

                // The node leaves the tree only after the backend delete returns; an exception
                // skips both steps and reports the node's note with the error text.
                AppHelper.SetActionType(3, this.Model);
                this.Model.DeleteSelected();
            }

            catch (Exception e)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox(this.Model.SelectedObject.Note, e.Message);
            }
        }

        /// <summary>
        /// Выгрузить расчет в XML.
        /// </summary>
        /// <param name="param">Параметр</param>
        private void exportXML(object param)
        {
            try
            {
                // Loads only the fields needed here through a projection, for the calculation at
                // level 2 of the selection.
                var model = ApplicationFacade.TheBusinessLayer.CalcPaymentLogic.GetCalcPayment<CalcPaymentRowModel>(this.GetHierarhyParentId(2), a => new CalcPaymentRowModel
                {
                    Id = a.Id,
                    RptYear = a.RptYear,
                    RptPeriod = a.RptPeriod,
                    OrgId = a.Organization.Id,
                    CpmClose = a.CpmClose
                });

                // Export requires the calculation to be closed; otherwise the user is told to set
                // the closed flag on the title and no dialog opens.
                if (!model.CpmClose)
                {
                    DXMessageBox.Show("Выбранный расчет не закрыт!" + Environment.NewLine + "Установите признак 'Расчет закрыт' на титуле расчета.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // A non-null text from the organization check also blocks the export and is shown
                // as the error.
                string orgError = ApplicationFacade.TheBusinessLayer.OrganizationLogic.GetError(model.OrgId, (byte)0);

                if (orgError != null)
                {
                    DXMessageBox.Show(orgError, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The export window gets a model built from the calculation id and is shown
                // modally, owned by the main window.
                frmExportXML vi = new frmExportXML();
                ExportXMLModel vm = new ExportXMLModel(0, model.Id);
                
                vi.DataContext = vm;
                vi.Owner = Application.Current.MainWindow;
                vi.ShowDialog();
            }

            catch (Exception e)
            {
                DXMessageBox.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private bool canExportXLS(object param)
        {
            return this.IsExportXLSVisible;
        }

        /// <summary>
        /// Выгрузить расчет в XLS.
        /// </summary>
        /// <param name="param">Параметр</param>
        private void exportXLS(object param)
        {
            try
            {
                // The wait cursor is set before the dialog and restored in finally, on every path
                // out of the method.
                this.InnerFrame.Cursor = Cursors.Wait;

                System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
                dialog.Title = "Выгрузить расчет в ...";
                dialog.AddExtension = true;
                dialog.DefaultExt = ".xls";
                dialog.Filter = "Файлы Excel (*.xls)|*.xls";
                // The folder of the last successful export is remembered in user settings and
                // offered again. The export logic proposes the file name for the calculation at
                // level 2.
                dialog.InitialDirectory = Properties.Settings.Default.XLSExportPath;
                dialog.FileName = BelneVia.TheExportXLS.ExportXLSLogic.GetFileName(this.GetHierarhyParentId(2), 0);

                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Stores the chosen folder with a trailing backslash: a file chosen as
                    // C:\Out\calc.xls stores C:\Out\.
                    Properties.Settings.Default.XLSExportPath = Path.GetDirectoryName(dialog.FileName) + @"\";
                    Properties.Settings.Default.Save();
                    // The save dialog can leave the process's current directory at the chosen
                    // folder, so it is reset to the folder of the running executable before the
                    // export runs.
                    System.IO.Directory.SetCurrentDirectory(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName));
                    BelneVia.TheExportXLS.ExportXLSLogic.Export(this.GetHierarhyParentId(2), dialog.FileName);
                    // Starting the file path opens the written workbook with whatever program is
                    // associated with .xls.
                    Process.Start(dialog.FileName);
                }
            }

            catch (Exception e)
            {
                DXMessageBox.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            finally
            {
                this.InnerFrame.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Перейти в ЛК РПН.
        /// </summary>
        /// <param name="param">Параметр</param>
        private void linkRPN(object param)
        {
            // Opens the address held in AppHelper.RPNUrl through CommonHelper.
            CommonHelper.OpenUrl(AppHelper.RPNUrl);
        }

        /// <summary>
        /// Перейти на другую страницу.
        /// </summary>
        /// <param name="param">Параметр</param>
        private void goToPage(object param)
        {
            // param is the target page number. The organization id goes with it, taken from
            // RootOrg or from the node itself when no root organization is set.
            AppHelper.goToPage(int.Parse(param.ToString()), this.Model.SelectedObject.RootOrg ?? this.Model.SelectedObject.Id);
        }

        /// <summary>
        /// Возвращает возможность перехода на другую страницу.
        /// </summary>
        /// <param name="param">Параметр</param>
        /// <returns>true - Выбранный узел</returns>
        private bool canGoToPage(object param)
        {
            // Page 2 is allowed only when the report tab's tree already holds items, and any other
            // page number is always allowed. The main window's DataContext must be a
            // ViewModelFrmMain for the cast to succeed.
            return int.Parse(param.ToString()) == 2
                    ? ((ViewModelFrmMain)Application.Current.MainWindow.DataContext).InnerReportFrame.ViewModel.Model.ReportTreeView.Count > 0
                    : true;
        }

        /// <summary>
        /// Найти в дереве.
        /// </summary>
        /// <param name="param">Параметр</param>
        private void find(object param)
        {
            // An empty or null search text does nothing.
            if (!string.IsNullOrEmpty(this.Model.FindText))
                this.Model.Find();
        }
        #endregion

        /// <summary>
        /// Получить ID родителя в иерархии.
        /// <param name="type">Тип объекта</param>
        /// <returns>ID родительского объекта</returns>
        /// </summary>
        private string GetHierarhyParentId(int type)
        {
            // Starts empty, so a type other than 1, 2 or 3 returns an empty string.
            string hierarchyParentIdId = string.Empty;

            // Type 1 resolves the organization, 2 the calculation and 3 the OKATO node. Each case
            // falls back to the selected node's own id when that root is null. For example, if a
            // calculation node has a null RootCalcPayment, type 2 yields its own Id; type 1 still
            // yields its RootOrg.
            switch (type)
            {
                case 1:
                    hierarchyParentIdId = this.Model.SelectedObject.RootOrg ?? this.Model.SelectedObject.Id;
                    break;

                case 2:
                    hierarchyParentIdId = this.Model.SelectedObject.RootCalcPayment ?? this.Model.SelectedObject.Id;
                    break;

                case 3:
                    hierarchyParentIdId = this.Model.SelectedObject.RootCpTotalOkato ?? this.Model.SelectedObject.Id;
                    break;
            }

            return hierarchyParentIdId;
        }

        /// <summary>
        /// Добавление объекта в дерево.
        /// </summary>
        /// <param name="selectedId">ID объекта</param>
        /// <param name="itemType">Тип объекта</param>
        private void AddTreeItem(string selectedId, TypeInCalculateTree itemType)
        {
            // Родитель новой ноды
            TreeViewItemCalcModel itemParent = null;
            // Добавляемый нод
            TreeViewItemCalcModel itemToAdd = new TreeViewItemCalcModel
            {
                Id = selectedId,
                TypeInTree = itemType,
                RootOrg = this.Model.SelectedObject.RootOrg,
                IsSelected = true
            };
            // Организация
            TreeViewItemCalcModel itemOrg = this.Model.CalculateTreeView.First(t => t.Id == this.Model.SelectedObject.RootOrg);

            // Both stay null for a new calculation or OKATO node; they are resolved only for
            // entries placed under an OKATO node.
            TreeViewItemCalcModel itemCpm = null;
            TreeViewItemCalcModel itemOkato = null;

            // Expanding the organization, and further down the calculation and OKATO nodes, keeps
            // the new node visible.
            itemOrg.IsExpanded = true;

            // For an entry, the selection must be the OKATO node or one of its descendants,
            // because the OKATO lookup uses RootCpTotalOkato or the node's own id. First throws if
            // the calculation or OKATO node is missing. The new entry inherits both root ids and
            // the calculation's closed flag.
            if (itemType != TypeInCalculateTree.CalcPayment && itemType != TypeInCalculateTree.CpOkato)
            {
                itemCpm = itemOrg.Contents.First(t => t.Id == this.Model.SelectedObject.RootCalcPayment);
                itemCpm.IsExpanded = true;
                itemOkato = itemCpm.Contents.First(t => t.Id == (this.Model.SelectedObject.RootCpTotalOkato ?? this.Model.SelectedObject.Id));
                itemOkato.IsExpanded = true;
                // An OKATO node with no children yet has no list, so one is created before group
                // folders are searched or added.
                if (itemOkato.Contents == null) itemOkato.Contents = new List<TreeViewItemCalcModel>();
                itemToAdd.RootCalcPayment = itemCpm.Id;
                itemToAdd.RootCpTotalOkato = itemOkato.Id;
                itemToAdd.IsCloseCalcPayment = itemCpm.IsCloseCalcPayment;
            }

            switch (itemType)
            {
                // A new calculation hangs directly under the organization; its caption and closed
                // flag are filled by CalcPaymentShared.GetNoteTree for the saved id.
                case TypeInCalculateTree.CalcPayment:
                    itemParent = itemOrg;
                    // Текст
                    CalcPaymentShared cPay = new CalcPaymentShared();
                    cPay.GetNoteTree(selectedId);
                    itemToAdd.Note = cPay.Note;
                    itemToAdd.IsCloseCalcPayment = cPay.IsCloseCalcPayment;
                    itemToAdd.Image = @"pack://application:,,,/PelveRel;component/Images/calcpayment.png";
                    break;
                case TypeInCalculateTree.CpOkato:
                    // An OKATO node goes under the selected calculation, or under the root
                    // calculation when a deeper node is selected, and copies that calculation's id
                    // and closed flag.
                    itemParent = itemOrg.Contents.First(t => t.Id == (this.Model.SelectedObject.RootCalcPayment ?? this.Model.SelectedObject.Id));

                    CpTotalOkatoShared cpTotal = new CpTotalOkatoShared();
                    cpTotal.GetNoteTree(selectedId);

                    itemToAdd.RootCalcPayment = itemParent.Id;
                    itemToAdd.Note = cpTotal.Note;
                    itemToAdd.IsCloseCalcPayment = itemParent.IsCloseCalcPayment;

                    itemToAdd.Image = @"pack://application:,,,/PelveRel;component/Images/globe.png";
                    break;
                case TypeInCalculateTree.CpStat:
                    // Entries sit inside a per-kind group folder under the OKATO node. The folder
                    // is created the first time an entry of that kind is added.
                    itemParent = itemOkato.Contents.FirstOrDefault(t => t.TypeInTree == TypeInCalculateTree.CpStatAll);

                    if (itemParent == null)
                    {
                        itemParent = new TreeViewItemCalcModel()
                                        {
                                            Note = "Выбросы стационарными объектами",
                                            TypeInTree = TypeInCalculateTree.CpStatAll,
                                            RootOrg = itemOrg.Id,
                                            RootCalcPayment = itemCpm.Id,
                                            RootCpTotalOkato = itemOkato.Id,
                                            ParentId = itemOkato.Id,
                                            IsCloseCalcPayment = itemCpm.IsCloseCalcPayment,
                                            Image = @"pack://application:,,,/PelveRel;component/Images/generic_folder.png"
                                        };

                        // The stationary folder is inserted at the front. The gas, vehicle and
                        // water folders are appended and the list is then reordered by TypeInTree.
                        itemOkato.Contents.Insert(0, itemParent);
                    }

                    // The caption comes from the model of the page in InnerFrame, which SaveInView
                    // has just saved, so InnerFrame must still be the stationary page here.
                    itemToAdd.Note = new CpStatObjEmissShared().GetNoteTree((InnerFrame.DataContext as ViewModelCpStatObjEmiss).Model);
                    itemToAdd.Image = @"pack://application:,,,/PelveRel;component/Images/objterr.png";
                    break;
                case TypeInCalculateTree.CpApg:
                    itemParent = itemOkato.Contents.FirstOrDefault(t => t.TypeInTree == TypeInCalculateTree.CpApgAll);

                    if (itemParent == null)
                    {
                        itemParent = new TreeViewItemCalcModel()
                                        {
                                            Note = "Выбросы при сжигании ПНГ",
                                            TypeInTree = TypeInCalculateTree.CpApgAll,
                                            RootOrg = itemOrg.Id,
                                            RootCalcPayment = itemCpm.Id,
                                            RootCpTotalOkato = itemOkato.Id,
                                            ParentId = itemOkato.Id,
                                            IsCloseCalcPayment = itemCpm.IsCloseCalcPayment,
                                            Image = @"pack://application:,,,/PelveRel;component/Images/generic_folder.png"
                                        };

                        itemOkato.Contents.Add(itemParent);
                        // Reassigning Contents with a sorted copy places the new folder among its
                        // siblings by enum order.
                        itemOkato.Contents = itemOkato.Contents.OrderBy(t => t.TypeInTree).ToList();
                    }

                    var model = (InnerFrame.DataContext as ViewModelCpStatObjEmiss).Model;
                    itemToAdd.Note = new CpStatObjEmissShared().GetNoteTree(model);
                    // The icon file name embeds ApgEmiss: a value of 2 gives png2.png under
                    // Images.
                    itemToAdd.Image = @"pack://application:,,,/PelveRel;component/Images/png" + model.ApgEmiss.ToString() + @".png";
                    break;
                case TypeInCalculateTree.CpVehicles:
                    itemParent = itemOkato.Contents.FirstOrDefault(t => t.TypeInTree == TypeInCalculateTree.CpVehiclesAll);

                    if (itemParent == null)
                    {
                        itemParent = new TreeViewItemCalcModel()
                                        {
                                            Note = "Выбросы передвижными объектами",
                                            TypeInTree = TypeInCalculateTree.CpVehiclesAll,
                                            RootOrg = itemOrg.Id,
                                            RootCalcPayment = itemCpm.Id,
                                            RootCpTotalOkato = itemOkato.Id,
                                            ParentId = itemOkato.Id,
                                            IsCloseCalcPayment = itemCpm.IsCloseCalcPayment,
                                            Image = @"pack://application:,,,/PelveRel;component/Images/generic_folder.png"
                                        };

                        itemOkato.Contents.Add(itemParent);
                        itemOkato.Contents = itemOkato.Contents.OrderBy(t => t.TypeInTree).ToList();
                    }

                    // The vehicle caption is looked up by the page model's CObjectId rather than
                    // built from the whole model.
                    itemToAdd.Note = new CpVehiclesEmissShared().GetNoteForTree((InnerFrame.DataContext as ViewModelCpVehiclesEmiss).Model.CObjectId);
                    itemToAdd.Image = @"pack://application:,,,/PelveRel;component/Images/vehicle.png";
                    break;
                case TypeInCalculateTree.CpWater:
                    itemParent = itemOkato.Contents.FirstOrDefault(t => t.TypeInTree == TypeInCalculateTree.CpWaterAll);

                    if (itemParent == null)
                    {
                        itemParent = new TreeViewItemCalcModel()
                                        {
                                            Note = "Сбросы в водные объекты",
                                            TypeInTree = TypeInCalculateTree.CpWaterAll,
                                            RootOrg = itemOrg.Id,
                                            RootCalcPayment = itemCpm.Id,
                                            RootCpTotalOkato = itemOkato.Id,
                                            ParentId = itemOkato.Id,
                                            IsCloseCalcPayment = itemCpm.IsCloseCalcPayment,
                                            Image = @"pack://application:,,,/PelveRel;component/Images/generic_folder.png"
                                        };

                        itemOkato.Contents.Add(itemParent);
                        itemOkato.Contents = itemOkato.Contents.OrderBy(t => t.TypeInTree).ToList();
                    }

                    itemToAdd.Note = new CpWaterPaymentShared().GetNoteTree((InnerFrame.DataContext as ViewModelCpWaterPayment).Model);
                    itemToAdd.Image = @"pack://application:,,,/PelveRel;component/Images/objout.png";
                    break;
                case TypeInCalculateTree.CpWaste:
                case TypeInCalculateTree.CpWasteTko:
                    // Both waste kinds share one folder; unlike the other appended folders, this
                    // one is not re-sorted after Add.
                    itemParent = itemOkato.Contents.FirstOrDefault(t => t.TypeInTree == TypeInCalculateTree.CpWasteAll);

                    if (itemParent == null)
                    {
                        itemParent = new TreeViewItemCalcModel()
                                        {
                                            Note = "Размещение отходов",
                                            TypeInTree = TypeInCalculateTree.CpWasteAll,
                                            RootOrg = itemOrg.Id,
                                            RootCalcPayment = itemCpm.Id,
                                            RootCpTotalOkato = itemOkato.Id,
                                            ParentId = itemOkato.Id,
                                            IsCloseCalcPayment = itemCpm.IsCloseCalcPayment,
                                            Image = @"pack://application:,,,/PelveRel;component/Images/generic_folder.png"
                                        };

                        itemOkato.Contents.Add(itemParent);
                    }

                    itemToAdd.Note = new CpWastePaymentShared().GetNoteTree((InnerFrame.DataContext as ViewModelCpWastePayment).Model);
                    itemToAdd.Image = @"pack://application:,,,/PelveRel;component/Images/objwaste.png";
                    break;
            }

            // For every node type that SaveInView passes in, a switch case sets itemParent. Its
            // children list is created when the first child arrives.
            itemParent.IsExpanded = true;
            if (itemParent.Contents == null) itemParent.Contents = new List<TreeViewItemCalcModel>();
            itemParent.Contents.Add(itemToAdd);

            // While IgnoreSelect is set, selectObject returns at once, so moving the selection
            // here does not reload the page that was just saved.
            Model.IgnoreSelect = true;
            // The old node is deselected before the new node, created with IsSelected true,
            // becomes the selection.
            Model.SelectedObject.IsSelected = false;
            Model.SelectedObject = itemToAdd;
            Model.IgnoreSelect = false;

            ((ViewModelFrmMain)Application.Current.MainWindow.DataContext).InnerCalculateFrame.treeViewCalculate.Items.Refresh();
        }

        /// <summary>
        /// Сохранение объекта в представлении.
        /// </summary>
        /// <returns>ID объекта</returns>
        public override string SaveInView()
        {
            // Returns the saved object's id. It stays empty when validation fails or an exception
            // is shown, and the default branch returns the node type's name instead.
            string result = string.Empty;

            try
            {
                // The page is matched by its class name, so a page class whose name isn't listed
                // falls into the default branch.
                switch (this.InnerFrame.GetType().Name)
                {
                    case "PageCalcPayment":
                        // The calculation, OKATO and water pages validate first and show the
                        // model's Error text on failure. The stationary, vehicle and waste pages
                        // save without that check here.
                        if (this.viewCalcPayment.ViewModel.Model.IsValid())
                        {
                            result = this.viewCalcPayment.ViewModel.Save();
                            // ParentType is set to the type of the node that holds the saved
                            // object; organizations hold calculations here.
                            this.Model.ParentType = TypeInCalculateTree.Organization;

                            if (this.Model.ActionType == Action.Insert)
                                AddTreeItem(result, TypeInCalculateTree.CalcPayment);
                        }

                        else
                            DXMessageBox.Show(this.viewCalcPayment.ViewModel.Model.Error, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);

                        break;
                    case "PageCpTotalOkato":
                        if (this.viewTotalOkato.ViewModel.Model.IsValid())
                        {
                            result = this.viewTotalOkato.ViewModel.Save();
                            this.Model.ParentType = TypeInCalculateTree.CalcPayment;

                            if (this.Model.ActionType == Action.Insert)
                                AddTreeItem(result, TypeInCalculateTree.CpOkato);
                        }

                        else
                            DXMessageBox.Show(this.viewTotalOkato.ViewModel.Model.Error, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);

                        break;
                    case "PageCpStatObjEmiss":
                        result = this.viewStat.ViewModel.Model.Save();
                        // ApgEmiss 0 maps to the stationary folder and node type, and any other
                        // value maps to the associated-gas ones.
                        this.Model.ParentType = this.viewStat.ViewModel.Model.ApgEmiss == 0 ? TypeInCalculateTree.CpStatAll : TypeInCalculateTree.CpApgAll;

                        if (this.Model.ActionType == Action.Insert) 
                            AddTreeItem(result, viewStat.ViewModel.Model.ApgEmiss == 0 ? TypeInCalculateTree.CpStat : TypeInCalculateTree.CpApg);

                        break;
                    case "PageCpVehiclesEmiss":
                        result = this.viewVehicle.ViewModel.Save();
                        this.Model.ParentType = TypeInCalculateTree.CpVehiclesAll;

                        if (this.Model.ActionType == Action.Insert)
                            AddTreeItem(result, TypeInCalculateTree.CpVehicles);

                        break;
                    case "PageCpWaterPayment":
                        if (this.viewWater.ViewModel.Model.IsValid())
                        {
                            result = this.viewWater.ViewModel.Save();
                            this.Model.ParentType = TypeInCalculateTree.CpWaterAll;

                            if (this.Model.ActionType == Action.Insert)
                                AddTreeItem(result, TypeInCalculateTree.CpWater);
                        }

                        else
                            DXMessageBox.Show(this.viewWater.ViewModel.Model.Error, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);

                        break;
                    case "PageCpWastePayment":
                        result = this.viewWaste.ViewModel.Model.Save();

                        this.Model.ParentType = TypeInCalculateTree.CpWasteAll;

                        // Waste entries are added as CpWaste nodes whichever of the two variants
                        // was saved.
                        if (this.Model.ActionType == Action.Insert)
                            AddTreeItem(result, TypeInCalculateTree.CpWaste);

                        break;
                    default:
                        // Any other page, such as the summary pages, just yields the selected
                        // node's type name.
                        result = this.Model.SelectedObject.TypeInTree.ToString();
                        break;
                }

                // For an edit, code 2 is passed and the selected node's caption is refreshed.
                // Inserts have already moved the selection in AddTreeItem.
                if (this.Model.ActionType != Action.Insert)
                {
                    AppHelper.SetActionType(2, this.Model);
                    this.Model.UpdateSelectedObjectNote();
                }

                // Same forced collection as at the end of construction, run after every successful
                // save path.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }

            catch (Exception e)
            {
                DXMessageBox.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return result;
        }

        /// <summary>
        /// Нажата кнопка Сохранить.
        /// </summary>
        /// <param name="param">Параметр</param>
        public override void save(object param)
        {
            // The Save command discards the id that SaveInView returns.
            SaveInView();
        }

        /// <summary>
        /// Выбрать объект в дереве.
        /// </summary>
        /// <param name="param">Параметр</param>
        protected override void selectObject(object param)
        {
            // Set by AddTreeItem while it moves the selection itself.
            if(this.Model.IgnoreSelect)
                return;

            // A null param re-shows the current selection and does nothing when there is none.
            if (param != null)
                this.Model.SelectedObject = (TreeViewItemCalcModel)param;
            else if (this.Model.SelectedObject == null)
                return;

            // The caption for the selection is built by the model before the page switch.
            this.Model.SelectedNote = this.Model.SetNote();

            // Each node type loads its data into the matching page and installs that page as
            // InnerFrame. Bindings that depend on the loaded data are raised by hand.
            switch (this.Model.SelectedObject.TypeInTree)
            {
                case TypeInCalculateTree.Organization:
                    // The organization page lives in AppHelper and is shared, not created by this
                    // class.
                    AppHelper.viewOrganization.ViewModel.Model.GetData(this.Model.SelectedObject.Id);
                    AppHelper.viewOrganization.ViewModel.TabIndex = 0;
                    AppHelper.viewOrganization.ViewModel.RaisePropertyChanged("MergeCpm");
                    AppHelper.viewOrganization.ViewModel.RaisePropertyChanged("ParentOrganizationId");
                    AppHelper.viewOrganization.ViewModel.RaisePropertyChanged("IsParentEnabled");
                    AppHelper.viewOrganization.Visibility = Visibility.Visible;
                    this.InnerFrame = AppHelper.viewOrganization;
                    break;
                case TypeInCalculateTree.CalcPayment:
                    // CalcPaymentModel.GetData returns a new model that replaces the page's model,
                    // while the other pages load into their existing model.
                    viewCalcPayment.ViewModel.Model = CalcPaymentModel.GetData(this.Model.SelectedObject.Id);
                    viewCalcPayment.ViewModel.RaisePropertyChanged("IsReadOnly");
                    viewCalcPayment.ViewModel.RaisePropertyChanged("CpmClose");
                    viewCalcPayment.ViewModel.RaisePropertyChanged("IsCloseEnabled");
                    viewCalcPayment.ViewModel.RaisePropertyChanged("IsAcntgVisible");
                    viewCalcPayment.ViewModel.RaisePropertyChanged("CmApgFactor");
                    viewCalcPayment.ViewModel.RaisePropertyChanged("IsCmApgFactorEditable");
                    viewCalcPayment.ViewModel.RaisePropertyChanged("IsFactorsOrgVisible");
                    viewCalcPayment.ViewModel.RaisePropertyChanged("IsDeclarationVisible");

                    viewCalcPayment.Visibility = Visibility.Visible;
                    this.InnerFrame = viewCalcPayment;
                    break;
                case TypeInCalculateTree.CpOkato:
                    viewTotalOkato.ViewModel.Model.GetData(this.Model.SelectedObject.Id);
                    viewTotalOkato.ViewModel.RaisePropertyChanged("IsDeclarationVisible");
                    viewTotalOkato.ViewModel.RaisePropertyChanged("IsNotDeclarationVisible");
                    viewTotalOkato.Visibility = Visibility.Visible;
                    this.InnerFrame = viewTotalOkato;
                    break;
                case TypeInCalculateTree.CpStat:
                case TypeInCalculateTree.CpApg:
                    // Associated-gas nodes load with ApgEmiss 2 and stationary ones with 0,
                    // whereas the add command stores whatever byte its param held.
                    viewStat.ViewModel.Model.ApgEmiss = (byte)(this.Model.SelectedObject.TypeInTree == TypeInCalculateTree.CpApg ? 2 : 0);
                    viewStat.ViewModel.Model.GetData(this.Model.SelectedObject.Id, this.GetHierarhyParentId(3));
                    this.BeforeShowStatObjEmiss();
                    break;
                case TypeInCalculateTree.CpVehicles:
                    viewVehicle.ViewModel.Model.GetData(this.Model.SelectedObject.Id, this.GetHierarhyParentId(3));
                    viewVehicle.Visibility = Visibility.Visible;
                    this.InnerFrame = this.viewVehicle;
                    // Clearing IsChanged after loading makes the freshly shown vehicle entry count
                    // as unmodified.
                    viewVehicle.ViewModel.Model.IsChanged = false;
                    break;
                case TypeInCalculateTree.CpWater:
                    viewWater.ViewModel.Model.GetData(this.Model.SelectedObject.Id, this.GetHierarhyParentId(3));
                    this.BeforeShowWaterPayment();
                    break;
                case TypeInCalculateTree.CpWaste:
                case TypeInCalculateTree.CpWasteTko:
                    viewWaste.ViewModel.Model.GetData(this.Model.SelectedObject.Id, this.GetHierarhyParentId(3), this.GetHierarhyParentId(1));
                    this.BeforeShowWastePayment();
                    break;
                case TypeInCalculateTree.CpStatAll:
                case TypeInCalculateTree.CpApgAll:
                    // Summary pages load by the OKATO id; the stationary summary receives 0 for
                    // CpStatAll and 1 for CpApgAll.
                    this.viewStatJoin.ViewModel.Model.GetData(this.GetHierarhyParentId(3), (byte)(this.Model.SelectedObject.TypeInTree == TypeInCalculateTree.CpStatAll ? 0 : 1));
                    this.viewStatJoin.Visibility = Visibility.Visible;
                    this.InnerFrame = this.viewStatJoin;
                    break;
                case TypeInCalculateTree.CpVehiclesAll:
                    this.viewVehicleJoin.ViewModel.Model.GetData(this.GetHierarhyParentId(3));
                    this.viewVehicleJoin.Visibility = Visibility.Visible;
                    this.InnerFrame = this.viewVehicleJoin;
                    break;
                case TypeInCalculateTree.CpWaterAll:
                    this.viewWaterJoin.ViewModel.Model.GetData(this.GetHierarhyParentId(3));
                    this.viewWaterJoin.Visibility = Visibility.Visible;
                    this.InnerFrame = this.viewWaterJoin;
                    break;
                case TypeInCalculateTree.CpWasteAll:
                    this.viewWasteJoin.ViewModel.Model.GetData(this.GetHierarhyParentId(3));
                    this.viewWasteJoin.Visibility = Visibility.Visible;
                    this.InnerFrame = this.viewWasteJoin;
                    break;
            }

            // ActionType is reset only when some frame is installed; a node type without a case
            // leaves the previous frame in place.
            if (this.InnerFrame != null)
                this.Model.ActionType = Action.None;

            // The add, delete and export flags all read SelectedObject, so they are re-announced
            // after every selection.
            this.RaisePropertyChanged("IsAddCalcPaymentVisible");
            this.RaisePropertyChanged("IsAddTotalOkatoVisible");
            this.RaisePropertyChanged("IsAddPaymentVisible");
            this.RaisePropertyChanged("IsAddCpVehiclesEmissVisible");
            this.RaisePropertyChanged("IsDelVisible");
            this.RaisePropertyChanged("IsExportXLSVisible");
        }

        /// <summary>
        /// Called after the stationary model has been loaded or primed, so each raised property
        /// reflects the new data before the page is shown.
        /// </summary>
        private void BeforeShowStatObjEmiss()
        {
            this.viewStat.ViewModel.RaisePropertyChanged("IsNotApg");
            this.viewStat.ViewModel.RaisePropertyChanged("IsApgVisible");
            this.viewStat.ViewModel.RaisePropertyChanged("IsNotApgVisible");
            this.viewStat.ViewModel.RaisePropertyChanged("IsDeclaration");
            this.viewStat.ViewModel.RaisePropertyChanged("IsNotDeclaration");
            this.viewStat.ViewModel.RaisePropertyChanged("IsDeclarationVisible");
            this.viewStat.ViewModel.RaisePropertyChanged("IsNotDeclarationVisible");
            this.viewStat.ViewModel.RaisePropertyChanged("IsPDVVisible");

            this.viewStat.ViewModel.RaisePropertyChanged("NPlataPDVLabel");
            this.viewStat.ViewModel.RaisePropertyChanged("NPlataVSVLabel");
            this.viewStat.ViewModel.RaisePropertyChanged("TotalLabel");
            this.viewStat.ViewModel.RaisePropertyChanged("SEmissLabel");

            // Column VisibleIndex is reset to declaration order, so a reused page doesn't keep a
            // column order left from an earlier entry.
            for (int i = 0; i < this.viewStat.dgCpStatObjEmissFact.Columns.Count; i++)
                this.viewStat.dgCpStatObjEmissFact.Columns[i].VisibleIndex = i;

            this.viewStat.Visibility = Visibility.Visible;
            this.InnerFrame = this.viewStat;
        }

        /// <summary>
        /// Called after the discharge model has been loaded or primed; it raises the dependent
        /// bindings and then installs the page.
        /// </summary>
        private void BeforeShowWaterPayment()
        {
            this.viewWater.ViewModel.RaisePropertyChanged("CpByDoc");
            this.viewWater.ViewModel.RaisePropertyChanged("PDSWoLim");
            this.viewWater.ViewModel.RaisePropertyChanged("VSSWoLim");
            this.viewWater.ViewModel.RaisePropertyChanged("IsDeclaration");
            this.viewWater.ViewModel.RaisePropertyChanged("IsNotDeclaration");
            this.viewWater.ViewModel.RaisePropertyChanged("IsDeclarationVisible");
            this.viewWater.ViewModel.RaisePropertyChanged("IsNotDeclarationVisible");

            this.viewWater.Visibility = Visibility.Visible;
            this.InnerFrame = this.viewWater;
        }

        /// <summary>
        /// Called after the waste model has been loaded or primed; the raised properties cover both
        /// the TKO and the plain variant.
        /// </summary>
        private void BeforeShowWastePayment()
        {
            this.viewWaste.ViewModel.RaisePropertyChanged("IsNotTko");
            this.viewWaste.ViewModel.RaisePropertyChanged("IsTkoVisible");
            this.viewWaste.ViewModel.RaisePropertyChanged("IsNotTkoVisible");
            this.viewWaste.ViewModel.RaisePropertyChanged("DocsHeader");
            this.viewWaste.ViewModel.RaisePropertyChanged("WastesHeader");
            this.viewWaste.ViewModel.RaisePropertyChanged("IsDeclaration");
            this.viewWaste.ViewModel.RaisePropertyChanged("IsNotDeclaration");
            this.viewWaste.ViewModel.RaisePropertyChanged("IsDeclarationVisible");
            this.viewWaste.ViewModel.RaisePropertyChanged("IsNotDeclarationVisible");
            this.viewWaste.ViewModel.RaisePropertyChanged("VisibleColumnAccumul3Y");

            // Same column reset as for the stationary grid, so each shown waste entry starts with
            // columns in declaration order.
            for (int i = 0; i < this.viewWaste.dgCpWasteFact.Columns.Count; i++)
                this.viewWaste.dgCpWasteFact.Columns[i].VisibleIndex = i;

            this.viewWaste.Visibility = Visibility.Visible;
            this.InnerFrame = this.viewWaste;
        }
    }
}
