/*
 * Window for editing water facts through an IViewModelCpWaterFact, either passed in or created by
 * default. The view model is stored before the XAML loads.
 */
using System;
using System.Windows;
using PelveRel.ViewModel.CpWaterFact;
using DevExpress.Xpf.Grid;

namespace PelveRel.View {
  /// <summary>
  /// Interaction logic for PageCpWaterFact.xaml
  /// </summary>
  public partial class PageCpWaterFact : Window {
    #region Constructor
    public PageCpWaterFact(IViewModelCpWaterFact viewModel) {
      if (viewModel == null) throw new ArgumentNullException("viewModel");

      ViewModel = viewModel;

      InitializeComponent();
    }

    public PageCpWaterFact()
      : this(new ViewModelCpWaterFact()) {
    }
    #endregion Constructor

    #region Properties
    public IViewModelCpWaterFact ViewModel { get; set; }
    #endregion Properties

    private void Docs_CellValueChanged(object sender, CellValueChangedEventArgs e) {
      // Only marks the model as changed; the edited value itself is not checked here.
      ViewModel.Model.IsChanged = true;
    }

  }
}
