/*
 * User control for joining waste facts that keeps an IViewModelCpWasteFactJoin, either supplied by
 * the caller or created by default. It has no event handlers, and the view model is stored before
 * the XAML loads.
 */
using System;
using System.Windows.Controls;
using PelveRel.ViewModel.CpWasteFact;

namespace PelveRel.View {
  /// <summary>
  /// Interaction logic for PageCpWasteFactJoin.xaml
  /// </summary>
  public partial class PageCpWasteFactJoin : UserControl {
    #region Constructor
    public PageCpWasteFactJoin(IViewModelCpWasteFactJoin viewModel) {
      if (viewModel == null) throw new ArgumentNullException("viewModel");

      ViewModel = viewModel;

      InitializeComponent();
    }

    public PageCpWasteFactJoin()
      : this(new ViewModelCpWasteFactJoin()) {
    }
    #endregion Constructor

    #region Properties
    public IViewModelCpWasteFactJoin ViewModel { get; set; }
    #endregion Properties
  }

}
