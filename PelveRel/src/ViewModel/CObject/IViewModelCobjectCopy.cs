using System.Windows.Input;
using PelveRel.Model.CObjectEdit;

namespace PelveRel.ViewModel.CObject
{
    /// <summary>
    /// Интерфейс, описывающий загрузку данных в модель объекта размещения при копировании и поиск данных
    /// Имется в виду, кроме загрузки, например, списка выпусков и т.п., что есть в обычной 
    /// загрузке модели в моделе представления
    /// </summary>
    public interface IViewModelCobjectCopy
    {
        /// <summary>
        /// Модель данных объекта размещения с его выпусками
        /// </summary>
        CobjectCopyModel Model { get; set; }
        /// <summary>
        /// Команда выбора объекта размещения (открывает окно выбора)
        /// </summary>
        ICommand SelectCObject { get; }
    }
}
