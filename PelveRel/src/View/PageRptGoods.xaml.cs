/*
 * Code-behind that holds one view model and hands grid events to it. Validated rows go to
 * SaveFact. A cell edit records the cell's previous value in CurrentOkved.OldId. Preview mouse and
 * key presses on the table call BeforeTableFocused before the table handles the input. The page
 * keeps no other state of its own.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using ViewModelRptGoods = PelveRel.ViewModel.RptWaste.ViewModelRptGoods;
namespace PelveRel.View
{
  /// <summary>
  /// Логика взаимодействия для PageRptGoods.xaml
  /// </summary>
  [Notify]
  public partial class PageRptGoods : UserControlViewBase
  {
    private ViewModelRptGoods _ViewModel;
    public ViewModelRptGoods ViewModel
    {
      get
      {
        return _ViewModel;
      }
      set
      {
        // Notification is raised only when a different reference is assigned, so assigning the
        // same view model again is silent.
        if (_ViewModel != value)
        {
          _ViewModel = value;
          RaisePropertyChanged("ViewModel");
        }
      }
    }

    public PageRptGoods(ViewModelRptGoods viewModel)
    {
      if (viewModel == null) throw new ArgumentNullException("viewModel");
      // The view model is assigned before InitializeComponent, so the XAML loads with it already
      // in place.
      this.ViewModel = viewModel;
      InitializeComponent();
    }
    public PageRptGoods()
      : this(new ViewModelRptGoods())
    {
    }

    private void TableView_ValidateRow(object sender, GridRowValidationEventArgs e)
    {
      this.ViewModel.SaveFact(e);
    }

    /// <summary>
    /// Метод обрабатывающий событие при изменении выбранной ОКВЭД в таблице ОКВЭД
    /// чтобы удалить из поиска старый ОКВЭД (1-й элемент в ОКВЭД)
    /// </summary>
    private void TableView_CellValueChanging(object sender, CellValueChangedEventArgs e)
    {
      if (e.OldValue != null)
        this.ViewModel.CurrentOkved.OldId = e.OldValue.ToString();
    }

    private void TableView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      this.ViewModel.BeforeTableFocused();
    }

    private void TableView_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      this.ViewModel.BeforeTableFocused();
    }
  }
}
