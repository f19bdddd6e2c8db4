/*
 * Code-behind for a document page with three chained grids. Choosing an object row filters the
 * pollutant grid to that object, and choosing a pollutant row filters the specific-emission grid
 * to that pollutant. Row validation in the two lower grids goes to view model save methods. Their
 * invalid-row events are forwarded through DataContext, which must be a
 * ViewModelDocumentCtrl20074. A shared InvalidRowException handler shows any error text and moves
 * on to the next row. Preview key and mouse events call BeforeTableFocused before the grid handles
 * the input.
 */
using System;
using PelveRel.Model.DocumentCtrlEdit;
using PelveRel.ViewModel.DocumentCtrl.DocumentCtrl20074;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Grid;
using System.Windows.Input;
using DevExpress.Data.Filtering;

namespace PelveRel.View
{
    /// <summary>
    /// Логика взаимодействия для PageDocumentCtrl20074.xaml
    /// </summary>
    public partial class PageDocumentCtrl20074 : UserControlViewBase
    {
        public IViewModelDocumentCtrl20074 ViewModel { get; set; }

        /// <summary>
        /// A null view model throws ArgumentNullException. ViewModel is set before the XAML content
        /// is built.
        /// </summary>
        public PageDocumentCtrl20074(IViewModelDocumentCtrl20074 viewModel)
        {
            if (viewModel == null) throw new ArgumentNullException("viewModel");

            ViewModel = viewModel;
            InitializeComponent();
        }

        public PageDocumentCtrl20074()
            : this(new ViewModelDocumentCtrl20074())
        {
        }

        #region Таблица "Загрязняющие вещества, в выбросах"

        private void TableViewEmissPollution_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            ViewModel.SaveCurrentEmissPollutant(e);
        }

        private void TableViewEmissPollution_InvalidRowException(object sender, InvalidRowExceptionEventArgs e)
        {
            (DataContext as ViewModelDocumentCtrl20074).InvalidCurrentEmissPollution(sender, e);
        }
        #endregion

        #region Таблица "Значения удельных выбросов"

        private void TableViewEmissPdvPollution_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            ViewModel.SaveCurrentEmissPdvYear(e);
        }

        private void TableViewEmissPdvPollution_InvalidRowException(object sender, InvalidRowExceptionEventArgs e)
        {
            (DataContext as ViewModelDocumentCtrl20074).InvalidCurrentEmissPdvPollution(sender, e);
        }
        #endregion

        #region При выборе строки из таблицы 1 переходим на выбор строки из таблицы 2
        private void dgCObject_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            // The id comes from ViewModel.Model.CurrentDocCobject rather than e.NewItem, so that
            // property must already point at the newly current row. With no current row, DocObjId
            // is compared to a fixed literal instead.
            dgEmissPollution.FilterCriteria = new BinaryOperator("DocObjId", (e.NewItem == null) ? "!" : ViewModel.Model.CurrentDocCobject.Id, BinaryOperatorType.Equal);
        }

        private void dgEmissPollution_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            // The new item is cast to EmissPollutantModel to read its Id, so pollutant rows must
            // be of that type. With no current pollutant, EmissPollutantId is compared to 0.
            if (e.NewItem != null)
                dgEmissPdvPollution.FilterCriteria = new BinaryOperator("EmissPollutantId", (e.NewItem as EmissPollutantModel).Id, BinaryOperatorType.Equal);
            else
                dgEmissPdvPollution.FilterCriteria = new BinaryOperator("EmissPollutantId", 0, BinaryOperatorType.Equal);
        }
        #endregion

        //Главный обработчик "Invalid Row Exception". Событие срабатывает, когда пользователь вводит новый ряд или редактирует уже имеющийся в системе.
        private void TableView_InvalidRowException(object sender, InvalidRowExceptionEventArgs e)
        {
            // Does nothing when ErrorText is null. Otherwise it shows the text and sets Ignore and
            // Handled so the grid adds no error handling of its own. If a row is attached, it also
            // refocuses the table and advances to the next row.
            if (e.ErrorText != null)
            {
                DXMessageBox.Show(e.ErrorText, "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                e.ExceptionMode = ExceptionMode.Ignore;
                e.Handled = true;
                if (e.Row != null)
                {
                    (sender as TableView).Focus();
                    (sender as TableView).MoveNextRow();
                }
            }
        }

        private void PreviewKeyDownTable(object sender, System.Windows.Input.KeyEventArgs e)
        {
            ViewModel.BeforeTableFocused();
        }

        private void PreviewMouseDownTable(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ViewModel.BeforeTableFocused();
        }
    }
}
