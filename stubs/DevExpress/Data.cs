// Stand-in for DevExpress (DevExpress.Data, DevExpress.Data.Filtering, DevExpress.XtraEditors.DXErrorProvider):
// the criteria the code builds test a row's field values, as GridControl.FilterCriteria applies them.
namespace DevExpress.Data
{
	/// <summary>
	/// Holds only Count and Sum, while DevExpress also has Min, Max and Average.
	/// </summary>
	public enum SummaryItemType { Count, Sum }
}

namespace DevExpress.Data.Filtering
{
	using System;
	using System.Collections;
	using System.Globalization;
	using System.Linq;

	public enum BinaryOperatorType { Equal }

	public abstract class CriteriaOperator
	{
		public abstract bool Fit(object row);

		protected static bool SameValue(object a, object b)
		{
			return Equals(a, b) || (a != null && b != null && Convert.ToString(a, CultureInfo.InvariantCulture) == Convert.ToString(b, CultureInfo.InvariantCulture));
		}
	}

	public class BinaryOperator : CriteriaOperator
	{
		readonly string propertyName;
		readonly object value;

		public BinaryOperator(string propertyName, object value) : this(propertyName, value, BinaryOperatorType.Equal) { }
		/// <summary>
		/// The type argument is ignored and equality is always tested, while DevExpress applies the
		/// given operator type.
		/// </summary>
		public BinaryOperator(string propertyName, object value, BinaryOperatorType type) { this.propertyName = propertyName; this.value = value; }

		public override bool Fit(object row) { return SameValue(DevExpress.Xpf.Grid.GridControl.GetFieldValue(row, propertyName), value); }
	}

	public class InOperator : CriteriaOperator
	{
		readonly string propertyName;
		readonly object[] values;

		public InOperator(string propertyName, IEnumerable values) { this.propertyName = propertyName; this.values = values.Cast<object>().ToArray(); }

		public override bool Fit(object row) { var v = DevExpress.Xpf.Grid.GridControl.GetFieldValue(row, propertyName); return values.Any(x => SameValue(v, x)); }
	}
}

namespace DevExpress.XtraEditors.DXErrorProvider
{
	public enum ErrorType { None, Critical }

	public class ErrorInfo
	{
		public string ErrorText { get; set; }
		public ErrorType ErrorType { get; set; }
	}

	public interface IDXDataErrorInfo
	{
		void GetPropertyError(string propertyName, ErrorInfo info);
		void GetError(ErrorInfo info);
	}
}
