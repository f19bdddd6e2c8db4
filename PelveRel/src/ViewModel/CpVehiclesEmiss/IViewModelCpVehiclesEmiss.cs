using System.Windows.Input;
using PelveRel.Model.CpVehiclesEmissEdit;

namespace PelveRel.ViewModel.CpVehiclesEmiss
{
    /// <summary>
    /// Интерфейс, описывающий 
    /// 1) загрузку модели данных расчета выбросов ТС
    /// 2) команды, отвечающие за взаимодействие с её табличной частью - перечнем сводных данных
    /// 3) добавление и редактирования строки перечня сводных данных, а также проверку.
    /// </summary>
	public interface IViewModelCpVehiclesEmiss
	{
		/// <summary>
		/// Модель данных расчета выбросов ТС
		/// (загружаемое поле)
		/// </summary>
		CpVehiclesEmissModel Model { get; set; }
		/// <summary>
		/// Текущая(!) строка перечня сводных данных
		/// </summary>
		CpVehiclesEmissFactDataModel CurrentFact { get; set; }

        /// <summary>
        /// Команда инициализации данных "Текущей строки перечня сводных данных" 
        /// </summary>
        ICommand InitFact { get; }

		/// <summary>
		/// Команда сохранения данных "Текущей строки перечня сводных данных" 
		/// </summary>
		ICommand SaveFact { get; }

		/// <summary>
		/// Команда удаления строки из перечня сводных данных
		/// </summary>
		ICommand DeleteFact { get; }

		/// <summary>
		/// Команда нажатия кнопки "Обновить" в "Текущей строке перечня сводных данных" 
		/// </summary>
		ICommand Refresh { get; }

		/// <summary>
		/// Сохранение данных расчета выбросов ТС (из модели данных)
		/// </summary>
		/// <returns>Результат сохранения</returns>
		string Save();

        /// <summary>
        /// Данные перед используемым табличной частью (загружают её элементом питания)
        /// </summary>
        void BeforeTableFocused();
    }
}
