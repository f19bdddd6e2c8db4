/*
 * Code-behind for the 2-ТП report page. It holds a ViewModelRpt2TP that raises a change notice
 * when replaced, and passes grid events to it: row validation saves facts, cell edits record the
 * old value, and mouse or key presses call BeforeTableFocused before the grid handles them.
 */
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.Grid.LookUp;
using DevExpress.Xpf.Layout.Core;
using System;
using System.Windows;
using System.Windows.Input;
using PelveRel.ViewModel.ReportTree;
using PelveRel.ViewModel.RptWaste;


namespace PelveRel.View
{
    /// <summary> Страница отчета 2-ТП </summary>
    [Notify()]
    public partial class PageRpt2TP : UserControlViewBase
    {
        private ViewModelRpt2TP _viewModel;

        public ViewModelRpt2TP ViewModel
        {
            get { return _viewModel; }
            set
            {
                // A notice is raised only when a different instance is assigned; setting the same
                // one again raises nothing.
                if (!ReferenceEquals(_viewModel, value))
                {
                    _viewModel = value;
                    RaisePropertyChanged("ViewModel");
                }
            }
        }

        public PageRpt2TP(ViewModelRpt2TP viewModel)
        {
            if (viewModel == null) throw new ArgumentNullException("viewModel");
            ViewModel = viewModel;
            InitializeComponent();
        }
        
        /// <summary>
        /// Each page built without arguments gets its own new model.
        /// </summary>
        public PageRpt2TP()
            : this(new ViewModelRpt2TP())
        {
        }

        private void TableView_ValidateRow(object sender, DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {
            ViewModel.SaveFact(e);
        }

        private void TableView_CellValueChanging(object sender, DevExpress.Xpf.Grid.CellValueChangedEventArgs e)
        {
            // Null old values are skipped, so OldId keeps whatever it held before.
            if (e.OldValue != null) ViewModel.CurrentOkved.OldId = e.OldValue.ToString();
        }

        private void TableView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.ViewModel.BeforeTableFocused();
        }

        private void TableView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            this.ViewModel.BeforeTableFocused();
        }


        private void EditFact(object sender, MouseButtonEventArgs e)
        {
            // The mouse handler passes null to editFact.
            ViewModel.editFact(null);
        }


    }
}
