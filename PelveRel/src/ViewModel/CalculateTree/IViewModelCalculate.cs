using System.Windows.Controls;
using System.Windows.Input;
using PelveRel.Model.CalculateTree;

namespace PelveRel.ViewModel.CalculateTree
{
    /// <summary>
    /// Интерфейс, описывающий 
    /// 1) загрузку модели данных дерева расчетов, отвечающей за 
    /// - отображение самого дерева
    /// - отображение данных, соответствующих выбранной строке дерева
    /// 2) команды, отвечающие за действия с этим деревом: добавление, изменение, удаление...
    /// </summary>
    public interface IViewModelCalculate
    {
        /// <summary>
        /// Пользовательский элемент управления, который отображаетсся рядом с деревом расчетов
        /// с его моделями данных для различных типов строк дерева
        /// </summary>
        UserControl InnerFrame { get; set; }
        /// <summary>
        /// Модель данных дерева расчетов (для самого дерева и показываемых элементов)
        /// </summary>
        CalculateModel Model { get; set; }
        /// <summary>
        /// Команда, срабатывающая при выборе элемента дерева
        /// </summary>
        ICommand SelectObject { get; }

        /// <summary>
        /// Команда добавления расчета по организации и организация образования
        /// </summary>
        ICommand AddCpStatObjEmiss { get; }
        /// <summary>
        /// Команда добавления расчета оплаты за НВОС
        /// </summary>
        ICommand AddCpWaterPayment { get; }
        /// <summary>
        /// Команда добавления Общего расчета платежей
        /// </summary>
        ICommand AddCalcPayment { get; }
        /// <summary>
        /// Команда добавления Общего расчета оплаты для организации
        /// </summary>
        ICommand AddCpTotalOkato { get; }
        /// <summary>
        /// Команда добавления расчета по выбросам ТС
        /// </summary>
        ICommand AddCpVehiclesEmiss { get; }
        /// <summary>
        /// Команда добавления расчета по ТБО
        /// </summary>
        ICommand AddCpWastePayment { get; }
        /// <summary>
        /// Команда удаления строки в дереве расчетов
        /// </summary>
        ICommand Delete { get; }
        /// <summary>
        /// Команда, отвечающая за сохранение данных дерева расчетов
        /// </summary>
        ICommand Save { get; }
        /// <summary>
        /// Команда экспорта данных расчетов в формат XML 
        /// </summary>
        ICommand ExportXML { get; }
        /// <summary>
        /// Команда экспорта данных расчетов в формат XLS 
        /// </summary>
        ICommand ExportXLS { get; }
        /// <summary>
        /// Команда, выполняемая перед выбором элемента дерева расчетов
        /// </summary>
        ICommand BeforeSelectObject { get; }
        /// <summary>
        /// Команда, отвечающая за поиск расчетов
        /// </summary>
        ICommand Find { get; }
        /// <summary>
        /// Проверка, можно ли сохранять данные при нажатии кнопки Сохранить пользователем
        /// </summary>
        /// <returns>Можно/нельзя</returns>
        string SaveInView();
        /// <summary>
        /// Сохранение данных
        /// </summary>
        /// <param name="param">Параметр</param>
        void save(object param);
        /// <summary>
        /// Проверка, можно ли сохранять данные
        /// </summary>
        /// <param name="param">Параметр</param>
        /// <returns>Можно/нельзя</returns>
        bool canSave(object param);
    }
}
