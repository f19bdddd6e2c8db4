/*
 * Code-behind for a calculation tree page. It holds a view model, passed in by the caller or taken
 * from the shared ViewModelCalculate.CalculateInstance, and turns tree and search-box input into
 * calls on that model or on the tree items.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PelveRel.ViewModel.CalculateTree;
using DevExpress.Xpf.LayoutControl;

namespace PelveRel.View
{
    public partial class PageCalculate
    {
        /// <summary>Model of data</summary>
        public IViewModelCalculate ViewModel { get; set; }

        /// <summary>ctor</summary>
        public PageCalculate(IViewModelCalculate viewModel)
        {
            if (viewModel == null) throw new ArgumentNullException("viewModel");
            // The model is set before InitializeComponent, so it is already in place while the
            // XAML content loads.
            ViewModel = viewModel;
            InitializeComponent();
        }

        public PageCalculate()
            : this(ViewModelCalculate.CalculateInstance)
        {
        }

        void TreeViewSelectedItemChanged(object sender, RoutedEventArgs e)
        {
            var item = sender as TreeViewItem;
            if (item != null)
            {
                item.BringIntoView();
                // Marking the event handled stops it from reaching outer handlers, so only this
                // item scrolls into view.
                e.Handled = true;
            }
        }

        void AdiTextEdit_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ViewModel.Find.Execute(this);
            }
        }

        void treeViewCalculate_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var treeViewItem = DalsaZo.CommonHelper.VisualUpwardSearch(e.OriginalSource as DependencyObject);
            if (treeViewItem != null)
            {
                treeViewItem.Focus();
                e.Handled = true;
            }
        }
    }
}
