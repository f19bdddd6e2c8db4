/*
 * Forwards grid events of a WPF page to a ViewModelWaterObject: row validation hands its event
 * arguments to SaveFact, and mouse or key input on a table first calls BeforeTableFocused. The
 * constructors store a non-null view model before loading the markup.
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
    /// Логика взаимодействия для PageObjOut.xaml
    /// </summary>
    public partial class PageObjOut : UserControlViewBase
    {
        public ViewModelWaterObject ViewModel { get; set; }

        public PageObjOut()
            : this(new ViewModelWaterObject())
        { }

        public PageObjOut(ViewModelWaterObject viewModel)
        {
            if (viewModel == null)
                throw new ArgumentNullException("viewModel");

            ViewModel = viewModel;

            InitializeComponent();
        }

        #region Grid

        private void tableViewFacts_ValidateRow(object sender, DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {
            // The event arguments are passed on unchanged, leaving any handling of the row to
            // SaveFact.
            ViewModel.SaveFact(e);
        }

        #endregion

        #region ViewModel

        /// <summary>
        /// Preview events tunnel down before the grid handles the click, so BeforeTableFocused runs
        /// ahead of the grid's own response.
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
