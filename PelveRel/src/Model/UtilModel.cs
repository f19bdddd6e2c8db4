/*
 * Holds one ratio value keyed by group, year and unit-measure identifier, all as plain settable
 * properties.
 */
using DevExpress.XtraEditors.DXErrorProvider;

namespace PelveRel.Model
{
	public class UtilModel
	{
		#region public properties

		public string Id { get; set; }

		public short GroupId { get; set; }

		public short Year { get; set; }

		public decimal Ratio { get; set; }

		public string UnitMeasureId { get; set; }

		#endregion
	}
}
