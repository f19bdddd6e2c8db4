using System.Windows.Controls;
using System.Windows.Input;
using PelveRel.Model.ReportTree;
using PelveRel.Utils;

namespace PelveRel.ViewModel.ReportTree
{
    /// <summary>
    /// Интерфейс, описывающий 
    /// 1) загрузку модели данных дерева отчетов, отвечающей за 
    /// - отображение самого дерева
    /// - отображение данных, соответствующих выбранной строке дерева
    /// 2) команды, отвечающие за действия с этим деревом: добавление, изменение, удаление...
    /// </summary>
    public interface IViewModelReport
	{
		/// <summary>
		/// Пользовательский элемент управления, который отображаетсся рядом с деревом отчетов
		/// с его моделями данных для различных типов строк дерева
        /// </summary>
		UserControl InnerFrame { get; set; }
		/// <summary>
		/// Модель данных дерева отчетов (для самого дерева и показываемых элементов)
		/// </summary>
		ReportModel Model { get; set; }
		/// <summary>
		/// Команда, срабатывающая при выборе элемента дерева
		/// </summary>
		ICommand SelectObject { get; }
		/// <summary>
		/// Команда, отвечающая за сохранение данных дерева отчетов
		/// </summary>
		ICommand Save { get; }

        /// <summary>
        /// Команда добавления нового отчета «Об использовании технологий обработки и утилизации отходов»
        /// </summary>
        ICommand AddRptTechWaste { get; }
        /// <summary>
        /// Команда добавления нового отчета формы №2-ТП (Отходы)
        /// </summary>
        ICommand AddRpt2TP { get; }
        /// <summary>
        /// Команда добавления нового отчета формы № МСП (Сведения о производимых товарах)
        /// </summary>
        ICommand AddRptMSP { get; }
        /// <summary>
        /// Команда удаления строки в дереве отчетов
        /// </summary>
        ICommand Delete { get; }
        /// <summary>
        /// Команда, выполняемая перед выбором элемента дерева отчетов
        /// </summary>
        ICommand BeforeSelectObject { get; }
		/// <summary>
		/// Команда экспорта данных отчетов в формат XML 
		/// </summary>
		ICommand ExportXML { get; }
		/// <summary>
		/// Команда экспорта данных отчетов в формат XLS 
		/// </summary>
		ICommand ExportXLS { get; }
		/// <summary>
		/// Команда, отвечающая за поиск данных отчетов
		/// </summary>
		ICommand Find { get; }

		/// <summary>
		/// Дополнительное создание записей в базе данных для новых разделов отчета
		/// (дополняет действия команд Добавить/Delete)
		/// </summary>
		/// <param name="selectedId">Старый IdTreeNew</param>
		/// <param name="groupType">Тип узла группы</param>
		/// <param name="groupNote">Примечание к узлу группы</param>
		/// <param name="itemType">Тип узла</param>
		void AddTreeItem(string selectedId, TypeInReportTree groupType, string groupNote, TypeInReportTree itemType);

        /// <summary>
        /// Проверка, можно ли сохранять данные при нажатии кнопки Сохранить пользователем
        /// </summary>
        /// <returns>Можно/нельзя</returns>
        string SaveInView();
		/// <summary>
		/// Проверка, можно ли сохранять данные
		/// </summary>
		/// <param name="param">Параметр</param>
		/// <returns>Можно/нельзя</returns>
		bool canSave(object param);
        /// <summary>
        /// Сохранение данных
        /// </summary>
        /// <param name="param">Параметр</param>
        void save(object param);
    }
}
