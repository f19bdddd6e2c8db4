using System.Windows.Input;
using PelveRel.Model.DocumentCtrlEdit;
using PelveRel.Model.Shared;
using DevExpress.Xpf.Grid;

namespace PelveRel.ViewModel.DocumentCtrl.DocumentCtrl20107
{
    /// <summary>
    /// Интерфейс, описывающий базовые команды документа об объектах размещения и выпусках с формой 2-ТП отходы
    /// </summary>
    public interface IViewModelDocumentCtrl20107 : IViewModelDocumentBase
    {
        /// <summary>
        /// Команда инициализации строки выпуска/АСУ НВОС
        /// </summary>
        ICommand InitDocCobject { get; }
        /// <summary>
        /// Команда инициализации строки обращения с отходом
        /// </summary>
        ICommand InitDocWastePollution { get; }
        /// <summary>
        /// Команда инициализации строки лимитов и объемов размещения отходов
        /// </summary>
        ICommand InitWasteLimit { get; }
        /// <summary>
        /// Команда инициализации строки лимитов и объемов образования, передачи отходов
        /// </summary>
        ICommand InitWasteTrLimit { get; }
        /// <summary>
        /// Команда инициализации строки норматива образования отходов
        /// </summary>
        ICommand InitWasteNormy { get; }
        /// <summary>
        /// Команда удаления строки обращения с отходом
        /// </summary>
        ICommand DeleteCurrentDocWastePollutant { get; }
        /// <summary>
        /// Команда удаления строки лимитов и объемов размещения отходов
        /// </summary>
        ICommand DeleteCurrentWasteLimit { get; }
        /// <summary>
        /// Команда удаления строки лимитов и объемов образования, передачи отходов
        /// </summary>
        ICommand DeleteCurrentWasteTrLimit { get; }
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
        /// Команда удаления строки норматива образования отходов
        /// </summary>
        ICommand DeleteCurrentWasteNormy { get; }
        /// <summary>
        /// Команда установки в списке загрязняющих веществ только собственных объектов текущей организации
        /// (сделано при правке проблемы по отходам самих организаций-отходообразователей, когда в этот 
        /// список возможно было выбирать не только свои объекты)
        /// </summary>
        ICommand SetWasteFilterOwnCobject { get; }
        /// <summary>
        /// Команда открытия окна выбора отходов
        /// </summary>
        ICommand OpenWasteFinder { get; }
        /// <summary>
        /// Команда изменения фильтра при выборе отхода из списка отходов (всего,
        /// только выбранных вида образованияя, только разрешенных, ...)
        /// </summary>
        ICommand ChangeWasteFilter { get; }
        /// <summary>
        /// Текущая строка лимитов и объемов размещения отходов
        /// </summary>
        WasteLimitYearModel CurrentWasteLimit { get; set; }
        /// <summary>
        /// Текущая строка лимитов и объемов образования, передачи отходов
        /// </summary>
        WasteTrLimitYearModel CurrentWasteTrLimit { get; set; }
        /// <summary>
        /// Текущая строка норматива образования отходов
        /// </summary>
        WasteNormyModel CurrentWasteNormy { get; set; }
        /// <summary>
        /// Сохранение данных документа об объектах размещения и выпусках 
        /// с формой 2-ТП отходы, загруженных в модель (из модели данных)
        /// </summary>
        /// <returns>Результат сохранения</returns>
        string Save();
        /// <summary>
        /// Сохранение текущей строки лимитов и объемов размещения отходов
        /// </summary>
        /// <param name="e"></param>
        void SaveWasteLimit(GridRowValidationEventArgs e);
        /// <summary>
        /// Сохранение текущей строки лимитов и объемов образования, передачи отходов
        /// </summary>
        /// <param name="e"></param>
        void SaveWasteTrLimit(GridRowValidationEventArgs e);
        /// <summary>
        /// Сохранение текущей строки норматива образования отходов
        /// </summary>
        /// <param name="e"></param>
        void SaveWasteNormy(GridRowValidationEventArgs e);
        /// <summary>
        /// Инициализация строки лимитов и объемов размещения отходов
        /// </summary>
        void InitWasteLimitLine();
        /// <summary>
        /// Инициализация строки лимитов и объемов образования, передачи отходов
        /// </summary>
        void InitWasteTrLimitLine();
    }
}
