/*
 * Code-behind for a page whose grid lists pollutant discharges into water bodies. Row validation
 * goes to the view model's CreateOrUpdateWaterFact. If the grid then reports an invalid row, the
 * current fact's own error text is shown in a message box. Choosing a pollutant that another row
 * already holds deletes the edited row. A button action or a double-click on a row opens the fact
 * window owned by the main window. Key or mouse input on the table first calls BeforeTableFocused.
 */
using System;
using System.Linq;
using PelveRel.Model.Shared.Calculate;
using PelveRel.ViewModel.CpWaterPayment;
using DevExpress.Xpf.Core;

namespace PelveRel.View
{
    public partial class PageCpWaterPayment : UserControlViewBase
    {
        public IViewModelCpWaterPayment ViewModel { get; set; }

        /// <summary>
        /// A null view model throws ArgumentNullException. ViewModel is assigned before
        /// InitializeComponent, so it already holds a value while the XAML content is built.
        /// </summary>
        public PageCpWaterPayment(IViewModelCpWaterPayment viewModel)
        {
            if (viewModel == null) throw new ArgumentNullException("viewModel");

            ViewModel = viewModel;
            InitializeComponent();
        }

        public PageCpWaterPayment()
            : this(new ViewModelCpWaterPayment())
        {
        }

        #region Таблица "Сбросы загрязняющих веществ в водные объекты"

        private void TableViewWaterFact_InvalidRowException(object sender, DevExpress.Xpf.Grid.InvalidRowExceptionEventArgs e)
        {
            // Acts only when a current fact exists and fails its own IsValid check; otherwise the
            // event arguments are left unchanged for the grid.
            if (ViewModel.CurrentFact != null)
            {
                if (!ViewModel.CurrentFact.IsValid(null, null))
                {
                    e.ErrorText = ViewModel.CurrentFact.Error;
                    e.WindowCaption = "Ошибка";
                    DXMessageBox.Show(e.ErrorText, e.WindowCaption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    // The message box above has already reported the error, so NoAction stops the
                    // grid from reacting to the invalid row itself.
                    e.ExceptionMode = DevExpress.Xpf.Grid.ExceptionMode.NoAction;
                }
            }
        }

        private void TableViewWaterFact_ValidateRow(object sender, DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {
            ViewModel.CreateOrUpdateWaterFact(e);
        }

        private void TableViewWaterFact_CellValueChanged(object sender, DevExpress.Xpf.Grid.CellValueChangedEventArgs e)
        {
            // Fires only for the pollutant column. A count above one means the edited row plus at
            // least one other carry this pollutant, so this row is a duplicate. A cleared cell
            // (e.Value null) is skipped.
            if (e.Column.FieldName == "OrgPolId" && e.Value != null && ViewModel.Model.ListCpWaterFact.Data.FirstOrDefault(t => t.OrgPolId == e.Value.ToString()) != null && ViewModel.Model.ListCpWaterFact.Data.Where(t => t.OrgPolId == e.Value.ToString()).Count() > 1)
            {
                // Marks the change handled, discards the pending edit, removes the focused row and
                // moves focus on, so the duplicate pollutant never stays in the list. The sender
                // must be a TableView for these casts.
                e.Handled = true;
                (sender as DevExpress.Xpf.Grid.TableView).CancelRowEdit();
                (sender as DevExpress.Xpf.Grid.TableView).DeleteRow((sender as DevExpress.Xpf.Grid.TableView).FocusedRowHandle);
                (sender as DevExpress.Xpf.Grid.TableView).MoveNextRow();
                DXMessageBox.Show("Записи по выбираемому загрязняющему веществу уже есть в таблице сбросов загрязняющих веществ в водные объекты.", "Ошибка", System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Error);
            }
        }
        #endregion

        private void EditFact(object sender, System.Windows.RoutedEventArgs e)
        {
            CreatePageFact();
        }

        private void PreviewKeyDownTable(object sender, System.Windows.Input.KeyEventArgs e)
        {
            ViewModel.BeforeTableFocused();
        }

        private void PreviewMouseDownTable(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ViewModel.BeforeTableFocused();
        }

        #region PageCpWaterFact

        private void CreatePageFact()
        {
            // Owner is set before EditFact, so the fact window opens owned by the application's
            // main window. EditFact is called through DataContext, which must be a
            // ViewModelCpWaterPayment.
            ViewModel.FactWindow.Owner = System.Windows.Application.Current.MainWindow;
            (DataContext as ViewModelCpWaterPayment).EditFact();
        }

        private void TableViewWaterFact_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Needs a selected row and a current fact whose Id is not null or empty. Without a
            // selection, or with such a fact, the double-click opens nothing.
            if (TableViewWaterFact.Grid.SelectedItem != null)
            {
                if (!string.IsNullOrEmpty(ViewModel.CurrentFact.Id))
                    CreatePageFact();
            }
        }

        #endregion
    }
}
