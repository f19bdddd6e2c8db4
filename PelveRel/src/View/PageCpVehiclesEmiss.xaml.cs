/*
 * Code-behind for the vehicles emissions page: it keeps a notifying ViewModel property and
 * forwards each key or mouse press on the table, caught in the preview phase, to
 * BeforeTableFocused.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using PelveRel.Model.Shared.Calculate;
using PelveRel.ViewModel.CpVehiclesEmiss;
using DevExpress.Xpf.Grid;
using DevExpress.Utils;
using DevExpress.Xpf.Core;
namespace PelveRel.View
{
    [Notify]
    public partial class PageCpVehiclesEmiss : INotifyPropertyChanged
    {
        #region ViewModel

        private IViewModelCpVehiclesEmiss _viewModel;
        public IViewModelCpVehiclesEmiss ViewModel
          {
            get => _viewModel;
            set
            {
              // Re-assigning the same instance is ignored so bindings are not refreshed
              // needlessly.
              if (_viewModel == value)
                return;
              _viewModel = value;
              this.RaisePropertyChanged("ViewModel");
            }
          }

        #endregion

        public PageCpVehiclesEmiss(IViewModelCpVehiclesEmiss viewModel)
        {
            if (viewModel == null)
                throw new ArgumentNullException(nameof(viewModel));
            ViewModel = viewModel;
            InitializeComponent();
        }

        public PageCpVehiclesEmiss() : this(new ViewModelCpVehiclesEmiss()) { }

        /// <summary>
        /// Preview events tunnel from the window down to the target, so the view model runs
        /// BeforeTableFocused before the grid itself handles the press.
        /// </summary>
        private void PreviewKeyDownTable(object sender, KeyEventArgs e)
        {
            ViewModel.BeforeTableFocused();
        }

        private void PreviewMouseDownTable(object sender, MouseButtonEventArgs e)
        {
            ViewModel.BeforeTableFocused();
        }

    }
}
