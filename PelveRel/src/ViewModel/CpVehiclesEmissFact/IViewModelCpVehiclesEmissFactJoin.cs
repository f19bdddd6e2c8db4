using System.Windows.Input;
using PelveRel.Model.CpVehiclesEmissEdit;

namespace PelveRel.ViewModel.CpVehiclesEmissFact
{
    /// <summary>
    /// Интерфейс, описывающий загрузку данных в модель данных строки перечня сводных данных для расчета выбросов ТС
    /// При этом имется в виду, кроме загрузки, например, списка ингредиентов, 
    /// поиска по ингредиентам и коду ингредиента, хранения выбранного ингредиента, 
    /// для использования при вызове окна выбора ингредиента, кроме того, 
    /// те же методы относятся и к загрузке, поиску и выбору типов ТС.
    /// То есть это ВСЕ необходимое для работы строки перечня сводных данных, кроме самих данных строки,
    /// хранящихся в модели данных строки перечня сводных данных для расчета выбросов ТС
    /// </summary>
    public interface IViewModelCpVehiclesEmissFactJoin
    {
        /// <summary>
        /// Модель данных строки перечня сводных данных для расчета выбросов ТС
        /// </summary>
        CpVehiclesEmissFactJoinModel Model { get; set; }
        /// <summary>
        /// Текущая строка перечня сводных данных
        /// </summary>
        Model.Shared.Calculate.CpVehiclesEmissFactRowModel CurrentFact { get; set; }
        /// <summary>
        /// Команда, вызывающая окно выбора ТС/кодов ингредиентов
        /// </summary>
        ICommand SelectPage { get; }
    }
}
