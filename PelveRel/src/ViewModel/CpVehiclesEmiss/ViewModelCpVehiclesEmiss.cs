/*
 * A WPF view model that edits one vehicle-emission record (Model) and the fact rows beneath it,
 * through relay commands bound by the view. Save writes the record through the business-layer
 * facade, reloads its calculation and clears the model's change flag. Recalculation needs a saved
 * record, so reCalcFact calls Save before RecalcFacts, and initFact copies Model.Id into the
 * current fact. The fact commands act on CurrentFact, which the view sets. After each change they
 * either reload the model's fact data or raise its property notifications so bound totals update.
 */
using System.Windows;
using System.Windows.Input;
using PelveRel.Model.CpVehiclesEmissEdit;
using PelveRel.Utils;
using FenbeZa.BusinessLayer.ApplicationFacade;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;
using DalsaZo;
using PelveRel.ViewModel.CalculateTree;
using CaltaVia;
using System.Linq;

namespace PelveRel.ViewModel.CpVehiclesEmiss
{
	public class ViewModelCpVehiclesEmiss : ViewModelBase, IViewModelCpVehiclesEmiss, ISave
	{
		private CpVehiclesEmissModel _model;
		public CpVehiclesEmissModel Model
		{
			get { return _model; }
			set
			{
				if (_model != value)
				{
					_model = value;
					RaisePropertyChanged("Model");
				}
			}
		}

        /// <summary>
        /// The parameterless constructor starts from a new, empty model.
        /// </summary>
        public ViewModelCpVehiclesEmiss() : this(new CpVehiclesEmissModel()) { }

        public ViewModelCpVehiclesEmiss(CpVehiclesEmissModel model)
        {
            Model = model;

            DeleteCobject = new RelayCommand(deleteCobject);
            InitFact = new RelayCommand(initFact);
            SaveFact = new RelayCommand(saveFact);
            ReCalcFact = new RelayCommand(reCalcFact);
            // DeleteFact is the only command here with a can-execute check; it is disabled while
            // IsCalcPaymentClose is true.
            DeleteFact = new RelayCommand(deleteFact, canDeleteFact);
            Refresh = new RelayCommand(refresh);
        }

        private CpVehiclesEmissFactDataModel _fact;

        public CpVehiclesEmissFactDataModel CurrentFact
        {
            get { return _fact; }
            set
            {
                if (_fact != value)
                {
                    _fact = value;
                    RaisePropertyChanged("CurrentFact");
                }
            }
        }

		private ICommand _deleteCobject;
		public ICommand DeleteCobject
		{
			get { return _deleteCobject; }
			protected set
			{
				if (_deleteCobject != value)
				{
					_deleteCobject = value;
					RaisePropertyChanged("DeleteCobject");
				}
			}
		}

		private ICommand _initFact;
		public ICommand InitFact
		{
			get { return _initFact; }
			protected set
			{
				if (_initFact != value)
				{
					_initFact = value;
					RaisePropertyChanged("InitFact");
				}
			}
		}

		private ICommand _reCalcFact;
		public ICommand ReCalcFact
		{
			get { return _reCalcFact; }
			protected set
			{
				if (_reCalcFact != value)
				{
					_reCalcFact = value;
					RaisePropertyChanged("ReCalcFact");
				}
			}
		}

		private ICommand _saveFact;
		public ICommand SaveFact
		{
			get { return _saveFact; }
			protected set
			{
				if (_saveFact != value)
				{
					_saveFact = value;
					RaisePropertyChanged("SaveFact");
				}
			}
		}

        private ICommand _deleteFact;
		public ICommand DeleteFact
		{
            get { return _deleteFact; }
			protected set
			{
                if (_deleteFact != value)
				{
                    _deleteFact = value;
					RaisePropertyChanged("DeleteFact");
				}
			}
		}

        private ICommand _refresh;
		public ICommand Refresh
		{
            get { return _refresh; }
			protected set
			{
                if (_refresh != value)
				{
                    _refresh = value;
					RaisePropertyChanged("Refresh");
				}
			}
		}

        /// <summary>
        /// This is a read-only pass-through to the model, and this class raises no change
        /// notification for it.
        /// </summary>
        public bool IsCalcPaymentClose
        {
            get { return Model.IsCalcPaymentClose; }
        }

        /// <summary>
        /// The setter stores nothing. It only raises IsChanged when the given value differs from
        /// Model.IsChanged, so the flag itself is changed through Model.IsChanged.
        /// </summary>
        public bool IsChanged
        {
            get { return Model.IsChanged; }
            set
            {
                if (IsChanged != value)
                {
                    RaisePropertyChanged("IsChanged");
                }
            }
        }

        private void deleteCobject(object param)
        {
            // With CObjectId cleared, initFact treats the record as having no object. CfPa then
            // takes list index 0, and CfUa falls back to the OKATO city check.
            Model.CObjectId = null;
        }

        /// <summary>
        /// A null or empty Id marks a record that has not been saved yet; for it CLLoadTotalOkato
        /// runs first with the record's CpTotalOkatoId. The Id returned is read after
        /// CreateOrUpdate and CLLoadCalc.
        /// </summary>
        public string Save()
        {
            if (string.IsNullOrEmpty(Model.Id))
                ApplicationFacade.TheBusinessLayer.CalculateLogic.CLLoadTotalOkato(Model.CpTotalOkatoId, false);

            ApplicationFacade.TheBusinessLayer.CpVehiclesEmissLogic.CreateOrUpdate(Model);
            ApplicationFacade.TheBusinessLayer.CpVehiclesEmissLogic.CLLoadCalc(Model.Id);

            // The flag is cleared only after both business calls succeed, so if either throws, it
            // stays set.
            Model.IsChanged = false;

            return Model.Id;
        }

        /// <summary>
        /// When the record has unsaved edits, they are saved through the shared calculate view
        /// model before the table takes focus.
        /// </summary>
        public void BeforeTableFocused()
        {
            if (IsChanged)
                ViewModelCalculate.CalculateInstance.save(null);
        }

        private void reCalcFact(object param)
        {
            // A record with a non-null Id goes straight on, and an empty-string Id also passes
            // this check. A null Id asks a Yes/No question and continues only on Yes.
            if (Model.Id != null || (Model.Id == null && DevExpress.Xpf.Core.DXMessageBox.Show("Перед перерасчетом требуется сохранить текущую запись, выполнить перерасчет?", "Вопрос", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes))
            {
                try
                {
                    Save();
                    // param is cast to the view's UserControl. The wait cursor is set after Save,
                    // and the finally block restores the arrow even when Save or RecalcFacts
                    // throws.
                    if (param != null) (param as System.Windows.Controls.UserControl).Cursor = Cursors.Wait;
                    ApplicationFacade.TheBusinessLayer.CpVehiclesEmissLogic.RecalcFacts(Model.Id);
                    // Fact rows are reloaded after recalculation, and only then is the change flag
                    // cleared.
                    Model.RefreshFactData();
                    Model.IsChanged = false;
                }
                finally
                {
                    if (param != null) (param as System.Windows.Controls.UserControl).Cursor = Cursors.Arrow;
                }
            }
        }

        /// <summary>
        /// The selected fact is deleted by Id. Any exception is reported through
        /// AppHelper.GetInvalidMessageBox, and the fact list is then not reloaded.
        /// </summary>
        protected void deleteFact(object param)
		{
			if (CurrentFact == null) return;

			try
			{
				ApplicationFacade.TheBusinessLayer.CpVehiclesEmissFactLogic.Delete(CurrentFact.Id);

                Model.RefreshFactData();
                Model.IsChanged = false;
			}
			catch
			{
				AppHelper.GetInvalidMessageBox();
			}
		}
        
        public bool canDeleteFact(object param)
        {
            return !IsCalcPaymentClose;
        }

		protected void initFact(object param)
		{
			if (CurrentFact == null) return;

			// When CObjectId is set, First throws if no object in ListCobject.DataByOrg has that
			// Id.
			var currentCobject = string.IsNullOrEmpty(Model.CObjectId) ? null : Model.ListCobject.DataByOrg.First(t => t.Id == Model.CObjectId);

			CurrentFact.CpVehiclesEmissId = Model.Id;
            // CfPa uses index 1 when the object has any of the five area flags, otherwise index 0,
            // and index 0 when there is no object. For example, an object with only NorthArea true
            // takes CfPaList[1].
            CurrentFact.CfPa = Model.CfPaList[(currentCobject == null || (!currentCobject.ProtectArea && !currentCobject.MedArea && !currentCobject.NorthArea && !currentCobject.BaikalArea && !currentCobject.EcoDisZone) ? 0 : 1)];
            // With an object, its UrbanAir flag picks CfUa. Without one, CheckOKATOCity is applied
            // to the OKATO code of the record's total OKATO entry. True selects CfUaList[1] and
            // false selects CfUaList[0].
            CurrentFact.CfUa = Model.CfUaList[(currentCobject == null ? FenbeZa.BusinessLayer.Common.CheckOKATOCity(ApplicationFacade.TheBusinessLayer.CpTotalOkatoLogic.GetCpTotalOkato<string>(Model.CpTotalOkatoId, a => a.Okato.Code)) : currentCobject.UrbanAir) ? 1 : 0];
            
            // IsRecalcAllowed is set before Initialize, together with the id and both
            // coefficients.
            CurrentFact.IsRecalcAllowed = true;
			CurrentFact.Initialize();
		}

        protected void saveFact(object param)
        {
            if (CurrentFact == null) return;
            // A fact that is no longer in FactData is not saved. Single then throws if more than
            // one item equals CurrentFact.
            if (!Model.FactData.Contains(CurrentFact)) return;

            var fact = Model.FactData.Single(e => e.Equals(CurrentFact));

            // Есть ошибки - выводим
            if (!fact.IsValid())
                throw new System.Exception(fact.Error);

            ApplicationFacade.TheBusinessLayer.CpVehiclesEmissFactLogic.CreateOrUpdate(fact);
            
            // These notifications are raised on the model so the bound total and the
            // recalculation-enable state reread their values after the save.
            Model.RaisePropertyChanged("SVEmissTotal");
            Model.RaisePropertyChanged("IsEnableReCalcFact");

            Model.IsChanged = false;
        }

        /// <summary>
        /// While the current fact has unsaved edits, this only shows ContinueRefreshMessageBox and
        /// does not reload the fact data.
        /// </summary>
        protected void refresh(object param)
        {
            if (CurrentFact != null && CurrentFact.IsEdited)
                AppHelper.ContinueRefreshMessageBox();
            else
                Model.RefreshFactData();
        }
    }
}
