/*
 * Binds the goods and packaging report to its grid view. Model holds the report with its Goods and
 * Packs fact collections, and CurrentFact tracks the selected row. Moving to another row
 * auto-saves the row being left through SaveFact, which is also the grid's row-validation handler.
 * For 2018+ reports, selecting a stored row builds its lookup filters. Save persists the whole
 * report, and reopening a closed report reloads it from storage.
 */
using PelveRel.Model.RptWaste;
using PelveRel.Utils;
using FenbeZa.BusinessLayer.ApplicationFacade;
using DalsaZo;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using System;
using System.Collections.Generic;

namespace PelveRel.ViewModel.RptWaste
{
    /// <summary>
    /// View model for the goods and packaging report, with fact add, validation, save and delete.
    /// </summary>
    public class ViewModelRptGoods : ViewModelRptBase<RptGoodsModel>
    {
        #region DataProps

        private RptGoodsModel _model;

        public override RptGoodsModel Model
        {
            get
            {
                return _model;
            }
            set
            {
                if (_model != value)
                {
                    _model = value;
                    RaisePropertyChanged("Model");
                }
            }
        }

        #endregion

        /// <summary>
        /// The parameterless constructor starts from an empty report model.
        /// </summary>
        public ViewModelRptGoods() : this(new RptGoodsModel()) { }

        public ViewModelRptGoods(RptGoodsModel model) : base(model)
        {
            // The override keeps its own backing field, so the model is stored here as well as
            // being passed to the base constructor.
            this.Model = model;

            // Delete availability is exposed separately through canDeleteFact for binding.
            InitFact = new RelayCommand(initFact);
            DeleteFact = new RelayCommand(deleteFact);
        }

        /// <summary>
        /// Переэнакмент для бинда замещения отображаемых данных.
        /// </summary>
        public bool Is2018
        {
            get
            {
                // The cutoff is a strict comparison: DocYear 2017 gives false and 2018 gives true.
                // The CurrentFact setter uses the same cutoff for building filters.
                return Model.DocYear > 2017;
            }
        }

        public bool RptClose
        {
            get
            {
                return base.RptClose;
            }
            set
            {
                if (this.RptClose != value)
                {
                    if (value == base.RptClose) return;
                    base.RptClose = value;
                    // Reopening reloads the model from storage, discarding unsaved in-memory
                    // edits.
                    if (!value) Model = RptGoodsModel.GetData(Model.Id);
                    RaisePropertyChanged("RptClose");
                }
            }
        }

        #region Facts

        [Cancel]
        private RptGoodsFactModel _CurrentFact { get; set; }
        public RptGoodsFactModel CurrentFact
        {
            get
            {
                return _CurrentFact;
            }
            set
            {
                if (CurrentFact != value)
                {
                    // Auto-saves the fact being left when it has unsaved changes and no error
                    // text.
                    if (_CurrentFact != null && _CurrentFact.IsChanged && string.IsNullOrEmpty(CurrentFact.Error)) this.SaveFact(null);

                    // The new value is assigned only after the auto-save, so SaveFact(null) still
                    // works on the fact being left and does not pick up the new one.
                    _CurrentFact = value;
                    RaisePropertyChanged("canDeleteFact");

                    // Filters are built only for stored facts (non-null Id) in 2018+ reports, and
                    // each filter only while it is still null, so reselecting a row does not
                    // rebuild them.
                    if (Model.DocYear > 2017 && _CurrentFact != null && _CurrentFact.Id != null)
                    {
                        if (_CurrentFact.PackMaterialFilter == null) _CurrentFact.FilterPackMaterial();
                        if (_CurrentFact.OkpdFilter == null) _CurrentFact.FilterOkpdTnvd();
                        if (_CurrentFact.GroupFilter == null) _CurrentFact.FilterGroup();
                    }

                    RaisePropertyChanged("CurrentFact");
                }
            }
        }

        #endregion

        public string Save()
        {
            if (this.CanSave() && this.IsValid())
            {
                TheBusinessLayer.RptGoodsLogic.CreateOrUpdate(Model);

                // Re-evaluates Is2018 after saving, since the save may set or change DocYear.
                RaisePropertyChanged("Is2018");

                // The changed flag is cleared only when both checks passed and the save ran;
                // otherwise the report stays marked as changed.
                Model.IsChanged = false;
            }

            return Model.Id;
        }

        #region InitFact

        public System.Windows.Input.ICommand InitFact { get; private set; }

        private void initFact(object param)
        {
            CurrentFact.Rpt = Model;
            CurrentFact.RptId = Model.Id;
            // ProductType 0 puts the row in Goods and any other value in Packs, as deleteFact
            // relies on. A non-numeric or out-of-range parameter makes byte.Parse throw. A fact
            // must already be selected.
            CurrentFact.ProductType = byte.Parse(param.ToString());
        }

        #endregion

        #region SaveFact

        public void SaveFact(GridRowValidationEventArgs e)
        {
            // Writes the backing field directly, so the setter's auto-save and filter building do
            // not run for the validated row.
            if (_CurrentFact == null && e != null && e.Row != null) _CurrentFact = (RptGoodsFactModel)e.Row;

            /// При проверке строка отчета перешла в статус 'IsChanged', игнорируем.
            _CurrentFact.IsChanged = false;

            // Unlike the other report screens, an invalid row shows a message box instead of
            // throwing.
            if (CurrentFact.IsValid()) TheBusinessLayer.RptGoodsFactLogic.CreateOrUpdate(_CurrentFact);
            else
            {
                // The grid row is marked invalid so the grid does not accept the edit.
                if (e != null) e.IsValid = false;

                DXMessageBox.Show(CurrentFact.Error, "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        #endregion

        #region DeleteFact

        public bool canDeleteFact
        {
            // Deletion needs a writable report, a selected row and a stored id, so a new row with
            // an empty Id cannot be deleted.
            get { return !IsReadOnly && _CurrentFact != null && !String.IsNullOrEmpty(_CurrentFact.Id); }
        }

        public System.Windows.Input.ICommand DeleteFact { get; private set; }

        private void deleteFact(object param)
        {
            try
            {
                // The storage delete runs first. If it throws, the local removal is skipped and
                // the row stays in its collection.
                TheBusinessLayer.RptGoodsFactLogic.Delete(_CurrentFact.Id);

                if (_CurrentFact.ProductType == 0) Model.Goods.Remove(_CurrentFact);
                else Model.Packs.Remove(_CurrentFact);
            }
            catch (Exception exc)
            {
                // A failed delete is only shown to the user and is not rethrown.
                AppHelper.GetInvalidDeleteWithNoteMessageBox("показатель", exc.Message);
            }
        }

        #endregion
    }
}
