using PelveRel.Utils;

namespace PelveRel.Model
{
    /// <summary>
    /// База моделей деревьев (реестр, расчеты, отчеты).
    /// </summary>
    public abstract class TreeViewBaseModel : ModelBase
    {
        /// <summary>
        /// Действие, ожидающее сохранения для выбранного элемента.
        /// </summary>
        [Cancel, StopNotify]
        public Action ActionType { get; set; }

        /// <summary>
        /// Пока установлен, выбор элемента дерева не обрабатывается.
        /// </summary>
        [Cancel, StopNotify]
        public bool IgnoreSelect { get; set; }

        string selectedNote;
        /// <summary>
        /// Примечание выбранного элемента (заголовок страницы).
        /// </summary>
        public string SelectedNote
        {
            get { return selectedNote; }
            set { if (selectedNote != value) { selectedNote = value; RaisePropertyChanged("SelectedNote"); } }
        }

        /// <summary>
        /// Примечание для выбранного элемента.
        /// </summary>
        public abstract string SetNote();

        /// <summary>
        /// Обновляет примечание выбранного элемента в дереве.
        /// </summary>
        public abstract void UpdateSelectedObjectNote();

        /// <summary>
        /// Загружает дерево.
        /// </summary>
        public abstract void GetDataForTree();
    }
}
