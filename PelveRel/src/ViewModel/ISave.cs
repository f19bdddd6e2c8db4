namespace PelveRel.ViewModel
{
    /// <summary>
    /// Интерфейс, определяющий, надо ли сохранять данные при сохранении документа или при переключении вкладок
    /// </summary>
    public interface ISave
    {
        /// <summary>
        /// Флаг "Данные изменены"
        /// </summary>
        bool IsChanged { get; set; }
    }
}
