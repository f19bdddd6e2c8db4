using System.Windows;
using System.Windows.Controls;
using PelveRel.ViewModel.Poo;
using DevExpress.Xpf.Grid;


namespace PelveRel.View
{
    public partial class PagePoo
    {
        public ViewModelPoo ViewModel { get; set; }
        
    
        public PagePoo()
            : this(new ViewModelPoo())
        {
        }

        /// <summary>
        /// A null view model is rejected, and ViewModel is set before InitializeComponent so the
        /// handlers can rely on it.
        /// </summary>
        public PagePoo(ViewModelPoo viewModel)
        {
            if (viewModel == null)
                throw new System.ArgumentNullException("viewModel");
            ViewModel = viewModel;
            InitializeComponent();
        }



        ///код выбранный из выпадающего списка или веден вручную проверяется и присваивается соответствующий наименование
        private void tableViewFuel_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            // The row is checked and saved while it is being validated, so any error raised in
            // SavePooFuel keeps the row open for correction.
            ViewModel.SavePooFuel(e);
        }
        ///код выбранный из выпадающего списка или веден вручную проверяется и присваивается соответствующий наименование
        private void tableViewEmiss_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            ViewModel.SavePooEmiss(e);            
        }
    }
}
