/*
 * Backs the waste-placement object tab. It holds one CObjectModel plus the selected row of each
 * child grid: OKVED codes, classification criteria, corners, production values, TechUse rows,
 * reduce actions, and the DispMeans rows for emissions, water and waste. Grid selections land in
 * the Current* properties, and the commands and Save* methods act on that selection. Each calls
 * TheBusinessLayer first and changes the in-memory list or row Id only after the call returns.
 * Save stores the whole object and, for a copied object, re-sends every child row under Model.Id.
 * Unsaved changes are pushed through the registry's SaveInView before the inner tab changes or the
 * tab loses focus.
 */
using System;
using System.Linq;
using System.Windows.Input;
using PelveRel.Model.CObjectEdit;
using PelveRel.Model.OrganizationEdit;
using PelveRel.Model.Shared;
using PelveRel.Utils;
using FenbeZa.BusinessLayer.ApplicationFacade;
using DalsaZo;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;

namespace PelveRel.ViewModel.CObject
{
    /// <summary>
    /// ViewModel вкладки "Объект размещения отходов".
    /// </summary>
    public class ViewModelCObject : ViewModelBase, ISave
    {
        /// <summary>
        /// Модель объекта размещения отходов.
        /// </summary>
        public CObjectModel Model
        {
            get { return _Model; }
            set
            {
                // Compares by reference, so assigning a different model instance notifies bindings
                // even if its contents match, while assigning the same instance again is silent.
                if (!ReferenceEquals(_Model, value))
                {
                    _Model = value;
                    RaisePropertyChanged("Model");
                }
            }
        }

        /// <summary>
        /// Является ли что-либо на этой вкладке измененным.
        /// </summary>
        public bool IsChanged
        {
            // Reads straight through to Model.IsChanged, so the tab keeps no dirty flag of its
            // own; Save clearing Model.IsChanged is what turns this false.
            get { return Model.IsChanged; }
            set
            {
                // The setter stores nothing: it only raises a change notification when the given
                // value differs from what Model.IsChanged reports, so bindings re-read the getter.
                if (IsChanged != value)
                {
                    RaisePropertyChanged("IsChanged");
                }
            }
        }

        /// <summary>
        /// Private auto-property behind TabIndex; it starts at 0, so the first inner tab stays
        /// selected until a change is accepted.
        /// </summary>
        private byte _TabIndex { get; set; }

        /// <summary>
        /// Выбранная вкладка по умолчанию.
        /// </summary>
        public byte TabIndex
        {
            get { return _TabIndex; }
            set
            {
                if (TabIndex != value)
                {
                    // A switch is refused while the tab has unsaved changes and SaveInView returns
                    // null or an empty string. When IsChanged is false, SaveInView is not called
                    // at all because && short-circuits. So with unsaved edits, a successful save
                    // is needed to move to another inner tab, and a failed one keeps the current
                    // tab without a notification.
                    if (value == _TabIndex || IsChanged && string.IsNullOrEmpty(ReestrTree.ViewModelReestr.ReestrInstance.SaveInView())) return;
                    _TabIndex = value;
                    RaisePropertyChanged("TabIndex");
                }
            }
        }

        /// <summary>
        /// Selected row of the OKVED grid, or null when nothing is selected; addOkved, deleteOkved
        /// and canDeleteOkved all read it.
        /// </summary>
        private OkvedRowModel _CurrentOkved;
        /// <summary>
        /// Текущий выбранный ОКВЭД.
        /// </summary>
        public OkvedRowModel CurrentOkved
        {
            get { return _CurrentOkved; }
            set
            {
                if (!ReferenceEquals(_CurrentOkved, value))
                {
                    _CurrentOkved = value;
                    RaisePropertyChanged("CurrentOkved");
                }
            }
        }

        private ClassifCriteriaRowModel _CurrentClassifCriteria;
        /// <summary>
        /// Текущий выбранный классификационный показатель.
        /// </summary>
        public ClassifCriteriaRowModel CurrentClassifCriteria
        {
            get { return _CurrentClassifCriteria; }
            set
            {
                if (!ReferenceEquals(_CurrentClassifCriteria, value))
                {
                    _CurrentClassifCriteria = value;
                    RaisePropertyChanged("CurrentClassifCriteria");
                }
            }
        }

        /// <summary>
        /// Selected row of the corner grid. initCoord writes into it directly, so it has to hold
        /// the new row before InitCoord runs.
        /// </summary>
        private CoordModel _CurrentCoord;
        /// <summary>
        /// Текущий выбранный угол.
        /// </summary>
        public CoordModel CurrentCoord
        {
            get { return _CurrentCoord; }
            set
            {
                if (!ReferenceEquals(_CurrentCoord, value))
                {
                    _CurrentCoord = value;
                    RaisePropertyChanged("CurrentCoord");
                }
            }
        }

        /// <summary>
        /// Selected production value row. initProductionValue stamps OId on it, and
        /// SaveProductionValue then sends that OId rather than Model.Id.
        /// </summary>
        private ProductionValueModel _CurrentProductionValue;
        /// <summary>
        /// Текущая выбранная проектная мощность.
        /// </summary>
        public ProductionValueModel CurrentProductionValue
        {
            get { return _CurrentProductionValue; }
            set
            {
                if (!ReferenceEquals(_CurrentProductionValue, value))
                {
                    _CurrentProductionValue = value;
                    RaisePropertyChanged("CurrentProductionValue");
                }
            }
        }

        /// <summary>
        /// Selected TechUse row; it has no init command, and SaveTechUse sends Model.Id as the
        /// owner.
        /// </summary>
        private TechUseModel _CurrentTechUse;
        /// <summary>
        /// Текущее выбранное ТОУ.
        /// </summary>
        public TechUseModel CurrentTechUse
        {
            get { return _CurrentTechUse; }
            set
            {
                if (!ReferenceEquals(_CurrentTechUse, value))
                {
                    _CurrentTechUse = value;
                    RaisePropertyChanged("CurrentTechUse");
                }
            }
        }

        private ReduceActionModel _CurrentReduceAction;
        /// <summary>
        /// Текущее выбранное природоохранное мероприятия.
        /// </summary>
        public ReduceActionModel CurrentReduceAction
        {
            get { return _CurrentReduceAction; }
            set
            {
                if (!ReferenceEquals(_CurrentReduceAction, value))
                {
                    _CurrentReduceAction = value;
                    RaisePropertyChanged("CurrentReduceAction");
                }
            }
        }

        /// <summary>
        /// The three DispMeans slots are chosen by a kind number in initDispMeans, SaveDispMeans
        /// and deleteDispMeans: 1 selects this emissions slot, 2 the water slot, any other value
        /// the waste slot.
        /// </summary>
        private DispMeansModel _CurrentDispMeansEmiss;
        /// <summary>
        /// Текущие выбранные средства обезвреживания выбросов.
        /// </summary>
        public DispMeansModel CurrentDispMeansEmiss
        {
            get { return _CurrentDispMeansEmiss; }
            set
            {
                if (!ReferenceEquals(_CurrentDispMeansEmiss, value))
                {
                    _CurrentDispMeansEmiss = value;
                    RaisePropertyChanged("CurrentDispMeansEmiss");
                }
            }
        }

        /// <summary>
        /// The two measuring slots are chosen by kind in initMeasuring, SaveMeasuring and
        /// deleteMeasuring: 1 selects this slot, any other value the water slot.
        /// </summary>
        private DispMeansModel _CurrentMeasuringEmiss;
        /// <summary>
        /// Текущие выбранные средства измерений выбросов.
        /// </summary>
        public DispMeansModel CurrentMeasuringEmiss
        {
            get { return _CurrentMeasuringEmiss; }
            set
            {
                if (!ReferenceEquals(_CurrentMeasuringEmiss, value))
                {
                    _CurrentMeasuringEmiss = value;
                    RaisePropertyChanged("CurrentMeasuringEmiss");
                }
            }
        }

        private DispMeansModel _CurrentDispMeansWater;
        /// <summary>
        /// Текущие выбранные средства обезвреживания сбросов.
        /// </summary>
        public DispMeansModel CurrentDispMeansWater
        {
            get { return _CurrentDispMeansWater; }
            set
            {
                if (!ReferenceEquals(_CurrentDispMeansWater, value))
                {
                    _CurrentDispMeansWater = value;
                    RaisePropertyChanged("CurrentDispMeansWater");
                }
            }
        }

        private DispMeansModel _CurrentMeasuringWater;
        /// <summary>
        /// Текущие выбранные средства измерений сбросов.
        /// </summary>
        public DispMeansModel CurrentMeasuringWater
        {
            get { return _CurrentMeasuringWater; }
            set
            {
                if (!ReferenceEquals(_CurrentMeasuringWater, value))
                {
                    _CurrentMeasuringWater = value;
                    RaisePropertyChanged("CurrentMeasuringWater");
                }
            }
        }

        private DispMeansModel _CurrentDispMeansWaste;
        /// <summary>
        /// Текущие выбранные средства обезвреживания отходов.
        /// </summary>
        public DispMeansModel CurrentDispMeansWaste
        {
            get { return _CurrentDispMeansWaste; }
            set
            {
                if (!ReferenceEquals(_CurrentDispMeansWaste, value))
                {
                    _CurrentDispMeansWaste = value;
                    RaisePropertyChanged("CurrentDispMeansWaste");
                }
            }
        }

        /// <summary>
        /// Инициализирующий конструктор.
        /// </summary>
        public ViewModelCObject() : this(new CObjectModel())
        {
        }

        /// <summary>
        /// Инициализирующий конструктор.
        /// </summary>     
        /// <param name="model">Модель объекта размещения отходов.</param>
        public ViewModelCObject(CObjectModel model)
        {
            // Model is set before the commands are created. Both constructors end here, and the
            // parameterless one passes in a fresh CObjectModel.
            Model = model;

            AddOkved = new RelayCommand(addOkved);
            // Only the OKVED and classification-criteria delete commands get a can-execute
            // predicate; the rest use the single-argument RelayCommand constructor.
            DeleteOkved = new RelayCommand(deleteOkved, canDeleteOkved);
            CopyOkved = new RelayCommand(copyOkved);
            AddClassifCriteria = new RelayCommand(addClassifCriteria);
            DeleteClassifCriteria = new RelayCommand(deleteClassifCriteria, canDeleteClassifCriteria);
            InitCoord = new RelayCommand(initCoord);
            DeleteCoord = new RelayCommand(deleteCoord);
            InitProductionValue = new RelayCommand(initProductionValue);
            DeleteProductionValue = new RelayCommand(deleteProductionValue);
            DeleteTechUse = new RelayCommand(deleteTechUse);
            DeleteReduceAction = new RelayCommand(deleteReduceAction);
            InitDispMeans = new RelayCommand(initDispMeans);
            DeleteDispMeans = new RelayCommand(deleteDispMeans);
            InitMeasuring = new RelayCommand(initMeasuring);
            DeleteMeasuring = new RelayCommand(deleteMeasuring);
        }

        /// <summary>
        /// Команда "добавить ОКВЭД".
        /// </summary>
        public ICommand AddOkved
        {
            get { return _AddOkved; }
            private set
            {
                if (!ReferenceEquals(_AddOkved, value))
                {
                    _AddOkved = value;
                    RaisePropertyChanged("AddOkved");
                }
            }
        }

        private void addOkved(Object param)
        {
            // With no selected OKVED the command does nothing and makes no backend call.
            if (CurrentOkved == null) return;

            // Sends the object Id with the selected row's Id and OldId. The in-memory list is not
            // appended to here; updating it is left to RefreshOkved afterwards.
            TheBusinessLayer.CObjectLogic.AddOkved(Model.Id, CurrentOkved.Id, CurrentOkved.OldId);

            Model.RefreshOkved();
        }

        private bool canDeleteOkved(object param)
        {
            // Enables deletion only while a row is selected and the model is not read-only; a
            // read-only object with a selected row gives false.
            return CurrentOkved != null && !Model.IsReadOnly;
        }
        /// <summary>
        /// Команда "удалить ОКВЭД".
        /// </summary>
        public ICommand DeleteOkved
        {
            get { return _DeleteOkved; }
            private set
            {
                if (!ReferenceEquals(_DeleteOkved, value))
                {
                    _DeleteOkved = value;
                    RaisePropertyChanged("DeleteOkved");
                }
            }
        }

        private void deleteOkved(object param)
        {
            try
            {
                if (CurrentOkved == null) return;

                // The backend delete runs first. If it throws, the Remove below is skipped, the
                // row stays in the grid and the exception text goes to the delete message box.
                TheBusinessLayer.CObjectLogic.DeleteOkved(Model.Id, CurrentOkved.Id);

                Model.ListOkved.Remove(CurrentOkved);
            }
            catch (Exception ex)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("объект", ex.Message);
            }
        }

        /// <summary>
        /// Команда "скопировать ОКВЭДы".
        /// </summary>
        public ICommand CopyOkved
        {
            get { return _CopyOkved; }
            private set
            {
                if (!ReferenceEquals(_CopyOkved, value))
                {
                    _CopyOkved = value;
                    RaisePropertyChanged("CopyOkved");
                }
            }
        }

        private void copyOkved(object param)
        {
            // Copying needs a stored record to attach the codes to. A record that has never been
            // saved (Id is null) is saved first. If Model.Id is still empty after that, nothing is copied.
            if (Model.Id == null && Save() == null) return;

            TheBusinessLayer.CObjectLogic.CopyOkveds(Model.Id, Model.OrganizationId);

            Model.RefreshOkved();
        }

        /// <summary>
        /// Команда "добавить показатель".
        /// </summary>
        public ICommand AddClassifCriteria
        {
            get { return _AddClassifCriteria; }
            private set
            {
                if (!ReferenceEquals(_AddClassifCriteria, value))
                {
                    _AddClassifCriteria = value;
                    RaisePropertyChanged("AddClassifCriteria");
                }
            }
        }

        private void addClassifCriteria(Object param)
        {
            if (CurrentClassifCriteria == null) return;

            // Same pattern as addOkved: the call takes the object Id with the selected criterion's
            // Id and OldId, and the model then refreshes its criteria list instead of having the
            // row appended.
            TheBusinessLayer.CObjectLogic.AddClassifCriteria(Model.Id, CurrentClassifCriteria.Id, CurrentClassifCriteria.OldId);

            Model.RefreshClassifCriteria();
        }

        private bool canDeleteClassifCriteria(object param)
        {
            // Same rule as canDeleteOkved, applied to the criteria grid.
            return CurrentClassifCriteria != null && !Model.IsReadOnly;
        }
        /// <summary>
        /// Команда "удалить показатель".
        /// </summary>
        public ICommand DeleteClassifCriteria
        {
            get { return _DeleteClassifCriteria; }
            private set
            {
                if (!ReferenceEquals(_DeleteClassifCriteria, value))
                {
                    _DeleteClassifCriteria = value;
                    RaisePropertyChanged("DeleteClassifCriteria");
                }
            }
        }

        private void deleteClassifCriteria(object param)
        {
            try
            {
                if (CurrentClassifCriteria == null) return;

                // Remove runs only after DeleteClassifCriteria returns without throwing; a failure
                // shows the message box and leaves the list unchanged.
                TheBusinessLayer.CObjectLogic.DeleteClassifCriteria(Model.Id, CurrentClassifCriteria.Id);

                Model.ListClassifCriteria.Remove(CurrentClassifCriteria);
            }
            catch (Exception ex)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("объект", ex.Message);
            }
        }

        /// <summary>
        /// Команда "стартовая инициализация угла".
        /// </summary>
        public ICommand InitCoord
        {
            get { return _InitCoord; }
            private set
            {
                if (!ReferenceEquals(_InitCoord, value))
                {
                    _InitCoord = value;
                    RaisePropertyChanged("InitCoord");
                }
            }
        }

        private void initCoord(Object param)
        {
            // Prepares a freshly added corner row: Type is set to 1 and Order to one more than the
            // highest Order already in ListCoord.
            CurrentCoord.Type = 1;
            // Worked example: with orders 1, 2 and 3 in ListCoord the new row gets 4. The maximum
            // is taken over the whole list, so gaps are not filled: orders 1 and 5 give 6.
            CurrentCoord.Order = (byte)(Model.ListCoord.Max(t => t.Order) + 1);
        }

        /// <summary>
        /// Сохранить угол.
        /// </summary>
        /// <param name="e">Аргумент события.</param>
        public void SaveCoord(GridRowValidationEventArgs e)
        {
            // Called on grid row validation for the corner grid; with no selected corner it
            // returns and leaves the event args untouched.
            if (CurrentCoord == null) return;

            // A valid row is created or updated under Model.Id, and the returned Id is written
            // back onto the row so the next save of that row passes that Id in.
            if (CurrentCoord.IsValid())
                CurrentCoord.Id = TheBusinessLayer.CObjectLogic.CreateOrUpdateCoord
                    (Model.Id, CurrentCoord.Id, CurrentCoord.Type, CurrentCoord.X, CurrentCoord.Y, CurrentCoord.Order);
            else
            {
                // An invalid row is marked invalid on the event args, and the exception carries
                // the row's Error text out to the caller.
                e.IsValid = false;
                throw new Exception(CurrentCoord.Error);
            }
        }

        /// <summary>
        /// Команда "удалить угол".
        /// </summary>
        public ICommand DeleteCoord
        {
            get { return _DeleteCoord; }
            private set
            {
                if (!ReferenceEquals(_DeleteCoord, value))
                {
                    _DeleteCoord = value;
                    RaisePropertyChanged("DeleteCoord");
                }
            }
        }

        private void deleteCoord(Object param)
        {
            try
            {
                if (CurrentCoord == null) return;

                // Deleted by the corner's own Id only; unlike OKVED and criteria deletion, no
                // object Id is sent.
                TheBusinessLayer.CObjectLogic.DeleteCoord(CurrentCoord.Id);

                Model.ListCoord.Remove(CurrentCoord);
            }
            catch (Exception ex)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("объект", ex.Message);
            }
        }

        /// <summary>
        /// Команда "стартовая инициализация проектной мощности".
        /// </summary>
        public ICommand InitProductionValue
        {
            get { return _InitProductionValue; }
            private set
            {
                if (!ReferenceEquals(_InitProductionValue, value))
                {
                    _InitProductionValue = value;
                    RaisePropertyChanged("InitProductionValue");
                }
            }
        }

        private void initProductionValue(Object param)
        {
            // Stamps the owning object's Id on the new row. SaveProductionValue later sends this
            // OId, so a new row must pass through InitProductionValue before it is saved.
            CurrentProductionValue.OId = Model.Id;
        }

        /// <summary>
        /// Сохранить проектную мощность.
        /// </summary>
        /// <param name="e">Аргумент события.</param>
        public void SaveProductionValue(GridRowValidationEventArgs e)
        {
            if (CurrentProductionValue == null) return;

            // Production values go through OrganizationLogic rather than CObjectLogic, with the
            // constant 2 as the second argument. Save passes the same 2 when it re-sends them for
            // a copied object.
            if (CurrentProductionValue.IsValid())
                CurrentProductionValue.Id = TheBusinessLayer.OrganizationLogic.CreateOrUpdateProductionValue
                    (CurrentProductionValue.OId, 2, CurrentProductionValue.Id, CurrentProductionValue.OkpdId, CurrentProductionValue.Value, 
                        CurrentProductionValue.UnitMeasureId, CurrentProductionValue.ProjValue, CurrentProductionValue.ProjUMId);
            else
            {
                e.IsValid = false;
                throw new Exception(CurrentProductionValue.Error);
            }
        }

        /// <summary>
        /// Команда "удалить проектную мощность".
        /// </summary>
        public ICommand DeleteProductionValue
        {
            get { return _DeleteProductionValue; }
            private set
            {
                if (!ReferenceEquals(_DeleteProductionValue, value))
                {
                    _DeleteProductionValue = value;
                    RaisePropertyChanged("DeleteProductionValue");
                }
            }
        }

        private void deleteProductionValue(Object sender)
        {
            // With no selected row nothing is deleted and no message box appears.
            if (CurrentProductionValue == null) return;

            try
            {
                // The backend delete by row Id comes first; the row leaves ListProductionValue
                // only when that call returns normally.
                TheBusinessLayer.OrganizationLogic.DeleteProductionValue(CurrentProductionValue.Id);

                Model.ListProductionValue.Remove(CurrentProductionValue);
            }
            catch (Exception ex)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("объект", ex.Message);
            }
        }
        
        /// <summary>
        /// Сохранить ТОУ.
        /// </summary>
        /// <param name="e">Аргумент события.</param>
        public void SaveTechUse(GridRowValidationEventArgs e)
        {
            if (CurrentTechUse == null) return;

            // Valid rows are written under Model.Id with their Name, Date and BestTech, and the
            // returned Id replaces the row's Id. Invalid rows fail validation with the row's Error
            // text.
            if (CurrentTechUse.IsValid())
                CurrentTechUse.Id = TheBusinessLayer.CObjectLogic.CreateOrUpdateTechUse
                    (Model.Id, CurrentTechUse.Id, CurrentTechUse.Name, CurrentTechUse.Date, CurrentTechUse.BestTech);
            else
            {
                e.IsValid = false;
                throw new Exception(CurrentTechUse.Error);
            }
        }

        /// <summary>
        /// Команда "удалить ТОУ".
        /// </summary>
        public ICommand DeleteTechUse
        {
            get { return _DeleteTechUse; }
            private set
            {
                if (!ReferenceEquals(_DeleteTechUse, value))
                {
                    _DeleteTechUse = value;
                    RaisePropertyChanged("DeleteTechUse");
                }
            }
        }

        private void deleteTechUse(Object param)
        {
            try
            {
                if (CurrentTechUse == null) return;

                // Backend delete first; the list is changed only on success, and errors surface in
                // the shared delete message box.
                TheBusinessLayer.CObjectLogic.DeleteTechUse(CurrentTechUse.Id);

                Model.ListTechUse.Remove(CurrentTechUse);
            }
            catch (Exception ex)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("объект", ex.Message);
            }
        }

        /// <summary>
        /// Сохранить природоохранное мероприятие.
        /// </summary>
        /// <param name="e">Аргумент события.</param>
        public void SaveReduceAction(GridRowValidationEventArgs e)
        {
            if (CurrentReduceAction == null) return;

            // Sends program name, planned begin and end dates, capital cost and ActDirect under
            // Model.Id, and keeps the returned Id on the row for its next save.
            if (CurrentReduceAction.IsValid())
                CurrentReduceAction.Id = TheBusinessLayer.CObjectLogic.CreateOrUpdateReduceAction
                    (Model.Id, CurrentReduceAction.Id, CurrentReduceAction.ProgName, CurrentReduceAction.PlanDateBegin,
                        CurrentReduceAction.PlanDateEnd, CurrentReduceAction.CapitalCost, CurrentReduceAction.ActDirect);
            else
            {
                e.IsValid = false;
                throw new Exception(CurrentReduceAction.Error);
            }
        }

        /// <summary>
        /// Команда "удалить природоохранное мероприятие".
        /// </summary>
        public ICommand DeleteReduceAction
        {
            get { return _DeleteReduceAction; }
            private set
            {
                if (!ReferenceEquals(_DeleteReduceAction, value))
                {
                    _DeleteReduceAction = value;
                    RaisePropertyChanged("DeleteReduceAction");
                }
            }
        }

        private void deleteReduceAction(Object param)
        {
            try
            {
                if (CurrentReduceAction == null) return;

                TheBusinessLayer.CObjectLogic.DeleteReduceAction(CurrentReduceAction.Id);

                Model.ListReduceAction.Remove(CurrentReduceAction);
            }
            catch (Exception ex)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("объект", ex.Message);
            }
        }

        /// <summary>
        /// Команда "стартовая инициализация средства обезвреживания".
        /// </summary>
        public ICommand InitDispMeans
        {
            get { return _InitDispMeans; }
            private set
            {
                if (!ReferenceEquals(_InitDispMeans, value))
                {
                    _InitDispMeans = value;
                    RaisePropertyChanged("InitDispMeans");
                }
            }
        }

        private void initDispMeans(Object param)
        {
            // The command parameter arrives as an object and is parsed through its string form, so
            // both the number 1 and the text "1" work. Text that is not a whole number from 0 to
            // 255 makes Byte.Parse throw.
            Byte _polKind = Byte.Parse(param.ToString());
            // Kind 1 picks the emissions slot, 2 the water slot, and any other value, such as 3,
            // the waste slot.
            var curDM = _polKind == 1 ? CurrentDispMeansEmiss : (_polKind == 2 ? CurrentDispMeansWater : CurrentDispMeansWaste);
            // Stamps the kind on the new row, because SaveDispMeans sends the row's own PolKind to
            // the backend.
            curDM.PolKind = _polKind;
        }

        /// <summary>
        /// Сохранить средство обезвреживания.
        /// </summary>
        /// <param name="e">Аргумент события.</param>
        /// <param name="type">Тип средства обезвреживания: 1 - выбросы; 2 - сбросы; 3 - отходы.</param>
        public void SaveDispMeans(GridRowValidationEventArgs e, Byte type)
        {
            // type only decides which selected slot is saved: 1 emissions, 2 water, anything else
            // waste. The category actually sent is the row's PolKind from initDispMeans.
            DispMeansModel cur = type == 1 ? CurrentDispMeansEmiss : (type == 2 ? CurrentDispMeansWater : CurrentDispMeansWaste);
            if (cur == null)
                return;

            // Sends name, power, type, actual efficiency and unit of measure under Model.Id, and
            // keeps the returned Id on the row.
            if (cur.IsValid())
                cur.Id = TheBusinessLayer.CObjectLogic.CreateOrUpdateDispMeans
                    (Model.Id, cur.Id, cur.PolKind, cur.Name, cur.Power, cur.Type, cur.FactEffic, cur.UnitMeasureId);
            else
            {
                e.IsValid = false;
                throw new Exception(cur.Error);
            }
        }

        /// <summary>
        /// Команда "удалить средства обезвреживания".
        /// </summary>
        public ICommand DeleteDispMeans
        {
            get { return _DeleteDispMeans; }
            private set
            {
                if (!ReferenceEquals(_DeleteDispMeans, value))
                {
                    _DeleteDispMeans = value;
                    RaisePropertyChanged("DeleteDispMeans");
                }
            }
        }

        private void deleteDispMeans(Object param)
        {
            Byte _polKind = Byte.Parse(param.ToString());
            // The parsed kind chooses both the selected row here and the list it is removed from
            // below. For example, kind 2 deletes CurrentDispMeansWater from ListDispMeansWater.
            var curDM = _polKind == 1 ? CurrentDispMeansEmiss : (_polKind == 2 ? CurrentDispMeansWater : CurrentDispMeansWaste);
            if (curDM == null) return;

            try
            {
                // Removal from the list happens only if the backend delete returns without an
                // exception.
                TheBusinessLayer.CObjectLogic.DeleteDispMeans(curDM.Id);

                (_polKind == 1 ? Model.ListDispMeansEmiss : (_polKind == 2 ? Model.ListDispMeansWater : Model.ListDispMeansWaste)).Remove(curDM);
            }
            catch (Exception ex)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("объект", ex.Message);
            }
        }

        /// <summary>
        /// Команда "стартовая инициализация средства измерений".
        /// </summary>
        public ICommand InitMeasuring
        {
            get { return _InitMeasuring; }
            private set
            {
                if (!ReferenceEquals(_InitMeasuring, value))
                {
                    _InitMeasuring = value;
                    RaisePropertyChanged("InitMeasuring");
                }
            }
        }

        private void initMeasuring(Object param)
        {
            Byte _polKind = Byte.Parse(param.ToString());
            // Measuring has two kinds only: 1 picks the emissions slot and every other value, for
            // example 2, the water slot.
            var curDM = _polKind == 1 ? CurrentMeasuringEmiss : CurrentMeasuringWater;
            curDM.PolKind = _polKind;
        }

        /// <summary>
        /// Сохранить средство измерений.
        /// </summary>
        /// <param name="e">Аргумент события.</param>
        /// <param name="type">Тип средства измерений: 1 - выбросы; 2 - сбросы.</param>
        public void SaveMeasuring(GridRowValidationEventArgs e, Byte type)
        {
            // Same slot choice as initMeasuring. What is sent is the row's own PolKind, not type,
            // along with Name, Type and Year.
            DispMeansModel cur = type == 1 ? CurrentMeasuringEmiss : CurrentMeasuringWater;
            if (cur == null)
                return;

            if (cur.IsValid())
                cur.Id = TheBusinessLayer.CObjectLogic.CreateOrUpdateMeasuring
                    (Model.Id, cur.Id, cur.PolKind, cur.Name, cur.Type, cur.Year);
            else
            {
                e.IsValid = false;
                throw new Exception(cur.Error);
            }
        }

        /// <summary>
        /// Команда "удалить средства измерений".
        /// </summary>
        public ICommand DeleteMeasuring
        {
            get { return _DeleteMeasuring; }
            private set
            {
                if (!ReferenceEquals(_DeleteMeasuring, value))
                {
                    _DeleteMeasuring = value;
                    RaisePropertyChanged("DeleteMeasuring");
                }
            }
        }

        private void deleteMeasuring(Object param)
        {
            Byte _polKind = Byte.Parse(param.ToString());
            var curDM = _polKind == 1 ? CurrentMeasuringEmiss : CurrentMeasuringWater;
            try
            {
                // With no selection the method returns before any backend call, so no message box
                // is shown.
                if (curDM == null) return;

                TheBusinessLayer.CObjectLogic.DeleteMeasuring(curDM.Id);

                (_polKind == 1 ? Model.ListMeasuringEmiss : Model.ListMeasuringWater).Remove(curDM);
            }
            catch (Exception ex)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("объект", ex.Message);
            }
        }

        /// <summary>
        /// Сохранить.
        /// </summary>
        public string Save()
        {
            // Nothing is written when the model fails its own validation. The method then returns
            // whatever Model.Id already holds, which copyOkved treats as a failed save when it is
            // null.
            if (Model.IsValid())
            {
                // The object record is stored before any child rows, since every child call below
                // is keyed by Model.Id; IsChanged is cleared right after.
                TheBusinessLayer.CObjectLogic.CreateOrUpdate(Model);
                Model.IsChanged = false;

                // For a copied object, each child row is re-sent with null in place of its record
                // Id so the call creates it under Model.Id. Where a call returns an Id, it
                // replaces the row's Id.
                if (Model.IsCopy)
                {
                    foreach (var item in Model.ListCoord)
                        item.Id = TheBusinessLayer.CObjectLogic.CreateOrUpdateCoord(Model.Id, null, item.Type, item.X, item.Y, item.Order);

                    // OKVED and criteria rows pass their own Id as the code to link and null as
                    // OldId. These calls return nothing here, so those rows keep their Ids.
                    foreach (var item in Model.ListOkved)
                        TheBusinessLayer.CObjectLogic.AddOkved(Model.Id, item.Id, null);

                    foreach (var item in Model.ListProductionValue)
                        item.Id = TheBusinessLayer.OrganizationLogic.CreateOrUpdateProductionValue
                            (Model.Id, 2, null, item.OkpdId, item.Value, item.UnitMeasureId, item.ProjValue, item.ProjUMId);

                    foreach (var item in Model.ListClassifCriteria)
                        TheBusinessLayer.CObjectLogic.AddClassifCriteria(Model.Id, item.Id, null);

                    foreach (var item in Model.ListTechUse)
                        item.Id = TheBusinessLayer.CObjectLogic.CreateOrUpdateTechUse(Model.Id, null, item.Name, item.Date, item.BestTech);

                    foreach (var item in Model.ListReduceAction)
                        item.Id = TheBusinessLayer.CObjectLogic.CreateOrUpdateReduceAction
                            (Model.Id, null, item.ProgName, item.PlanDateBegin, item.PlanDateEnd, item.CapitalCost, item.ActDirect);

                    foreach (var item in Model.ListDispMeansEmiss)
                        item.Id = TheBusinessLayer.CObjectLogic.CreateOrUpdateDispMeans
                            (Model.Id, null, item.PolKind, item.Name, item.Power, item.Type, item.FactEffic, item.UnitMeasureId);

                    foreach (var item in Model.ListMeasuringEmiss)
                        item.Id = TheBusinessLayer.CObjectLogic.CreateOrUpdateMeasuring
                            (Model.Id, null, item.PolKind, item.Name, item.Type, item.Year);

                    foreach (var item in Model.ListDispMeansWater)
                        item.Id = TheBusinessLayer.CObjectLogic.CreateOrUpdateDispMeans
                            (Model.Id, null, item.PolKind, item.Name, item.Power, item.Type, item.FactEffic, item.UnitMeasureId);

                    foreach (var item in Model.ListMeasuringWater)
                        item.Id = TheBusinessLayer.CObjectLogic.CreateOrUpdateMeasuring
                            (Model.Id, null, item.PolKind, item.Name, item.Type, item.Year);

                    foreach (var item in Model.ListDispMeansWaste)
                        item.Id = TheBusinessLayer.CObjectLogic.CreateOrUpdateDispMeans
                            (Model.Id, null, item.PolKind, item.Name, item.Power, item.Type, item.FactEffic, item.UnitMeasureId);

                    // Cleared once every list has been re-sent, so the next Save skips this block
                    // and only updates the object.
                    Model.IsCopy = false;
                }
            }

            // Returns the Id whether or not validation passed; copyOkved reads a null result as
            // not saved.
            return Model.Id;
        }

        /// <summary>
        /// Метод, вызываемый перед потерей фокуса на вкладке.
        /// </summary>
        public void BeforeTableFocused()
        {
            // Calls the registry's SaveInView only when there are unsaved changes. Its result is
            // not checked here, unlike in the TabIndex setter.
            if (IsChanged) ReestrTree.ViewModelReestr.ReestrInstance.SaveInView();
        }

        #region Fields

        /// <summary>
        /// Backing field for Model; every command and Save method reads the model through it.
        /// </summary>
        private CObjectModel _Model;
        /// <summary>
        /// DebuggerBrowsableState.Never hides these command backing fields from debugger variable
        /// windows, while the public properties still show the same values.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ICommand _AddOkved;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ICommand _DeleteOkved;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ICommand _CopyOkved;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ICommand _AddClassifCriteria;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ICommand _DeleteClassifCriteria;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ICommand _InitCoord;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ICommand _DeleteCoord;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ICommand _InitProductionValue;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ICommand _DeleteProductionValue;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ICommand _DeleteTechUse;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ICommand _DeleteReduceAction;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ICommand _InitDispMeans;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ICommand _DeleteDispMeans;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ICommand _InitMeasuring;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ICommand _DeleteMeasuring;
        #endregion //Fields
    }
}
