/*
 * Code-behind for the emissions grid page, forwarding grid events to an IViewModelCpStatObjEmiss.
 * Row validation goes to CreateOrUpdateEmissFact, failed rows raise an error box, and choosing an
 * OrgPolId value already in the table deletes the row. Key and mouse presses on the table call
 * BeforeTableFocused first, and editing a fact opens FactWindow owned by the main window.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PelveRel.Model.Shared.Calculate;
using PelveRel.ViewModel.CpStatObjEmiss;
using DevExpress.Xpf.Grid;
using DevExpress.Utils;
using DevExpress.Xpf.Core;
namespace PelveRel.View
{
    public partial class PageCpStatObjEmiss
    {
        #region ViewModel

        public IViewModelCpStatObjEmiss ViewModel { get; set; }

        #endregion

        /// <summary>
        /// The view model is assigned before InitializeComponent so bindings created while loading
        /// the markup find it; the property raises no change notification, so a later assignment
        /// would not refresh them.
        /// </summary>
        public PageCpStatObjEmiss(IViewModelCpStatObjEmiss viewModel)
        {
            if (viewModel == null)
                throw new ArgumentNullException(nameof(viewModel));
            ViewModel = viewModel;
            InitializeComponent();
        }

        public PageCpStatObjEmiss() : this(new ViewModelCpStatObjEmiss()) { }

        private void TableViewEmissFact_InvalidRowException(object sender, InvalidRowExceptionEventArgs e)
        {
            if (ViewModel.CurrentFact == null) return;

            // The row counts as bad when the current fact's IsValid is false or the grid has
            // already supplied error text.
            var check = ViewModel.CurrentFact.IsValid() && string.IsNullOrEmpty(e.ErrorText);

            if (check == false)
            {
                e.WindowCaption = @"Ошибка";
                // The grid's text is shown when present, otherwise the fact's own Error message.
                DXMessageBox.Show(string.IsNullOrEmpty(e.ErrorText) ? ViewModel.CurrentFact.Error : e.ErrorText, e.WindowCaption,
                MessageBoxButton.OK, MessageBoxImage.Hand);
                // Only a grid-reported error on an existing row gets Ignore and moves focus to the
                // next row; a failure from IsValid alone gets NoAction instead.
                if (e.Row != null && !string.IsNullOrEmpty(e.ErrorText))
                {
                    e.ExceptionMode = ExceptionMode.Ignore;
                    (sender as TableView)?.Focus();
                    (sender as TableView)?.MoveNextRow();
                }
                else
                    e.ExceptionMode = ExceptionMode.NoAction;

            }
        }

        private void TableViewEmissFact_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            ViewModel.CreateOrUpdateEmissFact(e);
        }

        private void TableViewEmissFact_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            if (@e.Column.FieldName == @"OrgPolId")
            {
                // The chosen id is rejected when more than one entry in the fact list carries it;
                // a null value is never checked.
                if (e.Value != null && ViewModel.Model.ListCpStatObjEmissFact.Data.Where(t => t.OrgPolId ==
                    e.Value.ToString()).Count() > 1)
                {
                    e.Handled = true;
                    var tb = sender as TableView;
                    // The pending edit is cancelled before the focused row is deleted, then focus
                    // moves on and the error box is shown.
                    tb?.CancelRowEdit();
                    tb?.DeleteRow(tb.FocusedRowHandle);
                    tb?.MoveNextRow();
                    DXMessageBox.Show(@"Записи по выбираемому загрязняющему веществу уже есть в таблице выбросов загрязняющих веществ в атмосферный воздух стационарными объектами.", @"Ошибка",
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        private void EditFact(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
           CreatePageFact();
        }

        private void PreviewKeyDownTable(object sender, KeyEventArgs e)
        {
            ViewModel.BeforeTableFocused();
        }

        private void PreviewMouseDownTable(object sender, MouseButtonEventArgs e)
        {
            ViewModel.BeforeTableFocused();
        }

        private void CreatePageFact()
        {
            ViewModel.FactWindow.Owner = Application.Current.MainWindow;
            ViewModel.EditFact();
        }

        private void TableViewEmissFact_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (TableViewEmissFact.Grid.SelectedItem != null)
            {
                // A row whose current fact has an empty Id does not open the fact window.
                if (!string.IsNullOrEmpty(ViewModel.CurrentFact.Id))
                    CreatePageFact();
            }
        }
    }
}
