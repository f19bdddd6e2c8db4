/*
 * Holds the view model for the joined fact page and notifies bindings when it is replaced, so
 * assigning a new view model after InitializeComponent still updates the markup.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using PelveRel.ViewModel.CpStatObjEmissFact;

namespace PelveRel.View
{
    [Notify]
    public partial class PageCpStatObjEmissFactJoin : INotifyPropertyChanged
    {
        #region ViewModel

        private IViewModelCpStatObjEmissFactJoin _viewModel;
        public IViewModelCpStatObjEmissFactJoin ViewModel
          {
            get => _viewModel;
            set
            {
              // Assigning the same instance returns early, so no redundant PropertyChanged is
              // raised.
              if (_viewModel == value)
                return;
              _viewModel = value;
              this.RaisePropertyChanged("ViewModel");
            }
          }

        #endregion

        public PageCpStatObjEmissFactJoin(IViewModelCpStatObjEmissFactJoin viewModel)
        {
            if (viewModel == null)
                throw new ArgumentNullException(nameof(viewModel));
            ViewModel = viewModel;
            InitializeComponent();
        }

        public PageCpStatObjEmissFactJoin() : this(new ViewModelCpStatObjEmissFactJoin()) { }

    }
}
