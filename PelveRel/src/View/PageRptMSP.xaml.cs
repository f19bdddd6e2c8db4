/*
 * Code-behind whose grid handlers save through three view model methods: SaveTrOrg, SaveFact and
 * SaveTrFact, chosen by the handler each table is wired to. Cell edits keep the previous value in
 * CurrentOkved.OldId. Preview mouse and key presses call BeforeTableFocused, and a double-click
 * calls editFact.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using ViewModelRptMSP = PelveRel.ViewModel.RptWaste.ViewModelRptMSP;
using DevExpress.Xpf.Core;
namespace PelveRel.View
{
  /// <summary>
  /// Логика взаимодействия для PageRptMSP.xaml
  /// </summary>
  public partial class PageRptMSP : UserControlViewBase
  {
    /// <summary>
    /// This is a plain auto-property, so setting it raises no change notification, unlike the
    /// notifying pages.
    /// </summary>
    public ViewModelRptMSP ViewModel
    {
      set;
      get;
    }
    public PageRptMSP(ViewModelRptMSP viewModel)
    {
      if (viewModel == null) throw new ArgumentNullException("viewModel");
      this.ViewModel = viewModel;
      InitializeComponent();
    }
    public PageRptMSP()
      : this(new ViewModelRptMSP())
    {
    }

    private void TableView_ValidateTrOrgRow(object sender, GridRowValidationEventArgs e)
    {
      this.ViewModel.SaveTrOrg(e);
    }

    private void Facts_ValidateRow(object sender, GridRowValidationEventArgs e)
    {
      this.ViewModel.SaveFact(e);
    }

    private void TableView_ValidateTrFactRow(object sender, GridRowValidationEventArgs e)
    {
      this.ViewModel.SaveTrFact(e);
    }

    /// <summary>
    /// Метод обрабатывающий событие при изменении выбранной ОКВЭД в таблице ОКВЭД
    /// чтобы удалить из поиска старый ОКВЭД (1-й элемент в ОКВЭД)
    /// </summary>
    private void TableView_CellValueChanging(object sender, CellValueChangedEventArgs e)
    {
      // A null old value, as for an empty cell, leaves OldId holding whatever it had before.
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
    /// <summary>
    /// Обработчкик двойного клика по факту
    /// </summary>
    private void EditFact(object sender, MouseButtonEventArgs e)
    {
      // Null is passed instead of the clicked row, so the view model decides which fact to edit.
      this.ViewModel.editFact(null);
    }
  }
}
