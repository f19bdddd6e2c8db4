using System;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Exports data to a signed XML file. The process can be paused and resumed, or cancelled, and
    /// it reports progress and completion through events.
    /// </summary>
    public interface IExportXMLLogic
    {
        /// <summary>
        /// Имя файла выгрузки.<br/>
        /// Значение устанавливается автоматически.
        /// </summary>
        String FileName { get; set; }

        /// <summary>
        /// Выгрузка данных в XML.
        /// </summary>
        /// <param name="filePath">Папка для выгрузки</param>
        void Export(Byte type, String expId, string rpnId, DateTime Date, String filePath, X509Certificate2 Cert, List<String> AttachedFiles);

        /// <summary>
        /// Продолжить процесс выгрузки
        /// </summary>
        void Resume(); 

        /// <summary>
        /// Отменить процесс выгрузки
        /// </summary>
        void Cancel();

        /// <summary>
        /// Raised while the export runs, so a caller can show progress or pause before calling
        /// Resume.
        /// </summary>
        event DalsaZo.ApplicationFacade.InitializerEventHandler ProgressReported;

        /// <summary>
        /// Raised once the export ends. Subscribe before calling Export so the notice is not lost.
        /// </summary>
        event DalsaZo.ApplicationFacade.InitializerEventHandler Completed;
    }
}
