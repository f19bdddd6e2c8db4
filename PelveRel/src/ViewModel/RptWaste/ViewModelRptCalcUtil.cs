/*
 * Shows a RptCalcUtilModel report and its fact rows in a DevExpress grid view and saves each
 * change through TheBusinessLayer. When the selected fact changes, the previous row is saved first
 * if it was edited and has no error. Switching tabs clears the selection, and reopening a closed
 * report reloads it. A new grid row gets its report link and product type from InitFact, and is
 * then written row by row in SaveFact. DeleteFact and AutoCreateFacts change server data first and
 * then update the local collections.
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
    public class ViewModelRptCalcUtil : ViewModelRptBase<RptCalcUtilModel>
    {
        #region DataProps

        private RptCalcUtilModel _model;

        public override RptCalcUtilModel Model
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

        public ViewModelRptCalcUtil() : this(new RptCalcUtilModel()) { }

        public ViewModelRptCalcUtil(RptCalcUtilModel model) : base(model)
        {
            // The overridden Model reads only _model, so the model is stored here as well as being
            // handed to the base constructor.
            this.Model = model;

            InitFact = new RelayCommand(initFact);
            DeleteFact = new RelayCommand(deleteFact);
            AutoCreateFacts = new RelayCommand(autoCreateFacts);
        }

        /// <summary>
        /// Переэнакмент для бинда замещения отображаемых данных.
        /// </summary>
        public bool Is2018
        {
            get
            {
                // For example, DocYear 2018 gives true and 2017 gives false.
                return Model.DocYear > 2017;
            }
        }

        /// <summary>
        /// This property has no override keyword, so it hides the base one. Clearing CurrentFact
        /// here also saves a pending edit on the old tab's row, through the CurrentFact setter.
        /// </summary>
        public byte TabIndex
        {
            get
            {
                return base.TabIndex;
            }
            set
            {
                if (base.TabIndex != value)
                {
                    base.TabIndex = value;
                    CurrentFact = null;
                    RaisePropertyChanged("TabIndex");
                }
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
                    // Reopening (value false) reloads the report by Id and replaces Model, which
                    // raises its own change notification.
                    if (!value) Model = RptCalcUtilModel.GetData(Model.Id);
                    RaisePropertyChanged("RptClose");
                }
            }
        }

        #region Facts

        [Cancel]
        private RptCalcUtilFactModel _CurrentFact { get; set; }
        public RptCalcUtilFactModel CurrentFact
        {
            get
            {
                return _CurrentFact;
            }
            set
            {
                if (CurrentFact != value)
                {
                    // The save has to run before _CurrentFact is replaced, because SaveFact(null)
                    // works on CurrentFact, which at this point is still the row being left.
                    if (_CurrentFact != null && _CurrentFact.IsChanged && string.IsNullOrEmpty(CurrentFact.Error)) this.SaveFact(null);

                    _CurrentFact = value;
                    // canDeleteFact depends on the selection, so its binding is refreshed on every
                    // change.
                    RaisePropertyChanged("canDeleteFact");

                    // Only for reports after 2017 and rows that already have an Id: the three
                    // lookup filters are built once, and any filter already present is kept.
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

        /// <summary>
        /// The report is written only when both CanSave and IsValid pass. Model.Id is returned
        /// either way, as it stands after the optional save.
        /// </summary>
        public string Save()
        {
            if (this.CanSave() && this.IsValid())
            {
                TheBusinessLayer.RptCalcUtilLogic.CreateOrUpdate(Model);

                Model.IsChanged = false;
            }

            return Model.Id;
        }

        #region InitFact

        public System.Windows.Input.ICommand InitFact { get; private set; }

        /// <summary>
        /// CurrentFact must already hold the new grid row, and param must parse as a byte. For
        /// example, "1" gives ProductType 1. Rows with type 0 belong to Model.Goods and all others
        /// to Model.Packs, as deleteFact shows.
        /// </summary>
        private void initFact(object param)
        {
            CurrentFact.Rpt = Model;
            CurrentFact.RptId = Model.Id;
            CurrentFact.ProductType = byte.Parse(param.ToString());
        }

        #endregion

        #region SaveFact

        /// <summary>
        /// This is called with null from the CurrentFact setter, or with the grid's row-validation
        /// args. With no selection it adopts e.Row through the setter. An invalid row fails grid
        /// validation and throws with the row's Error text, so nothing is written. IsChanged is
        /// cleared even when CreateOrUpdate throws.
        /// </summary>
        public void SaveFact(GridRowValidationEventArgs e)
        {
            if (CurrentFact == null && e != null && e.Row != null) CurrentFact = (RptCalcUtilFactModel)e.Row;
            if (!CurrentFact.IsValid())
            {
                if (e != null) e.IsValid = false;
                throw new Exception(CurrentFact.Error);
            }

            try
            {
                TheBusinessLayer.RptCalcUtilFactLogic.CreateOrUpdate(CurrentFact);
            }
            finally
            {
                /// Не помогла пометка атрибутом [Cancel]
                CurrentFact.IsChanged = false;
            }
        }

        #endregion

        #region DeleteFact

        public bool canDeleteFact
        {
            // This is true only when the report is editable, a row is selected and that row has
            // already been saved (it has a non-empty Id).
            get { return !IsReadOnly && CurrentFact != null && !String.IsNullOrEmpty(CurrentFact.Id); }
        }

        public System.Windows.Input.ICommand DeleteFact { get; private set; }

        /// <summary>
        /// The server delete comes first. If it throws, Goods and Packs are left unchanged and the
        /// error is shown in a message box.
        /// </summary>
        private void deleteFact(object param)
        {
            try
            {
                TheBusinessLayer.RptCalcUtilFactLogic.Delete(CurrentFact.Id);

                if (CurrentFact.ProductType == 0) Model.Goods.Remove(CurrentFact);
                else Model.Packs.Remove(CurrentFact);
            }
            catch (Exception exc)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("показатель", exc.Message);
            }
        }

        #endregion

        #region AutoCreateFacts

        public System.Windows.Input.ICommand AutoCreateFacts { get; private set; }

        /// <summary>
        /// The server builds the facts from the stored report Id, and then the fact lists are
        /// reloaded. IsChanged is cleared so the reload does not show as an unsaved edit.
        /// </summary>
        private void autoCreateFacts(object param)
        {

            TheBusinessLayer.RptCalcUtilLogic.AutoCreateFacts(Model.Id);

            this.Model.RefreshFacts();

            this.Model.IsChanged = false;

            DXMessageBox.Show("Проверьте сформированный отчет." + Environment.NewLine + "При необходимости внесите уточнения.", "Расчет экологического сбора сформирован", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
        }

        #endregion
    }
}
