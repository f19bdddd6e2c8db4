/*
 * View that only stores a view model, either the one passed in or a new one. It rejects a null
 * with ArgumentNullException and has no event handlers.
 */
using System;
using System.Windows.Controls;
using ViewModelRptJoin = PelveRel.ViewModel.RptWaste.ViewModelRptJoin;
namespace PelveRel.View
{
  /// <summary>
  /// Логика взаимодействия для PageRptJoin.xaml
  /// </summary>
  public partial class PageRptJoin : UserControl
  {
    public ViewModelRptJoin ViewModel
    {
      set;
      get;
    }
    public PageRptJoin(ViewModelRptJoin viewModel)
    {
      if (viewModel == null) throw new ArgumentNullException("viewModel");
      this.ViewModel = viewModel;
      InitializeComponent();
    }
    public PageRptJoin()
      : this(new ViewModelRptJoin())
    {
    }
  }
}
