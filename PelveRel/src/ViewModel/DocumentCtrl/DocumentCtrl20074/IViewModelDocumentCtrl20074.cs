using System.Windows.Input;
using PelveRel.Model.DocumentCtrlEdit;
using DevExpress.Xpf.Grid;

namespace PelveRel.ViewModel.DocumentCtrl.DocumentCtrl20074
{
    /// <summary>
    /// Интерфейс, описывающий базовые команды документа об объектах размещения и выпусках с формой 2-ТП воздух
    /// </summary>
    public interface IViewModelDocumentCtrl20074 : IViewModelDocumentBase
    {
        /// <summary>
        /// Команда инициализации строки выпуска/АСУ НВОС
        /// </summary>
        ICommand InitDocCobject { get; }
        /// <summary>
        /// Команда инициализации строки загрязняющего атмосферу вещества
        /// </summary>
        ICommand InitEmissPollutant { get; }
        /// <summary>
        /// Команда инициализации строки ПДВ для существующего объекта размещения
        /// </summary>
        ICommand InitEmissPdvYear { get; }
        /// <summary>
        /// Команда сохранения инициализированной строки выпуска/АСУ НВОС
        /// </summary>
        ICommand SaveCurrentDocCobject { get; }
        /// <summary>
        /// Команда копирования выпуска/АСУ НВОС
        /// </summary>
        ICommand CopyCurrentDocCobject { get; }
        /// <summary>
        /// Команда удаления строки выпуска/АСУ НВОС
        /// </summary>
        ICommand DeleteCurrentDocCobject { get; }
        /// <summary>
        /// Команда удаления строки загрязняющего атмосферу вещества
        /// </summary>
        ICommand DeleteCurrentEmissPollutant { get; }
        /// <summary>
        /// Команда удаления строки ПДВ для существующего объекта размещения
        /// </summary>
        ICommand DeleteCurrentEmissPdvYear { get; }
        /// <summary>
        /// Команда открытия окна выбора загрязняющих веществ
        /// </summary>
        ICommand OpenAeroFinder { get; }
        /// <summary>
        /// Текущая строка ПДВ для существующего объекта размещения
        /// </summary>
        EmissPdvYearModel CurrentEmissPdvYear { get; set; }
        /// <summary>
        /// Сохранение данных документа об объектах размещения и выпусках 
        /// с формой 2-ТП воздух, загруженных в модель (из модели данных)
        /// </summary>
        /// <returns>Результат сохранения</returns>
        string Save();
        /// <summary>
        /// Сохранение текущей строки загрязняющего атмосферу вещества
        /// </summary>
        /// <param name="e"></param>
        void SaveCurrentEmissPollutant(GridRowValidationEventArgs e);
        /// <summary>
        /// Сохранение текущей строки ПДВ для существующего объекта размещения
        /// </summary>
        /// <param name="e"></param>
        void SaveCurrentEmissPdvYear(GridRowValidationEventArgs e);

    }
}
