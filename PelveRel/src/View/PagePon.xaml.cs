/*
 * Code-behind for the payments tab, which only creates the view and stores its ViewModelPon.
 */
using System.Windows.Controls;
using PelveRel.ViewModel.Poo;

namespace PelveRel.View
{
    /// <summary>
    /// Вкладка "Сведения о платежах" в ПОО
    /// </summary>
    public partial class PagePon
    {
        public ViewModelPon ViewModel { get; set; }


        public PagePon()
            : this(new ViewModelPon())
        {
        }

        public PagePon(ViewModelPon viewModel)
        {
            if (viewModel == null)
                throw new System.ArgumentNullException("viewModel");
            // Assigned before InitializeComponent; a null view model is rejected with
            // ArgumentNullException.
            ViewModel = viewModel;
            InitializeComponent();
        }
    }
}
