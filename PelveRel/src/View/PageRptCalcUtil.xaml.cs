/*
 * Code-behind for a page with data for computing disposal volumes. It holds a ViewModelRptCalcUtil
 * and passes grid events to it: it saves on row validation, records a cell's previous value, and
 * calls BeforeTableFocused on mouse or key presses. A row that fails with an error text gets a
 * message box, and the grid then moves on rather than staying on that row.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.LookUp;
using DevExpress.Xpf.Layout.Core;
using System;
using System.Windows;
using System.Windows.Input;
using PelveRel.ViewModel.ReportTree;
using PelveRel.ViewModel.RptWaste;

namespace PelveRel.View
{
    /// <summary> Страница - данные для расчета объемов утиллиазции</summary>
    public partial class PageRptCalcUtil : UserControlViewBase
    {
        /// <summary>Model of data</summary>
        public ViewModelRptCalcUtil ViewModel { get; set; }

        /// <summary>ctor</summary>
        public PageRptCalcUtil(ViewModelRptCalcUtil viewModel)
        {
            if (viewModel == null) throw new ArgumentNullException("viewModel");
            ViewModel = viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// Builds a fresh model for each page made without arguments.
        /// </summary>
        public PageRptCalcUtil()
            : this(new ViewModelRptCalcUtil())
        {
        }

        private void TableView_ValidateRow(object sender, DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {
            ViewModel.SaveFact(e);
        }
        private void TableView_InvalidRowException(object sender, DevExpress.Xpf.Grid.InvalidRowExceptionEventArgs e)
        {
            // ошибка - еще какое-то исключение
            if (e.ErrorText != null)
            {
                DXMessageBox.Show(e.ErrorText, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                // Ignore replaces the grid's own handling of the invalid row, because the message
                // box has already reported the error.
                e.ExceptionMode = DevExpress.Xpf.Grid.ExceptionMode.Ignore;
                e.Handled = true;
                // закончим редактирование строки и перейдем к следующей строке
                if (e.Row != null)
                {
                    (sender as TableView).Focus();
                    (sender as TableView).MoveNextRow();
                }
            }
        }

        private void TableView_CellValueChanging(object sender, DevExpress.Xpf.Grid.CellValueChangedEventArgs e)
        {
            // A null old value leaves OldId unchanged.
            if (e.OldValue != null) ViewModel.CurrentOkved.OldId = e.OldValue.ToString();
        }

        private void TableView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // This runs in the preview phase, before the grid itself reacts to the press.
            this.ViewModel.BeforeTableFocused();
        }

        private void TableView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            this.ViewModel.BeforeTableFocused();
        }

    }
}
