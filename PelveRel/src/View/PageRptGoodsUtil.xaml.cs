/*
 * Code-behind that passes grid events to its view model. Validated rows go either to SaveFact or
 * to SaveDoc, depending on which handler the markup wires. A row that fails validation shows its
 * error text in a message box. A cell edit keeps the previous value in CurrentOkved.OldId. Preview
 * mouse and key presses call BeforeTableFocused first.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Core;
using ViewModelRptGoodsUtil = PelveRel.ViewModel.RptWaste.ViewModelRptGoodsUtil;
namespace PelveRel.View
{
  /// <summary>
  /// Логика взаимодействия для PageRptGoodsUtil.xaml
  /// </summary>
  [Notify]
  public partial class PageRptGoodsUtil : UserControlViewBase
  {
    private ViewModelRptGoodsUtil _ViewModel;
    public ViewModelRptGoodsUtil ViewModel
    {
      get
      {
        return _ViewModel;
      }
      set
      {
        // Notification is raised only when the reference actually changes.
        if (_ViewModel != value)
        {
          _ViewModel = value;
          RaisePropertyChanged("ViewModel");
        }
      }
    }

    public PageRptGoodsUtil(ViewModelRptGoodsUtil viewModel)
    {
      if (viewModel == null) throw new ArgumentNullException("viewModel");
      // The view model is set before the XAML loads, so the markup finds it already assigned.
      this.ViewModel = viewModel;
      InitializeComponent();
    }
    public PageRptGoodsUtil()
      : this(new ViewModelRptGoodsUtil())
    {
    }

    private void TableView_ValidateRow(object sender, GridRowValidationEventArgs e)
    {
      this.ViewModel.SaveFact(e);
    }

    private void TableView_ValidateDoc(object sender, GridRowValidationEventArgs e)
    {
      this.ViewModel.SaveDoc(e);
    }

    private void TableView_InvalidRowException(object sender, InvalidRowExceptionEventArgs e)
    {
      // Without error text nothing here is changed, and the grid keeps its default handling of the
      // invalid row.
      if (e.ErrorText != null)
      {
        DXMessageBox.Show(e.ErrorText, "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        // Ignore mode together with Handled means the message box above replaces the grid's own
        // error handling.
        e.ExceptionMode = DevExpress.Xpf.Grid.ExceptionMode.Ignore;
        e.Handled = true;
        // When there is a row, focus goes back to the table and moves to the next row, leaving the
        // one that failed.
        if (e.Row != null)
        {
          (sender as TableView).Focus();
          (sender as TableView).MoveNextRow();
        }
      }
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
