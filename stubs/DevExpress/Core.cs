// Stand-in for DevExpress (DevExpress.Xpf.Core and the XAML namespace map) over WPF's MessageBox and TabControl.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/core", "DevExpress.Xpf.Core")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/grid", "DevExpress.Xpf.Grid")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/grid", "DevExpress.Xpf.Grid.LookUp")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/editors", "DevExpress.Xpf.Editors")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/editors", "DevExpress.Xpf.Editors.Settings")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/bars", "DevExpress.Xpf.Bars")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/layoutcontrol", "DevExpress.Xpf.LayoutControl")]

namespace DevExpress.Xpf.Core
{
	public static class DXMessageBox
	{
		public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button) { return MessageBox.Show(messageBoxText, caption, button); }
		public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon) { return MessageBox.Show(messageBoxText, caption, button, icon); }
		public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
		{
			// Before any window exists the program asks with no owner, which WPF's owner overload refuses.
			return owner == null ? MessageBox.Show(messageBoxText, caption, button, icon) : MessageBox.Show(owner, messageBoxText, caption, button, icon);
		}
	}

	public class DXTabControl : TabControl
	{
		public DXTabItem SelectedContainer { get { return (DXTabItem)ItemContainerGenerator.ContainerFromItem(SelectedItem); } }
	}

	public class DXTabItem : TabItem { }

	public class Theme
	{
		public static readonly Theme Office2007Blue = new Theme("Office2007Blue");
		Theme(string name) { Name = name; }
		public string Name { get; private set; }
	}

	public static class ApplicationThemeHelper
	{
		/// <summary>
		/// Setting the name only stores it in this stub, while DevExpress applies the named theme
		/// to the application's windows.
		/// </summary>
		public static string ApplicationThemeName { get; set; }
	}
}
