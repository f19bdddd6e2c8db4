/*
 * User control over a ViewModelEmissObject that forwards grid events from its table views to the
 * view model. Row validation in the tech-use and facts tables calls SaveTechUse or SaveFact with
 * the event arguments. A mouse or key press in a table view first calls BeforeTableFocused.
 */
using System;
using System.Windows;
using System.Windows.Input;
using PelveRel.ViewModel.CObject;
using DevExpress.Xpf.Grid;

namespace PelveRel.View
{
    /// <summary>
    /// Логика взаимодействия для PageObjShop.xaml
    /// </summary>
    public partial class PageObjShop : UserControlViewBase
    {
        public ViewModelEmissObject ViewModel { get; set; }

        public PageObjShop()
            : this(new ViewModelEmissObject()) { }

        public PageObjShop(ViewModelEmissObject viewModel)
        {
            if (viewModel == null) throw new ArgumentNullException("viewModel");
            ViewModel = viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// The grid's validation arguments are passed on unchanged, so the view model receives the
        /// row being validated.
        /// </summary>
        private void tableViewTechUse_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            ViewModel.SaveTechUse(e);
        }

        private void tableViewFacts_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            ViewModel.SaveFact(e);
        }

        /// <summary>
        /// Preview events fire before the grid handles the input, so BeforeTableFocused runs ahead
        /// of each click in the table.
        /// </summary>
        private void TableView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ViewModel.BeforeTableFocused();
        }

        /// <summary>
        /// A key press calls the same hook as a click, so keyboard entry into the table also runs
        /// BeforeTableFocused first.
        /// </summary>
        private void TableView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ViewModel.BeforeTableFocused();
        }
    }
}
