using System.Windows.Input;
using PelveRel.Model.CpStatObjEmissFactEdit;

namespace PelveRel.ViewModel.CpStatObjEmissFact
{
    /// <summary>
    /// Интерфейс, описывающий загрузку модели данных строки перечня сводных данных 
    /// </summary>
    public interface IViewModelCpStatObjEmissFact 
    {
        /// <summary>
        /// Модель данных строки перечня сводных данных 
        /// (загружаемое поле)
        /// </summary>
        CpStatObjEmissFactModel Model { get; set; }
        /// <summary>
        /// Команда сохранения строки перечня сводных данных 
        /// </summary>
        ICommand SaveEmissFact { get; }
        /// <summary>
        /// Команда отмены изменения строки перечня сводных данных 
        /// </summary>
        ICommand CancelEmissFact { get; }
        /// <summary>
        /// Команда изменения строки перечня сводных данных 
        /// </summary>
        ICommand ChangeEmissFact { get; }
    }

    /// <summary>
    /// Интерфейс, описывающий загрузку данных в модель данных строки перечня сводных данных 
    /// При этом имется в виду, кроме загрузки, например, списка ингредиентов, 
    /// поиска по ингредиентам и коду ингредиента, хранения выбранного ингредиента, 
    /// для использования при вызове окна выбора ингредиента, кроме того, 
    /// те же методы относятся и к загрузке, поиску и выбору типов ограничений
    /// То есть это ВСЕ необходимое для работы строки перечня сводных данных, кроме самих данных строки,
    /// хранящихся в модели данных строки перечня сводных данных 
    /// </summary>
    public interface IViewModelCpStatObjEmissFactJoin
    {
        /// <summary>
        /// Модель данных строки перечня сводных данных 
        /// </summary>
        CpStatObjEmissFactJoinModel Model { get; set; }
        /// <summary>
        /// Текущая строка перечня сводных данных 
        /// </summary>
        Model.Shared.Calculate.CpStatObjEmissFactRowModel CurrentFact { get; set; }
        /// <summary>
        /// Команда вызова страницы выбора ингредиентов
        /// </summary>
        ICommand SelectPage { get; }
    }
}
