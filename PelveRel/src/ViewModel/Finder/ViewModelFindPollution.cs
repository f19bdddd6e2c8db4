/*
 * Backs a pollutant search dialog around a FindPollutionModel and five RelayCommands created in
 * the constructor for the view to bind. Find turns Model.Filter into a DevExpress grid filter
 * string, picking the searched columns by PollutionType. The selection commands toggle IsChecked
 * on Model.CurrentLine. Apply, Cancel and, in some cases, selection close the Window passed as the
 * command parameter and set its DialogResult. Rows flagged IsExists never count as a new pick and
 * cannot be unchecked.
 */
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PelveRel.Model.Finder;
using PelveRel.Utils;
using DalsaZo;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;

namespace PelveRel.ViewModel.Finder
{
    /// <summary>
    /// Реализует базу для ViewModel окна поиска загрязняющих веществ
    /// </summary>
    public class ViewModelFindPollution : ViewModelBase, IViewModelFindBase
    {
        /// <summary>
        /// Возвращает или задает модель для окна поиска загрязняющих веществ
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FindPollutionModel findModel;

        /// <summary>
        /// Возвращает или задает тип ЗВ (для случая когда может быть загрязнение любого типа для ПНЗ 2000 года)
        /// </summary>
        public int PollutionType;

        /// <summary>
        /// Command backing fields; each is set once in the constructor through a private setter.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICommand findCommand;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICommand applyCommand;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICommand cancelCommand;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICommand selectPollutionCommand;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICommand notSelectPollutionCommand;

        /// <summary>
        /// Возвращает или задает модель для окна поиска загрязняющих веществ
        /// </summary>
        public FindPollutionModel Model
        {
            get => this.findModel;
            set
            {
                // Reference comparison: assigning the same model instance again raises no
                // PropertyChanged.
                if (this.findModel != value)
                {
                    this.findModel = value;
                    this.RaisePropertyChanged(nameof (Model));
                }
            }
        }
        /// <summary>
        /// Создает экземпляр класса ViewModelFindPollution
        /// </summary>
        /// <param name="model">модель окна отчета полей документов</param>
        public ViewModelFindPollution(FindPollutionModel model)
        {
            this.Model = model;
            this.Find = new RelayCommand(this.find);
            this.Apply = new RelayCommand(this.apply);
            this.Cancel = new RelayCommand(this.cancel);
            // The second delegate is the CanExecute predicate, so these two commands are enabled
            // only for a suitable current row.
            this.SelectPollution = new RelayCommand(this.selectPollution, this.canSelectPollution);
            this.NotSelectPollution = new RelayCommand(this.notSelectPollution, this.canNotSelectPollution);
        }

        /// <summary>
        /// Команда поиска ЗВ
        /// </summary>
        public ICommand Find
        {
            get => this.findCommand;
            private set
            {
                if (this.findCommand != value)
                {
                    this.findCommand = value;
                    this.RaisePropertyChanged(nameof (Find));
                }
            }
        }

        /// <summary>
        /// Команда применения выбора ЗВ
        /// </summary>
        public ICommand Apply
        {
            get => this.applyCommand;
            private set
            {
                if (this.applyCommand != value)
                {
                    this.applyCommand = value;
                    this.RaisePropertyChanged(nameof (Apply));
                }
            }
        }

        /// <summary>
        /// Команда отмены выбора ЗВ и закрытия формы
        /// </summary>
        public ICommand Cancel
        {
            get => this.cancelCommand;
            private set
            {
                if (this.cancelCommand != value)
                {
                    this.cancelCommand = value;
                    this.RaisePropertyChanged(nameof (Cancel));
                }
            }
        }

        /// <summary>
        /// Команда выбора ЗВ
        /// </summary>
        public ICommand SelectPollution
        {
            get => this.selectPollutionCommand;
            private set
            {
                if (this.selectPollutionCommand != value)
                {
                    this.selectPollutionCommand = value;
                    this.RaisePropertyChanged(nameof (SelectPollution));
                }
            }
        }

        /// <summary>
        /// Команда отмены выбора ЗВ
        /// </summary>
        public ICommand NotSelectPollution
        {
            get => this.notSelectPollutionCommand;
            private set
            {
                if (this.notSelectPollutionCommand != value)
                {
                    this.notSelectPollutionCommand = value;
                    this.RaisePropertyChanged(nameof (NotSelectPollution));
                }
            }
        }
        private void find(object param)
        {
            // The parameter must be the GridControl being searched. A null or empty filter removes
            // the grid filter so that every row shows again.
            if (string.IsNullOrEmpty(this.Model.Filter))
                (param as GridControl).FilterString = null;
            else
            {
                // Single quotes are doubled so the text stays one quoted literal in the criteria
                // string; for example O'Neil becomes 'O''Neil'.
                string filter = this.Model.Filter.Replace("'", "''");
                // Types 1 and 2 search six columns: Code/Name, Code344/Name344 and
                // Code913/Name913. Type 3 searches CodeStr and Name. Any other value leaves the
                // grid's current filter unchanged.
                switch (this.PollutionType)
                {
                    case 1:
                    case 2:
                        (param as GridControl).FilterString =
                            "Contains([Code], '" + filter + "') Or Contains([Name], '" + filter +
                            "') Or Contains([Code344], '" + filter + "') Or Contains([Name344], '" +
                            filter + "') Or Contains([Code913], '" + filter + "') Or Contains([Name913], '" +
                            filter + "')";
                        break;
                    case 3:
                        (param as GridControl).FilterString = "Contains([CodeStr], '" + filter + "') Or Contains([Name], '" + filter + "')";
                        break;
                }
            }

        }

        private void apply(object param)
        {
            // Multi mode depends only on what is already checked. Single mode first checks the
            // current row when ExistPollution is set. Any other SearchMode value does nothing.
            switch (this.Model.SearchMode)
            {
                case SearchMode.Multi:
                    this.SetResult(param as Window);
                    break;
                case SearchMode.Single:
                    if (this.Model.ExistPollution != null)
                    {
                        // Example: in Single mode with a current row that is neither checked nor
                        // existing, the row becomes checked, so SetResult finds a new pick and
                        // closes with true.
                        if (this.Model.CurrentLine != null && !this.Model.CurrentLine.IsExists)
                            this.Model.CurrentLine.IsChecked = true;
                        this.SetResult(param as Window);
                    }
                    else
                    {
                        (param as Window).DialogResult = true;
                        (param as Window).Close();
                    }
                    break;
            }
        }

        /// <summary>
        /// If at least one row is checked and not IsExists, the dialog closes with true. Otherwise
        /// the user is asked: OK closes it with false, and Cancel leaves it open.
        /// </summary>
        private void SetResult(Window param)
        {
            if (this.Model.FindCollection.Any(pol => pol.IsChecked && !pol.IsExists))
            {
                param.DialogResult = true;
                param.Close();
            }
            
            else if (DXMessageBox.Show("Ни одного нового ЗВ не выбрано, закрыть форму поиска?",
                     "Вопрос", MessageBoxButton.OKCancel, MessageBoxImage.Question) ==
                     MessageBoxResult.OK)
            {
                param.DialogResult = false;
                param.Close();
            }
        }

        /// <summary>
        /// The parameter must be the dialog Window, because the direct cast throws for any other
        /// type.
        /// </summary>
        private void cancel(object param)
        {
            ((Window)param).DialogResult = false;
            ((Window)param).Close();
            
        }

        /// <summary>
        /// When IsVisibleSelect is false, selecting a row immediately runs apply with the same
        /// parameter. In that case the parameter must be the Window, and a single click both
        /// chooses the row and closes the dialog.
        /// </summary>
        private void selectPollution(object param)
        {
            this.Model.CurrentLine.IsChecked = true;
            if (!this.Model.IsVisibleSelect)
                apply(param);
        }
        private void notSelectPollution(object param)
        {
            this.Model.CurrentLine.IsChecked = false;
        }
        /// <summary>
        /// Enabled only when a current row exists and is not yet checked, whether or not it
        /// IsExists.
        /// </summary>
        private bool canSelectPollution(object param)
        {
            return this.Model.CurrentLine != null && !this.Model.CurrentLine.IsChecked;
        }
        /// <summary>
        /// Existing rows stay checked: unchecking is enabled only for a checked row that is not
        /// IsExists.
        /// </summary>
        private bool canNotSelectPollution(object param)
        {
            return this.Model.CurrentLine != null && this.Model.CurrentLine.IsChecked && !this.Model.CurrentLine.IsExists;
        }
    }
}
