// Stand-in for DevExpress (DevExpress.Xpf.Grid and DevExpress.Xpf.Grid.LookUp), built on WPF's DataGrid:
// GridControl holds the rows, columns, filter and total summary; its TableView hosts the DataGrid and
// raises the row and cell events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Utils;
using DevExpress.Xpf.Editors.Settings;

namespace DevExpress.Utils
{
	public enum DefaultBoolean { Default, True, False }
}

namespace DevExpress.Xpf.Grid
{
	/// <summary>
	/// Has no ThrowException member, which DevExpress's ExceptionMode also offers.
	/// </summary>
	public enum ExceptionMode { DisplayError, NoAction, Ignore }

	public enum NewItemRowPosition { None, Top, Bottom }

	public enum AutoGenerateColumnsMode { None, AddNew, KeepOld, RemoveOld }

	public class GridColumn : FrameworkContentElement
	{
		public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(GridColumn));

		BaseEditSettings editSettings;

		public string FieldName { get; set; }
		public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }
		public DataGridLength Width { get; set; } = DataGridLength.Auto;
		int visibleIndex;
		public int VisibleIndex
		{
			get { return visibleIndex; }
			set { visibleIndex = value; if (Owner != null && Owner.DataGrid.Columns.Contains(DataGridColumn) && value < Owner.DataGrid.Columns.Count) DataGridColumn.DisplayIndex = value; }
		}
		internal DataGridColumn DataGridColumn { get; private set; }
		internal GridControl Owner { get; set; }
		public bool ReadOnly { get; set; }
		public DefaultBoolean AllowEditing { get; set; }
		public BaseEditSettings EditSettings
		{
			get { return editSettings; }
			set { if (editSettings != null) RemoveLogicalChild(editSettings); editSettings = value; if (value != null) AddLogicalChild(value); }
		}

		protected override IEnumerator LogicalChildren { get { return (editSettings == null ? new object[0] : new object[] { editSettings }).GetEnumerator(); } }

		internal DataGridColumn CreateDataGridColumn()
		{
			bool readOnly = ReadOnly || AllowEditing == DefaultBoolean.False;
			var binding = string.IsNullOrEmpty(FieldName) ? null : new Binding(FieldName) { Mode = readOnly ? BindingMode.OneWay : BindingMode.TwoWay };
			DataGridColumn column;
			var lookUp = EditSettings as LookUpEditSettingsBase;
			if (lookUp != null)
			{
				var combo = new DataGridComboBoxColumn { DisplayMemberPath = lookUp.DisplayMember, SelectedValuePath = lookUp.ValueMember };
				BindingOperations.SetBinding(combo, DataGridComboBoxColumn.ItemsSourceProperty, new Binding("ItemsSource") { Source = lookUp });
				if (string.IsNullOrEmpty(lookUp.ValueMember)) combo.SelectedItemBinding = binding; else combo.SelectedValueBinding = binding;
				column = combo;
			}
			else if (EditSettings is CheckEditSettings)
				column = new DataGridCheckBoxColumn { Binding = binding };
			else if (EditSettings is DateEditSettings && binding != null)
			{
				var text = new FrameworkElementFactory(typeof(TextBlock));
				text.SetBinding(TextBlock.TextProperty, new Binding(FieldName) { StringFormat = "d", ConverterCulture = CultureInfo.CurrentCulture });
				var picker = new FrameworkElementFactory(typeof(DatePicker));
				picker.SetBinding(DatePicker.SelectedDateProperty, new Binding(FieldName) { Mode = binding.Mode, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
				column = new DataGridTemplateColumn { CellTemplate = new DataTemplate { VisualTree = text }, CellEditingTemplate = new DataTemplate { VisualTree = picker }, SortMemberPath = FieldName };
			}
			else
			{
				if (binding != null) binding.ConverterCulture = CultureInfo.CurrentCulture;
				column = new DataGridTextColumn { Binding = binding };
			}
			BindingOperations.SetBinding(column, DataGridColumn.HeaderProperty, new Binding("Header") { Source = this, TargetNullValue = FieldName });
			column.Width = Width;
			column.IsReadOnly = readOnly;
			return DataGridColumn = column;
		}
	}

	public class GridSummaryItem : FrameworkContentElement
	{
		public string FieldName { get; set; }
		public SummaryItemType SummaryType { get; set; }
		public string DisplayFormat { get; set; }
	}

	public class DataControlBase : Control
	{
		/// <summary>
		/// Stored only and read nowhere, while DevExpress lets a grid be measured with infinite
		/// size when it is true.
		/// </summary>
		public static bool AllowInfiniteGridSize { get; set; }
	}

	public class GridControl : DataControlBase
	{
		public const int InvalidRowHandle = int.MinValue;
		public const int NewItemRowHandle = int.MinValue + 1;

		public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(GridControl),
			new PropertyMetadata(null, (d, e) => ((GridControl)d).OnItemsSourceChanged((IEnumerable)e.NewValue)));
		public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(GridControl),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((GridControl)d).CurrentItem = e.NewValue));
		public static readonly DependencyProperty CurrentItemProperty = DependencyProperty.Register("CurrentItem", typeof(object), typeof(GridControl),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((GridControl)d).OnCurrentItemChanged(e.OldValue, e.NewValue)));
		public static readonly DependencyProperty FilterCriteriaProperty = DependencyProperty.Register("FilterCriteria", typeof(CriteriaOperator), typeof(GridControl),
			new PropertyMetadata(null, (d, e) => ((GridControl)d).ApplyFilter()));

		readonly ObservableCollection<GridColumn> columns = new ObservableCollection<GridColumn>();
		readonly ObservableCollection<GridSummaryItem> totalSummary = new ObservableCollection<GridSummaryItem>();
		readonly TextBlock summaryText = new TextBlock { Visibility = Visibility.Collapsed };
		readonly DockPanel panel = new DockPanel();
		TableView view;
		string filterString;
		AutoGenerateColumnsMode autoGenerateColumns;

		public GridControl()
		{
			Focusable = false;
			DataGrid = new DataGrid { AutoGenerateColumns = false, SelectionMode = DataGridSelectionMode.Single, CanUserDeleteRows = false, CanUserAddRows = false };
			DockPanel.SetDock(summaryText, Dock.Bottom);
			panel.Children.Add(summaryText);
			panel.Children.Add(DataGrid);
			columns.CollectionChanged += (s, e) => { ChangeLogicalChildren(e); if (IsInitialized) BuildColumns(); };
			totalSummary.CollectionChanged += (s, e) => { ChangeLogicalChildren(e); UpdateSummary(); };
			((INotifyCollectionChanged)DataGrid.Items).CollectionChanged += (s, e) => UpdateSummary();
			DataGrid.SelectionChanged += (s, e) => { if (DataGrid.SelectedItem != CollectionView.NewItemPlaceholder) CurrentItem = DataGrid.SelectedItem; };
			View = new TableView();
		}

		internal DataGrid DataGrid { get; private set; }
		public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
		public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }
		public object CurrentItem { get { return GetValue(CurrentItemProperty); } set { SetValue(CurrentItemProperty, value); } }
		public CriteriaOperator FilterCriteria { get { return (CriteriaOperator)GetValue(FilterCriteriaProperty); } set { SetValue(FilterCriteriaProperty, value); } }
		public ObservableCollection<GridColumn> Columns { get { return columns; } }
		public ObservableCollection<GridSummaryItem> TotalSummary { get { return totalSummary; } }
		public event CurrentItemChangedEventHandler CurrentItemChanged;

		public AutoGenerateColumnsMode AutoGenerateColumns
		{
			get { return autoGenerateColumns; }
			// Every mode but None turns on the DataGrid's own column generation in the same way,
			// while DevExpress's AddNew, KeepOld and RemoveOld differ in how they treat the
			// columns already defined.
			set { autoGenerateColumns = value; DataGrid.AutoGenerateColumns = value != AutoGenerateColumnsMode.None; }
		}

		public TableView View
		{
			get { return view; }
			set
			{
				if (view != null) { view.Detach(); RemoveVisualChild(view); RemoveLogicalChild(view); }
				view = value ?? new TableView();
				AddLogicalChild(view);
				AddVisualChild(view);
				view.Attach(this, panel);
				InvalidateMeasure();
			}
		}

		/// <summary>The criteria language's Contains([Field], 'text') terms joined by Or, as the finders write them.</summary>
		public string FilterString { get { return filterString; } set { filterString = value; ApplyFilter(); } }

		/// <summary>
		/// The whole FilterString is dropped when it names the field at all, so terms on other
		/// fields go too, while DevExpress removes only that column's condition.
		/// </summary>
		public void ClearColumnFilter(string fieldName) { if (filterString != null && filterString.Contains("[" + fieldName + "]")) FilterString = null; }

		public object GetRow(int rowHandle) { return rowHandle >= 0 && rowHandle < DataGrid.Items.Count ? DataGrid.Items[rowHandle] : null; }

		public static object GetFieldValue(object row, string fieldName)
		{
			foreach (var name in fieldName.Split('.'))
			{
				if (row == null) return null;
				var property = TypeDescriptor.GetProperties(row)[name];
				row = property == null ? null : property.GetValue(row);
			}
			return row;
		}

		/// <summary>As the grid focuses its first row, a new list or filter makes its first row current unless it shows the current one.</summary>
		void OnItemsSourceChanged(IEnumerable items)
		{
			DataGrid.ItemsSource = items;
			ApplyFilter();
			FocusFirstRowIfLost();
		}

		void FocusFirstRowIfLost()
		{
			if (CurrentItem == null || !DataGrid.Items.Contains(CurrentItem))
				CurrentItem = DataGrid.Items.Cast<object>().FirstOrDefault(i => i != CollectionView.NewItemPlaceholder);
		}

		void OnCurrentItemChanged(object oldItem, object newItem)
		{
			SelectedItem = newItem;
			if (DataGrid.SelectedItem != newItem) { DataGrid.SelectedItem = newItem; if (newItem != null) DataGrid.ScrollIntoView(newItem); }
			// The bound current item is written back before the handlers read it.
			foreach (var property in new[] { CurrentItemProperty, SelectedItemProperty })
			{
				var binding = GetBindingExpression(property);
				if (binding != null && binding.ParentBinding.Mode != BindingMode.OneWay && binding.ParentBinding.Mode != BindingMode.OneTime) binding.UpdateSource();
			}
			if (CurrentItemChanged != null) CurrentItemChanged(this, new CurrentItemChangedEventArgs { OldItem = oldItem, NewItem = newItem });
		}

		internal bool FilterPending { get; private set; }

		internal void ApplyFilter()
		{
			if (!DataGrid.Items.CanFilter) return;
			var criteria = FilterCriteria;
			// Other operators in FilterString are not applied, and a string with no Contains term
			// leaves an empty list that hides every row, while DevExpress parses the full criteria
			// language.
			var terms = filterString == null ? null : System.Text.RegularExpressions.Regex.Matches(filterString, @"Contains\(\[([\w.]+)\],\s*'((?:[^']|'')*)'\)")
				.Cast<System.Text.RegularExpressions.Match>().Select(m => new { Field = m.Groups[1].Value, Text = m.Groups[2].Value.Replace("''", "'") }).ToList();
			Predicate<object> filter = null;
			if (criteria != null || terms != null)
				filter = row => (criteria == null || criteria.Fit(row)) && (terms == null || terms.Any(t =>
					(Convert.ToString(GetFieldValue(row, t.Field), CultureInfo.CurrentCulture) ?? "").IndexOf(t.Text, StringComparison.CurrentCultureIgnoreCase) >= 0));
			var editable = (IEditableCollectionView)DataGrid.Items;
			if (editable.IsAddingNew || editable.IsEditingItem) DataGrid.CommitEdit(DataGridEditingUnit.Row, true);
			FilterPending = editable.IsAddingNew || editable.IsEditingItem;
			if (FilterPending) return;
			DataGrid.Items.Filter = filter;
			FocusFirstRowIfLost();
		}

		/// <summary>XAML adds each column before setting its FieldName and settings: the columns are built when XAML ends the grid's initialisation.</summary>
		public override void EndInit()
		{
			base.EndInit();
			BuildColumns();
		}

		void BuildColumns()
		{
			DataGrid.Columns.Clear();
			foreach (var column in columns.OrderBy(c => c.VisibleIndex)) { column.Owner = this; DataGrid.Columns.Add(column.CreateDataGridColumn()); }
		}

		internal void UpdateSummary()
		{
			bool show = view != null && view.ShowTotalSummary && totalSummary.Count > 0;
			summaryText.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
			if (!show) return;
			var rows = DataGrid.Items.Cast<object>().Where(i => i != CollectionView.NewItemPlaceholder).ToList();
			// All totals go into one text line under the grid, while DevExpress shows each total
			// in the footer under its own column.
			summaryText.Text = string.Join("   ", totalSummary.Select(s => s.SummaryType == SummaryItemType.Sum
				? string.Format(string.IsNullOrEmpty(s.DisplayFormat) ? s.FieldName + ": {0}" : s.DisplayFormat, rows.Sum(r => Convert.ToDecimal(GetFieldValue(r, s.FieldName) ?? 0m)))
				: string.Format(string.IsNullOrEmpty(s.DisplayFormat) ? "Количество: {0}" : s.DisplayFormat, rows.Count)));
		}

		void ChangeLogicalChildren(NotifyCollectionChangedEventArgs e)
		{
			if (e.OldItems != null) foreach (var item in e.OldItems) RemoveLogicalChild(item);
			if (e.NewItems != null) foreach (var item in e.NewItems) AddLogicalChild(item);
		}

		protected override IEnumerator LogicalChildren { get { return columns.Cast<object>().Concat(totalSummary).Concat(new object[] { view }).GetEnumerator(); } }
		protected override int VisualChildrenCount { get { return 1; } }
		protected override Visual GetVisualChild(int index) { return view; }
		protected override Size MeasureOverride(Size constraint) { view.Measure(constraint); return view.DesiredSize; }
		protected override Size ArrangeOverride(Size size) { view.Arrange(new Rect(size)); return size; }
	}

	/// <summary>Hosts the grid's DataGrid; row handles are the rows' indexes in the grid's (filtered) view.</summary>
	public class TableView : Control
	{
		public static readonly DependencyProperty AllowEditingProperty = DependencyProperty.Register("AllowEditing", typeof(bool), typeof(TableView),
			new PropertyMetadata(true, (d, e) => ((TableView)d).ApplySettings()));
		public static readonly DependencyProperty NewItemRowPositionProperty = DependencyProperty.Register("NewItemRowPosition", typeof(NewItemRowPosition), typeof(TableView),
			new PropertyMetadata(NewItemRowPosition.None, (d, e) => ((TableView)d).ApplySettings()));
		public static readonly DependencyProperty ShowTotalSummaryProperty = DependencyProperty.Register("ShowTotalSummary", typeof(bool), typeof(TableView),
			new PropertyMetadata(false, (d, e) => ((TableView)d).ApplySettings()));

		FrameworkElement core;
		readonly Dictionary<DataGridCell, object> oldValues = new Dictionary<DataGridCell, object>();

		public TableView() { Focusable = false; }

		public GridControl Grid { get; private set; }
		DataGrid DataGrid { get { return Grid.DataGrid; } }
		public bool AllowEditing { get { return (bool)GetValue(AllowEditingProperty); } set { SetValue(AllowEditingProperty, value); } }
		public NewItemRowPosition NewItemRowPosition { get { return (NewItemRowPosition)GetValue(NewItemRowPositionProperty); } set { SetValue(NewItemRowPositionProperty, value); } }
		public bool ShowTotalSummary { get { return (bool)GetValue(ShowTotalSummaryProperty); } set { SetValue(ShowTotalSummaryProperty, value); } }

		public event GridRowValidationEventHandler ValidateRow;
		public event InvalidRowExceptionEventHandler InvalidRowException;
		public event CellValueChangedEventHandler CellValueChanged;
		public event CellValueChangedEventHandler CellValueChanging;
		public event InitNewRowEventHandler InitNewRow;

		public int FocusedRowHandle
		{
			get
			{
				var item = DataGrid.SelectedItem;
				if (item == null) return GridControl.InvalidRowHandle;
				return item == CollectionView.NewItemPlaceholder || ((IEditableCollectionView)DataGrid.Items).CurrentAddItem == item ? GridControl.NewItemRowHandle : DataGrid.Items.IndexOf(item);
			}
			// Out-of-range handles, NewItemRowHandle among them, are ignored, while DevExpress
			// focuses the new item row for NewItemRowHandle.
			set { if (value >= 0 && value < DataGrid.Items.Count) Grid.CurrentItem = DataGrid.Items[value]; }
		}

		/// <summary>Runs after the grid has finished the row edit in hand (a rejected row is cancelled first).</summary>
		public void MoveNextRow()
		{
			Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
			{
				int handle = FocusedRowHandle;
				if (handle >= 0 && handle + 1 < DataGrid.Items.Count && DataGrid.Items[handle + 1] != CollectionView.NewItemPlaceholder) FocusedRowHandle = handle + 1;
			}));
		}

		public void CancelRowEdit() { DataGrid.CancelEdit(DataGridEditingUnit.Row); }

		public void DeleteRow(int rowHandle)
		{
			var editable = (IEditableCollectionView)DataGrid.Items;
			if (editable.IsAddingNew || editable.IsEditingItem) DataGrid.CancelEdit(DataGridEditingUnit.Row);
			if (rowHandle >= 0 && rowHandle < DataGrid.Items.Count && DataGrid.Items[rowHandle] != CollectionView.NewItemPlaceholder) editable.RemoveAt(rowHandle);
		}

		internal void Attach(GridControl grid, FrameworkElement content)
		{
			Grid = grid;
			core = content;
			AddVisualChild(core);
			DataGrid.BeginningEdit += OnBeginningEdit;
			DataGrid.CellEditEnding += OnCellEditEnding;
			DataGrid.RowEditEnding += OnRowEditEnding;
			DataGrid.InitializingNewItem += OnInitializingNewItem;
			ApplySettings();
		}

		internal void Detach()
		{
			DataGrid.BeginningEdit -= OnBeginningEdit;
			DataGrid.CellEditEnding -= OnCellEditEnding;
			DataGrid.RowEditEnding -= OnRowEditEnding;
			DataGrid.InitializingNewItem -= OnInitializingNewItem;
			RemoveVisualChild(core);
			core = null;
			Grid = null;
		}

		void ApplySettings()
		{
			if (Grid == null) return;
			DataGrid.IsReadOnly = !AllowEditing;
			// Top and Bottom both give the DataGrid's add row, which sits at the end, while
			// DevExpress puts the new item row at the top for Top.
			DataGrid.CanUserAddRows = AllowEditing && NewItemRowPosition != NewItemRowPosition.None;
			Grid.UpdateSummary();
		}

		GridColumn ColumnOf(DataGridColumn column) { return Grid.Columns.FirstOrDefault(c => c.DataGridColumn == column); }

		void OnBeginningEdit(object sender, DataGridBeginningEditEventArgs e)
		{
			var column = ColumnOf(e.Column);
			var cell = CellOf(e.Row, e.Column);
			if (column != null && cell != null && !string.IsNullOrEmpty(column.FieldName)) oldValues[cell] = GridControl.GetFieldValue(e.Row.Item, column.FieldName);
		}

		static DataGridCell CellOf(DataGridRow row, DataGridColumn column) { var content = column.GetCellContent(row); return content == null ? null : content.Parent as DataGridCell; }

		void OnCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
		{
			var column = ColumnOf(e.Column);
			var cell = CellOf(e.Row, e.Column);
			object oldValue = null;
			if (cell != null && oldValues.TryGetValue(cell, out oldValue)) oldValues.Remove(cell);
			if (e.EditAction != DataGridEditAction.Commit || column == null || string.IsNullOrEmpty(column.FieldName)) return;
			var row = e.Row.Item;
			// Raised once, as the cell edit is committed, with the editor's value, while
			// DevExpress raises CellValueChanging each time the value in the active editor
			// changes.
			if (CellValueChanging != null) CellValueChanging(this, new CellValueChangedEventArgs { Column = column, Row = row, OldValue = oldValue, Value = EditorValue(e.EditingElement) });
			// The cell's binding writes the value after this event; CellValueChanged reads it from the row then.
			Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
			{
				var value = GridControl.GetFieldValue(row, column.FieldName);
				if (CellValueChanged != null && !Equals(value, oldValue)) CellValueChanged(this, new CellValueChangedEventArgs { Column = column, Row = row, OldValue = oldValue, Value = value });
			}));
		}

		static object EditorValue(FrameworkElement element)
		{
			var presenter = element as ContentPresenter;
			if (presenter != null && VisualTreeHelper.GetChildrenCount(presenter) > 0) element = VisualTreeHelper.GetChild(presenter, 0) as FrameworkElement;
			if (element is TextBox) return ((TextBox)element).Text;
			if (element is CheckBox) return ((CheckBox)element).IsChecked;
			if (element is ComboBox) return string.IsNullOrEmpty(((ComboBox)element).SelectedValuePath) ? ((ComboBox)element).SelectedItem : ((ComboBox)element).SelectedValue;
			if (element is DatePicker) return ((DatePicker)element).SelectedDate;
			return null;
		}

		void OnRowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
		{
			if (e.EditAction != DataGridEditAction.Commit) return;
			var validation = new GridRowValidationEventArgs { Row = e.Row.Item, RowHandle = DataGrid.Items.IndexOf(e.Row.Item), IsValid = true };
			// As DevExpress does, an exception thrown by a ValidateRow handler marks the row invalid with its message.
			try { if (ValidateRow != null) ValidateRow(this, validation); }
			catch (Exception ex) { validation.IsValid = false; validation.ErrorContent = ex.Message; }
			if (validation.IsValid)
			{
				if (Grid.FilterPending) Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(Grid.ApplyFilter));
				// The total summary takes the saved (and recalculated) rows once the edit is committed.
				Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(Grid.UpdateSummary));
				return;
			}
			e.Cancel = true;
			var error = new InvalidRowExceptionEventArgs { Row = e.Row.Item, RowHandle = validation.RowHandle, WindowCaption = "Ошибка",
				ErrorText = validation.ErrorContent == null ? null : validation.ErrorContent.ToString(), ExceptionMode = ExceptionMode.DisplayError };
			if (InvalidRowException != null) InvalidRowException(this, error);
			if (error.ExceptionMode == ExceptionMode.DisplayError)
				MessageBox.Show(error.ErrorText ?? string.Empty, error.WindowCaption, MessageBoxButton.OK, MessageBoxImage.Error);
			else if (error.ExceptionMode == ExceptionMode.Ignore)
				Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(CancelRowEdit));
		}

		void OnInitializingNewItem(object sender, InitializingNewItemEventArgs e)
		{
			Grid.CurrentItem = e.NewItem;
			if (InitNewRow != null) InitNewRow(this, new InitNewRowEventArgs { RowHandle = GridControl.NewItemRowHandle });
		}

		protected override int VisualChildrenCount { get { return core == null ? 0 : 1; } }
		protected override Visual GetVisualChild(int index) { return core; }
		protected override Size MeasureOverride(Size constraint) { if (core == null) return new Size(); core.Measure(constraint); return core.DesiredSize; }
		protected override Size ArrangeOverride(Size size) { if (core != null) core.Arrange(new Rect(size)); return size; }
	}

	public delegate void GridRowValidationEventHandler(object sender, GridRowValidationEventArgs e);
	public delegate void InvalidRowExceptionEventHandler(object sender, InvalidRowExceptionEventArgs e);
	public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);
	public delegate void InitNewRowEventHandler(object sender, InitNewRowEventArgs e);
	public delegate void CurrentItemChangedEventHandler(object sender, CurrentItemChangedEventArgs e);

	public class GridRowValidationEventArgs : RoutedEventArgs
	{
		public object Row { get; set; }
		public int RowHandle { get; set; }
		public bool IsValid { get; set; }
		public object ErrorContent { get; set; }
	}

	public class InvalidRowExceptionEventArgs : RoutedEventArgs
	{
		public object Row { get; set; }
		public int RowHandle { get; set; }
		public string ErrorText { get; set; }
		public string WindowCaption { get; set; }
		public ExceptionMode ExceptionMode { get; set; }
	}

	public class CellValueChangedEventArgs : RoutedEventArgs
	{
		public GridColumn Column { get; set; }
		public object Row { get; set; }
		public object Value { get; set; }
		public object OldValue { get; set; }
	}

	public class InitNewRowEventArgs : RoutedEventArgs
	{
		public int RowHandle { get; set; }
	}

	public class CurrentItemChangedEventArgs : RoutedEventArgs
	{
		public object OldItem { get; set; }
		public object NewItem { get; set; }
	}
}

namespace DevExpress.Xpf.Grid.LookUp
{
	public class LookUpEdit : DevExpress.Xpf.Editors.LookUpEditBase { }

	public class LookUpEditSettings : DevExpress.Xpf.Editors.Settings.LookUpEditSettingsBase { }
}
