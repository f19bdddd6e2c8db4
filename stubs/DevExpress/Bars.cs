// Stand-in for DevExpress (DevExpress.Xpf.Bars and DevExpress.Xpf.LayoutControl) over WPF's ToolBar, Button
// and GroupBox: a bar button is a Button in the toolbar that runs its Command and raises ItemClick.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Bars
{
	public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

	public class ItemClickEventArgs : RoutedEventArgs
	{
		public BarItem Item { get; set; }
	}

	public class BarItem : Button
	{
		public event ItemClickEventHandler ItemClick;

		protected override void OnClick()
		{
			base.OnClick();
			if (ItemClick != null) ItemClick(this, new ItemClickEventArgs { Item = this });
		}
	}

	public class BarButtonItem : BarItem { }

	public class ToolBarControl : ToolBar { }
}

namespace DevExpress.Xpf.LayoutControl
{
	public class GroupBox : System.Windows.Controls.GroupBox { }
}
