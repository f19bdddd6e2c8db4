using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Grid;

namespace PelveRel.View
{
    /// <summary>
    /// Вкладка "Отходы" паспорта объекта НВОС
    /// </summary>
    public partial class PageObjWaste
    {
        public PelveRel.ViewModel.CObject.ViewModelWasteObject ViewModel { get; set; }


        /// <summary>
        /// The designer and XAML need a parameterless constructor, so this one delegates with a
        /// fresh view model.
        /// </summary>
        public PageObjWaste()
            : this(new PelveRel.ViewModel.CObject.ViewModelWasteObject())
        {
        }

        /// <summary>
        /// The view model is required and assigned before InitializeComponent, so XAML bindings and
        /// event handlers never see a null ViewModel.
        /// </summary>
        public PageObjWaste(PelveRel.ViewModel.CObject.ViewModelWasteObject viewModel)
        {
            if (viewModel == null)
                throw new System.ArgumentNullException("viewModel");
            ViewModel = viewModel;
            InitializeComponent();
        }
 
        ///нарушения заполнения строк таблицы "Мощности отходов"
        private void TableViewOROAllocation_InvalidRowException(object sender, InvalidRowExceptionEventArgs e)
        {
            // The view model decides what error text and exception mode the grid shows when a row
            // fails validation.
            ViewModel.InvalidCurrentOROAllocation(sender, e);
        }

        ///валидация строки таблицы "Мощности отходов"
        private void TableViewOROAllocation_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            // Validating a row is also the point where it is saved, so a failing save keeps the
            // row in edit mode.
            ViewModel.SaveCurrentOROAllocation(e);
        }

        ///нарушения заполнения строк таблицы "Определяющие параметры назначения объектов размещения отходов"
        private void TableViewOROCapacity_InvalidRowException(object sender, InvalidRowExceptionEventArgs e)
        {
            ViewModel.InvalidCurrentOROCapacity(sender, e);
        }

        ///валидация таблицы "Определяющие параметры назначения объектов размещения отходов"
        private void TableViewOROCapacity_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            ViewModel.SaveCurrentOROCapacity(e);
        }

        ///проверить введены ли все необходимые данные для строки таблицы "Фактическое размещение"
        private void tableViewFacts_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            ViewModel.SaveFact(e);
        }

        private void TableViewPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Runs on both mouse and key preview, so the view model is prepared before either
            // input moves focus into a grid.
            ViewModel.BeforeTableFocused();
        }

        private void TableViewPreviewKeyDown(object sender, KeyEventArgs e)
        {
            ViewModel.BeforeTableFocused();
        }
    }
}
