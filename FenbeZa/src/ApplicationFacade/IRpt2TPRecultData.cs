using CaltaVia;
using CaltaVia.ApplicationFacade;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    // Рекультивация
    public interface IRpt2TPRecultData : IRptBase
    {
        /// <summary>
        /// Balance of the reclamation report: StoredEnd is derived from StoredBegin, RemovedV and
        /// UsedTotal through IRpt2TPRecultLogic.CalcStoredEnd.
        /// </summary>
        decimal? StoredBegin { get; set; }  // Накоплено на начало отчетного периода
        decimal? RemovedS { get; set; }  // Снято почвы/сп/отх, всего, площадь
        decimal? RemovedV { get; set; }  // Снято почвы/сп/отх, всего, объем
        /// <summary>
        /// UsedTotal is the sum of UsedRecult, UsedImprove and UsedOther through CalcUsedTotal.
        /// </summary>
        decimal? UsedTotal { get; set; }  // Вовлечено в хоз. оборот, всего, всего
        decimal? UsedRecult { get; set; }  // Вовлечено в хоз. оборот, всего, на рекультивации
        decimal? UsedImprove { get; set; }  // Вовлечено в хоз. оборот, всего, на улучшение плодородия
        decimal? UsedOther { get; set; }  // Вовлечено в хоз. оборот, всего, на другие цели
        decimal? Improved { get; set; }  // Улучшено и пригодно для дальнейшего использования
        decimal? StoredEnd { get; set; }  // Накоплено на конец отчетного периода
    }
}
