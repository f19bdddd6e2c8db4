// Plain stand-in for DevExpress (DevExpress.Xpf.Editors); builds only, no DevExpress behaviour.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
	public delegate void EditValueChangedEventHandler(object sender, EditValueChangedEventArgs e);

	public class EditValueChangedEventArgs : RoutedEventArgs
	{
		public object OldValue { get; set; }
		public object NewValue { get; set; }
	}

	public class BaseEdit : Control
	{
		public static readonly DependencyProperty EditValueProperty =
			DependencyProperty.Register("EditValue", typeof(object), typeof(BaseEdit));

		public object EditValue { get { return GetValue(EditValueProperty); } set { SetValue(EditValueProperty, value); } }
		public FrameworkElement EditCore { get; set; }
		public event EditValueChangedEventHandler EditValueChanged;
	}

	public class TextEdit : BaseEdit
	{
		public bool AllowSpinOnMouseWheel { get; set; }
	}

	public class SpinEdit : TextEdit { }

	public class DateEdit : TextEdit { }

	public class ComboBoxEdit : TextEdit { }

	public class CheckEdit : BaseEdit { }
}
