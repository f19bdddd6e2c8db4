/*
 * Code-behind for the update window. On load it clears the system-menu style, so the title bar has
 * no close box, and it scrolls the log box to the end whenever its text grows.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using DevExpress.Xpf.Editors;



namespace NordaVio.PresentationLayer.View
{
	/// <summary>
	/// Interaction logic for UpdateWindow.xaml
	/// </summary>
	public partial class UpdateWindow : Window
	{
		[DllImport("user32.dll", SetLastError = true)]
		private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

		[DllImport("user32.dll")]
		static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

		public UpdateWindow()
		{
			this.InitializeComponent();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			IntPtr hWnd = new WindowInteropHelper(this).Handle;
			const int GWL_STYLE = -16;
			const int WS_SYSMENU = 0x80000;
			// Clearing WS_SYSMENU in the GWL_STYLE value removes the title bar's system menu and
			// close button.
			int ws = GetWindowLong(hWnd, GWL_STYLE);
			ws = ws & ~WS_SYSMENU;
			SetWindowLong(hWnd, GWL_STYLE, ws);

			this.Activate();
		}


		private void teLog_EditValueChanged(object sender, EditValueChangedEventArgs e)
		{
			if (teLog.EditCore != null)
			{
				// Scrolls only when the text grew by more than three characters, as when a new log
				// line is appended.
				if (((object)e.NewValue).ToString().Length - ((object)e.OldValue ?? "").ToString().Length > 3)
				{
					((TextBox)teLog.EditCore).ScrollToEnd();
				}
			}
		}

	}
}
