using System.Windows.Input;
using PelveRel.Model.CObjectEdit;

namespace PelveRel.ViewModel.CObject
{
    /// <summary>
    /// Интерфейс, описывающий загрузку данных в модель объекта размещения при объединении и переходе к иным страницам 
    /// Имется в виду, кроме загрузки, например, списка выпусков и т.п., что есть в обычной 
    /// загрузке модели в моделе представления
    /// </summary>
    public interface IViewModelCobjectJoin
    {
        /// <summary>
        /// Модель данных объекта размещения с его выпусками
        /// </summary>
        CobjectJoinModel Model { get; set; }
        /// <summary>
        /// Команда вызова страницы выбора объектов размещения или выпусков
        /// </summary>
        ICommand SelectPage { get; }
    }
}
