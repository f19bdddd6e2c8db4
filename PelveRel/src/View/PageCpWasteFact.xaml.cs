/*
 * Window for editing waste facts through an IViewModelCpWasteFact, either passed in or created by
 * the parameterless constructor. The view model is stored before the XAML is loaded, and edits in
 * the Docs grid only flag the model as changed.
 */
namespace PelveRel.View {
    using System;
    using System.Windows;
    using PelveRel.ViewModel.CpWasteFact;
    using DevExpress.Xpf.Grid;

    /// <summary>
    /// Interaction logic for PageCpWasteFact.xaml
    /// </summary>
    public partial class PageCpWasteFact : Window {

        #region Constructor
        public PageCpWasteFact(IViewModelCpWasteFact viewModel) {
            // A null view model is rejected here because the cell handler dereferences it.
            if (viewModel == null) throw new ArgumentNullException("viewModel");

            ViewModel = viewModel;

            InitializeComponent();
        }

        public PageCpWasteFact() : this(new ViewModelCpWasteFact())
        {

        }
        #endregion Constructor

        #region Properties
        public IViewModelCpWasteFact ViewModel { get; set; }
        #endregion Properties

        private void Docs_CellValueChanged(object sender, CellValueChangedEventArgs e) {
            ViewModel.Model.IsChanged = true;
        }

    }
}
