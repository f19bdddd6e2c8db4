using System.Windows.Input;
using PelveRel.Model.Finder;

namespace PelveRel.ViewModel.Finder
{
    /// <summary>
    /// Интерфейс, описывающий базовые команды поиска
    /// </summary>
    public interface IViewModelFindBase
    {
        /// <summary>Команда Поиска</summary>
		ICommand Find { get; }
        /// <summary>
        /// Команда "Применить"
        /// </summary>
        ICommand Apply { get; }
        /// <summary>
        /// Команда "Отмена"
        /// </summary>
        ICommand Cancel { get; }
        /// <summary>
        /// Команда "Выбрать загрязняющее вещество"
        /// </summary>
        ICommand SelectPollution { get; }
        /// <summary>
        /// Команда "Не выбирать загрязняющее вещество"
        /// </summary>
        ICommand NotSelectPollution { get; }
        /// <summary>
        /// Модель данных страницы "Выбор загрязняющего вещества"
        /// </summary>
		FindPollutionModel Model { get; set; }
    }
}
