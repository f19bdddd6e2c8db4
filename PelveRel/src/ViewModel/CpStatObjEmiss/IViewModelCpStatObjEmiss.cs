using System.Windows.Input;
using PelveRel.Model.Shared.Calculate;
using PelveRel.Model.CpStatObjEmissEdit;
using PelveRel.View;
using DevExpress.Xpf.Grid;

namespace PelveRel.ViewModel.CpStatObjEmiss
{
	/// <summary>
	/// Интерфейс, описывающий 
	/// 1) загрузку модели данных расчета оплаты организации и организации образования
	/// 2) команды, отвечающие за взаимодействие с её табличной частью - перечнем сводных данных
	/// 3) добавление и редактирования строки перечня сводных данных, а также проверку.
	/// </summary>
	public interface IViewModelCpStatObjEmiss
	{
		/// <summary>
		/// Модель данных расчета оплаты организации и организации образования
		/// (загружаемое поле)
		/// </summary>
		CpStatObjEmissModel Model { get; set; }

		/// <summary>
		/// Команда удаления АСУ НВОС
		/// </summary>
		ICommand DeleteCobject { get; }

		/// <summary>
		/// Команда удаления строки из перечня данных, обрабатываемого в табличной части
		/// </summary>
		ICommand DeleteFact { get; }

		/// <summary>
		/// Команда автоматического создания записей в перечне данных, обрабатываемого в табличной части
		/// </summary>
		ICommand AutoCreateFact { get; }

		/// <summary>
		/// Команда инициализации строки перечня данных, обрабатываемого в табличной части
		/// </summary>
		ICommand InitFact { get; }

		/// <summary>
		/// Команда, открывающая окно выбора аэрополлютантов/загрязняющих атмосферу веществ
		/// </summary>
		ICommand OpenAeroFinder { get; }

		/// <summary>
		/// Текущая (выбранная в табличной части) строка перечня данных
		/// </summary>
		CpStatObjEmissFactRowModel CurrentFact { get; set; }

		/// <summary>
		/// Создание/обновление записи в табличной части со сводными данными для расчета 
		/// (проводки, выполняемые ПОСЛЕ сохранения изменений в табличной части)
		/// </summary>
		/// <param name="e">Дополнительные данные события GridRowValidationEventArgs</param>
		void CreateOrUpdateEmissFact(GridRowValidationEventArgs e);

		/// <summary>
		/// Данные перед используемым табличной частью (загружают её элементом питания)
		/// </summary>
		void BeforeTableFocused();

		/// <summary>
		/// Возвращает форму с группой элементов для изменения строки перечня сводных данных
		/// </summary>
		PageCpStatObjEmissFact FactWindow { get; }

		/// <summary>
		/// Редактирует строку перечня сводных данных (обрабатывается в табличной части)
		/// </summary>
		void EditFact();

        /// <summary>
        /// Raises the change notification for the property named fieldName so that WPF bindings
        /// reread it. The string must match the property name exactly, or the notification reaches
        /// no binding and the view keeps showing the old value.
        /// </summary>
        void RaisePropertyChanged(string fieldName);
    }
}
