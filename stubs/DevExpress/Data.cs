// Plain stand-in for DevExpress (DevExpress.Data, DevExpress.Data.Filtering, DevExpress.XtraEditors.DXErrorProvider); builds only, no DevExpress behaviour.
namespace DevExpress.Data
{
	public enum SummaryItemType { Count }
}

namespace DevExpress.Data.Filtering
{
	using System.Collections;

	public enum BinaryOperatorType { Equal }

	public abstract class CriteriaOperator { }

	public class BinaryOperator : CriteriaOperator
	{
		public BinaryOperator(string propertyName, object value) { }
		public BinaryOperator(string propertyName, object value, BinaryOperatorType type) { }
	}

	public class InOperator : CriteriaOperator
	{
		public InOperator(string propertyName, IEnumerable values) { }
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
