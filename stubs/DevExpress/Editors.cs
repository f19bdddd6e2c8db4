// Stand-in for DevExpress (DevExpress.Xpf.Editors and DevExpress.Xpf.Editors.Settings), built on WPF's own
// controls: each editor hosts one WPF control (EditCore) whose value is bound to EditValue.
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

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
		public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register("EditValue", typeof(object), typeof(BaseEdit),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((BaseEdit)d).OnEditValueChanged(e.OldValue, e.NewValue)));
		public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(BaseEdit),
			new PropertyMetadata(false, (d, e) => ((BaseEdit)d).OnIsReadOnlyChanged((bool)e.NewValue)));

		public BaseEdit()
		{
			Focusable = false;
			EditCore = CreateEditCore();
			if (EditCore != null) AddVisualChild(EditCore);
		}

		public object EditValue { get { return GetValue(EditValueProperty); } set { SetValue(EditValueProperty, value); } }
		public bool IsReadOnly { get { return (bool)GetValue(IsReadOnlyProperty); } set { SetValue(IsReadOnlyProperty, value); } }
		public FrameworkElement EditCore { get; private set; }
		public event EditValueChangedEventHandler EditValueChanged;

		protected virtual FrameworkElement CreateEditCore() { return null; }

		protected virtual void OnEditValueChanged(object oldValue, object newValue)
		{
			if (EditValueChanged != null) EditValueChanged(this, new EditValueChangedEventArgs { OldValue = oldValue, NewValue = newValue });
		}

		/// <summary>
		/// Any control other than a text box only stops taking the mouse here, so the keyboard can
		/// still change it, while a read-only DevExpress editor refuses every edit.
		/// </summary>
		protected virtual void OnIsReadOnlyChanged(bool value)
		{
			var box = EditCore as TextBox;
			if (box != null) box.IsReadOnly = value;
			else if (EditCore != null) EditCore.IsHitTestVisible = !value;
		}

		protected void BindToThis(FrameworkElement target, DependencyProperty property, string path, IValueConverter converter, UpdateSourceTrigger trigger)
		{
			target.SetBinding(property, new Binding(path) { Source = this, Mode = BindingMode.TwoWay, Converter = converter, UpdateSourceTrigger = trigger });
		}

		protected override int VisualChildrenCount { get { return EditCore == null ? 0 : 1; } }
		protected override Visual GetVisualChild(int index) { return EditCore; }
		protected override Size MeasureOverride(Size constraint) { if (EditCore == null) return new Size(); EditCore.Measure(constraint); return EditCore.DesiredSize; }
		protected override Size ArrangeOverride(Size size) { if (EditCore != null) EditCore.Arrange(new Rect(size)); return size; }
	}

	/// <summary>Text box over EditValue; the text typed is handed back as ParseText makes it, and the outer binding converts it.</summary>
	public class TextEdit : BaseEdit
	{
		/// <summary>
		/// Stored only, so the mouse wheel never changes the value here, while DevExpress spins a
		/// numeric value with the wheel when this is true.
		/// </summary>
		public bool AllowSpinOnMouseWheel { get; set; }

		protected override FrameworkElement CreateEditCore()
		{
			var box = new TextBox();
			BindToThis(box, TextBox.TextProperty, "EditValue", new TextConverter(this, box), UpdateSourceTrigger.PropertyChanged);
			return box;
		}

		protected virtual object ParseText(string text) { return text; }

		class TextConverter : IValueConverter
		{
			readonly TextEdit edit;
			readonly TextBox box;
			public TextConverter(TextEdit edit, TextBox box) { this.edit = edit; this.box = box; }

			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				// The text the user is typing stays as typed while it still means the same value.
				if (value != null && box.Text != null && Equals(edit.ParseText(box.Text), value)) return box.Text;
				return System.Convert.ToString(value, CultureInfo.CurrentCulture);
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) { return edit.ParseText((string)value); }
		}
	}

	/// <summary>Numeric editor: the text is read as a decimal and handed back in the bound property's own type (WPF doesn't write a decimal into a byte, short or int).</summary>
	public class SpinEdit : TextEdit
	{
		/// <summary>
		/// Shows no spin buttons, unlike DevExpress's SpinEdit, so the value changes only by
		/// typing.
		/// </summary>
		protected override object ParseText(string text)
		{
			if (string.IsNullOrWhiteSpace(text)) return null;
			decimal value;
			if (!decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out value)) return text;
			var binding = GetBindingExpression(EditValueProperty);
			var property = binding == null || binding.ResolvedSource == null ? null : TypeDescriptor.GetProperties(binding.ResolvedSource)[binding.ResolvedSourcePropertyName];
			if (property == null || property.PropertyType == typeof(object)) return value;
			// A value out of the property's range stays text, as text that is no number does.
			try { return Convert.ChangeType(value, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType, CultureInfo.CurrentCulture); }
			catch (OverflowException) { return text; }
		}
	}

	/// <summary>Password box: EditValue carries the password, which is not shown.</summary>
	public class PasswordBoxEdit : TextEdit
	{
		protected override FrameworkElement CreateEditCore()
		{
			var box = new PasswordBox();
			box.PasswordChanged += (s, e) => SetCurrentValue(EditValueProperty, box.Password);
			return box;
		}

		protected override void OnEditValueChanged(object oldValue, object newValue)
		{
			var box = (PasswordBox)EditCore;
			if (box.Password != (newValue as string ?? string.Empty)) box.Password = newValue as string ?? string.Empty;
			base.OnEditValueChanged(oldValue, newValue);
		}
	}

	public class DateEdit : TextEdit
	{
		protected override FrameworkElement CreateEditCore()
		{
			var picker = new DatePicker();
			BindToThis(picker, DatePicker.SelectedDateProperty, "EditValue", new DateConverter(), UpdateSourceTrigger.PropertyChanged);
			return picker;
		}

		class DateConverter : IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				if (value is DateTime) return (DateTime?)value;
				DateTime date;
				return value is string && DateTime.TryParse((string)value, CultureInfo.CurrentCulture, DateTimeStyles.None, out date) ? (DateTime?)date : null;
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) { return value; }
		}
	}

	/// <summary>Combo box over ItemsSource: EditValue is the selected item's ValueMember (the item itself without one).</summary>
	public class LookUpEditBase : TextEdit
	{
		public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(LookUpEditBase));
		public static readonly DependencyProperty DisplayMemberProperty = DependencyProperty.Register("DisplayMember", typeof(string), typeof(LookUpEditBase),
			new PropertyMetadata(null, (d, e) => ((ComboBox)((LookUpEditBase)d).EditCore).DisplayMemberPath = (string)e.NewValue));
		public static readonly DependencyProperty ValueMemberProperty = DependencyProperty.Register("ValueMember", typeof(string), typeof(LookUpEditBase),
			new PropertyMetadata(null, (d, e) => ((ComboBox)((LookUpEditBase)d).EditCore).SelectedValuePath = (string)e.NewValue));
		public static readonly DependencyProperty IsTextEditableProperty = DependencyProperty.Register("IsTextEditable", typeof(bool), typeof(LookUpEditBase),
			new PropertyMetadata(true, (d, e) => ((ComboBox)((LookUpEditBase)d).EditCore).IsEditable = (bool)e.NewValue));
		public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(LookUpEditBase));

		public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
		public string DisplayMember { get { return (string)GetValue(DisplayMemberProperty); } set { SetValue(DisplayMemberProperty, value); } }
		public string ValueMember { get { return (string)GetValue(ValueMemberProperty); } set { SetValue(ValueMemberProperty, value); } }
		public bool IsTextEditable { get { return (bool)GetValue(IsTextEditableProperty); } set { SetValue(IsTextEditableProperty, value); } }
		public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }

		protected override FrameworkElement CreateEditCore()
		{
			var combo = new ComboBox { IsEditable = true };
			combo.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("ItemsSource") { Source = this });
			BindToThis(combo, Selector.SelectedValueProperty, "EditValue", null, UpdateSourceTrigger.PropertyChanged);
			combo.SetBinding(Selector.SelectedItemProperty, new Binding("SelectedItem") { Source = this, Mode = BindingMode.OneWayToSource });
			return combo;
		}
	}

	public class ComboBoxEdit : LookUpEditBase { }

	/// <summary>Check box: EditValue and IsChecked carry the same bool.</summary>
	public class CheckEdit : BaseEdit
	{
		public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(CheckEdit),
			new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => d.SetCurrentValue(EditValueProperty, e.NewValue)));
		public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(CheckEdit));

		public bool? IsChecked { get { return (bool?)GetValue(IsCheckedProperty); } set { SetValue(IsCheckedProperty, value); } }
		public object Content { get { return GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }

		protected override FrameworkElement CreateEditCore()
		{
			var box = new CheckBox();
			BindToThis(box, ToggleButton.IsCheckedProperty, "IsChecked", null, UpdateSourceTrigger.PropertyChanged);
			box.SetBinding(ContentControl.ContentProperty, new Binding("Content") { Source = this });
			return box;
		}

		protected override void OnEditValueChanged(object oldValue, object newValue)
		{
			SetCurrentValue(IsCheckedProperty, newValue as bool?);
			base.OnEditValueChanged(oldValue, newValue);
		}
	}
}

namespace DevExpress.Xpf.Editors.Settings
{
	/// <summary>How a grid column shows and edits its cells (GridColumn.EditSettings).</summary>
	public class BaseEditSettings : FrameworkContentElement { }

	/// <summary>
	/// Carries none of DevExpress's display format and mask settings, so a column with it is built
	/// as with no settings at all.
	/// </summary>
	public class TextEditSettings : BaseEditSettings { }

	/// <summary>
	/// Empty here, so GridColumn builds a plain text column for it, while DevExpress puts a spin
	/// editor in the cell.
	/// </summary>
	public class SpinEditSettings : TextEditSettings { }

	public class DateEditSettings : TextEditSettings { }

	public class CheckEditSettings : BaseEditSettings { }

	public class LookUpEditSettingsBase : TextEditSettings
	{
		public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(LookUpEditSettingsBase));

		public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
		public string DisplayMember { get; set; }
		public string ValueMember { get; set; }
		/// <summary>
		/// GridColumn never reads this, so the cell's combo box takes no typed text whatever it is
		/// set to, while DevExpress lets the user type into the lookup when it is true.
		/// </summary>
		public bool IsTextEditable { get; set; }
	}

	public class ComboBoxEditSettings : LookUpEditSettingsBase { }
}
