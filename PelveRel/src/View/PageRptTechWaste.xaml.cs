/*
 * Code-behind that links a grid to its view model. Validated rows are saved through SaveDoc. Rows
 * that fail show their error text in a message box, and the grid then moves past them. Cell edits
 * keep the previous value in CurrentOkved.OldId. Preview mouse and key presses call
 * BeforeTableFocused before the table takes the input.
 */
using System;
using System.Windows.Input;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using ViewModelRptTechWaste = PelveRel.ViewModel.RptWaste.ViewModelRptTechWaste;
using DevExpress.Xpf.Core;
namespace PelveRel.View
{
  /// <summary>
  /// Логика взаимодействия для PageRptTechWaste.xaml
  /// </summary>
  [Notify]
  public partial class PageRptTechWaste : UserControlViewBase
  {
    private ViewModelRptTechWaste _ViewModel;
    public ViewModelRptTechWaste ViewModel
    {
      get
      {
        return _ViewModel;
      }
      set
      {
        // A change notification is raised only for a different reference.
        if (_ViewModel != value)
        {
          _ViewModel = value;
          RaisePropertyChanged("ViewModel");
        }
      }
    }

    public PageRptTechWaste(ViewModelRptTechWaste viewModel)
    {
      if (viewModel == null) throw new ArgumentNullException("viewModel");
      // The view model is assigned before InitializeComponent, so the XAML is loaded with it
      // already set.
      this.ViewModel = viewModel;
      InitializeComponent();
    }

    public PageRptTechWaste()
      : this(new ViewModelRptTechWaste())
    {
    }

    /// <summary>
    /// Метод обрабатывающий событие при выборе новой ОКВЭД, когда ОКВЭД еще не изменен в таблице
    /// Поэтому берется ОКВЭД из элемента перед смены фокуса
    /// </summary>
    private void TableView_CellValueChanging(object sender, CellValueChangedEventArgs e)
    {
      // The handler runs while the edit is still in progress, so OldValue is the cell's value
      // before the change. A null OldValue leaves OldId unchanged.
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

    private void TableView_ValidateRow(object sender, GridRowValidationEventArgs e)
    {
      this.ViewModel.SaveDoc(e);
    }

    private void TableView_InvalidRowException(object sender, InvalidRowExceptionEventArgs e)
    {
      // Without error text the event is left untouched, and the grid applies its default exception
      // mode.
      if (e.ErrorText != null)
      {
        DXMessageBox.Show(e.ErrorText, "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        // Ignore mode together with Handled keeps the grid from adding its own error after the
        // message box.
        e.ExceptionMode = DevExpress.Xpf.Grid.ExceptionMode.Ignore;
        e.Handled = true;
        if (e.Row != null)
        {
          (sender as TableView).Focus();
          (sender as TableView).MoveNextRow();
        }
      }
    }
  }
}
