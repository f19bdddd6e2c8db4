using System.Windows.Controls;
using System.Windows.Input;
using PelveRel.Model.ReestrTree;

namespace PelveRel.ViewModel.ReestrTree
{
    /// <summary>
    /// Интерфейс, описывающий 
    /// 1) загрузку модели данных дерева реестра, отвечающей за 
    /// - отображение самого дерева
    /// - отображение данных, соответствующих выбранной строке дерева
    /// 2) команды, отвечающие за действия с этим деревом: добавление, изменение, удаление...
    /// </summary>
    public interface IViewModelReestr
	{
		/// <summary>
		/// Пользовательский элемент управления, который отображаетсся рядом с деревом реестра
		/// с его моделями данных для различных типов строк дерева
        /// </summary>
		UserControl InnerFrame { get; set; }
		/// <summary>
		/// Модель данных дерева реестра (для самого дерева и показываемых элементов)
		/// </summary>
		ReestrModel Model { get; set; }
		/// <summary>
		/// Команда, срабатывающая при выборе элемента дерева
		/// </summary>
		ICommand SelectObject { get; }
		/// <summary>
		/// Команда, отвечающая за инициализацию списка организаций или загрузок в элементы питание
		/// для формирования дерева реестра
		/// </summary>
		ICommand InitTreeView { get; }
		/// <summary>
		/// Команда, отвечающая за сохранение данных дерева реестра
		/// </summary>
		ICommand Save { get; }

		/// <summary>
		/// Команда добавления организации
		/// </summary>
		ICommand AddOrganization { get; }
		/// <summary>
		/// Команда добавления объекта размещения "Территория и другие"
		/// </summary>
		ICommand AddObjTerr { get; }
		/// <summary>
		/// Команда добавления объекта размещения "Цех и воспроизводст.структура"
		/// </summary>
		ICommand AddObjOut { get; }
		/// <summary>
		/// Команда добавления объекта размещения "Место хранения отхода"
		/// </summary>
		ICommand AddObjWaste { get; }
        /// <summary>
        /// Команда добавления документа «Об объектах размещения и выпусках» с формой 2-ТП (воздух)
        /// </summary>
		ICommand AddDoc20074 { get; }
        /// <summary>
        /// Команда добавления документа «Об объектах размещения и выпусках» с формой 2-ТП (вода)
        /// </summary>
        ICommand AddDoc20075 { get; }
        /// <summary>
        /// Команда добавления документа «Об объектах размещения и выпусках» с формой 2-ТП (отходы)
        /// </summary>
        ICommand AddDoc20107 { get; }
        /// <summary>
        /// Команды добавления документов по отходам: лицензии, договора о передаче отходов, акта приема-передачи,
        /// акта самостоятельной утилизации и заключения ГЭЭ
        /// </summary>
        ICommand AddDoc20170 { get; }
        ICommand AddDoc20084 { get; }
        ICommand AddDoc20085 { get; }
        ICommand AddDoc20191 { get; }
        ICommand AddDoc20192 { get; }
        /// <summary>
        /// Команда добавления источника выбросов, подлежащего государственному учету и нормированию (ПОО)
        /// </summary>
        ICommand AddPoo { get; }
        /// <summary>
        /// Команда добавления источника выбросов, не подлежащего государственному учету и нормированию (ПОН)
        /// </summary>
        ICommand AddPon { get; }
        /// <summary>
        /// Команда удаления строки в дереве реестра
        /// </summary>
        ICommand Delete { get; }
        /// <summary>
        /// Команда копирования (с новым уникальным значением Ид всех копируемых полей, но старыми значениями отношений Ид)
        /// строки в дереве реестра
        /// </summary>
        ICommand Copy { get; }
        /// <summary>
        /// Команда, выполняемая перед выбором элемента дерева реестра
        /// </summary>
        ICommand BeforeSelectObject { get; }

        /// <summary>
        /// Команда, отвечающая за поиск данных реестра
        /// </summary>
        ICommand Find { get; }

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
