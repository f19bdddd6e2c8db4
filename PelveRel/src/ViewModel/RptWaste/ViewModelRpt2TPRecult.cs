/*
 * Backs the 2-TP reclamation report screen. It keeps the report model, saves the report, and
 * writes disturbed-land rows one at a time, either when the grid validates a row or when the user
 * moves off a changed one. The CurrentFact setter and SaveFact work together so that a changed,
 * error-free row is stored before the selection moves. Deleting goes to the database first and
 * only then removes the row from the model.
 */
using System;
using System.Windows;
using System.Windows.Input;
using DalsaZo;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using FenbeZa.BusinessLayer.ApplicationFacade;
using PelveRel.Model.RptWaste;
using PelveRel.Utils;

namespace PelveRel.ViewModel.RptWaste
{
    /// <summary>
    /// Модель представления отчета 2-ТП (рекультивация): плодородный слой почвы и нарушенные земли.
    /// </summary>
    public class ViewModelRpt2TPRecult : ViewModelRptBase<Rpt2TPRecultModel>
    {
        private Rpt2TPRecultModel _Model;
        private Rpt2TPRecultFactModel _CurrentFact;

        public ViewModelRpt2TPRecult() : this(new Rpt2TPRecultModel())
        {
        }

        public ViewModelRpt2TPRecult(Rpt2TPRecultModel model) : base(model)
        {
            // The base constructor has already set Model through this override, so this assignment
            // finds the same object and raises nothing.
            this.Model = model;
            DeleteFact = new RelayCommand(deleteFact, canDeleteFact);
        }

        public override Rpt2TPRecultModel Model
        {
            get { return _Model; }
            set
            {
                if (_Model != value)
                {
                    _Model = value;
                    RaisePropertyChanged("Model");
                }
            }
        }

        /// <summary>
        /// Открытие закрытого отчета перечитывает его, чтобы показать текущие реквизиты.
        /// </summary>
        public new bool RptClose
        {
            get { return base.RptClose; }
            set
            {
                if (value == base.RptClose) return;
                base.RptClose = value;
                // Only the change to open reloads the report from the database by its Id, which
                // replaces the model object.
                if (!base.RptClose) Model = Rpt2TPRecultModel.GetData(Model.Id);
                RaisePropertyChanged("RptClose");
            }
        }

        /// <summary>
        /// Текущая строка нарушенных земель; измененная строка без ошибок сохраняется при уходе с нее.
        /// </summary>
        public Rpt2TPRecultFactModel CurrentFact
        {
            get { return _CurrentFact; }
            set
            {
                if (_CurrentFact != value)
                {
                    // A row with validation errors is not saved on leaving; it keeps its changed
                    // flag.
                    if (_CurrentFact != null && _CurrentFact.IsChanged && string.IsNullOrEmpty(_CurrentFact.Error))
                        SaveFact(null);
                    _CurrentFact = value;
                    RaisePropertyChanged("CurrentFact");
                }
            }
        }

        public ICommand DeleteFact { get; private set; }

        public string Save()
        {
            // Fill errors are not shown here (showError is false), but a duplicate report still
            // shows its message. If either check fails nothing is written and the current Id,
            // possibly empty, is returned.
            if (CanSave() && IsValid(false, true))
            {
                TheBusinessLayer.Rpt2TPRecultLogic.CreateOrUpdate(Model);
                Model.IsChanged = false;
            }
            return Model.Id;
        }

        public void SaveFact(GridRowValidationEventArgs e)
        {
            // When this is called from grid validation before any row is current, the validated
            // row becomes the current one.
            if (CurrentFact == null && e != null && e.Row != null)
                _CurrentFact = (Rpt2TPRecultFactModel)e.Row;
            _CurrentFact.Rpt2TPRecultId = Model.Id;
            // The changed flag is cleared before the check, so a row that fails is not saved again
            // by the CurrentFact setter when the user leaves it.
            _CurrentFact.IsChanged = false;
            if (_CurrentFact.IsValid())
                TheBusinessLayer.Rpt2TPRecultFactLogic.CreateOrUpdate(_CurrentFact);
            else
            {
                // When called without grid arguments, as the CurrentFact setter does, only the
                // message is shown.
                if (e != null)
                    e.IsValid = false;
                DXMessageBox.Show(_CurrentFact.Error, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private bool canDeleteFact(object param)
        {
            // Only rows already stored (non-empty Id) in an open report can be deleted.
            return !IsReadOnly && CurrentFact != null && !string.IsNullOrEmpty(CurrentFact.Id);
        }

        private void deleteFact(object param)
        {
            try
            {
                TheBusinessLayer.Rpt2TPRecultFactLogic.Delete(CurrentFact.Id);
                // Cleared so that the CurrentFact setter, which saves a changed row when the
                // selection leaves it, does not write the deleted row back.
                CurrentFact.IsChanged = false;
                Model.Facts.Remove(CurrentFact);
            }
            catch (Exception ex)
            {
                // On failure the row stays in the list and the message carries the error text.
                AppHelper.GetInvalidDeleteWithNoteMessageBox("показатель", ex.Message);
            }
        }
    }
}
