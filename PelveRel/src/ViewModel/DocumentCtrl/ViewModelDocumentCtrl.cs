using System.Windows.Input;
using PelveRel.Model.DocumentCtrlEdit;

namespace PelveRel.ViewModel.DocumentCtrl
{
    /// <summary>
    /// Интерфейс, описывающий базовые команды документов об объектах размещения и выпусках
    /// </summary>
    public interface IViewModelDocumentBase
    {
        /// <summary>
        /// Модель данных документа об объектах размещения и выпусках
        /// </summary>
        DocumentCtrlModel Model { get; set; }
        /// <summary>
        /// Выполняемые перед выбором элемента дерева
        /// </summary>
        void BeforeTableFocused();
        /// <summary>
        /// Удаление вложенного файла
        /// </summary>
        /// <param name="param">Параметр</param>
        void delAttach(object param);
    }

    /// <summary>
    /// Интерфейс, описывающий загрузку данных в модель документа об объектах размещения и выпусках 
    /// При этом имется в виду, кроме загрузки, например, списков организаций и объектов, поиска по 
    /// этим спискам, а также проверки строк объектов размещения и загрязняющих веществ, т.е. это ВСЕ 
    /// необходимое для работы документа, кроме самих данных документа, хранящихся в модели документа 
    /// об объектах размещения и выпусках
    /// </summary>
    public interface IViewModelDocumentCtrlJoin
    {
        /// <summary>
        /// Модель данных документа об объектах размещения и выпусках
        /// </summary>
        DocumentCtrlJoinModel Model { get; set;}
        /// <summary>
        /// Команда вызова страницы выбора выпуска
        /// </summary>
        ICommand SelectPage { get; }
    }
}
