// Plain stand-in for DevExpress (DevExpress.Xpf.Bars and DevExpress.Xpf.LayoutControl); builds only, no DevExpress behaviour.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Bars
{
	public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

	public class ItemClickEventArgs : RoutedEventArgs { }

	public class BarItem : FrameworkContentElement
	{
		public object Content { get; set; }
		public event ItemClickEventHandler ItemClick;
	}

	public class BarButtonItem : BarItem { }

	public class ToolBarControl : ItemsControl { }
}

namespace DevExpress.Xpf.LayoutControl
{
	public class GroupBox : System.Windows.Controls.GroupBox { }
}
