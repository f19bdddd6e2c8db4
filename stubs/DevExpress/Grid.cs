// Plain stand-in for DevExpress (DevExpress.Xpf.Grid and DevExpress.Xpf.Grid.LookUp); builds only, no DevExpress behaviour.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Data;
using DevExpress.Data.Filtering;

namespace DevExpress.Xpf.Grid
{
	public enum ExceptionMode { NoAction, Ignore }

	public class GridColumn : FrameworkContentElement
	{
		public string FieldName { get; set; }
		public int VisibleIndex { get; set; }
	}

	public class GridSummaryItem : FrameworkContentElement
	{
		public SummaryItemType SummaryType { get; set; }
	}

	public class DataControlBase : Control
	{
		public static bool AllowInfiniteGridSize { get; set; }
	}

	public class GridControl : DataControlBase
	{
		readonly ObservableCollection<GridColumn> columns = new ObservableCollection<GridColumn>();
		readonly ObservableCollection<GridSummaryItem> totalSummary = new ObservableCollection<GridSummaryItem>();

		TableView view;

		public TableView View { get { return view; } set { view = value; if (value != null) value.Grid = this; } }
		public ObservableCollection<GridColumn> Columns { get { return columns; } }
		public ObservableCollection<GridSummaryItem> TotalSummary { get { return totalSummary; } }
		public string FilterString { get; set; }
		public CriteriaOperator FilterCriteria { get; set; }
		public object SelectedItem { get; set; }
		public void ClearColumnFilter(string fieldName) { }
		public event CurrentItemChangedEventHandler CurrentItemChanged;
	}

	public class TableView : Control
	{
		public GridControl Grid { get; internal set; }
		public int FocusedRowHandle { get; set; }
		public void MoveNextRow() { }
		public void CancelRowEdit() { }
		public void DeleteRow(int rowHandle) { }
		public event GridRowValidationEventHandler ValidateRow;
		public event InvalidRowExceptionEventHandler InvalidRowException;
		public event CellValueChangedEventHandler CellValueChanged;
		public event CellValueChangedEventHandler CellValueChanging;
		public event InitNewRowEventHandler InitNewRow;
	}

	public delegate void GridRowValidationEventHandler(object sender, GridRowValidationEventArgs e);
	public delegate void InvalidRowExceptionEventHandler(object sender, InvalidRowExceptionEventArgs e);
	public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);
	public delegate void InitNewRowEventHandler(object sender, InitNewRowEventArgs e);
	public delegate void CurrentItemChangedEventHandler(object sender, CurrentItemChangedEventArgs e);

	public class GridRowValidationEventArgs : RoutedEventArgs
	{
		public object Row { get; set; }
		public bool IsValid { get; set; }
	}

	public class InvalidRowExceptionEventArgs : RoutedEventArgs
	{
		public object Row { get; set; }
		public string ErrorText { get; set; }
		public string WindowCaption { get; set; }
		public ExceptionMode ExceptionMode { get; set; }
	}

	public class CellValueChangedEventArgs : RoutedEventArgs
	{
		public GridColumn Column { get; set; }
		public object Value { get; set; }
		public object OldValue { get; set; }
	}

	public class InitNewRowEventArgs : RoutedEventArgs { }

	public class CurrentItemChangedEventArgs : RoutedEventArgs
	{
		public object NewItem { get; set; }
	}
}

namespace DevExpress.Xpf.Grid.LookUp
{
	public class LookUpEdit : DevExpress.Xpf.Editors.TextEdit { }
}
