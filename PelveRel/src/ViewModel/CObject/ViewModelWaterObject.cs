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
    /// ViewModel вкладки "Выпуск".
    /// </summary>
    public class ViewModelWaterObject : ViewModelBase, ISave
    {
        private WaterObjectModel _Model;
        /// <summary>
        /// Модель выпуска.
        /// </summary>
        public WaterObjectModel Model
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
            set
            {
                if (IsChanged != value)
                    RaisePropertyChanged("IsChanged");
            }
        }

        private ORegFactModel _CurrentFact;
        /// <summary>
        /// Текущий выбранный факт качества воды.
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

        public ViewModelWaterObject() : this(new WaterObjectModel())
        {
        }

        public ViewModelWaterObject(WaterObjectModel model)
        {
            Model = model;
            DeleteFact = new RelayCommand(deleteFact);
        }

        /// <summary>
        /// Команда "удалить факт качества воды".
        /// </summary>
        public ICommand DeleteFact { get; private set; }

        /// <summary>
        /// Сохранить факт качества воды: p1 - концентрация в водном объекте.
        /// </summary>
        public void SaveFact(GridRowValidationEventArgs e)
        {
            if (CurrentFact == null) return;
            if (CurrentFact.IsValid())
                CurrentFact.Id = TheBusinessLayer.WaterObjectLogic.CreateOrUpdateFact(CurrentFact.Id, Model.Id, CurrentFact.OrgPolId, CurrentFact.p1);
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
                TheBusinessLayer.WaterObjectLogic.DeleteFact(CurrentFact.Id);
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
            if (Model.IsValid())
            {
                TheBusinessLayer.WaterObjectLogic.CreateOrUpdate(Model);
                Model.IsChanged = false;
            }
            return Model.Id;
        }

        /// <summary>
        /// Перед переходом в таблицу несохраненный объект сохраняется: строки таблиц ссылаются на его Id.
        /// </summary>
        public void BeforeTableFocused()
        {
            if (IsChanged) ReestrTree.ViewModelReestr.ReestrInstance.SaveInView();
        }
    }
}
