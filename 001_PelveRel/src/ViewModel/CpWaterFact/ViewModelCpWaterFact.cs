using System.Windows.Input;

using PelveRel.Model.CpWaterFactEdit;

namespace PelveRel.ViewModel.CpWaterFact
{
	/// <summary>
	/// Интерфейс, описывающий загрузку модели данных строки перечня сводных данных для расчета платежей
	/// за НВОС
	/// </summary>
	public interface IViewModelCpWaterFact
	{
		/// <summary>
        /// Модель данных строки перечня сводных данных для расчета платежей за НВОС
		/// (загружаемое поле)
		/// </summary>
        CpWaterFactModel Model { get; set; }
        /// <summary>
        /// Команда с сохранением строки перечня сводных данных для расчета платежей за НВОС.
        /// </summary>
		ICommand SaveEmissFact { get; }
        /// <summary>
        /// Команда отмены изменений строки данных для расчета платежей за НВОС.
        /// </summary>
		ICommand CancelEmissFact { get; }
        /// <summary>
        /// Команда изменения строки данных для расчета платежей за НВОС.
        /// </summary>
		ICommand ChangeEmissFact { get; }
			
		/// <summary>
		/// Moves the editor to the next row of the discharge summary list. Save or cancel the
		/// current row first, so unsaved edits are not left behind.
		/// </summary>
		ICommand RightFact { get; }
		/// <summary>
		/// Moves the editor to the previous row, with the same rule as RightFact.
		/// </summary>
		ICommand LeftFact { get; }

    }

    /// <summary>
    /// Интерфейс, описывающий загрузку данных в модель данных строки перечня сводных данных 
    /// для расчета платежей за НВОС
    /// При этом имется в виду, кроме загрузки, например, списка ингредиентов по сточным водам, 
    /// поиска этих ингредиентов и хранения выбранного ингредиента, 
    /// для использования при вызове окна выбора ингредиента. То есть это ВСЕ необходимое для работы 
    /// строки перечня сводных данных, кроме самих данных строки, хранящихся в модели данных строки 
    /// перечня сводных данных для расчета платежей за НВОС
    /// </summary>
    public interface IViewModelCpWaterFactJoin
    {
        /// <summary>
        /// Модель данных строки перечня сводных данных для расчета платежей за НВОС
        /// </summary>
        CpWaterFactJoinModel Model { get; set; }
        /// <summary>
        /// Команда вызова окна выбора ингредиентов
        /// </summary>
        ICommand SelectPage { get; }
        /// <summary>
        /// Текущая строка перечня сводных данных
        /// </summary>
        Model.Shared.Calculate.CpWaterFactRowModel CurrentFact { get; set; }
    }
}
