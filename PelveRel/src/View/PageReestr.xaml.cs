/*
 * Code-behind for a registry tree page. The parameterless constructor uses the shared
 * ViewModelReestr.ReestrInstance, so those pages share one view model. The handlers scroll a
 * selected item into view only when it lies outside the viewport, and reset horizontal scroll once
 * per newly selected object. Enter in the search box runs Find, and a right click focuses the item
 * under the pointer.
 */
namespace PelveRel.View
{
    using PelveRel.ViewModel;
    using PelveRel.ViewModel.ReestrTree;
    using DalsaZo;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class PageReestr : UserControl
    {
        public PageReestr()
            : this(ViewModelReestr.ReestrInstance)
        {
        }

        public IViewModelReestr ViewModel { get; set; }

        public PageReestr(IViewModelReestr viewModel)
        {
            if (viewModel == null)
                throw new ArgumentNullException("viewModel");

            this.ViewModel = viewModel;
            this.InitializeComponent();
        }

        /// <summary>
        /// Id of the selected object for which horizontal scroll was last reset. It starts null.
        /// </summary>
        string oldId;

        private void TreeViewSelectedItemChanged(object sender, RoutedEventArgs e)
        {
            if (sender == null) return;
            var item = (TreeViewItem)sender;
            // Top-left corner of the item, in tree coordinates.
            var pos2 = item.TransformToAncestor(this.treeViewReestr).Transform(new Point(0, 0));
            var viewer = (ScrollViewer)this.treeViewReestr.Template.FindName("ScrollViewer", this.treeViewReestr);
            // Example: with a viewport of 400, an item at Y=380 with height 30 ends at 410, which
            // is past 400, so it is scrolled into view.
            if (pos2.Y < 0 || pos2.Y + item.ActualHeight > viewer.ViewportHeight)
                item.BringIntoView();

            e.Handled = true;
        }

        private void treeViewReestr_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // If the selection has not changed, the event is left unhandled.
            if (oldId == this.ViewModel.Model.SelectedObject?.Id) return;

            ((ScrollViewer)this.treeViewReestr.Template.FindName("ScrollViewer", this.treeViewReestr)).ScrollToLeftEnd();
            oldId = this.ViewModel.Model.SelectedObject?.Id;

            e.Handled = true;
        }

        private void AdiTextEdit_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // The page itself is passed as the command parameter.
                this.ViewModel.Find.Execute(this);
            }
        }

        private void treeViewReestr_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The element under the pointer is passed to CommonHelper.VisualUpwardSearch. Any item
            // it returns gets focus before the right-button event is marked handled.
            var item = CommonHelper.VisualUpwardSearch(e.OriginalSource as DependencyObject);
            if (item != null) item.Focus();
            e.Handled = true;
        }
    }
}
