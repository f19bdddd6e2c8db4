using System;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Waste import from XML runs in three steps: load the file, check each object against an
    /// organisation, then import it.
    /// </summary>
    public interface IImportXMLLogic
    {
        /// <summary>
        /// Загрузка отходов
        /// </summary>
        /// <param name="fileName"></param>
        void LoadWasteObj(String fileName);

        /// <summary>
        /// Проверка импортированной информации
        /// </summary>
        bool CheckWasteObj(IWasteObjectData objWasteData, String orgId);

        /// <summary>
        /// Импорт
        /// </summary>
        void ImportWasteObj(IWasteObjectData objWasteData);

    }
}
