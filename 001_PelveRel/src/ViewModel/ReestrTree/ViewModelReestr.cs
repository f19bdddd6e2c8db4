using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PelveRel.Model.CObjectEdit;
using PelveRel.Model.PooEdit;
using PelveRel.Model.ReestrTree;
using PelveRel.View;
using PelveRel.Utils;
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
        private static ViewModelReestr reestrInstance = null;

        /// <summary>
        /// Единственный экземпляр модели представления реестра.
        /// </summary>
        public static ViewModelReestr ReestrInstance
        {
            get { return reestrInstance ?? (reestrInstance = new ViewModelReestr()); }
        }

        private ViewModelReestr() : this(new ReestrModel())
        {
        }

        /// <summary>
        /// Дерево реестра загружается сразу: по его заполненности главное окно решает, показывать ли вкладки расчетов и отчетов.
        /// </summary>
        private ViewModelReestr(ReestrModel model) : base(model)
        {
            Model = model;
            SelectObject = new RelayCommand(selectObject);
            InitTreeView = new RelayCommand(initTreeView);
            Save = new RelayCommand(save, canSave);
            AddOrganization = new RelayCommand(addOrganization);
            AddObjTerr = new RelayCommand(addObjTerr);
            AddObjOut = new RelayCommand(addObjOut);
            AddObjWaste = new RelayCommand(addObjWaste);
            Delete = new RelayCommand(delete, canDelete);
            Copy = new RelayCommand(copy, canCopy);
            BeforeSelectObject = new RelayCommand(beforeSelectObject);
            Find = new RelayCommand(find);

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
                if (model != value)
                {
                    model = value;
                    RaisePropertyChanged("Model");
                }
            }
        }

        #region Commands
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
        public ICommand Delete { get; private set; }
        public ICommand Copy { get; private set; }
        public ICommand BeforeSelectObject { get; private set; }
        public ICommand Find { get; private set; }
        #endregion

        #region Pages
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
        #endregion

        private void initTreeView(object param)
        {
            Model.GetDataForTree();
        }

        /// <summary>
        /// Показывает страницу выбранного элемента; null - повторно показывает текущий выбор.
        /// </summary>
        protected override void selectObject(object param)
        {
            if (Model.IgnoreSelect)
                return;
            if (param != null)
                Model.SelectedObject = (TreeViewItemModel)param;
            else if (Model.SelectedObject == null)
                return;

            Model.SelectedNote = Model.SetNote();
            InnerFrame = null;
            switch (Model.SelectedObject.TypeInTree)
            {
                case TypeInReestrTree.Organization:
                    ValbeFen.viewOrganization.ViewModel.Model.GetData(Model.SelectedObject.Id);
                    ValbeFen.viewOrganization.ViewModel.TabIndex = 0;
                    ValbeFen.viewOrganization.ViewModel.RaisePropertyChanged("MergeCpm");
                    ValbeFen.viewOrganization.ViewModel.RaisePropertyChanged("ParentOrganizationId");
                    ValbeFen.viewOrganization.ViewModel.RaisePropertyChanged("IsParentEnabled");
                    ValbeFen.viewOrganization.Visibility = Visibility.Visible;
                    InnerFrame = ValbeFen.viewOrganization;
                    break;
                case TypeInReestrTree.Cobject1:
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
                    viewObjJoin.ViewModel.Model = new CobjectJoinModel(type == TypeInReestrTree.CobjectAll ? (int?)null
                        : type == TypeInReestrTree.CobjectTerritory ? 1 : type == TypeInReestrTree.CobjectOut ? 2 : type == TypeInReestrTree.CobjectWaste ? 3 : 4,
                        Model.SelectedObject.RootOrg);
                    ShowPage(viewObjJoin);
                    break;
                case TypeInReestrTree.PooPonAll:
                case TypeInReestrTree.PooAll:
                case TypeInReestrTree.PonAll:
                    viewPooJoin.ViewModel.Model = new PooJoinModel(Model.SelectedObject.RootOrg,
                        Model.SelectedObject.TypeInTree != TypeInReestrTree.PonAll, Model.SelectedObject.TypeInTree != TypeInReestrTree.PooAll);
                    ShowPage(viewPooJoin);
                    break;
            }

            if (InnerFrame != null)
                Model.ActionType = PelveRel.Utils.Action.None;
        }

        /// <summary>
        /// Новая организация: пустая карточка организации; в дерево она попадает при сохранении.
        /// </summary>
        private void addOrganization(object param)
        {
            if (!AllowAddObject())
                return;
            try
            {
                Model.SelectedNote = ValbeFen.Organization;
                ValbeFen.viewOrganization.ViewModel.Model.GetData(null);
                ValbeFen.viewOrganization.ViewModel.TabIndex = 0;
                ValbeFen.viewOrganization.Visibility = Visibility.Visible;
                InnerFrame = ValbeFen.viewOrganization;
                ValbeFen.SetActionType(1, Model);
            }
            catch (Exception ex)
            {
                DXMessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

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
            if (Model.SelectedObject == null || !AllowAddObject())
                return;
            try
            {
                createModel(Model.SelectedObject.RootOrg);
                Model.SelectedNote = note;
                ShowPage(page);
                ValbeFen.SetActionType(1, Model);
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
            if (Model.SelectedObject != null && (Model.SelectedObject.TypeInTree == TypeInReestrTree.CobjectShop || Model.SelectedObject.TypeInTree == TypeInReestrTree.Cobject4))
                AddObject(viewObjShop, orgId => viewObjShop.ViewModel.Model = new EmissObjectModel(orgId), ValbeFen.CobjectShop);
            else
                AddObject(viewObjTerritory, orgId => viewObjTerritory.ViewModel.Model = new CObjectModel(orgId), ValbeFen.CobjectTerritory);
        }

        private void addObjOut(object param)
        {
            AddObject(viewObjOut, orgId => viewObjOut.ViewModel.Model = new WaterObjectModel(orgId), ValbeFen.CobjectOut);
        }

        private void addObjWaste(object param)
        {
            AddObject(viewObjWaste, orgId => viewObjWaste.ViewModel.Model = new WasteObjectModel(orgId), ValbeFen.CobjectWaste);
        }

        /// <summary>
        /// Удаляется организация, объект, источник выбросов или документ; группы не удаляются.
        /// </summary>
        private bool canDelete(object param)
        {
            return Model.SelectedObject != null && Model.SelectedObject.Id != null;
        }

        private void delete(object param)
        {
            if (ValbeFen.GetQuestionDeleteWithNoteMessageBox(Model.SelectedObject.Note) == MessageBoxResult.No)
                return;
            try
            {
                string id = Model.SelectedObject.Id;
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
                ValbeFen.SetActionType(3, Model);
                InnerFrame = null;
                Model.DeleteSelected();
            }
            catch (Exception ex)
            {
                ValbeFen.GetInvalidDeleteWithNoteMessageBox(Model.SelectedObject.Note, ex.Message);
            }
        }

        /// <summary>
        /// Копирование источника выбросов (ПОО) в новый объект выбросов организации (участок/цех),
        /// производственной территории - в новую территорию с ее табличными частями.
        /// </summary>
        private bool canCopy(object param)
        {
            return Model.SelectedObject != null && (Model.SelectedObject.TypeInTree == TypeInReestrTree.Poo || Model.SelectedObject.TypeInTree == TypeInReestrTree.Cobject1);
        }

        private void copy(object param)
        {
            if (!AllowAddObject())
                return;
            try
            {
                if (Model.SelectedObject.TypeInTree == TypeInReestrTree.Cobject1)
                {
                    var territory = CObjectModel.GetData(Model.SelectedObject.Id);
                    // Табличные части читаются по Id источника, пока он не сброшен; при сохранении копии они записываются заново.
                    var lists = new object[] { territory.ListCoord, territory.ListOkved, territory.ListProductionValue, territory.ListClassifCriteria,
                        territory.ListTechUse, territory.ListReduceAction, territory.ListDispMeansEmiss, territory.ListMeasuringEmiss };
                    territory.Id = null;
                    territory.IsCopy = true;
                    viewObjTerritory.ViewModel.Model = territory;
                    Model.SelectedNote = ValbeFen.CobjectTerritory;
                    ShowPage(viewObjTerritory);
                    ValbeFen.SetActionType(1, Model);
                    return;
                }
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
            if (!string.IsNullOrEmpty(Model.FindText))
                Model.Find();
        }

        /// <summary>
        /// Сохраняет страницу, показанную рядом с деревом; новая организация добавляется в дерево.
        /// Возвращает Id сохраненного элемента, пустую строку - если сохранить не удалось.
        /// </summary>
        public override string SaveInView()
        {
            string resId = string.Empty;
            try
            {
                switch (InnerFrame.GetType().Name)
                {
                    case "PageOrganization":
                        if (!ValbeFen.viewOrganization.ViewModel.CanSave())
                            DXMessageBox.Show(ValbeFen.viewOrganization.ViewModel.Model.Error, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                        else
                        {
                            resId = ValbeFen.viewOrganization.ViewModel.Save();
                            if (Model.ActionType == PelveRel.Utils.Action.Insert && !string.IsNullOrEmpty(resId))
                            {
                                Model.GetDataForTree();
                                Model.SelectNode(TypeInReestrTree.Organization, resId);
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
                    default:
                        resId = Model.SelectedObject.TypeInTree.ToString();
                        break;
                }
                if (Model.ActionType != PelveRel.Utils.Action.Insert)
                {
                    ValbeFen.SetActionType(2, Model);
                    Model.UpdateSelectedObjectNote();
                }
            }
            catch (Exception ex)
            {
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
            if (!data.IsValid())
            {
                DXMessageBox.Show(data.Error, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                return string.Empty;
            }
            string id = save();
            if (Model.ActionType == PelveRel.Utils.Action.Insert && !string.IsNullOrEmpty(id))
            {
                Model.AddItem(id, type, type >= TypeInReestrTree.Cobject1 && type <= TypeInReestrTree.Cobject4 ? type - TypeInReestrTree.Cobject1 + 1 : 0);
                Model.ActionType = PelveRel.Utils.Action.None;
            }
            return id;
        }

        public override void save(object param)
        {
            SaveInView();
        }
    }
}
