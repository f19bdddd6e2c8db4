/*
 * Connects the grids of a WPF page to a ViewModelCObject. Each table's row validation calls a
 * matching Save method with the event arguments; SaveDispMeans and SaveMeasuring are shared
 * between tables and also receive a number identifying the sender. Cell-change handlers record the
 * old value on the view model's current item before the edit lands, and preview mouse and key
 * input calls BeforeTableFocused first. A combo box's editable text is capped at 250 characters
 * once its template is loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Mvvm.UI;
using System.Windows.Interop;
using DevExpress.Data.Async;
using System.Windows.Controls.Primitives;
using PelveRel.ViewModel.CObject;

namespace PelveRel.View
{
    /// <summary>
    /// Логика взаимодействия для PageObjTerritory.xaml
    /// </summary>
    public partial class PageObjTerritory : UserControlViewBase
    {
        public ViewModelCObject ViewModel { get; set; }

        public PageObjTerritory()
            : this(new ViewModelCObject())
        { }

        public PageObjTerritory(ViewModelCObject viewModel)
        {
            if (viewModel == null)
                throw new ArgumentNullException("viewModel");

            ViewModel = viewModel;

            InitializeComponent();
        }

        /// <summary>
        /// Ограничение длины текста в выпадающем списке
        /// </summary>
        private void ComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            (((ComboBox)sender).Template.FindName("PART_EditableTextBox", ((ComboBox)sender)) as TextBox).MaxLength = 250;
        }

        #region Grid

        private void tableViewCoord_ValidateRow(object sender, DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {
            ViewModel.SaveCoord(e);
        }

        private void tableViewProductionValue_ValidateRow(object sender, DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {
            ViewModel.SaveProductionValue(e);
        }

        private void tableViewTechUse_ValidateRow(object sender, DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {
            ViewModel.SaveTechUse(e);
        }

        private void tableViewReduceAction_ValidateRow(object sender, DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {
            ViewModel.SaveReduceAction(e);
        }

        /// <summary>
        /// SaveDispMeans serves three tables, told apart by the second argument: 1 here for the
        /// Emiss table, 2 for Water and 3 for Waste.
        /// </summary>
        private void tableViewDispMeansEmiss_ValidateRow(object sender, DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {
            ViewModel.SaveDispMeans(e, 1);
        }

        /// <summary>
        /// SaveMeasuring uses the same numbering, with 1 for Emiss and 2 for Water; no Waste table
        /// on this page calls it.
        /// </summary>
        private void tableViewMeasuringEmiss_ValidateRow(object sender, DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {
            ViewModel.SaveMeasuring(e, 1);
        }

        private void tableViewDispMeansWater_ValidateRow(object sender, DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {
            ViewModel.SaveDispMeans(e, 2);
        }

        private void tableViewMeasuringWater_ValidateRow(object sender, DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {
            ViewModel.SaveMeasuring(e, 2);
        }

        private void tableViewDispMeansWaste_ValidateRow(object sender, DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {
            ViewModel.SaveDispMeans(e, 3);
        }

        /// <summary>
        /// Runs while the cell is still changing, so OldValue is the value before the edit; a null
        /// old value, as in an empty cell, leaves OldId at whatever it held before.
        /// </summary>
        private void TableView_CellValueChanging(object sender, DevExpress.Xpf.Grid.CellValueChangedEventArgs e)
        {
            if (e.OldValue != null)
                ViewModel.CurrentOkved.OldId = e.OldValue.ToString();
        }
        /// <summary>
        /// Same capture as above, written to CurrentClassifCriteria instead of CurrentOkved.
        /// </summary>
        private void TableViewClassifCriteria_CellValueChanging(object sender, DevExpress.Xpf.Grid.CellValueChangedEventArgs e)
        {
            if (e.OldValue != null)
                ViewModel.CurrentClassifCriteria.OldId = e.OldValue.ToString();
        }

        #endregion

        #region ViewModel

        /// <summary>
        /// Preview events tunnel before the grid processes the input, letting BeforeTableFocused
        /// run ahead of the grid's own response.
        /// </summary>
        private void TableView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ViewModel.BeforeTableFocused();
        }

        private void TableView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ViewModel.BeforeTableFocused();
        }

        #endregion
    }
}
