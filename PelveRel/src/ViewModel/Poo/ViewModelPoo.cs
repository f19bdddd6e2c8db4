using System;
using System.Diagnostics;
using System.Windows.Input;
using PelveRel.Model.PooEdit;
using PelveRel.Utils;
using PelveRel.ViewModel.ReestrTree;
using FenbeZa.BusinessLayer.ApplicationFacade;
using DalsaZo;

namespace PelveRel.ViewModel.Poo
{
    /// <summary>
    /// ViewModel для ПОО
    /// </summary>
    public class ViewModelPoo : ViewModelBase, ISave
    {
        /// <summary>
        /// Возвращает или задает модель ПОО
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PooModel pooModel;

        /// <summary>
        /// Возвращает или задает Индекс предыдущей табличной страницы
        /// </summary>
        /// Нужен для переключения вкладок полей оо запроса
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte tabIndexOld;

        /// <summary>
        /// Возвращает или задает Индекс активной табличной страницы
        /// </summary>
        /// Нужен для переключения вкладок полей оо запроса
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte tabIndex;

        /// <summary>
        /// Возвращает или задает текущий элемент модели топлива ПОО
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PooFuelModel currentFuel;

        /// <summary>
        /// Возвращает или задает текущий элемент модели выбросов ПОО
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PooEmissModel currentEmiss;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICommand initEmissCommand;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICommand initFuelCommand;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICommand deleteFuelCommand;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICommand deleteEmissCommand;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICommand changeTabCommand;

        /// <summary>
        /// Возвращает или задает модель ПОО
        /// </summary>
        public PooModel Model
        {
            get => this.pooModel;
            set
            {
                if (this.pooModel != value)
                {
                    this.pooModel = value;
                    this.RaisePropertyChanged(nameof (Model));
                }
            }
        }

        /// <summary>
        /// Возвращает или задает Индекс предыдущей табличной страницы
        /// </summary>
        public byte TabIndexOld
        {
            get => this.tabIndexOld;
            set
            {
                if (this.tabIndexOld != value)
                {
                    this.tabIndexOld = value;
                    this.RaisePropertyChanged(nameof (TabIndexOld));
                }
            }
        }

        /// <summary>
        /// Возвращает или задает Индекс активной табличной страницы
        /// </summary>
        public byte TabIndex
        {
            get => this.tabIndex;
            set
            {
                if (this.tabIndex != value)
                {
                    this.tabIndex = value;
                    this.RaisePropertyChanged(nameof (TabIndex));
                }
            }
        }

        /// <summary>
        /// Возвращает или задает тип объекта учета
        /// </summary>
        public byte Type
        {
            get { return this.Model.Type; }
            set
            {
                // Compares against the model's value, so setting the same type raises nothing.
                if (this.Type != value) {
                    this.Model.Type = value;
                    // IsMovable and IsNotMovable derive from Type, so they must be re-announced
                    // whenever Type changes or bound views keep showing the old state.
                    this.RaisePropertyChanged(nameof (IsMovable));
                    this.RaisePropertyChanged(nameof (IsNotMovable));
                    this.RaisePropertyChanged(nameof (Type));
                }
            }
        }

        /// <summary>
        /// Возвращает или задает признак, что объект мобильный
        /// </summary>
        public bool IsMovable => this.Type == 6;
        /// <summary>
        /// Возвращает или задает признак, что объект немобильный
        /// </summary>
        public bool IsNotMovable => !this.IsMovable;

        /// <summary>
        /// Создает экземпляр класса ViewModelPoo
        /// </summary>
        public ViewModelPoo() : this(new PooModel())
        {
        }

        /// <summary>
        /// Создает экземпляр класса ViewModelPoo
        /// </summary>
        /// <param name="model">модель ПОО</param>
        public ViewModelPoo(PooModel model)
        {
            this.Model = model;
            // Commands are created once, after the model is assigned, and are never replaced
            // afterwards.
            this.ChangeTab = new RelayCommand(this.changeTab);
            this.InitFuel = new RelayCommand(this.initFuel);
            this.DeleteFuel = new RelayCommand(this.deleteFuel);
            this.InitEmiss = new RelayCommand(this.initEmiss);
            this.DeleteEmiss = new RelayCommand(this.deleteEmiss);
        }


        /// <summary>
        /// Возвращает или задает текущий элемент модели топлива ПОО
        /// </summary>
        public PooFuelModel CurrentFuel
        {
            get => this.currentFuel;
            set
            {
                if (this.currentFuel != value)
                {
                    this.currentFuel = value;
                    this.RaisePropertyChanged(nameof (CurrentFuel));
                }
            }
        }
        /// <summary>
        /// Возвращает или задает текущий элемент модели выбросов ПОО
        /// </summary>
        public PooEmissModel CurrentEmiss
        {
            get => this.currentEmiss;
            set
            {
                if (this.currentEmiss != value)
                {
                    this.currentEmiss = value;
                    this.RaisePropertyChanged(nameof (CurrentEmiss));
                }
            }
        }

        /// <summary>
        /// Команда инициализации модели выбросов
        /// </summary>
        public ICommand InitEmiss
        {
            get => this.initEmissCommand;
            private set
            {
                if (this.initEmissCommand != value)
                {
                    this.initEmissCommand = value;
                    this.RaisePropertyChanged(nameof (InitEmiss));
                }
            }
        }

        private void initEmiss(object param)
        {
            // Links the new emission row to the owning object by copying its id; CurrentEmiss must
            // already be set before this command runs.
            this.CurrentEmiss.PooId = this.Model.Id;
        }

        /// <summary>
        /// Команда инициализации модели топлива
        /// </summary>
        public ICommand InitFuel
        {
            get => this.initFuelCommand;
            private set
            {
                if (this.initFuelCommand != value)
                {
                    this.initFuelCommand = value;
                    this.RaisePropertyChanged(nameof (InitFuel));
                }
            }
        }

        private void initFuel(object param)
        {
            // Links the new fuel row to the owning object by copying its id; CurrentFuel must
            // already be set before this command runs.
            this.CurrentFuel.PooId = this.Model.Id;
        }

        /// <summary>
        /// Возвращает или задает признак изменения данных в модели ПОО
        /// </summary>
        public bool IsChanged
        {
            get => this.Model.IsChanged;
            set
            {
                if (this.IsChanged != value)
                {
                    this.RaisePropertyChanged(nameof (IsChanged));
                }
            }
        }

        /// <summary>
        /// Сохраняет данные элемента модделии топлива ПОО в БД
        /// </summary>
        /// <param name="e">текущий элемент из DataGrid со значениями полей заполненными пользователем</param>
        public void SavePooFuel(DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {
            // Without a current row there is nothing to save, and the grid's validation result
            // stays unchanged.
            if (this.CurrentFuel == null) return;
            if (this.CurrentFuel.IsValid(null, null))
                this.CurrentFuel.Id = TheBusinessLayer.PooLogic.CreateOrUpdateFuel(this.CurrentFuel.Id, this.CurrentFuel.PooId, this.CurrentFuel.FuelId, this.CurrentFuel.Value);
            else
            {
                // Marks the grid row as invalid, then throws with the model's error text so the
                // grid can show the reason.
                e.IsValid = false;
                throw new Exception(this.CurrentFuel.Error);
            }
        }

        /// <summary>
        /// Команда удаления данных модели топлива ПОО в БД
        /// </summary>
        public ICommand DeleteFuel
        {
            get => this.deleteFuelCommand;
            private set
            {
                if (this.deleteFuelCommand != value)
                {
                    this.deleteFuelCommand = value;
                    this.RaisePropertyChanged (nameof (DeleteFuel));
                }
            }
        }

        /// <summary>
        /// The parameter is ignored; the row that gets deleted is always CurrentFuel.
        /// </summary>
        private void deleteFuel(object sender)
        {
            if (this.CurrentFuel == null) return;
            try
            {
                // The database delete runs first; the row leaves the list only if that call
                // succeeds, so a failure leaves the grid and the database in step.
                TheBusinessLayer.PooLogic.DeleteFuel(this.CurrentFuel.Id);
                this.Model.ListFuels.Remove(this.CurrentFuel);
            }
            catch (Exception ex)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("объект", ex.Message);
            }
        }

        /// <summary>
        /// Сохраняет данные элемента модели выбросов ПОО в БД
        /// </summary>
        /// <param name="e">текущий элемент из DataGrid со значениями полей заполненными пользователем</param>
        public void SavePooEmiss(DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {
            // Without a current row there is nothing to save, and the grid's validation result
            // stays unchanged.
            if (this.CurrentEmiss == null) return;
            if (this.CurrentEmiss.IsValid(null, null))
                this.CurrentEmiss.Id = TheBusinessLayer.PooLogic.CreateOrUpdateEmiss(this.CurrentEmiss.Id, this.CurrentEmiss.PooId, this.CurrentEmiss.OrgPolId, this.CurrentEmiss.Value, this.CurrentEmiss.Power);
            else
            {
                // Marks the grid row as invalid, then throws with the model's error text so the
                // grid can show the reason.
                e.IsValid = false;
                throw new Exception(this.CurrentEmiss.Error);
            }
        }

        /// <summary>
        /// Команда удаления данных модели выбросов ПОО в БД
        /// </summary>
        public ICommand DeleteEmiss
        {
            get => this.deleteEmissCommand;
            private set
            {
                if (this.deleteEmissCommand != value)
                {
                    this.deleteEmissCommand = value;
                    this.RaisePropertyChanged (nameof (DeleteEmiss));
                }
            }
        }

        private void deleteEmiss(object sender)
        {
            if (this.CurrentEmiss == null) return;
            try
            {
                // The database delete runs first; the row leaves the list only if that call
                // succeeds, so a failure leaves the grid and the database in step.
                TheBusinessLayer.PooLogic.DeleteEmiss(this.CurrentEmiss.Id);
                this.Model.ListEmisses.Remove(this.CurrentEmiss);
            }
            catch (Exception ex)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("объект", ex.Message);
            }
        }

        /// <summary>
        /// Сохраняет данные модели ПОО в БД
        /// </summary>
        /// <returns>идентификатор объекта в БД</returns>
        public string Save()
        {
            // Starts from the current id so an invalid model returns its existing id unchanged.
            string id = this.Model.Id;
            if (this.Model.IsValid(null, null))
            {
                // ClearFields runs after validation and before the write, so the cleared state is
                // what gets persisted.
                this.Model.ClearFields();
                id = TheBusinessLayer.PooLogic.CreateOrUpdate(this.Model.Id, this.Model);
                this.Model.IsChanged = false;
            }
            return id;
        }
     
        /// <summary>
        /// Команда выбора табличной страницы
        /// </summary>
        public ICommand ChangeTab
        {
            get => this.changeTabCommand;
            protected set
            {
                if (this.changeTabCommand != value)
                {
                    this.changeTabCommand = value;
                    this.RaisePropertyChanged(nameof (ChangeTab));
                }
            }
        }

        /// <summary>
        /// TabIndex already holds the newly chosen tab when this runs, and TabIndexOld holds the
        /// previous one.
        /// </summary>
        private void changeTab(object parameter)
        {
            // Nothing to do when the tab did not actually change.
            if (this.TabIndex == this.TabIndexOld) return;
            // With unsaved changes a save is attempted first; an empty or null id means it did not
            // succeed, so the selection goes back to the previous tab. Otherwise the new tab
            // becomes the remembered one.
            if (this.IsChanged &&
                string.IsNullOrEmpty(ViewModelReestr.ReestrInstance.SaveInView()))
                this.TabIndex = this.TabIndexOld;
            else this.TabIndexOld = this.TabIndex;
        }
    }
}
