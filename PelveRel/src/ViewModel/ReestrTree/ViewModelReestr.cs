/*
 * Drives the registry tab: a tree of organizations, their objects, emission sources, documents and
 * group nodes, with an edit page shown beside the tree. Selecting a node dispatches on its
 * TypeInTree to a page that is created on first use. Depending on the kind, that page's view model
 * gets a newly loaded model by the node Id or reloads its existing one; group nodes get list pages
 * built from the node's RootOrg. Add and copy commands open an unsaved page for the selected
 * node's organization, and the item enters the tree only when SaveInView succeeds, through
 * SaveObject or, for organizations, a full tree reload. The tree model's SelectedObject,
 * SelectedNote and ActionType are the state that selection, add, copy, delete and save all read
 * and change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PelveRel.Model.CObjectEdit;
using PelveRel.Model.DocumentCtrlEdit;
using PelveRel.Model.PooEdit;
using PelveRel.Model.ReestrTree;
using PelveRel.View;
using PelveRel.Utils;
using PelveRel.ViewModel.DocumentCtrl;
using DalsaZo;
using DevExpress.Xpf.Core;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.ViewModel.ReestrTree
{
    /// <summary>
    /// Модель представления вкладки реестра: дерево организаций, их объектов, источников выбросов и документов,
    /// страница выбранного элемента и команды добавления, удаления, копирования и сохранения.
    /// </summary>
    public class ViewModelReestr : ViewModelUnderFrmMain, IViewModelReestr
    {
        /// <summary>
        /// Backing field for ReestrInstance; it is filled on first access and nothing in this class
        /// resets it.
        /// </summary>
        private static ViewModelReestr reestrInstance = null;

        /// <summary>
        /// Единственный экземпляр модели представления реестра.
        /// </summary>
        public static ViewModelReestr ReestrInstance
        {
            // The first read constructs the instance, and the constructor loads the tree.
            get { return reestrInstance ?? (reestrInstance = new ViewModelReestr()); }
        }

        /// <summary>
        /// Supplies a fresh ReestrModel to the main constructor; both constructors are private, so
        /// instances come only from ReestrInstance.
        /// </summary>
        private ViewModelReestr() : this(new ReestrModel())
        {
        }

        /// <summary>
        /// Дерево реестра загружается сразу: по его заполненности главное окно решает, показывать ли вкладки расчетов и отчетов.
        /// </summary>
        private ViewModelReestr(ReestrModel model) : base(model)
        {
            // The handlers below read the tree state through this property.
            Model = model;
            SelectObject = new RelayCommand(selectObject);
            InitTreeView = new RelayCommand(initTreeView);
            Save = new RelayCommand(save, canSave);
            AddOrganization = new RelayCommand(addOrganization);
            AddObjTerr = new RelayCommand(addObjTerr);
            AddObjOut = new RelayCommand(addObjOut);
            AddObjWaste = new RelayCommand(addObjWaste);
            // The document add commands differ only in the IC_TYPE string and the note used for
            // the new item; the string later picks the page in DocumentViewModel.
            AddDoc20074 = new RelayCommand(p => addDocument("20074", AppHelper.DocumentCtrlEjection));
            AddDoc20075 = new RelayCommand(p => addDocument("20075", AppHelper.DocumentCtrlThrow));
            AddDoc20107 = new RelayCommand(p => addDocument("20107", AppHelper.DocumentCtrlLimit));
            AddDoc20170 = new RelayCommand(p => addDocument("20170", AppHelper.DocumentCtrlLicWaste));
            AddDoc20084 = new RelayCommand(p => addDocument("20084", AppHelper.DocumentCtrlAgrWaste));
            AddDoc20085 = new RelayCommand(p => addDocument("20085", AppHelper.DocumentCtrlActWaste));
            AddDoc20191 = new RelayCommand(p => addDocument("20191", AppHelper.DocumentCtrlActUtil));
            AddDoc20192 = new RelayCommand(p => addDocument("20192", AppHelper.DocumentCtrlGee));
            AddPoo = new RelayCommand(addPoo);
            AddPon = new RelayCommand(addPon);
            // Save, Delete and Copy are the only commands here with a can-execute check; Delete
            // and Copy test the current tree selection.
            Delete = new RelayCommand(delete, canDelete);
            Copy = new RelayCommand(copy, canCopy);
            BeforeSelectObject = new RelayCommand(beforeSelectObject);
            Find = new RelayCommand(find);

            // Runs last, after every command exists, so the tree is filled before the instance is
            // handed out.
            Model.GetDataForTree();
        }

        private ReestrModel model;
        /// <summary>
        /// Модель дерева реестра.
        /// </summary>
        public ReestrModel Model
        {
            get { return model; }
            set
            {
                // Notification is raised only when a different model instance is assigned.
                if (model != value)
                {
                    model = value;
                    RaisePropertyChanged("Model");
                }
            }
        }

        #region Commands
        /// <summary>
        /// Each command is set once in the constructor and never replaced.
        /// </summary>
        public ICommand SelectObject { get; private set; }
        public ICommand InitTreeView { get; private set; }
        public ICommand Save { get; private set; }
        public ICommand AddOrganization { get; private set; }
        public ICommand AddObjTerr { get; private set; }
        public ICommand AddObjOut { get; private set; }
        public ICommand AddObjWaste { get; private set; }
        public ICommand AddDoc20074 { get; private set; }
        public ICommand AddDoc20075 { get; private set; }
        public ICommand AddDoc20107 { get; private set; }
        public ICommand AddDoc20170 { get; private set; }
        public ICommand AddDoc20084 { get; private set; }
        public ICommand AddDoc20085 { get; private set; }
        public ICommand AddDoc20191 { get; private set; }
        public ICommand AddDoc20192 { get; private set; }
        public ICommand AddPoo { get; private set; }
        public ICommand AddPon { get; private set; }
        public ICommand Delete { get; private set; }
        public ICommand Copy { get; private set; }
        public ICommand BeforeSelectObject { get; private set; }
        public ICommand Find { get; private set; }
        #endregion

        #region Pages
        /// <summary>
        /// Each page is built on first read and then reused, so its view model outlives a selection
        /// and the next selection overwrites or reloads its data.
        /// </summary>
        private PageObjTerritory _viewObjTerritory;
        private PageObjTerritory viewObjTerritory { get { return _viewObjTerritory ?? (_viewObjTerritory = new PageObjTerritory()); } }
        private PageObjShop _viewObjShop;
        private PageObjShop viewObjShop { get { return _viewObjShop ?? (_viewObjShop = new PageObjShop()); } }
        private PageObjOut _viewObjOut;
        private PageObjOut viewObjOut { get { return _viewObjOut ?? (_viewObjOut = new PageObjOut()); } }
        private PageObjWaste _viewObjWaste;
        private PageObjWaste viewObjWaste { get { return _viewObjWaste ?? (_viewObjWaste = new PageObjWaste()); } }
        private PageObjJoin _viewObjJoin;
        private PageObjJoin viewObjJoin { get { return _viewObjJoin ?? (_viewObjJoin = new PageObjJoin()); } }
        private PagePoo _viewPoo;
        private PagePoo viewPoo { get { return _viewPoo ?? (_viewPoo = new PagePoo()); } }
        private PagePon _viewPon;
        /// <summary>
        /// Страница ПОН - не UserControlViewBase: модель представления назначается ей DataContext (по нему работает сохранение).
        /// </summary>
        private PagePon viewPon { get { if (_viewPon == null) { _viewPon = new PagePon(); _viewPon.DataContext = _viewPon.ViewModel; } return _viewPon; } }
        private PagePooJoin _viewPooJoin;
        private PagePooJoin viewPooJoin { get { return _viewPooJoin ?? (_viewPooJoin = new PagePooJoin()); } }
        /// <summary>
        /// These three pages are created without a DataContext being assigned here, unlike the
        /// simple document pages below.
        /// </summary>
        private PageDocumentCtrl20074 _viewDoc20074;
        private PageDocumentCtrl20074 viewDoc20074 { get { return _viewDoc20074 ?? (_viewDoc20074 = new PageDocumentCtrl20074()); } }
        private PageDocumentCtrl20075 _viewDoc20075;
        private PageDocumentCtrl20075 viewDoc20075 { get { return _viewDoc20075 ?? (_viewDoc20075 = new PageDocumentCtrl20075()); } }
        private PageDocumentCtrl20107 _viewDoc20107;
        private PageDocumentCtrl20107 viewDoc20107 { get { return _viewDoc20107 ?? (_viewDoc20107 = new PageDocumentCtrl20107()); } }
        // Страницы простых документов - не UserControlViewBase: модель представления назначается им DataContext (по нему работает сохранение).
        private PageDocumentCtrl20170 _viewDoc20170;
        private PageDocumentCtrl20170 viewDoc20170 { get { if (_viewDoc20170 == null) { _viewDoc20170 = new PageDocumentCtrl20170(); _viewDoc20170.DataContext = _viewDoc20170.ViewModel; } return _viewDoc20170; } }
        private PageDocumentCtrl20084 _viewDoc20084;
        private PageDocumentCtrl20084 viewDoc20084 { get { if (_viewDoc20084 == null) { _viewDoc20084 = new PageDocumentCtrl20084(); _viewDoc20084.DataContext = _viewDoc20084.ViewModel; } return _viewDoc20084; } }
        private PageDocumentCtrl20085 _viewDoc20085;
        private PageDocumentCtrl20085 viewDoc20085 { get { if (_viewDoc20085 == null) { _viewDoc20085 = new PageDocumentCtrl20085(); _viewDoc20085.DataContext = _viewDoc20085.ViewModel; } return _viewDoc20085; } }
        private PageDocumentCtrl20191 _viewDoc20191;
        private PageDocumentCtrl20191 viewDoc20191 { get { if (_viewDoc20191 == null) { _viewDoc20191 = new PageDocumentCtrl20191(); _viewDoc20191.DataContext = _viewDoc20191.ViewModel; } return _viewDoc20191; } }
        private PageDocumentCtrl20192 _viewDoc20192;
        private PageDocumentCtrl20192 viewDoc20192 { get { if (_viewDoc20192 == null) { _viewDoc20192 = new PageDocumentCtrl20192(); _viewDoc20192.DataContext = _viewDoc20192.ViewModel; } return _viewDoc20192; } }
        private PageDocumentCtrlJoin _viewDocJoin;
        private PageDocumentCtrlJoin viewDocJoin { get { if (_viewDocJoin == null) { _viewDocJoin = new PageDocumentCtrlJoin(); _viewDocJoin.DataContext = _viewDocJoin.ViewModel; } return _viewDocJoin; } }
        #endregion

        /// <summary>
        /// Same full tree load the constructor performs; SaveInView runs the equivalent command on
        /// the calculation and report view models.
        /// </summary>
        private void initTreeView(object param)
        {
            Model.GetDataForTree();
        }

        /// <summary>
        /// Показывает страницу выбранного элемента; null - повторно показывает текущий выбор.
        /// </summary>
        protected override void selectObject(object param)
        {
            // While the tree model asks to ignore selection, the shown page stays unchanged.
            if (Model.IgnoreSelect)
                return;
            // A non-null param is the clicked tree item and becomes the selection; null re-shows
            // the current selection, and with no selection nothing happens.
            if (param != null)
                Model.SelectedObject = (TreeViewItemModel)param;
            else if (Model.SelectedObject == null)
                return;

            // The note is taken from the new selection before any page data is loaded.
            Model.SelectedNote = Model.SetNote();
            // Clearing the frame first means a node type with no case below leaves no page shown
            // and, through the check at the end, leaves ActionType untouched.
            InnerFrame = null;
            switch (Model.SelectedObject.TypeInTree)
            {
                case TypeInReestrTree.Organization:
                    // The organization page is shared through AppHelper and reloaded in place; its
                    // first tab is reselected and three properties are re-raised by name so their
                    // bindings reread them after the load.
                    AppHelper.viewOrganization.ViewModel.Model.GetData(Model.SelectedObject.Id);
                    AppHelper.viewOrganization.ViewModel.TabIndex = 0;
                    AppHelper.viewOrganization.ViewModel.RaisePropertyChanged("MergeCpm");
                    AppHelper.viewOrganization.ViewModel.RaisePropertyChanged("ParentOrganizationId");
                    AppHelper.viewOrganization.ViewModel.RaisePropertyChanged("IsParentEnabled");
                    AppHelper.viewOrganization.Visibility = Visibility.Visible;
                    InnerFrame = AppHelper.viewOrganization;
                    break;
                case TypeInReestrTree.Cobject1:
                    // Object pages get a newly loaded model object; Cobject1 to Cobject4 open the
                    // territory, Out, waste and shop pages in that order.
                    viewObjTerritory.ViewModel.Model = CObjectModel.GetData(Model.SelectedObject.Id);
                    ShowPage(viewObjTerritory);
                    break;
                case TypeInReestrTree.Cobject2:
                    viewObjOut.ViewModel.Model = WaterObjectModel.GetData(Model.SelectedObject.Id);
                    ShowPage(viewObjOut);
                    break;
                case TypeInReestrTree.Cobject3:
                    viewObjWaste.ViewModel.Model = WasteObjectModel.GetData(Model.SelectedObject.Id);
                    ShowPage(viewObjWaste);
                    break;
                case TypeInReestrTree.Cobject4:
                    viewObjShop.ViewModel.Model = EmissObjectModel.GetData(Model.SelectedObject.Id);
                    ShowPage(viewObjShop);
                    break;
                case TypeInReestrTree.Poo:
                    // The emission-source page reloads its existing model, so Type, IsMovable and
                    // IsNotMovable are re-raised for the view afterwards.
                    viewPoo.ViewModel.Model.GetData(Model.SelectedObject.Id);
                    viewPoo.ViewModel.RaisePropertyChanged("Type");
                    viewPoo.ViewModel.RaisePropertyChanged("IsMovable");
                    viewPoo.ViewModel.RaisePropertyChanged("IsNotMovable");
                    ShowPage(viewPoo);
                    break;
                case TypeInReestrTree.Pon:
                    viewPon.ViewModel.Model.GetData(Model.SelectedObject.Id);
                    ShowPage(viewPon);
                    break;
                case TypeInReestrTree.CobjectAll:
                case TypeInReestrTree.CobjectTerritory:
                case TypeInReestrTree.CobjectOut:
                case TypeInReestrTree.CobjectWaste:
                case TypeInReestrTree.CobjectShop:
                    // Группа объектов: список объектов организации данного типа (все - для общей группы).
                    var type = Model.SelectedObject.TypeInTree;
                    // Group to object kind: CobjectAll gives null (no filter), CobjectTerritory 1,
                    // CobjectOut 2, CobjectWaste 3, CobjectShop 4, the same numbering as Cobject1
                    // to Cobject4 and their pages.
                    viewObjJoin.ViewModel.Model = new CobjectJoinModel(type == TypeInReestrTree.CobjectAll ? (int?)null
                        : type == TypeInReestrTree.CobjectTerritory ? 1 : type == TypeInReestrTree.CobjectOut ? 2 : type == TypeInReestrTree.CobjectWaste ? 3 : 4,
                        Model.SelectedObject.RootOrg);
                    ShowPage(viewObjJoin);
                    break;
                case TypeInReestrTree.PooPonAll:
                case TypeInReestrTree.PooAll:
                case TypeInReestrTree.PonAll:
                    // Both flags are true for PooPonAll; PooAll passes false as the second flag
                    // and PonAll passes false as the first.
                    viewPooJoin.ViewModel.Model = new PooJoinModel(Model.SelectedObject.RootOrg,
                        Model.SelectedObject.TypeInTree != TypeInReestrTree.PonAll, Model.SelectedObject.TypeInTree != TypeInReestrTree.PooAll);
                    ShowPage(viewPooJoin);
                    break;
                case TypeInReestrTree.DocumentCtrl20074:
                case TypeInReestrTree.DocumentCtrl20075:
                case TypeInReestrTree.DocumentCtrl20107:
                case TypeInReestrTree.DocumentCtrl20170:
                case TypeInReestrTree.DocumentCtrl20084:
                case TypeInReestrTree.DocumentCtrl20085:
                case TypeInReestrTree.DocumentCtrl20191:
                case TypeInReestrTree.DocumentCtrl20192:
                    // The node type name gives the IC_TYPE (DocumentCtrl20085 gives "20085"); a
                    // new document model is loaded by the node Id and placed on that type's page.
                    ShowPage(LoadDocument(DocumentType(Model.SelectedObject.TypeInTree), d => d.GetData(Model.SelectedObject.Id, null, null)));
                    break;
                case TypeInReestrTree.DocumentCtrlAll:
                case TypeInReestrTree.DocumentCtrlEjection:
                case TypeInReestrTree.DocumentCtrlThrow:
                case TypeInReestrTree.DocumentCtrlLimit:
                case TypeInReestrTree.DocumentCtrlLicWaste:
                case TypeInReestrTree.DocumentCtrlAgrWaste:
                case TypeInReestrTree.DocumentCtrlActWaste:
                case TypeInReestrTree.DocumentCtrlActUtil:
                case TypeInReestrTree.DocumentCtrlGee:
                    // Группа документов: список документов организации данного типа (все - для общей группы);
                    // группы идут в том же порядке, что и типы их документов.
                    var group = Model.SelectedObject.TypeInTree;
                    // Example: DocumentCtrlThrow is one step after DocumentCtrlEjection, so it
                    // maps to the type one step after DocumentCtrl20074, and that type's suffix
                    // becomes the filter; DocumentCtrlAll passes null.
                    viewDocJoin.ViewModel.Model = new DocumentCtrlJoinModel(group == TypeInReestrTree.DocumentCtrlAll ? null
                        : DocumentType(TypeInReestrTree.DocumentCtrl20074 + (group - TypeInReestrTree.DocumentCtrlEjection)), Model.SelectedObject.RootOrg);
                    ShowPage(viewDocJoin);
                    break;
            }

            // Showing a page cancels any pending add: ActionType goes back to None only when a
            // page was actually set.
            if (InnerFrame != null)
                Model.ActionType = PelveRel.Utils.Action.None;
        }

        /// <summary>
        /// Новая организация: пустая карточка организации; в дерево она попадает при сохранении.
        /// </summary>
        private void addOrganization(object param)
        {
            // AllowAddObject can cancel the add before any state is changed.
            if (!AllowAddObject())
                return;
            try
            {
                // No tree node is needed here: the note becomes the organization caption and the
                // shared page is reset with a null Id.
                Model.SelectedNote = AppHelper.Organization;
                AppHelper.viewOrganization.ViewModel.Model.GetData(null);
                AppHelper.viewOrganization.ViewModel.TabIndex = 0;
                AppHelper.viewOrganization.Visibility = Visibility.Visible;
                InnerFrame = AppHelper.viewOrganization;
                // Set after the page is in place; SaveInView compares ActionType with Insert to
                // decide whether the saved organization must be added to the tree.
                AppHelper.SetActionType(1, Model);
            }
            catch (Exception ex)
            {
                // Steps already done before the failure, such as the note change, are not undone.
                DXMessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Every page switch here goes through this method except the organization page, which sets
        /// the same two values directly.
        /// </summary>
        private void ShowPage(UserControl page)
        {
            page.Visibility = Visibility.Visible;
            InnerFrame = page;
        }

        /// <summary>
        /// Новый объект организации выбранного элемента: пустая страница объекта; в дерево он попадает при сохранении.
        /// </summary>
        private void AddObject(UserControl page, System.Action<string> createModel, string note)
        {
            // A selected node is required because the new item is created for its RootOrg; group
            // nodes carry RootOrg as well, so adding also works from a group.
            if (Model.SelectedObject == null || !AllowAddObject())
                return;
            try
            {
                // createModel fills the page's view model before the page is shown, so the page
                // appears with the new empty data.
                createModel(Model.SelectedObject.RootOrg);
                Model.SelectedNote = note;
                ShowPage(page);
                // If createModel throws, the page is not shown and the action type stays as it
                // was.
                AppHelper.SetActionType(1, Model);
            }
            catch (Exception ex)
            {
                DXMessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Из группы участков/цехов (или с участка/цеха) добавляется участок/цех, иначе - производственная территория.
        /// </summary>
        private void addObjTerr(object param)
        {
            // Cobject4 is the node kind that opens PageObjShop, so this test covers both the shop
            // group and a single shop node.
            if (Model.SelectedObject != null && (Model.SelectedObject.TypeInTree == TypeInReestrTree.CobjectShop || Model.SelectedObject.TypeInTree == TypeInReestrTree.Cobject4))
                AddObject(viewObjShop, orgId => viewObjShop.ViewModel.Model = new EmissObjectModel(orgId), AppHelper.CobjectShop);
            else
                AddObject(viewObjTerritory, orgId => viewObjTerritory.ViewModel.Model = new CObjectModel(orgId), AppHelper.CobjectTerritory);
        }

        private void addObjOut(object param)
        {
            AddObject(viewObjOut, orgId => viewObjOut.ViewModel.Model = new WaterObjectModel(orgId), AppHelper.CobjectOut);
        }

        private void addObjWaste(object param)
        {
            AddObject(viewObjWaste, orgId => viewObjWaste.ViewModel.Model = new WasteObjectModel(orgId), AppHelper.CobjectWaste);
        }

        /// <summary>
        /// Новый источник выбросов организации выбранного элемента; в дерево он попадает при сохранении.
        /// </summary>
        private void addPoo(object param)
        {
            AddObject(viewPoo, orgId =>
            {
                // A new PooModel replaces the page's model, and the type-dependent properties are
                // re-raised just as after a load in selectObject.
                viewPoo.ViewModel.Model = new PooModel { OrgId = orgId };
                viewPoo.ViewModel.RaisePropertyChanged("Type");
                viewPoo.ViewModel.RaisePropertyChanged("IsMovable");
                viewPoo.ViewModel.RaisePropertyChanged("IsNotMovable");
            }, AppHelper.Poo);
        }

        private void addPon(object param)
        {
            // The Pon page keeps its model object and resets it through CreateNew instead of
            // receiving a new one.
            AddObject(viewPon, orgId => viewPon.ViewModel.Model.CreateNew(orgId), AppHelper.Pon);
        }

        /// <summary>
        /// Тип документа (IC_TYPE) узла документа: числовой суффикс имени типа узла.
        /// </summary>
        private static string DocumentType(TypeInReestrTree type)
        {
            // Example: DocumentCtrl20191 gives "20191", everything after the 12-character prefix.
            return type.ToString().Substring("DocumentCtrl".Length);
        }

        /// <summary>
        /// Модель представления страницы документа данного типа; page - сама страница.
        /// </summary>
        private IViewModelDocumentBase DocumentViewModel(string icType, out UserControl page)
        {
            // Reading a page property creates the page on first use; any string not listed,
            // including unknown ones, falls to the 20192 page.
            switch (icType)
            {
                case "20074": page = viewDoc20074; return viewDoc20074.ViewModel;
                case "20075": page = viewDoc20075; return viewDoc20075.ViewModel;
                case "20107": page = viewDoc20107; return viewDoc20107.ViewModel;
                case "20170": page = viewDoc20170; return viewDoc20170.ViewModel;
                case "20084": page = viewDoc20084; return viewDoc20084.ViewModel;
                case "20085": page = viewDoc20085; return viewDoc20085.ViewModel;
                case "20191": page = viewDoc20191; return viewDoc20191.ViewModel;
                default: page = viewDoc20192; return viewDoc20192.ViewModel;
            }
        }

        /// <summary>
        /// На страницу документа данного типа ставится новая модель документа, данные в нее загружает load; возвращает страницу.
        /// </summary>
        private UserControl LoadDocument(string icType, System.Action<DocumentCtrlModel> load)
        {
            UserControl page;
            // Each call builds a new model; it is put on the page only after load has filled it,
            // so if load throws the page keeps its previous model.
            var document = new DocumentCtrlModel();
            load(document);
            DocumentViewModel(icType, out page).Model = document;
            return page;
        }

        /// <summary>
        /// Новый документ организации выбранного элемента; в дерево он попадает при сохранении.
        /// </summary>
        private void addDocument(string icType, string note)
        {
            UserControl page;
            // Called here only to get the page, creating it if needed; its view model is filled
            // later inside AddObject.
            DocumentViewModel(icType, out page);
            // GetData with a null Id, the type and the organization id prepares a new document;
            // the page that LoadDocument returns is not used here.
            AddObject(page, orgId => LoadDocument(icType, d => d.GetData(null, icType, orgId)), note);
        }

        /// <summary>
        /// Удаляется организация, объект, источник выбросов или документ; группы не удаляются.
        /// </summary>
        private bool canDelete(object param)
        {
            // The Id test is what keeps group nodes from enabling Delete.
            return Model.SelectedObject != null && Model.SelectedObject.Id != null;
        }

        private void delete(object param)
        {
            // The question shows the node's note; answering No changes nothing.
            if (AppHelper.GetQuestionDeleteWithNoteMessageBox(Model.SelectedObject.Note) == MessageBoxResult.No)
                return;
            try
            {
                string id = Model.SelectedObject.Id;
                // All four Cobject kinds share one delete call, and every type not listed goes to
                // the document delete.
                switch (Model.SelectedObject.TypeInTree)
                {
                    case TypeInReestrTree.Organization:
                        TheBusinessLayer.OrganizationLogic.Delete(id);
                        break;
                    case TypeInReestrTree.Cobject1:
                    case TypeInReestrTree.Cobject2:
                    case TypeInReestrTree.Cobject3:
                    case TypeInReestrTree.Cobject4:
                        TheBusinessLayer.CObjectLogic.Delete(id);
                        break;
                    case TypeInReestrTree.Poo:
                        TheBusinessLayer.PooLogic.Delete(id);
                        break;
                    case TypeInReestrTree.Pon:
                        TheBusinessLayer.PonLogic.Delete(id);
                        break;
                    default:
                        TheBusinessLayer.DocumentCtrlLogic.Delete(id);
                        break;
                }
                // Reached only after the business delete succeeds: the action type is set, the
                // page is cleared and the node is removed from the tree.
                AppHelper.SetActionType(3, Model);
                InnerFrame = null;
                Model.DeleteSelected();
            }
            catch (Exception ex)
            {
                // On failure the node and page stay, and the message combines the node's note with
                // the error text.
                AppHelper.GetInvalidDeleteWithNoteMessageBox(Model.SelectedObject.Note, ex.Message);
            }
        }

        /// <summary>
        /// Копирование источника выбросов (ПОО) в новый объект выбросов организации (участок/цех),
        /// производственной территории - в новую территорию с ее табличными частями.
        /// </summary>
        private bool canCopy(object param)
        {
            // Relies on enum order: every node type from DocumentCtrl20074 through
            // DocumentCtrl20107 in TypeInReestrTree counts as a copyable document.
            return Model.SelectedObject != null && (Model.SelectedObject.TypeInTree == TypeInReestrTree.Poo || Model.SelectedObject.TypeInTree == TypeInReestrTree.Cobject1
                || Model.SelectedObject.TypeInTree >= TypeInReestrTree.DocumentCtrl20074 && Model.SelectedObject.TypeInTree <= TypeInReestrTree.DocumentCtrl20107);
        }

        private void copy(object param)
        {
            // AllowAddObject can block copying just as it blocks adding.
            if (!AllowAddObject())
                return;
            try
            {
                if (Model.SelectedObject.TypeInTree == TypeInReestrTree.Cobject1)
                {
                    // The territory is loaded afresh by the selected node's Id.
                    var territory = CObjectModel.GetData(Model.SelectedObject.Id);
                    // Табличные части читаются по Id источника, пока он не сброшен; при сохранении копии они записываются заново.
                    var lists = new object[] { territory.ListCoord, territory.ListOkved, territory.ListProductionValue, territory.ListClassifCriteria,
                        territory.ListTechUse, territory.ListReduceAction, territory.ListDispMeansEmiss, territory.ListMeasuringEmiss };
                    // Clearing Id and setting IsCopy turn the loaded territory into an unsaved
                    // record that the save step treats as new.
                    territory.Id = null;
                    territory.IsCopy = true;
                    viewObjTerritory.ViewModel.Model = territory;
                    Model.SelectedNote = AppHelper.CobjectTerritory;
                    ShowPage(viewObjTerritory);
                    AppHelper.SetActionType(1, Model);
                    // Returning here keeps the territory branch from reaching the document and Poo
                    // code below.
                    return;
                }
                // Any node that is neither a territory nor a Poo is handled as a document.
                if (Model.SelectedObject.TypeInTree != TypeInReestrTree.Poo)
                {
                    // Копия разрешения (2.007.4, 2.007.5, 2.010.7): новый документ с данными источника, его строки записываются при сохранении копии.
                    var icType = DocumentType(Model.SelectedObject.TypeInTree);
                    // CopyData fills the new model from sourceId and icType; the copy is shown
                    // without a tree node until it is saved.
                    var sourceId = Model.SelectedObject.Id;
                    ShowPage(LoadDocument(icType, d => d.CopyData(sourceId, icType)));
                    AppHelper.SetActionType(1, Model);
                    return;
                }
                // A Poo copy is created at once by the business layer, which returns the new Id;
                // it is added straight to the tree as a Cobject4 node of kind Emiss, with no page
                // opened and no save needed.
                string id = TheBusinessLayer.CObjectLogic.CopyPoo(Model.SelectedObject.Id);
                Model.AddItem(id, TypeInReestrTree.Cobject4, EObjectTypes.Emiss);
            }
            catch (Exception ex)
            {
                DXMessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void find(object param)
        {
            // An empty search text does nothing.
            if (!string.IsNullOrEmpty(Model.FindText))
                Model.Find();
        }

        /// <summary>
        /// Сохраняет страницу, показанную рядом с деревом; новая организация добавляется в дерево.
        /// Возвращает Id сохраненного элемента, пустую строку - если сохранить не удалось.
        /// </summary>
        public override string SaveInView()
        {
            // Stays empty unless a save returns an Id, so a failed validation or an exception
            // before the save yields an empty string.
            string resId = string.Empty;
            try
            {
                // The branch is chosen by the runtime class name of the shown control, so these
                // strings must match the page class names exactly.
                switch (InnerFrame.GetType().Name)
                {
                    case "PageOrganization":
                        // When the check fails, the model's Error text is shown and resId stays
                        // empty.
                        if (!AppHelper.viewOrganization.ViewModel.CanSave())
                            DXMessageBox.Show(AppHelper.viewOrganization.ViewModel.Model.Error, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                        else
                        {
                            resId = AppHelper.viewOrganization.ViewModel.Save();
                            // Only a successful insert reloads the tree; the new organization is
                            // then selected by its Id and the calculation and report trees are
                            // reloaded too.
                            if (Model.ActionType == PelveRel.Utils.Action.Insert && !string.IsNullOrEmpty(resId))
                            {
                                Model.GetDataForTree();
                                Model.SelectNode(TypeInReestrTree.Organization, resId);
                                // Новая организация появляется и в деревьях расчетов и отчетов; с первой из них показываются их вкладки.
                                PelveRel.ViewModel.CalculateTree.ViewModelCalculate.CalculateInstance.InitTreeView.Execute(null);
                                PelveRel.ViewModel.ReportTree.ViewModelReport.ReportInstance.InitTreeView.Execute(null);
                                ((ViewModelFrmMain)Application.Current.MainWindow.DataContext).RaisePropertyChanged("IsOtherTabVisible");
                            }
                        }
                        break;
                    case "PageObjTerritory":
                        resId = SaveObject(viewObjTerritory.ViewModel.Model, viewObjTerritory.ViewModel.Save, TypeInReestrTree.Cobject1);
                        break;
                    case "PageObjOut":
                        resId = SaveObject(viewObjOut.ViewModel.Model, viewObjOut.ViewModel.Save, TypeInReestrTree.Cobject2);
                        break;
                    case "PageObjWaste":
                        resId = SaveObject(viewObjWaste.ViewModel.Model, viewObjWaste.ViewModel.Save, TypeInReestrTree.Cobject3);
                        break;
                    case "PageObjShop":
                        resId = SaveObject(viewObjShop.ViewModel.Model, viewObjShop.ViewModel.Save, TypeInReestrTree.Cobject4);
                        break;
                    case "PagePoo":
                        resId = SaveObject(viewPoo.ViewModel.Model, viewPoo.ViewModel.Save, TypeInReestrTree.Poo);
                        break;
                    case "PagePon":
                        resId = SaveObject(viewPon.ViewModel.Model, viewPon.ViewModel.Save, TypeInReestrTree.Pon);
                        break;
                    case "PageDocumentCtrl20074":
                        resId = SaveObject(viewDoc20074.ViewModel.Model, viewDoc20074.ViewModel.Save, TypeInReestrTree.DocumentCtrl20074);
                        break;
                    case "PageDocumentCtrl20075":
                        resId = SaveObject(viewDoc20075.ViewModel.Model, viewDoc20075.ViewModel.Save, TypeInReestrTree.DocumentCtrl20075);
                        break;
                    case "PageDocumentCtrl20107":
                        resId = SaveObject(viewDoc20107.ViewModel.Model, viewDoc20107.ViewModel.Save, TypeInReestrTree.DocumentCtrl20107);
                        break;
                    case "PageDocumentCtrl20170":
                        resId = SaveObject(viewDoc20170.ViewModel.Model, viewDoc20170.ViewModel.Save, TypeInReestrTree.DocumentCtrl20170);
                        break;
                    case "PageDocumentCtrl20084":
                        resId = SaveObject(viewDoc20084.ViewModel.Model, viewDoc20084.ViewModel.Save, TypeInReestrTree.DocumentCtrl20084);
                        break;
                    case "PageDocumentCtrl20085":
                        resId = SaveObject(viewDoc20085.ViewModel.Model, viewDoc20085.ViewModel.Save, TypeInReestrTree.DocumentCtrl20085);
                        break;
                    case "PageDocumentCtrl20191":
                        resId = SaveObject(viewDoc20191.ViewModel.Model, viewDoc20191.ViewModel.Save, TypeInReestrTree.DocumentCtrl20191);
                        break;
                    case "PageDocumentCtrl20192":
                        resId = SaveObject(viewDoc20192.ViewModel.Model, viewDoc20192.ViewModel.Save, TypeInReestrTree.DocumentCtrl20192);
                        break;
                    // Any other page, such as a group list, saves nothing and returns the selected
                    // node's type name, which is never empty.
                    default:
                        resId = Model.SelectedObject.TypeInTree.ToString();
                        break;
                }
                // Also runs right after SaveObject has inserted, because it resets ActionType to
                // None; then the action type is set and the selected node's note is updated.
                if (Model.ActionType != PelveRel.Utils.Action.Insert)
                {
                    AppHelper.SetActionType(2, Model);
                    Model.UpdateSelectedObjectNote();
                }
            }
            catch (Exception ex)
            {
                // resId keeps whatever value it had when the exception was thrown.
                DXMessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return resId;
        }

        /// <summary>
        /// Сохраняет объект или источник выбросов; новый объект добавляется в дерево.
        /// Возвращает Id, пустую строку - если данные не прошли проверку.
        /// </summary>
        private string SaveObject(PelveRel.Model.ModelBase data, Func<string> save, TypeInReestrTree type)
        {
            // Validation comes first; an invalid model is not saved and its Error text is shown.
            if (!data.IsValid())
            {
                DXMessageBox.Show(data.Error, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                return string.Empty;
            }
            // save is the page view model's own Save; the Id it returns decides whether a node is
            // added.
            string id = save();
            if (Model.ActionType == PelveRel.Utils.Action.Insert && !string.IsNullOrEmpty(id))
            {
                // The third argument is the object kind for Cobject1 to Cobject4, e.g. Cobject3 -
                // Cobject1 + 1 = 3; every other node type passes 0.
                Model.AddItem(id, type, type >= TypeInReestrTree.Cobject1 && type <= TypeInReestrTree.Cobject4 ? type - TypeInReestrTree.Cobject1 + 1 : 0);
                // With ActionType reset, a second save of the same page does not add the node
                // again, and SaveInView then runs its update step.
                Model.ActionType = PelveRel.Utils.Action.None;
            }
            return id;
        }

        public override void save(object param)
        {
            // The command discards the Id that SaveInView returns.
            SaveInView();
        }
    }
}
