using System;
using System.Linq.Expressions;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Link between a permit document and one managed object, with the period the right covers and
    /// the licensed water volumes.
    /// </summary>
    public interface IDocumentCObjectData
    {
        /// <summary>
        /// id
        /// </summary>
        string Id { get; set; }

        /// <summary>
        /// документ
        /// </summary>
        string DocId { get; set; }

        /// <summary>
        /// объект управления
        /// </summary>
        string ObjId { get; set; }

        /// <summary>
        /// Дата начала права
        /// </summary>
        DateTime? DateBeginWO { get; set; }

        /// <summary>
        /// Дата окончания права
        /// </summary>
        DateTime? DateEndWO { get; set; }

        /// <summary>
        /// Наименование объекта
        /// </summary>
        string NameWB { get; set; }

        /// <summary>
        /// ВЗ в ч, куб.м
        /// </summary>
        decimal? ApprWWM3H { get; set; }

        /// <summary>
        /// ВЗ в год, тыс.куб.м
        /// </summary>
        decimal? ApprWWM3Y { get; set; }

        /// <summary>
        /// Дата начала лицензионного периода
        /// </summary>
        DateTime? ExtBDate { get; set; }

        /// <summary>
        /// Дата окончания лицензионного периода
        /// </summary>
        DateTime? ExtEDate { get; set; }
    }
}
