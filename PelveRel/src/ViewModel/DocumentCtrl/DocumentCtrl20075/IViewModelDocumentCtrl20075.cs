using System.Windows.Input;
using PelveRel.Model.DocumentCtrlEdit;

namespace PelveRel.ViewModel.DocumentCtrl.DocumentCtrl20075
{
    /// <summary>
    /// Интерфейс, описывающий базовые команды документа об объектах размещения и выпусках с формой 2-ТП вода
    /// </summary>
    public interface IViewModelDocumentCtrl20075 : IViewModelDocumentBase
    {
        /// <summary>
        /// Команда инициализации строки выпуска/АСУ НВОС
        /// </summary>
        ICommand InitDocCobject { get; }
        /// <summary>
        /// Команда инициализации строки загрязняющего воду вещества
        /// </summary>
        ICommand InitWaterLimit { get; }
        /// <summary>
        /// Команда копирования выпуска/АСУ НВОС
        /// </summary>
        ICommand CopyCurrentDocCobject { get; }
        /// <summary>
        /// Команда удаления строки загрязняющего воду вещества
        /// </summary>
        ICommand DeleteCurrentWaterLImit { get; }
        /// <summary>
        /// Команда удаления строки выпуска/АСУ НВОС
        /// </summary>
        ICommand DeleteCurrentDocCobject { get; }
        /// <summary>
        /// Команда изменения фильтра при выборе писка выпусков/АСУ НВОС 
        /// </summary>
        ICommand ChangeFilter { get; }
        /// <summary>
        /// Команда открытия окна выбора загрязняющих веществ
        /// </summary>
        ICommand OpenAquaFinder { get; }
        /// <summary>
        /// Текущая строка лимитов и объемов водопотребления и водоотведения
        /// </summary>
        WaterLimitModel CurrentWaterLimit { get; set; }
        /// <summary>
        /// Сохранение данных документа об объектах размещения и выпусках 
        /// с формой 2-ТП вода, загруженных в модель (из модели данных)
        /// </summary>
        /// <returns>Результат сохранения</returns>
        string Save();

    }
}
