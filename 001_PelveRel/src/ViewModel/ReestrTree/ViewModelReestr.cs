using System;
using System.Windows;
using System.Windows.Input;
using PelveRel.Model.ReestrTree;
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
        /// Копирование источника выбросов (ПОО) в новый объект выбросов организации (участок/цех).
        /// </summary>
        private bool canCopy(object param)
        {
            return Model.SelectedObject != null && Model.SelectedObject.TypeInTree == TypeInReestrTree.Poo;
        }

        private void copy(object param)
        {
            if (!AllowAddObject())
                return;
            try
            {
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

        public override void save(object param)
        {
            SaveInView();
        }
    }
}
