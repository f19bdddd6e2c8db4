using System;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Expenses of a waste disposal facility that are used in the fee calculation. All sums are in
    /// thousand rubles.
    /// </summary>
    public interface IApgExpenseData
    {
        string Id { get; set; }
        /// <summary>
        /// Наименование объекта размещения отходов
        /// </summary>
        string ObjName { get; set; }
        /// <summary>
        /// Назначение объекта размещения отходов
        /// </summary>
        string ObjPurpose { get; set; }
        /// <summary>
        /// Тип отходов (отходы производства или потребления)
        /// </summary>
        string Type { get; set; }
        /// <summary>
        /// Данные о документе
        /// </summary>
        string DocDetails { get; set; }
        /// <summary>
        /// Освоенный объем капитальных вложений  с начала строительства, тыс. руб
        /// </summary>
        decimal? MasteredExpend { get; set; }
        /// <summary>
        /// Инвестиционные издержки, произведенные в прошлом (причем не более трех лет до начала расчета платы за НВОС в году), тыс. руб
        /// </summary>
        decimal? Sum1 { get; set; }
        /// <summary>
        /// Инвестиционные издержки, произведенные в текущем году при строительстве, тыс. руб
        /// </summary>
        decimal? Sum2 { get; set; }
        /// <summary>
        /// Эксплуатационные издержки, произведенные в текущем году при эксплуатации, тыс. руб
        /// </summary>
        decimal? Sum3 { get; set; }
        /// <summary>
        /// Издержки на рекультивацию объекта в соответствии с проектом, тыс. руб
        /// </summary>
        decimal? Sum4 { get; set; }
        /// <summary>
        /// ID платежа за размещение отходов
        /// </summary>
        string CalcPaymentId { get; set; }
        /// <summary>
        /// ID организации
        /// </summary>
        string OrganizationId { get; set; }
    }
}
