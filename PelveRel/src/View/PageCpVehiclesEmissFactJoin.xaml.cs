/*
 * Holds the view model of the vehicles joined fact page, raising PropertyChanged when it is
 * replaced; the parameterless constructor chains to the main one with a new
 * ViewModelCpVehiclesEmissFactJoin.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using PelveRel.Model.Shared.Calculate;
using PelveRel.ViewModel.CpVehiclesEmissFact;

namespace PelveRel.View
{
    [Notify]
    public partial class PageCpVehiclesEmissFactJoin : INotifyPropertyChanged
    {
        #region ViewModel

        private IViewModelCpVehiclesEmissFactJoin _viewModel;
        public IViewModelCpVehiclesEmissFactJoin ViewModel
          {
            get => _viewModel;
            set
            {
              if (_viewModel == value)
                return;
              _viewModel = value;
              this.RaisePropertyChanged("ViewModel");
            }
          }
        #endregion
        public PageCpVehiclesEmissFactJoin(IViewModelCpVehiclesEmissFactJoin viewModel)
        {
            if (viewModel == null)
                throw new ArgumentNullException(nameof(viewModel));
            // Assigned before InitializeComponent so bindings built from the markup read it at
            // once; a null argument throws instead.
            ViewModel = viewModel;
            InitializeComponent();
        }
        public PageCpVehiclesEmissFactJoin() : this(new ViewModelCpVehiclesEmissFactJoin()) { }
    }
}
