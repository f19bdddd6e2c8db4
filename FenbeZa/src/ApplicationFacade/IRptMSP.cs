namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Заявка на образование, утилизацию и размещение отходов
    /// </summary>
    public interface IRptMSP : IRptBase
    {                                        
        /// <summary>
        /// Наименование учреждения
        /// </summary>
        string FirmName { get; set; }

        /// <summary>
        /// Код документа
        /// </summary>
        string DocId { get; set; }
    }
}
