/*
 * Backs the MSP waste report screen, which has grids for wastes, receiving organisations and
 * transfers of the current waste. Each row is written on its own when the grid validates it, while
 * the report itself is saved through Save. A changed, valid waste row is also saved when the
 * selection leaves it. Transfers belong to the current waste, so saving or deleting one reloads
 * that waste's transfer data. A waste can also be edited in a separate modal form that moves
 * through the report's wastes.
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
using PelveRel.View;

namespace PelveRel.ViewModel.RptWaste
{
    /// <summary>
    /// Модель представления отчета МСП по отходам: отходы, организации-получатели и перемещения отходов.
    /// </summary>
    public class ViewModelRptMSP : ViewModelRptBase<RptMSPModel>
    {
        private RptMSPModel _Model;
        private RptMSPFactModel _CurrentFact;

        public ViewModelRptMSP() : this(new RptMSPModel())
        {
        }

        public ViewModelRptMSP(RptMSPModel model) : base(model)
        {
            // The base constructor has already set Model through this override, so this assignment
            // raises nothing.
            this.Model = model;
            AutoCreateFacts = new RelayCommand(autoCreateFacts);
            DeleteFact = new RelayCommand(deleteFact, canDeleteFact);
            EditFact = new RelayCommand(editFact);
            // For both organisations and transfers, only stored rows (non-empty Id) of an open
            // report can be deleted.
            DeleteTrOrg = new RelayCommand(deleteTrOrg, p => !IsReadOnly && CurrentTrOrg != null && !string.IsNullOrEmpty(CurrentTrOrg.Id));
            DeleteTrFact = new RelayCommand(deleteTrFact, p => !IsReadOnly && CurrentTrFact != null && !string.IsNullOrEmpty(CurrentTrFact.Id));
        }

        public override RptMSPModel Model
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
        /// Закрытие переносит данные отчета в отходы организации; открытие перечитывает отчет.
        /// </summary>
        public new bool RptClose
        {
            get { return base.RptClose; }
            set
            {
                if (value == base.RptClose) return;
                base.RptClose = value;
                // The base setter can leave the flag unchanged, for example when the report could
                // not be saved and has no Id. In that case neither follow-up step runs.
                if (base.RptClose != value) return;
                // Closing calls UpdateOrgPol after the closed state is stored; opening replaces
                // the model with a fresh copy from the database.
                if (value)
                    TheBusinessLayer.RptMSPLogic.UpdateOrgPol(Model.Id);
                else
                    Model = RptMSPModel.GetData(Model.Id);
                RaisePropertyChanged("RptClose");
            }
        }

        /// <summary>
        /// Текущий отход; измененный отход без ошибок сохраняется при уходе с него.
        /// </summary>
        public RptMSPFactModel CurrentFact
        {
            get { return _CurrentFact; }
            set
            {
                if (_CurrentFact != value)
                {
                    // The boolean result of SaveFact is ignored here. A row with errors keeps its
                    // flag and is not saved on leaving.
                    if (_CurrentFact != null && _CurrentFact.IsChanged && string.IsNullOrEmpty(_CurrentFact.Error))
                        SaveFact(null);
                    _CurrentFact = value;
                    RaisePropertyChanged("CurrentFact");
                }
            }
        }

        public ICommand AutoCreateFacts { get; private set; }
        public ICommand DeleteFact { get; private set; }
        public ICommand EditFact { get; private set; }

        /// <summary>Текущая принимающая организация и текущая передача (строки таблиц страницы)</summary>
        public RptMSPTrOrgModel CurrentTrOrg { get; set; }
        public RptMSPTrFactModel CurrentTrFact { get; set; }
        public ICommand DeleteTrOrg { get; private set; }
        public ICommand DeleteTrFact { get; private set; }

        public string Save()
        {
            if (CanSave() && IsValid(false, true))
            {
                TheBusinessLayer.RptMSPLogic.CreateOrUpdate(Model);
                Model.IsChanged = false;
            }
            return Model.Id;
        }

        /// <summary>
        /// Сохранить отход (из проверки строки таблицы или из формы отхода); итоги рассчитываются перед сохранением.
        /// </summary>
        public bool SaveFact(GridRowValidationEventArgs e)
        {
            // From grid validation with no current waste yet, the validated row is taken as the
            // current one.
            if (CurrentFact == null && e != null && e.Row != null)
                _CurrentFact = (RptMSPFactModel)e.Row;
            _CurrentFact.RptMSPWasteId = Model.Id;
            // Totals are computed before validation, so both the check and the stored row see the
            // computed values.
            _CurrentFact.CalcBeforeSave();
            // Cleared before the check, so a row that fails is not saved again by the CurrentFact
            // setter.
            _CurrentFact.IsChanged = false;
            if (_CurrentFact.IsValid())
            {
                TheBusinessLayer.RptMSPFactLogic.CreateOrUpdate(_CurrentFact);
                return true;
            }
            // Without grid arguments, as from the setter or the waste form, only the message is
            // shown and false is returned.
            if (e != null)
                e.IsValid = false;
            DXMessageBox.Show(_CurrentFact.Error, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            return false;
        }

        /// <summary>
        /// Сохранить перемещение текущего отхода и пересчитать итоги передачи отхода.
        /// </summary>
        public void SaveTrFact(GridRowValidationEventArgs e)
        {
            // Grid arguments are required here; the validated row is cast to a transfer model.
            var trFact = (RptMSPTrFactModel)e.Row;
            // A new transfer gets the current waste's Id as its parent.
            if (trFact.RptMspWasteFactId == null)
                trFact.RptMspWasteFactId = CurrentFact.Id;
            trFact.CalcBeforeSave();
            if (!trFact.IsValid())
            {
                e.IsValid = false;
                // After the row is marked invalid, the error text is thrown as an exception, so
                // nothing is written.
                throw new Exception(trFact.Error);
            }
            TheBusinessLayer.RptMSPTrFactLogic.CreateOrUpdate(trFact);
            trFact.IsChanged = false;
            // Reloads the current waste's transfer data so its totals reflect the saved row.
            CurrentFact.GetTrFactsData();
        }

        /// <summary>
        /// Сохранить организацию-получателя отходов.
        /// </summary>
        public void SaveTrOrg(GridRowValidationEventArgs e)
        {
            var trOrg = (IRptMSPTrOrgData)e.Row;
            // The row is tied to this report before it is written.
            trOrg.RptMSPWasteId = Model.Id;
            try
            {
                TheBusinessLayer.RptMSPTrOrgLogic.CreateOrUpdate(trOrg);
            }
            catch (Exception ex)
            {
                // A business-layer failure marks the row invalid and is thrown again with its
                // message.
                e.IsValid = false;
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Открывает форму сохраненного отхода; форма переходит по всем отходам отчета.
        /// </summary>
        public void editFact(object param)
        {
            // A missing or unsaved waste opens nothing.
            if (CurrentFact == null || string.IsNullOrEmpty(CurrentFact.Id))
                return;
            // The form gets the whole report and the index of the current waste in Model.Facts;
            // editing is allowed only while the report is open.
            var frm = new frmRptMSPFact(new ViewModelRptMSPFact(Model, Model.Facts.IndexOf(CurrentFact), !IsReadOnly))
            {
                Owner = Application.Current.MainWindow
            };
            // Modal: the method returns only after the form closes.
            frm.ShowDialog();
        }

        /// <summary>
        /// Заполнить отходы по расчетам платы за год отчета.
        /// </summary>
        private void autoCreateFacts(object param)
        {
            // A report with pending changes is saved first. If Save could not store it, the flag
            // stays set and nothing is generated.
            if (IsChanged)
            {
                Save();
                if (Model.IsChanged)
                    return;
            }
            // On success the list is reloaded from the database and the report is marked
            // unchanged; when the call returns false, nothing changes.
            if (TheBusinessLayer.RptMSPLogic.AutoCreateFacts(Model.Id))
            {
                Model.RefreshFacts();
                Model.IsChanged = false;
            }
        }

        private void deleteTrOrg(object param)
        {
            try
            {
                // The database row is deleted first; the row leaves the list only if that
                // succeeds.
                TheBusinessLayer.RptMSPTrOrgLogic.Delete(CurrentTrOrg.Id);
                Model.TrOrgs.Remove(CurrentTrOrg);
            }
            catch (Exception ex)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("организацию", ex.Message);
            }
        }

        /// <summary>
        /// Удаляет передачу и пересчитывает итоги передачи текущего отхода.
        /// </summary>
        private void deleteTrFact(object param)
        {
            try
            {
                // Nothing is removed from a list here; instead, reloading the current waste's
                // transfer data brings it in line with the database.
                TheBusinessLayer.RptMSPTrFactLogic.Delete(CurrentTrFact.Id);
                CurrentFact.GetTrFactsData();
            }
            catch (Exception ex)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("передачу", ex.Message);
            }
        }

        private bool canDeleteFact(object param)
        {
            // Only stored wastes of an open report can be deleted.
            return !IsReadOnly && CurrentFact != null && !string.IsNullOrEmpty(CurrentFact.Id);
        }

        private void deleteFact(object param)
        {
            try
            {
                TheBusinessLayer.RptMSPFactLogic.Delete(CurrentFact.Id);
                // Cleared so that, if the selection moves, the CurrentFact setter does not save
                // the deleted row again.
                CurrentFact.IsChanged = false;
                Model.Facts.Remove(CurrentFact);
            }
            catch (Exception ex)
            {
                // On failure the waste stays in the list and the message includes the error text.
                AppHelper.GetInvalidDeleteWithNoteMessageBox("отход", ex.Message);
            }
        }
    }
}
