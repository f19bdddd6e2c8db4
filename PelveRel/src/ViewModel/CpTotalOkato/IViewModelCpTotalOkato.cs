using DevExpress.Xpf.Grid;
using PelveRel.Model.CpTotalOkatoEdit;

namespace PelveRel.ViewModel.CpTotalOkato
{
    /// <summary>
    /// Интерфейс, описывающий 
    /// 1) загрузку модели данных расчета оплаты для организации
    /// 2) команды, отвечающие за взаимодействие с её частями
    /// 
    /// </summary>
    public interface IViewModelCpTotalOkato
    {
        /// <summary>
        /// Модель данных расчета оплаты для организации
        /// (загружаемое поле)
        /// </summary>
        CpTotalOkatoModel Model { get; set; }

        /// <summary>
        /// Проверка на возможность сохранения данных
        /// </summary>
        /// <returns>Возможность сохранения данных (да/нет)</returns>
        bool CanSave();

        /// <summary>
        /// Сохранение данных
        /// </summary>
        /// <returns>Результат сохранения</returns>
        string Save();

        /// <summary>
        /// Called from grid row validation with GridRowValidationEventArgs, so it runs while the
        /// edited row is being committed. Setting the event's validity flags rejects the row and
        /// keeps the grid in edit mode.
        /// </summary>
        void SaveCpDecreaseAct(GridRowValidationEventArgs e);

        /// <summary>
        /// Same contract as SaveCpDecreaseAct, but for the advance payment rows of the grid.
        /// </summary>
        void SaveCpAdvPayment(GridRowValidationEventArgs e);
        /// <summary>
        /// fieldName must be the exact name of a property on the view model, otherwise bound
        /// controls are not refreshed.
        /// </summary>
        void RaisePropertyChanged(string fieldName);
    }
}
