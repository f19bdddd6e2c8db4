/*
 * Code-behind for a page bound to a ViewModelPooJoin. It rejects a null view model, and the
 * parameterless form creates a fresh view model for each page.
 */
namespace PelveRel.View
{
    using PelveRel.ViewModel.Poo;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    public partial class PagePooJoin : UserControl
    {
        public PagePooJoin(ViewModelPooJoin viewModel)
        {
            if (viewModel == null)
                throw new ArgumentNullException("viewModel");

            this.ViewModel = viewModel;
            this.InitializeComponent();
        }

        public PagePooJoin()
            : this(new ViewModelPooJoin())
        {
        }

        public ViewModelPooJoin ViewModel { get; set; }
    }
}
