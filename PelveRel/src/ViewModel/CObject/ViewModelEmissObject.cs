/*
 * Backs the emission object tab: Model holds the object with its ListTechUse and Facts lists, and
 * CurrentTechUse and CurrentFact track the selected rows. Row save methods validate the selected
 * row, write it through the business layer under Model.Id and store the returned Id on the row.
 * Delete commands call the business layer first and drop the row from its list only if that call
 * succeeds. Save persists the whole object when it is valid, and BeforeTableFocused saves pending
 * changes through the registry tree before row editing.
 */
using System;
using System.Windows.Input;
using PelveRel.Model.CObjectEdit;
using PelveRel.Utils;
using FenbeZa.BusinessLayer.ApplicationFacade;
using DalsaZo;
using DevExpress.Xpf.Grid;

namespace PelveRel.ViewModel.CObject
{
    /// <summary>
    /// ViewModel вкладки "Участок/цех" (объект выбросов).
    /// </summary>
    public class ViewModelEmissObject : ViewModelBase, ISave
    {
        private EmissObjectModel _Model;
        /// <summary>
        /// Модель участка/цеха.
        /// </summary>
        public EmissObjectModel Model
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
            // The setter stores nothing, since the flag lives in Model; it only raises a
            // notification, and only when the given value differs from Model.IsChanged.
            set
            {
                if (IsChanged != value)
                    RaisePropertyChanged("IsChanged");
            }
        }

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

        private ORegFactModel _CurrentFact;
        /// <summary>
        /// Текущий выбранный факт выбросов.
        /// </summary>
        public ORegFactModel CurrentFact
        {
            get { return _CurrentFact; }
            set
            {
                if (!ReferenceEquals(_CurrentFact, value))
                {
                    _CurrentFact = value;
                    RaisePropertyChanged("CurrentFact");
                }
            }
        }

        /// <summary>
        /// Starts with a fresh EmissObjectModel, so Model is not null after either constructor
        /// unless null is passed in.
        /// </summary>
        public ViewModelEmissObject() : this(new EmissObjectModel())
        {
        }

        public ViewModelEmissObject(EmissObjectModel model)
        {
            Model = model;
            DeleteTechUse = new RelayCommand(deleteTechUse);
            DeleteFact = new RelayCommand(deleteFact);
        }

        /// <summary>
        /// Команда "удалить ТОУ".
        /// </summary>
        public ICommand DeleteTechUse { get; private set; }

        /// <summary>
        /// Команда "удалить факт выбросов".
        /// </summary>
        public ICommand DeleteFact { get; private set; }

        /// <summary>
        /// Сохранить ТОУ.
        /// </summary>
        public void SaveTechUse(GridRowValidationEventArgs e)
        {
            if (CurrentTechUse == null) return;
            // The returned Id replaces the row's Id, so later saves of the same row pass that Id
            // to CreateOrUpdateTechUse.
            if (CurrentTechUse.IsValid())
                CurrentTechUse.Id = TheBusinessLayer.CObjectLogic.CreateOrUpdateTechUse
                    (Model.Id, CurrentTechUse.Id, CurrentTechUse.Name, CurrentTechUse.Date, CurrentTechUse.BestTech);
            else
            {
                // An invalid row is rejected on the grid event, and the row's Error text becomes
                // the exception message; nothing reaches the business layer.
                e.IsValid = false;
                throw new Exception(CurrentTechUse.Error);
            }
        }

        private void deleteTechUse(object param)
        {
            try
            {
                // The business-layer delete runs before the list removal, so if it throws, the row
                // stays in ListTechUse and the message shows the exception text.
                if (CurrentTechUse == null) return;
                TheBusinessLayer.CObjectLogic.DeleteTechUse(CurrentTechUse.Id);
                Model.ListTechUse.Remove(CurrentTechUse);
            }
            catch (Exception ex)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("объект", ex.Message);
            }
        }

        /// <summary>
        /// Сохранить факт выбросов: p1 - масса выброса, p2 - мощность выброса.
        /// </summary>
        public void SaveFact(GridRowValidationEventArgs e)
        {
            if (CurrentFact == null) return;
            // The argument order differs from the TechUse save: the fact's own Id comes first,
            // then Model.Id, the row's OrgPolId and the two values p1 and p2.
            if (CurrentFact.IsValid())
                CurrentFact.Id = TheBusinessLayer.EmissObjectLogic.CreateOrUpdateFact(CurrentFact.Id, Model.Id, CurrentFact.OrgPolId, CurrentFact.p1, CurrentFact.p2);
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
                if (CurrentFact == null) return;
                TheBusinessLayer.EmissObjectLogic.DeleteFact(CurrentFact.Id);
                Model.Facts.Remove(CurrentFact);
            }
            catch (Exception ex)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("объект", ex.Message);
            }
        }

        /// <summary>
        /// Сохранить; возвращает Id объекта (null - новый объект не сохранен).
        /// </summary>
        public string Save()
        {
            // An invalid model skips both the save and the flag reset, and Model.Id is still
            // returned.
            if (Model.IsValid())
            {
                TheBusinessLayer.EmissObjectLogic.CreateOrUpdate(Model);
                Model.IsChanged = false;
            }
            return Model.Id;
        }

        /// <summary>
        /// Перед переходом в таблицу несохраненный объект сохраняется: строки таблиц ссылаются на его Id.
        /// </summary>
        public void BeforeTableFocused()
        {
            // Nothing happens when the tab has no pending changes.
            if (IsChanged) ReestrTree.ViewModelReestr.ReestrInstance.SaveInView();
        }
    }
}
