using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using DalsaZo;
using DevExpress.Xpf.Core;
using FenbeZa.BusinessLayer.ApplicationFacade;
using PelveRel.Model.RptWaste;
using PelveRel.Utils;

namespace PelveRel.ViewModel.RptWaste
{
    /// <summary>
    /// Модель представления формы показателя отчета 2-ТП (отходы): правка копии показателя с переходом по всем показателям отчета.
    /// </summary>
    public class ViewModelRpt2TPFact : ViewModelBase
    {
        private readonly ObservableCollection<Rpt2TPFactModel> _Facts;
        private int _CurrentFactIndex = -1;
        private Rpt2TPFactModel _CurrentFact;

        /// <param name="facts">Показатели отчета</param>
        /// <param name="index">Индекс открываемого показателя</param>
        /// <param name="is2017">Форма отчета с 2017 года</param>
        /// <param name="isEnabled">Показатель можно править</param>
        public ViewModelRpt2TPFact(ObservableCollection<Rpt2TPFactModel> facts, int index, bool is2017, bool isEnabled)
        {
            _Facts = facts;
            Is2017 = is2017;
            IsEnabled = isEnabled;
            CurrentFactIndex = index;
            LeftFact = new RelayCommand(p => CurrentFactIndex--, p => CurrentFactIndex > 0);
            RightFact = new RelayCommand(p => CurrentFactIndex++, p => CurrentFactIndex < _Facts.Count - 1);
            Ok = new RelayCommand(ok);
            Cancel = new RelayCommand(p => ((Window)p).Close());
        }

        public bool Is2017 { get; private set; }
        public bool IsEnabled { get; private set; }

        /// <summary>Копия текущего показателя</summary>
        public Rpt2TPFactModel CurrentFact
        {
            get { return _CurrentFact; }
            private set
            {
                _CurrentFact = value;
                RaisePropertyChanged("CurrentFact");
            }
        }

        /// <summary>Счетчик записей, например "3 из 10"</summary>
        public string RecordCountText
        {
            get { return (CurrentFactIndex + 1) + " из " + _Facts.Count; }
        }

        /// <summary>
        /// Индекс текущего показателя. При переходе измененная копия после подтверждения проверяется и сохраняется;
        /// неверная копия отменяет переход.
        /// </summary>
        public int CurrentFactIndex
        {
            get { return _CurrentFactIndex; }
            set
            {
                if (_CurrentFactIndex == value) return;
                if (CurrentFact != null && CurrentFact.IsChanged && AppHelper.GetQuestionSaveFactMessageBox() == MessageBoxResult.Yes && !SaveFact())
                    return;
                _CurrentFactIndex = value;
                CurrentFact = new Rpt2TPFactModel(_Facts[value]);
                RaisePropertyChanged("CurrentFactIndex");
                RaisePropertyChanged("RecordCountText");
            }
        }

        public ICommand LeftFact { get; private set; }
        public ICommand RightFact { get; private set; }
        public ICommand Ok { get; private set; }
        public ICommand Cancel { get; private set; }

        /// <summary>
        /// Сохраняет копию и ставит ее в список показателей отчета вместо исходного показателя.
        /// </summary>
        private bool SaveFact()
        {
            if (!CurrentFact.IsValid())
            {
                DXMessageBox.Show(CurrentFact.Error, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            TheBusinessLayer.Rpt2TPFactLogic.CreateOrUpdate(CurrentFact);
            CurrentFact.IsChanged = false;
            _Facts[CurrentFactIndex] = CurrentFact;
            return true;
        }

        /// <summary>Параметр команды - окно формы</summary>
        private void ok(object param)
        {
            if (IsEnabled && CurrentFact.IsChanged && !SaveFact())
                return;
            ((Window)param).Close();
        }
    }
}
