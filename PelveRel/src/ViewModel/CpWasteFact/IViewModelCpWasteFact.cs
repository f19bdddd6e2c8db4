using System.Windows;
using System.Windows.Input;

using PelveRel.Model.CpWasteFactEdit;

namespace PelveRel.ViewModel.CpWasteFact
{
    /// <summary>
    /// Интерфейс, описывающий загрузку модели данных строки перечня сводных данных для расчета платежей за ТКО
    /// </summary>
    public interface IViewModelCpWasteFact
    {
        /// <summary>
        /// Модель данных строки перечня сводных данных для расчета платежей за ТКО
        /// (загружаемое поле)
        /// </summary>
        CpWasteFactModel Model { get; set; }
        /// <summary>
        /// Команда с изменением строки перечня сводных данных для расчета
        /// </summary>
        ICommand ChangeEmissFact { get; }

        /// <summary>
        /// Команда с сохранением строки перечня сводных данных для расчета
        /// </summary>
        ICommand SaveWasteFact { get; }

        /// <summary>
        /// Команда отмены изменений строки даных расчетов
        /// </summary>
        ICommand CancelWasteFact { get; }

        /// <summary>
        /// Moves the editor to the next row of the summary data list. A pending change to the
        /// current row has to be dealt with before moving, or it may be lost.
        /// </summary>
        ICommand RightFact { get; }
        /// <summary>
        /// Moves the editor to the previous row, under the same rule about pending changes as
        /// RightFact.
        /// </summary>
        ICommand LeftFact { get; }

        /// <summary>
        /// Triggered when the accumulated waste value changes. It pairs with CalcBpAccumWaste on
        /// the payment view model.
        /// </summary>
        ICommand ChangeBpAccumWaste { get; }
        /// <summary>
        /// Visibility, not bool, so XAML can bind to it without a converter. It is kept opposite to
        /// IsNotDeclarationVisible: exactly one of the two should be Visible.
        /// </summary>
        Visibility IsDeclarationVisible { get; set; }
        /// <summary>
        /// Complement of IsDeclarationVisible. Set both together, or the declaration and
        /// non-declaration controls may show at the same time or not at all.
        /// </summary>
        Visibility IsNotDeclarationVisible { get; set; }
    }

    /// <summary>
    /// Интерфейс, описывающий загрузку данных в модель данных строки перечня сводных данных 
    /// для расчета платежей за ТКО
    /// При этом имется в виду, кроме загрузки, например, списка ингредиентов по ТКО, 
    /// поиска этих ингредиентов и хранения выбранного ингредиента, 
    /// для использования при вызове окна выбора ингредиента. То есть это ВСЕ необходимое для работы 
    /// строки перечня сводных данных, кроме самих данных строки, хранящихся в модели данных строки 
    /// перечня сводных данных для расчета платежей за ТКО
    /// </summary>
    public interface IViewModelCpWasteFactJoin
    {
        /// <summary>
        /// Модель данных строки перечня сводных данных для расчета платежей за ТКО
        /// </summary>
        CpWasteFactJoinModel Model { get; set; }
        /// <summary>
        /// Команда вызова окна выбора ингредиентов
        /// </summary>
        ICommand SelectPage { get; }
        /// <summary>
        /// Текущая строка перечня сводных данных
        /// </summary>
        Model.Shared.Calculate.CpWasteFactRowModel CurrentFact { get; set; }
    }
}
