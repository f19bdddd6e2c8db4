/*
 * Backs the waste placement object tab: Model holds the object with its Facts, OROAllocations,
 * OROCapacities and OrgWastePollutions lists, and one Current* property per grid tracks the
 * selected row. Save methods validate the selected row, stamp it with Model.Id where the row
 * carries one, and keep the Id the business layer returns. Delete commands call the business layer
 * first and drop the row from its list only if that call succeeds, showing a message otherwise.
 * The InvalidCurrent* handlers show a failing row's error in a message box. Save packs the three
 * checkbox lists into integer bit fields before persisting the object.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using PelveRel.Model.CObjectEdit;
using PelveRel.Model.Shared;
using PelveRel.Utils;
using FenbeZa.BusinessLayer.ApplicationFacade;
using DalsaZo;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;

namespace PelveRel.ViewModel.CObject
{
    /// <summary>
    /// ViewModel вкладки "Объект размещения отходов".
    /// </summary>
    public class ViewModelWasteObject : ViewModelBase, ISave
    {
        private WasteObjectModel _Model;
        /// <summary>
        /// Модель объекта размещения отходов.
        /// </summary>
        public WasteObjectModel Model
        {
            get { return _Model; }
            set
            {
                if (!ReferenceEquals(_Model, value))
                {
                    _Model = value;
                    RaisePropertyChanged("Model");
                }
            }
        }

        /// <summary>
        /// Является ли что-либо на этой вкладке измененным (флаг хранится в модели).
        /// </summary>
        public bool IsChanged
        {
            get { return Model.IsChanged; }
            // The setter keeps no state of its own: it raises a notification only when the given
            // value differs from Model.IsChanged.
            set
            {
                if (IsChanged != value)
                    RaisePropertyChanged("IsChanged");
            }
        }

        private ORegFactModel _CurrentFact;
        /// <summary>
        /// Текущий выбранный факт размещения.
        /// </summary>
        public ORegFactModel CurrentFact
        {
            get { return _CurrentFact; }
            set { if (!ReferenceEquals(_CurrentFact, value)) { _CurrentFact = value; RaisePropertyChanged("CurrentFact"); } }
        }

        private OROAllocationModel _CurrentOROAllocation;
        /// <summary>
        /// Текущая выбранная мощность.
        /// </summary>
        public OROAllocationModel CurrentOROAllocation
        {
            get { return _CurrentOROAllocation; }
            set { if (!ReferenceEquals(_CurrentOROAllocation, value)) { _CurrentOROAllocation = value; RaisePropertyChanged("CurrentOROAllocation"); } }
        }

        private OROCapacityModel _CurrentOROCapacity;
        /// <summary>
        /// Текущая выбранная вместимость.
        /// </summary>
        public OROCapacityModel CurrentOROCapacity
        {
            get { return _CurrentOROCapacity; }
            set { if (!ReferenceEquals(_CurrentOROCapacity, value)) { _CurrentOROCapacity = value; RaisePropertyChanged("CurrentOROCapacity"); } }
        }

        private OrgWastePollutantRowModel _CurrentOrgWastePollutant;
        /// <summary>
        /// Текущий выбранный отход объекта.
        /// </summary>
        public OrgWastePollutantRowModel CurrentOrgWastePollutant
        {
            get { return _CurrentOrgWastePollutant; }
            set { if (!ReferenceEquals(_CurrentOrgWastePollutant, value)) { _CurrentOrgWastePollutant = value; RaisePropertyChanged("CurrentOrgWastePollutant"); } }
        }

        public ViewModelWasteObject() : this(new WasteObjectModel())
        {
        }

        public ViewModelWasteObject(WasteObjectModel model)
        {
            // Each command reads its Current* property when it executes, so it acts on whichever
            // row is selected at that moment.
            Model = model;
            DeleteFact = new RelayCommand(deleteFact);
            DeleteOROAllocation = new RelayCommand(deleteOROAllocation);
            DeleteOROCapacity = new RelayCommand(deleteOROCapacity);
            DeleteOrgWastePollutant = new RelayCommand(deleteOrgWastePollutant);
        }

        /// <summary>
        /// Команда "удалить факт размещения".
        /// </summary>
        public ICommand DeleteFact { get; private set; }
        /// <summary>
        /// Команда "удалить мощность".
        /// </summary>
        public ICommand DeleteOROAllocation { get; private set; }
        /// <summary>
        /// Команда "удалить вместимость".
        /// </summary>
        public ICommand DeleteOROCapacity { get; private set; }
        /// <summary>
        /// Команда "удалить отход объекта".
        /// </summary>
        public ICommand DeleteOrgWastePollutant { get; private set; }

        /// <summary>
        /// Сохранить факт размещения: p1 - масса размещенного отхода.
        /// </summary>
        public void SaveFact(GridRowValidationEventArgs e)
        {
            if (CurrentFact == null) return;
            // Unlike the emission fact save, only p1 is sent; the returned Id replaces the row's
            // Id, so later saves pass that Id.
            if (CurrentFact.IsValid())
                CurrentFact.Id = TheBusinessLayer.WasteObjectLogic.CreateOrUpdateFact(CurrentFact.Id, Model.Id, CurrentFact.OrgPolId, CurrentFact.p1);
            else
            {
                e.IsValid = false;
                throw new Exception(CurrentFact.Error);
            }
        }

        private void deleteFact(object param)
        {
            try
            {
                // The list entry is removed only after DeleteFact returns; if it throws, the row
                // stays in Facts and the message shows the exception text.
                if (CurrentFact == null) return;
                TheBusinessLayer.WasteObjectLogic.DeleteFact(CurrentFact.Id);
                Model.Facts.Remove(CurrentFact);
            }
            catch (Exception ex)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("объект", ex.Message);
            }
        }

        /// <summary>
        /// Сохранить мощность.
        /// </summary>
        public void SaveCurrentOROAllocation(GridRowValidationEventArgs e)
        {
            if (CurrentOROAllocation == null) return;
            // Validation runs before the row is stamped, so a rejected row keeps its previous
            // WasteObjectId and nothing is written.
            if (!CurrentOROAllocation.IsValid())
            {
                e.IsValid = false;
                throw new Exception(CurrentOROAllocation.Error);
            }
            CurrentOROAllocation.WasteObjectId = Model.Id;
            // Sum.Value and Year.Value have no null check here; the call relies on IsValid having
            // rejected rows with either value empty, since .Value on an empty nullable throws
            // InvalidOperationException.
            CurrentOROAllocation.Id = TheBusinessLayer.WasteObjectLogic.CreateOrUpdateOROAllocation(CurrentOROAllocation.Id,
                CurrentOROAllocation.Sum.Value, CurrentOROAllocation.Year.Value, CurrentOROAllocation.UnitMeasureId, Model.Id);
        }

        public void InvalidCurrentOROAllocation(object sender, InvalidRowExceptionEventArgs e)
        {
            // The selected allocation is passed as the row being reported; with none selected,
            // InvalidRow does nothing.
            InvalidRow(sender, e, CurrentOROAllocation);
        }

        private void deleteOROAllocation(object param)
        {
            try
            {
                if (CurrentOROAllocation == null) return;
                TheBusinessLayer.WasteObjectLogic.DeleteOROAllocation(CurrentOROAllocation.Id);
                Model.OROAllocations.Data.Remove(CurrentOROAllocation);
            }
            catch (Exception ex)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("объект", ex.Message);
            }
        }

        /// <summary>
        /// Сохранить вместимость.
        /// </summary>
        public void SaveCurrentOROCapacity(GridRowValidationEventArgs e)
        {
            if (CurrentOROCapacity == null) return;
            // Same order as the allocation save: reject an invalid row, then stamp WasteObjectId
            // with Model.Id, then store the returned Id.
            if (!CurrentOROCapacity.IsValid())
            {
                e.IsValid = false;
                throw new Exception(CurrentOROCapacity.Error);
            }
            CurrentOROCapacity.WasteObjectId = Model.Id;
            // Capacity.Value and Year.Value likewise rely on IsValid having rejected empty values.
            CurrentOROCapacity.Id = TheBusinessLayer.WasteObjectLogic.CreateOrUpdateOROCapacity(CurrentOROCapacity.Id,
                CurrentOROCapacity.Capacity.Value, CurrentOROCapacity.Year.Value, CurrentOROCapacity.UnitMeasureId, Model.Id);
        }

        public void InvalidCurrentOROCapacity(object sender, InvalidRowExceptionEventArgs e)
        {
            InvalidRow(sender, e, CurrentOROCapacity);
        }

        private void deleteOROCapacity(object param)
        {
            try
            {
                if (CurrentOROCapacity == null) return;
                TheBusinessLayer.WasteObjectLogic.DeleteOROCapacity(CurrentOROCapacity.Id);
                Model.OROCapacities.Data.Remove(CurrentOROCapacity);
            }
            catch (Exception ex)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("объект", ex.Message);
            }
        }

        private void deleteOrgWastePollutant(object param)
        {
            try
            {
                if (CurrentOrgWastePollutant == null) return;
                // Unlike the other deletes, the row is identified by its OrgPolId together with
                // Model.Id, rather than by a row Id of its own.
                TheBusinessLayer.CObjectLogic.DeleteWasteOrgPollutant(CurrentOrgWastePollutant.OrgPolId, Model.Id);
                Model.OrgWastePollutions.Data.Remove(CurrentOrgWastePollutant);
            }
            catch (Exception ex)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("объект", ex.Message);
            }
        }

        /// <summary>
        /// Ошибка строки показывается сообщением; строка остается в режиме редактирования.
        /// </summary>
        private static void InvalidRow(object sender, InvalidRowExceptionEventArgs e, PelveRel.Model.ModelBase row)
        {
            // Returns without touching the event when there is no row or the row now passes
            // validation, so the grid's own handling applies.
            if (row == null || row.IsValid()) return;
            e.WindowCaption = "Ошибка";
            DXMessageBox.Show(row.Error, e.WindowCaption, MessageBoxButton.OK, MessageBoxImage.Error);
            // NoAction stops the grid from showing its own error display after the message box, so
            // the user sees the error once.
            e.ExceptionMode = ExceptionMode.NoAction;
        }

        /// <summary>
        /// Сохранить; отметки списков (система защиты, рекультивация, мониторинг) собираются в битовые поля.
        /// Возвращает Id объекта (null - новый объект не сохранен).
        /// </summary>
        public string Save()
        {
            if (Model.IsValid())
            {
                // Packing happens only for a valid model, right before CreateOrUpdate, so PrtSys,
                // RecType and MonitorKnd match the checkbox lists as they are at save time.
                Model.PrtSys = Pack(Model.ListPrtSysInfo);
                Model.RecType = Pack(Model.ListRecultInfo);
                Model.MonitorKnd = Pack(Model.ListMonitorInfo);
                TheBusinessLayer.WasteObjectLogic.CreateOrUpdate(Model);
                // IsChanged is cleared only after CreateOrUpdate returns; an invalid model returns
                // its Id unsaved, with the flag still set.
                Model.IsChanged = false;
            }
            return Model.Id;
        }

        /// <summary>
        /// Обратно AppHelper.GetBits: i-я отметка - i-й разряд.
        /// </summary>
        private static int Pack(List<EntypesWasteModel> list)
        {
            // An empty list packs to 0; only the lowest bit of each Value counts, so a Value of 3
            // acts as 1 and a Value of 2 acts as 0.
            int value = 0;
            for (int i = 0; i < list.Count; i++)
                value |= (list[i].Value & 1) << i;
            return value;
        }

        /// <summary>
        /// Перед переходом в таблицу несохраненный объект сохраняется: строки таблиц ссылаются на его Id.
        /// </summary>
        public void BeforeTableFocused()
        {
            // Nothing happens when the tab has no pending changes; SaveInView goes through the
            // registry tree's shared instance rather than calling Save directly.
            if (IsChanged) ReestrTree.ViewModelReestr.ReestrInstance.SaveInView();
        }
    }
}
