// Stand-in for DevExpress (localizer bases and string ids): the program's localizers fill these tables; the stand-in's controls use WPF's own texts.
using System.Collections.Generic;

namespace DevExpress.Utils.Localization
{
	public abstract class XtraLocalizer<T> where T : struct
	{
		Dictionary<T, string> table;

		public virtual string Language { get { return "English"; } }

		public virtual string GetLocalizedString(T id)
		{
			if (table == null) { table = new Dictionary<T, string>(); PopulateStringTable(); }
			string s;
			// An id with no added string gives its enum name in this stub, whereas DevExpress's
			// own localizers first fill the table with their default English texts.
			return table.TryGetValue(id, out s) ? s : id.ToString();
		}

		protected virtual void PopulateStringTable() { }

		protected void AddString(T id, string str) { if (table == null) table = new Dictionary<T, string>(); table[id] = str; }
	}
}

namespace DevExpress.Xpf.Core
{
	public enum DXMessageBoxStringId { OK, Cancel, Yes, No }

	public class DXMessageBoxLocalizer : DevExpress.Utils.Localization.XtraLocalizer<DXMessageBoxStringId> { }
}

namespace DevExpress.Xpf.Grid
{
	public enum GridControlStringId
	{
		GridGroupPanelText, GridNewRowText, MenuColumnGroup, MenuColumnSortAscending, MenuColumnSortDescending,
		MenuColumnUnGroup, MenuGroupPanelClearGrouping, MenuGroupPanelFullCollapse, MenuGroupPanelFullExpand,
		PopupFilterAll, PopupFilterBlanks, PopupFilterNonBlanks, ErrorPanelTitle, InvalidRowExceptionMessage,
		MenuFooterSum, MenuFooterMin, MenuFooterMax, MenuFooterCount, MenuFooterAverage, MenuColumnClearFilter,
		MenuColumnBestFit
	}

	public class GridControlLocalizer : DevExpress.Utils.Localization.XtraLocalizer<GridControlStringId> { }
}

namespace DevExpress.Xpf.Editors
{
	public enum EditorStringId
	{
		Cancel, Error, OK, Save, ValidationIncorrectData, Clear, Today, Default_ValueHasError, TimeEdit_ValueHasError
	}

	public class EditorLocalizer : DevExpress.Utils.Localization.XtraLocalizer<EditorStringId> { }
}
