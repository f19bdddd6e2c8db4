/*
 * Supplies Russian text for the DevExpress WPF grid by overriding the grid localizer's string
 * lookup. Each of a fixed set of grid string identifiers maps to a Russian literal. Every other
 * identifier goes to the base localizer, so texts not listed here keep whatever the base class
 * returns.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using DevExpress.Data;

namespace DalsaZo
{
	/// <summary>
	/// Grid localizer subclass that holds no state of its own; its behaviour is the language name
	/// and the overridden lookup below.
	/// </summary>
	public class DevExpressLocalize : GridControlLocalizer
	{
		public override string Language { 		    get { return "Russian"; } }
		public DevExpressLocalize() {}

		#region Обязательный метод, переопределяющий текст
		/// <summary>
		/// Takes a grid string identifier and returns either the literal from the switch or the
		/// base result. The column ungroup command and the clear-grouping command both return the
		/// same text.
		/// </summary>
		public override string GetLocalizedString(GridControlStringId id)
		{
			switch (id)
			{
				case GridControlStringId.GridGroupPanelText: return "Перетащите сюда заголовок колонки, чтобы сгруппировать по этой колонке";
				case GridControlStringId.GridNewRowText: return "Добавить новую строку";
				case GridControlStringId.MenuColumnGroup: return "Группировать по этой колонке";
				case GridControlStringId.MenuColumnSortAscending: return "Сортировка по возраста&нию";
				case GridControlStringId.MenuColumnSortDescending: return "Сортировка по убывани&ю";
				case GridControlStringId.MenuColumnUnGroup: return "Разгруппировать";
				case GridControlStringId.MenuGroupPanelClearGrouping: return "Разгруппировать";
				case GridControlStringId.MenuGroupPanelFullCollapse: return "Свернуть группы";
				case GridControlStringId.MenuGroupPanelFullExpand: return "Раскрыть группы";
				case GridControlStringId.PopupFilterAll: return "(Все)";
				case GridControlStringId.PopupFilterBlanks: return "(Пустые)";
				case GridControlStringId.PopupFilterNonBlanks: return "(Непустые)";
				case GridControlStringId.ErrorPanelTitle: return "Ошибка";
				case GridControlStringId.InvalidRowExceptionMessage: return "Исправить значение введенное в таблицу?";
				case GridControlStringId.MenuFooterSum: return "Сумма";
				case GridControlStringId.MenuFooterMin: return "Минимум";
				case GridControlStringId.MenuFooterMax: return "Максимум";
				case GridControlStringId.MenuFooterCount: return "Количество";
				case GridControlStringId.MenuFooterAverage: return "Среднее";
				case GridControlStringId.MenuColumnClearFilter: return "Очистить фильтр";
				case GridControlStringId.MenuColumnBestFit: return "Подбор &ширины";

				// Without this fallback, identifiers missing from the switch would have no text;
				// with it, they keep the base localizer's string.
				default: return base.GetLocalizedString(id);
			}
		}

		#endregion
	}
}
