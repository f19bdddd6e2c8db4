using System.Windows.Input;
using PelveRel.Model.Shared.Calculate;
using PelveRel.Model.CpWaterPaymentEdit;
using PelveRel.View;
using DevExpress.Xpf.Grid;

namespace PelveRel.ViewModel.CpWaterPayment
{
    /// <summary>
    /// Интерфейс, описывающий 
    /// 1) загрузку модели данных расчета оплаты за НВОС
    /// 2) команды, отвечающие за взаимодействие с её табличной частью - перечнем сводных данных
    /// 3) добавление и редактирования строки перечня сводных данных, а также проверку.
    /// </summary>
    public interface IViewModelCpWaterPayment
    {
        /// <summary>
        /// Модель данных расчета оплаты за НВОС
        /// (загружаемое поле)
        /// </summary>
        CpWaterPaymentModel Model { get; set; }
        /// <summary>
        /// Команда удаления строки
        /// </summary>
        ICommand DeleteFact { get; }
        /// <summary>
        /// Окно строки данных для расчета платежей НВОС
        /// </summary>
        PageCpWaterFact FactWindow { get; }
        /// <summary>
        /// Команда автоматического создания строк расчета
        /// </summary>
        ICommand AutoCreateFact { get; }
        /// <summary>
        /// Команда, отвечающая за инициализацию строки расчета
        /// </summary>
        ICommand InitFact { get; }
        /// <summary>
        /// Параметр, порождающий необходимость отображения статей из декларации
        /// </summary>
        bool CpByDoc { get; set; }
        /// <summary>
        /// Flag read by the discharge calculation. It is exposed as a settable property so the
        /// screen can bind to it, and changing it should raise a change notification.
        /// </summary>
        bool PDSWoLim { get; set; }
        /// <summary>
        /// Companion flag to PDSWoLim with the same binding contract. Each flag is set on its own
        /// and is not derived from the other.
        /// </summary>
        bool VSSWoLim { get; set; }
        /// <summary>
        /// Текущая строка перечня сводных данных для расчета платежей за НВОС
        /// </summary>
        CpWaterFactRowModel CurrentFact { get; set; }

        /// <summary>
        /// Проверка на возможность сохранения данных
        /// </summary>
        /// <returns>Возможность сохранения данных (да/нет)</returns>
        bool CanSave();
        /// <summary>
        /// Сохранение данных расчета оплаты за НВОС
        /// </summary>
        /// <returns>Результат сохранения</returns>
        string Save();
        /// <summary>
        /// Данные перед используемым табличной частью (загружают её элементом питания)
        /// </summary>
        void BeforeTableFocused();

        /// <summary>
        /// Создание/обновление записи в табличной части со сводными данными для расчета 
        /// (проводки, выполняемые ПОСЛЕ сохранения изменений в табличной части)
        /// </summary>
        /// <param name="gridRowValidationEventArgs">Дополнительные данные события GridRowValidationEventArgs</param>
        void CreateOrUpdateWaterFact(GridRowValidationEventArgs gridRowValidationEventArgs);

        /// <summary>
        /// fieldName must be the exact name of a property. Use it after setting flags such as
        /// CpByDoc, PDSWoLim or VSSWoLim from code, so the view picks up the change.
        /// </summary>
        void RaisePropertyChanged(string fieldName);
    }
}
