/*
 * User control for joining water facts that keeps an IViewModelCpWaterFactJoin, either supplied by
 * the caller or created by the parameterless constructor. A null view model is rejected, and it is
 * stored before the XAML loads.
 */
using System;
using System.Windows.Controls;
using PelveRel.ViewModel.CpWaterFact;

namespace PelveRel.View {
  /// <summary>
  /// Interaction logic for PageCpWaterFactJoin.xaml
  /// </summary>
  public partial class PageCpWaterFactJoin : UserControl {
    #region Constructor
    public PageCpWaterFactJoin(IViewModelCpWaterFactJoin viewModel) {
      if (viewModel == null) throw new ArgumentNullException("viewModel");

      ViewModel = viewModel;

      InitializeComponent();
    }

    public PageCpWaterFactJoin()
      : this(new ViewModelCpWaterFactJoin()) {
    }
    #endregion Constructor

    #region Properties
    public IViewModelCpWaterFactJoin ViewModel { get; set; }
    #endregion Properties
  }

}
