// Plain stand-in for DevExpress (DevExpress.Data, DevExpress.Data.Filtering, DevExpress.XtraEditors.DXErrorProvider); builds only, no DevExpress behaviour.
namespace DevExpress.Data
{
	public enum SummaryItemType { Sum, Min, Max, Count, Average, Custom, None }
}

namespace DevExpress.Data.Filtering
{
	using System.Collections;

	public enum BinaryOperatorType { Equal, NotEqual, Greater, Less, LessOrEqual, GreaterOrEqual }

	public abstract class CriteriaOperator { }

	public class BinaryOperator : CriteriaOperator
	{
		public BinaryOperator(string propertyName, object value) : this(propertyName, value, BinaryOperatorType.Equal) { }
		public BinaryOperator(string propertyName, object value, BinaryOperatorType type) { PropertyName = propertyName; Value = value; OperatorType = type; }
		public string PropertyName { get; private set; }
		public object Value { get; private set; }
		public BinaryOperatorType OperatorType { get; private set; }
	}

	public class InOperator : CriteriaOperator
	{
		public InOperator(string propertyName, IEnumerable values) { PropertyName = propertyName; Values = values; }
		public string PropertyName { get; private set; }
		public IEnumerable Values { get; private set; }
	}
}

namespace DevExpress.XtraEditors.DXErrorProvider
{
	public enum ErrorType { None, Default, Information, Warning, Critical }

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
