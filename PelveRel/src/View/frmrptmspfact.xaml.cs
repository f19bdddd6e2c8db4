/*
 * Report window whose editable grid works through a view model passed in by the caller. The view
 * model is kept in a property and set as the data context before the XAML loads. Row validation
 * errors are shown in a message box, and each row that passes validation is saved by the view
 * model's SaveTrFact.
 */
using System.Windows;
using DevExpress.Xpf.Grid;
using PelveRel.ViewModel.RptWaste;
using DevExpress.Xpf.Core;

namespace PelveRel.View
{
    /// <summary>
    /// Interaction logic for frmRptMspFact.xaml
    /// </summary>
    public partial class frmRptMSPFact : Window
    {
        /// <summary>
        /// Модель представления
        /// </summary>
        public ViewModelRptMSPFact ViewModel
        {
            get;
            set;
        }

        /// <summary>
        /// Конструктор формы 
        /// </summary>
        /// <param name="viewModel">Модель представления</param>
        public frmRptMSPFact(ViewModelRptMSPFact viewModel)
        {
            if (viewModel == null) throw new System.ArgumentNullException("viewModel");

            ViewModel = viewModel;

            this.DataContext = viewModel;

            InitializeComponent();
        }

        /// <summary>
        /// Вывод ошибки проверки строки
        /// </summary>
        private void TableView_InvalidRowException(object sender, InvalidRowExceptionEventArgs e)
        {
            // Without error text, the grid's default handling is left in place.
            if (e.ErrorText != null)
            {
                DXMessageBox.Show(e.ErrorText, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
                // Ignore mode plus Handled keeps the grid from also reporting the error, so the
                // message box is the only notice.
                e.ExceptionMode = ExceptionMode.Ignore;
                e.Handled = true;
                // With a row present, focus goes back to the table and moves on to the next row.
                if (e.Row != null)
                {
                    var tableView = sender as TableView;
                    tableView.Focus();
                    tableView.MoveNextRow();
                }
            }
        }

        /// <summary>
        /// Сохранение строки
        /// </summary>
        private void TableView_ValidateTrFactRow(object sender, GridRowValidationEventArgs e)
        {
            ViewModel.SaveTrFact(e);
        }
    }
}
