/*
 * Code-behind for a document page with a discharge-object grid and a permitted-discharge-limit
 * grid, where the second grid is filtered by the object chosen in the first. Validation and
 * invalid-row events of both grids go straight to methods of the ViewModelDocumentCtrl20075 held
 * in DataContext, so DataContext must be that type. Preview key and mouse events call
 * BeforeTableFocused before the grid handles the input.
 */
using System;
using PelveRel.ViewModel.DocumentCtrl.DocumentCtrl20075;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Grid;
using System.Windows.Input;


namespace PelveRel.View
{
    /// <summary>
    /// Логика взаимодействия для PageDocumentCtrl20075.xaml
    /// </summary>
    public partial class PageDocumentCtrl20075 : UserControlViewBase
    {
        public IViewModelDocumentCtrl20075 ViewModel { get; set; }

        /// <summary>
        /// A null view model throws ArgumentNullException. ViewModel is assigned before
        /// InitializeComponent.
        /// </summary>
        public PageDocumentCtrl20075(IViewModelDocumentCtrl20075 viewModel)
        {
            if (viewModel == null) throw new ArgumentNullException("viewModel");

            ViewModel = viewModel;
            InitializeComponent();
        }

        public PageDocumentCtrl20075()
            : this(new ViewModelDocumentCtrl20075())
        {
        }

        #region Таблица "Сброс загрязняющих веществ в поверхностные водные объекты"

        private void TableViewDocCobj_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            (DataContext as ViewModelDocumentCtrl20075).SaveCurrentDocCobject(e);
        }

        private void TableViewDocCobj_InvalidRowException(object sender, InvalidRowExceptionEventArgs e)
        {
            (DataContext as ViewModelDocumentCtrl20075).InvalidCurrentDocCobject(sender, e);
        }
        #endregion

        #region Таблица "Нормативы допустимых сбросов"
        private void TableViewDocCobjWaterLimit_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            (DataContext as ViewModelDocumentCtrl20075).SaveWaterLimit(e);
        }

        private void TableViewDocCobjWaterLimit_InvalidRowException(object sender, InvalidRowExceptionEventArgs e)
        {
            (DataContext as ViewModelDocumentCtrl20075).InvalidCurrentWaterLimit(sender, e);
        }
        #endregion

        #region При выборе строки из таблицы 1 переходим на выбор строки из таблицы 2
        private void dgDocCObject_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            // The id is read from ViewModel.Model.CurrentDocCobject rather than e.NewItem, so that
            // property must already match the newly current row. With no current row, DocObjId is
            // compared to a fixed literal.
            dgDocCObjectWaterLimit.FilterCriteria = new BinaryOperator("DocObjId", (e.NewItem == null) ? "!" : ViewModel.Model.CurrentDocCobject.Id, BinaryOperatorType.Equal);
        }
        #endregion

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
