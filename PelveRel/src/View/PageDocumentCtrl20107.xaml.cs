/*
 * Code-behind for a page of linked DevExpress grids, driven by an IViewModelDocumentCtrl20107.
 * Grid events are handed to the view model: row validation calls the Save methods, invalid-row
 * events call the InvalidCurrent methods, and new-row events call the Init methods. Changes of the
 * current row cascade filters down the grids. Picking a row in dgCObject filters dgWastePollutant,
 * and picking a pollutant refilters the two limit grids and dgWasteNormy.
 */
namespace PelveRel.View
{
    using PelveRel.ViewModel.DocumentCtrl.DocumentCtrl20107;
    using DevExpress.Data.Filtering;
    using DevExpress.Xpf.Core;
    using DevExpress.Xpf.Grid;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class PageDocumentCtrl20107 : UserControlViewBase
    {
        /// <summary>
        /// Hides the base ViewModel with the specific interface type. It is assigned before
        /// InitializeComponent runs.
        /// </summary>
        public new IViewModelDocumentCtrl20107 ViewModel { get; set; }

        public PageDocumentCtrl20107(IViewModelDocumentCtrl20107 viewModel)
        {
            if (viewModel == null)
                throw new ArgumentNullException("viewModel");
            this.ViewModel = viewModel;
            InitializeComponent();
            // AllowInfiniteGridSize is static, so this changes a setting shared by all DevExpress
            // grids, not only this page.
            DataControlBase.AllowInfiniteGridSize = true;
        }
        /// <summary>
        /// Each page built this way gets its own new ViewModelDocumentCtrl20107.
        /// </summary>
        public PageDocumentCtrl20107() : this(new ViewModelDocumentCtrl20107())
        {
        }

        /// <summary>
        /// The invalid-row handlers reach the view model through DataContext cast to the concrete
        /// class, not through the ViewModel property.
        /// </summary>
        private void TableViewDocWastePollution_InvalidRowException(object sender, InvalidRowExceptionEventArgs e)
        {
            (this.DataContext as ViewModelDocumentCtrl20107).InvalidCurrentDocWastePollution(sender, e);
        }

        private void TableVieWasteLimit_InvalidRowException(object sender, InvalidRowExceptionEventArgs e)
        {
            (this.DataContext as ViewModelDocumentCtrl20107).InvalidCurrentWasteLimit(sender, e);
        }
        /// <summary>
        /// Saving happens inside row validation. If the view model marks the row invalid, the grid
        /// then raises InvalidRowException.
        /// </summary>
        private void TableVieWasteLimit_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            ViewModel.SaveWasteLimit(e);
        }
        private void TableViewWasteTrLimit_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            ViewModel.SaveWasteTrLimit(e);
        }
        private void TableViewWasteNormy_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            ViewModel.SaveWasteNormy(e);   
        }
        private void TableViewWasteTrLimit_InvalidRowException(object sender, InvalidRowExceptionEventArgs e)
        {
            (this.DataContext as ViewModelDocumentCtrl20107).InvalidCurrentWasteTrLimit(sender, e);
        }
        
        private void dgWastePollutant_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            // With no current pollutant, or a null id, wasteId is the empty string. The filters
            // below then compare against "" rather than being removed.
            string wasteId = ViewModel.Model.CurrentDocWastePollutant != null ? ViewModel.Model.CurrentDocWastePollutant.WastePollutantId ?? string.Empty : string.Empty;
            // In this mode the limit grids follow the current object, and are unfiltered when
            // there is none. Otherwise they follow the pollutant, and any DocObjId column filter
            // is cleared.
            if (ViewModel.Model.IsNotWasteFiltered)
            {
                if (ViewModel.Model.CurrentDocCobject != null)
                {
                    string docId = ViewModel.Model.CurrentDocCobject.Id ?? string.Empty;
                    dgWasteLimitYear.FilterCriteria = new BinaryOperator("DocObjId", docId);
                    dgWasteTrLimitYear.FilterCriteria = new BinaryOperator("DocObjId", docId);
                }
                else
                {
                    dgWasteLimitYear.FilterCriteria = null;
                    dgWasteTrLimitYear.FilterCriteria = null;
                }
                
            }
            else
            {
                dgWasteLimitYear.FilterCriteria = new BinaryOperator("WastePollutantId", wasteId);
                dgWasteTrLimitYear.FilterCriteria = new BinaryOperator("WastePollutantId", wasteId);

                dgWasteLimitYear.ClearColumnFilter("DocObjId");
                dgWasteTrLimitYear.ClearColumnFilter("DocObjId");
            }
            // The norms grid is filtered by pollutant in both modes.
            dgWasteNormy.FilterCriteria = new BinaryOperator("WastePollutantId", wasteId);

        }
        private void PreviewKeyDownTable(object sender, KeyEventArgs e)
        {
            // Key and mouse previews both notify the view model before the grid handles the input.
            this.ViewModel.BeforeTableFocused();
        }
        private void PreviewMouseDownTable(object sender, MouseButtonEventArgs e)
        {
            this.ViewModel.BeforeTableFocused();
        }

        private void dgCObject_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            // With no new item, the literal "!" is used so a filter stays in place. Otherwise the
            // id is read from the model's current object, not from e.NewItem.
            dgWastePollutant.FilterCriteria = new BinaryOperator("DocObjId", e.NewItem == null ? "!" : ViewModel.Model.CurrentDocCobject.Id);
        }
        private void TableView_InvalidRowException(object sender, InvalidRowExceptionEventArgs e)
        {
            // Only rows with error text get the message box. Setting ExceptionMode and Handled
            // replaces the grid's own error handling with it.
            if (e.ErrorText != null)
            {
                DXMessageBox.Show(e.ErrorText, "Ошибка", MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                e.ExceptionMode = ExceptionMode.Ignore;
                e.Handled = true;
                // When a row is present, focus returns to the view and moves one row forward.
                if (e.Row != null)
                {
                    (sender as TableView).Focus();
                    (sender as TableView).MoveNextRow();
                }
            }
        }

        /// <summary>
        /// The view model prepares the new limit line.
        /// </summary>
        private void TableVieWasteLimit_InitNewRow(object sender, InitNewRowEventArgs e)
        {
            this.ViewModel.InitWasteLimitLine();
        }

        private void TableVieWasteTrLimit_InitNewRow(object sender, InitNewRowEventArgs e)
        {
            this.ViewModel.InitWasteTrLimitLine();
        }
    }
}
