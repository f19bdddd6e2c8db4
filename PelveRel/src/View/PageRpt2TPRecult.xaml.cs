/*
 * Code-behind for a user control whose grid table view hands row validation to its view model for
 * saving, stores a cell's old value before edits and alerts the view model on mouse or key input.
 */
using System;
using DevExpress.Xpf.Core.ServerMode;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using PelveRel.ViewModel.RptWaste;


namespace PelveRel.View
{
    /// <summary>
    /// Interaction logic for PageRpt2TPRecult.xaml
    /// </summary>
    public partial class PageRpt2TPRecult : UserControlViewBase
    {
        public ViewModelRpt2TPRecult ViewModel { get; set; }

        public PageRpt2TPRecult(ViewModelRpt2TPRecult viewModel)
        {
            // Null is rejected here so the handlers below can use ViewModel without checks.
            if (viewModel == null) throw new ArgumentNullException("viewModel");

            this.ViewModel = viewModel;

            this.InitializeComponent();
            
        }

        public PageRpt2TPRecult()
            : this(new ViewModelRpt2TPRecult())
        {
        }

        private void TableView_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            this.ViewModel.SaveFact(e);
        }

        private void TableView_CellValueChanging(object sender, CellValueChangedEventArgs e)
        {
            // A null old value, as from an empty cell, leaves OldId as it was.
            if (e.OldValue != null) this.ViewModel.CurrentOkved.OldId = e.OldValue.ToString();
        }

        private void TableView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {

            // Preview events fire before the grid handles the click, so this runs first.
            this.ViewModel.BeforeTableFocused();

        }

        private void TableView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Same call for keyboard input, so either input route runs it first.
            this.ViewModel.BeforeTableFocused();
        }
        	
     }
}
