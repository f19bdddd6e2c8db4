/*
 * Supplies Russian text for DevExpress WPF editors and for the DevExpress message box through two
 * independent localizer subclasses. The editor localizer answers each lookup from a switch and
 * falls back to the base localizer for unlisted identifiers. The message box localizer instead
 * fills its string table, setting four button captions after the base entries are loaded.
 */
using System.Windows.Markup;
using System.Windows;
using System.Windows.Controls;

using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Data;

namespace DalsaZo
{
	public class RusEditorsLocalizer : EditorLocalizer
	{
		public override string Language { get { return "Russian"; } }

		public override string GetLocalizedString(EditorStringId id)
		{
			switch (id)
			{
				case EditorStringId.Cancel: return "Отмена";
				case EditorStringId.Error: return "Ошибка";
				case EditorStringId.OK: return "OK";
				case EditorStringId.Save: return "Сохранить";
				case EditorStringId.ValidationIncorrectData: return "Неверное значение.";
				case EditorStringId.Clear: return "Очистить";
				case EditorStringId.Today: return "Сегодня";
				case EditorStringId.Default_ValueHasError: return "Недопустимое значение";
				case EditorStringId.TimeEdit_ValueHasError: return "Недопустимое значение";

				default: return base.GetLocalizedString(id);
			}
		}
	}

	public class RusDXMEssageBoxLocalizeer : DXMessageBoxLocalizer
	{
		public override string Language { get { return "Russian"; } }

		/// <summary>
		/// The base call runs first, so the default entries are in the table before the Yes, No,
		/// Cancel and OK captions are added over them.
		/// </summary>
		protected override void PopulateStringTable()
		{
			base.PopulateStringTable();
			AddString(DXMessageBoxStringId.Yes, "Да");
			AddString(DXMessageBoxStringId.No, "Нет");
			AddString(DXMessageBoxStringId.Cancel, "Отмена");
			AddString(DXMessageBoxStringId.OK, "ОК");
		}
	}
}
