/*
 * Pages through Model.Facts one record at a time inside a dialog, editing a working
 * RptMSPFactModel built from the selected entry rather than the entry itself. Setting
 * CurrentFactIndex does most of the work. It asks whether to keep edits to the outgoing record,
 * validates them, and then either writes the record back or copies only its transport fields. It
 * then builds the next working record and refreshes the button flags and the "N из M" counter.
 * LeftFact and RightFact move the index by one, Ok saves and writes back before closing, and
 * Cancel copies transport fields before closing. FactChanged ties edits on the working record to
 * IsEnabledSaveFact.
 */
using PelveRel.Model.RptWaste;
using PelveRel.Utils;
using FenbeZa.BusinessLayer.ApplicationFacade;
using DalsaZo;
using DevExpress.Xpf.Core;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace PelveRel.ViewModel.RptWaste
{
    /// <summary>
    /// Модель представления формы отчета по формам 11-02-11 и 11-02-12 
    /// </summary>
    public class ViewModelRptMSPFact : ViewModelRptMSP
    {
        #region Fields

        private bool _IsEnabled;
        private bool _IsEnabledLeftFact;
        private bool _IsEnabledRightFact;
        private ICommand _LeftFact;
        private ICommand _RightFact;
        private ICommand _Ok;
        private ICommand _Cancel;

        #endregion

        #region Construct

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="model">Модель данных</param>
        /// <param name="index">Индекс</param>
        /// <param name="isEnabled">Признак доступности таблиц</param>
        public ViewModelRptMSPFact(RptMSPModel model, int index, bool isEnabled)
        {
            // Model must be assigned before CurrentFactIndex, because the index setter reads
            // Model.Facts[value] to build the working record.
            this.Model = model;
            //Устанавливаем индекс
            CurrentFactIndex = index;
            IsEnabled = isEnabled;
            // The commands are created without a can-execute predicate, so the ends of the list
            // are expressed only through IsEnabledLeftFact and IsEnabledRightFact.
            LeftFact = new RelayCommand(leftFact);
            RightFact = new RelayCommand(rightFact);
            Ok = new RelayCommand(ok);
            Cancel = new RelayCommand(cancel);
        }
        #endregion

        /// <summary>
        /// Обработчик события изменения состояния модели данных
        /// </summary>
        /// <param name="s">Источник</param>
        /// <param name="a">Параметры</param>
        private void FactChanged(object s, PropertyChangedEventArgs a)
        {
            // Any property change on the working record re-raises IsEnabledSaveFact, whose value
            // is read live from CurrentFact.IsChanged.
            RaisePropertyChanged("IsEnabledSaveFact");
        }

        /// <summary>Доступность</summary>
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set
            {
                if (_IsEnabled != value)
                {
                    _IsEnabled = value;
                    RaisePropertyChanged("IsEnabled");
                }
            }
        }
        #region RecordCountText

        /// <summary>Счетчик записей(текст формы представления)</summary>
        public string RecordCountText
        {
            get
            {
                // The position shown is one-based, so index 2 with five facts gives "3 из 5";
                // while no index is set, the -1 from the getter gives "0 из N".
                return (CurrentFactIndex + 1).ToString() + " из " + Model.Facts.Count.ToString();
            }
        }

        #endregion

        #region IsEnabledLeftFact

        /// <summary>
        /// Доступность кнопки Назад
        /// </summary>
        public bool IsEnabledLeftFact
        {
            get { return _IsEnabledLeftFact; }
            set
            {
                if (_IsEnabledLeftFact != value)
                {
                    _IsEnabledLeftFact = value;
                    RaisePropertyChanged("IsEnabledLeftFact");
                }
            }
        }

        #endregion

        #region IsEnabledRightFact

        /// <summary>
        /// Доступность кнопки Вперед
        /// </summary>
        public bool IsEnabledRightFact
        {
            get { return _IsEnabledRightFact; }
            set
            {
                if (_IsEnabledRightFact != value)
                {
                    _IsEnabledRightFact = value;
                    RaisePropertyChanged("IsEnabledRightFact");
                }
            }
        }

        #endregion

        #region IsEnabledSaveFact
        /// <summary>
        /// Доступность кнопки сохранения
        /// </summary>
        public bool IsEnabledSaveFact
        {
            // The value is computed on each read from the working record, so it requires
            // CurrentFact to be set; it is refreshed through FactChanged and after each
            // navigation.
            get { return CurrentFact.IsChanged; }
        }
        #endregion

        #region CurrentFactIndex

        /// <summary>Хранимый индекс текущей записи</summary>
        private int? _CurrentFactIndex { get; set; }

        /// <summary>Индекс текущей</summary>
        public int CurrentFactIndex
        {
            get { return _CurrentFactIndex ?? -1; }
            set
            {
                // The comparison goes through the public getter, so before the first assignment
                // the current value reads as -1 and any other index proceeds.
                if (CurrentFactIndex != value)
                {
                    if (_CurrentFactIndex == value)
                        return;
                    if (CurrentFact != null)
                    {
                        // Because && short-circuits, the question box appears only when the
                        // working record has edits. Any answer other than Yes clears IsChanged, so
                        // the record is not written back as a whole.
                        CurrentFact.IsChanged = CurrentFact.IsChanged && AppHelper.GetQuestionSaveFactMessageBox() == MessageBoxResult.Yes;
                        // A record that the user chose to keep but that is invalid blocks the
                        // move. The error is shown and the return leaves both the index and the
                        // working record as they were.
                        if (CurrentFact.IsChanged && !CurrentFact.IsValid(null, null))
                        {
                            DXMessageBox.Show(CurrentFact.Error, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        // Accepted edits replace the list entry with the working record itself.
                        // Declined edits still pass their transport values on through
                        // UpdateCurrentFactTrFacts.
                        if (CurrentFact.IsChanged)
                            Model.Facts[CurrentFactIndex] = CurrentFact;
                        else
                            UpdateCurrentFactTrFacts();
                    }
                    // A new working record is built from the target entry; the list entry is
                    // replaced only on the write-back paths in this setter and in ok.
                    CurrentFact = new RptMSPFactModel(Model.Facts[value]);
                    _CurrentFactIndex = value;

                    // At index 0 Back is disabled, and at Count-1 Forward is disabled; with a
                    // single fact both are off.
                    IsEnabledLeftFact = _CurrentFactIndex != 0;
                    IsEnabledRightFact = _CurrentFactIndex != Model.Facts.Count - 1;

                    // The counter and the save state depend on the new index and working record,
                    // so their notifications are raised here after everything is updated.
                    RaisePropertyChanged("RecordCountText");
                    RaisePropertyChanged("IsEnabledLeftFact");
                    RaisePropertyChanged("IsEnabledRightFact");
                    RaisePropertyChanged("IsEnabledSaveFact");

                    // The subscription is made on the freshly built working record, so FactChanged
                    // follows edits on that record.
                    CurrentFact.PropertyChanged += FactChanged;
                    // Model.IsChanged is cleared after every completed move, including the first
                    // load from the constructor.
                    Model.IsChanged = false;
                    //Вызываем событие
                    RaisePropertyChanged("CurrentFactIndex");
                }
            }
        }

        #endregion

        /// <summary>обновить данные о транспортировке в текущей записи</summary>
        /// <remarks>если данные были изменены</remarks>
        private void UpdateCurrentFactTrFacts()
        {
            // Only the five transport fields TrBu, TrRh, TrSt, TrUse and TrTotal go from the
            // working record into the list entry; other fields of the entry stay as they were.
            // Each field is assigned only when the values differ.
            if (Model.Facts[CurrentFactIndex].TrBu != CurrentFact.TrBu)
                Model.Facts[CurrentFactIndex].TrBu = CurrentFact.TrBu;
            if (Model.Facts[CurrentFactIndex].TrRh != CurrentFact.TrRh)
                Model.Facts[CurrentFactIndex].TrRh = CurrentFact.TrRh;
            if (Model.Facts[CurrentFactIndex].TrSt != CurrentFact.TrSt)
                Model.Facts[CurrentFactIndex].TrSt = CurrentFact.TrSt;
            if (Model.Facts[CurrentFactIndex].TrUse != CurrentFact.TrUse)
                Model.Facts[CurrentFactIndex].TrUse = CurrentFact.TrUse;
            if (Model.Facts[CurrentFactIndex].TrTotal != CurrentFact.TrTotal)
                Model.Facts[CurrentFactIndex].TrTotal = CurrentFact.TrTotal;
        }

        #region LeftFact

        /// <summary>
        /// Команда Назад
        /// </summary>
        public ICommand LeftFact
        {
            get { return _LeftFact; }
            private set
            {
                if (_LeftFact != value)
                {
                    _LeftFact = value;
                    RaisePropertyChanged("LeftFact");
                }
            }
        }

        /// <summary>
        /// Команда выполнения LeftFact
        /// </summary>
        /// <param name="param">Параметр</param>
        private void leftFact(object param)
        {
            // The decrement goes through the CurrentFactIndex setter, so the save question,
            // validation and rebuild all run; from index 3 this loads entry 2, unless validation
            // stops the move.
            CurrentFactIndex--;
        }

        #endregion

        #region RightFact

        /// <summary>
        /// Команда Вперед
        /// </summary>
        public ICommand RightFact
        {
            get { return _RightFact; }
            private set
            {
                if (_RightFact != value)
                {
                    _RightFact = value;
                    RaisePropertyChanged("RightFact");
                }
            }
        }

        /// <summary>
        /// Команда выполнения RightFact
        /// </summary>
        /// <param name="param">Параметр</param>
        private void rightFact(object param)
        {
            // The increment uses the same setter path as leftFact; from index 3 this loads entry
            // 4.
            CurrentFactIndex++;
        }

        #endregion

        #region Ok

        /// <summary>
        /// Команда принятия
        /// </summary>
        public ICommand Ok
        {
            get { return _Ok; }
            private set
            {
                if (_Ok != value)
                {
                    _Ok = value;
                    RaisePropertyChanged("Ok");
                }
            }
        }

        /// <summary>
        /// Команда выполнения OkCommand
        /// </summary>
        /// <param name="param">Параметр</param>
        private void ok(object param)
        {
            // If the inherited SaveFact reports failure, the method returns early and the window
            // stays open.
            if (!SaveFact(null))
                return;
            // After a successful save, the working record replaces the list entry at the current
            // index.
            Model.Facts[CurrentFactIndex] = CurrentFact;


            // The command parameter is cast directly to Window, so the binding must pass the
            // dialog window itself.
            Window window = (Window)param;
            window.Close();
        }

        #endregion

        #region Cancel

        /// <summary>
        /// Команда отмены
        /// </summary>
        public ICommand Cancel
        {
            get { return _Cancel; }
            private set
            {
                if (_Cancel != value)
                {
                    _Cancel = value;
                    RaisePropertyChanged("Cancel");
                }
            }
        }

        /// <summary>
        /// Команда выполнения CancelCommand
        /// </summary>
        /// <param name="param">Параметр</param>
        private void cancel(object param)
        {
            // Cancel still pushes the transport fields into the list entry before closing, while
            // other edits on the working record are not written back.
            UpdateCurrentFactTrFacts();

            Window window = (Window)param;
            window.Close();
        }

        #endregion
    }
}
