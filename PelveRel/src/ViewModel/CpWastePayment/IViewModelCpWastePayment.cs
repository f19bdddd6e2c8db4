using System.Windows.Input;
using PelveRel.Model.Shared.Calculate;
using PelveRel.Model.CpWastePaymentEdit;
using PelveRel.View;
using DevExpress.Xpf.Grid;

namespace PelveRel.ViewModel.CpWastePayment
{
    /// <summary>
    /// Интерфейс, описывающий 
    /// 1) загрузку модели данных расчета оплаты за ТКО
    /// 2) команды, отвечающие за взаимодействие с её табличной частью - перечнем сводных данных
    /// 3) добавление и редактирования строки перечня сводных данных, а также проверку.
    /// </summary>
	public interface IViewModelCpWastePayment
	{
		/// <summary>
		/// Модель данных расчета оплаты за ТКО
		/// (загружаемое поле)
		/// </summary>
		CpWastePaymentModel Model { get; set; }

		/// <summary>
		/// Команда удаления от выполнения расчета
		/// </summary>
		ICommand DelCObjNeg { get; }

		/// <summary>
		/// Команда удаления строки из перечня данных, обрабатываемого в табличной части
		/// </summary>
		ICommand DeleteFact { get; }
        
		/// <summary>
		/// Команда автоматического создания записей в перечне данных, обрабатываемого в табличной части
		/// </summary>
		ICommand AutoCreateFact { get; }
        
		/// <summary>
		/// Команда удаления от выполнения расчета организации
		/// </summary>
		ICommand DeleteCobjectTerr { get; }
        
		/// <summary>
		/// Команда инициализации строки перечня данных, обрабатываемого в табличной части
		/// </summary>
		ICommand InitFact { get; }

		/// <summary>
		/// Команда удаления видов используемых КО
		/// </summary>
		ICommand DeleteWSindType { get; }
		/// <summary>
		/// Команда, открывающая окно выбора отходов
		/// </summary>
		ICommand OpenWasteFinder { get; }

		/// <summary>
		/// Текущая (выбранная в табличной части) строка перечня данных
		/// </summary>
		CpWasteFactRowModel CurrentFact { get; set; }

		/// <summary>
		/// Создание/обновление записи в табличной части со сводными данными для расчета 
		/// (проводки, выполняемые ПОСЛЕ сохранения изменений в табличной части)
		/// </summary>
		/// <param name="e">Дополнительные данные события GridRowValidationEventArgs</param>
		void CreateOrUpdateWasteFact(GridRowValidationEventArgs e);

        /// <summary>
        /// Recalculates the accumulated waste value on the model. Call it after the rows it depends
        /// on change, so the total stays consistent with the grid.
        /// </summary>
        void CalcBpAccumWaste();

        /// <summary>
        /// Данные перед используемым табличной частью (загружают её элементом питания)
        /// </summary>
        void BeforeTableFocused();

		/// <summary>
		/// Возвращает форму с группой элементов для изменения строки перечня сводных данных
		/// </summary>
		PageCpWasteFact FactWindow { get; }

		/// <summary>
		/// Редактирует строку перечня сводных данных (обрабатывается в табличной части)
		/// </summary>
		void EditFact();
        /// <summary>
        /// fieldName must match a property name exactly, or the binding is not updated.
        /// </summary>
        void RaisePropertyChanged(string fieldName);
    }
}
