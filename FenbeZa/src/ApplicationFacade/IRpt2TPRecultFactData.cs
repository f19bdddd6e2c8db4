using System;
using CaltaVia;
using CaltaVia.ApplicationFacade;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    // Рекультивация
    public interface IRpt2TPRecultFactData
    {
        /// <summary>
        /// Rpt2TPRecultId links the fact to its reclamation report.
        /// </summary>
        string Id { get; set; }
        string Rpt2TPRecultId { get; set; }
        Byte DisturbType { get; set; }  // Тип нарушения: 1-один, 2-несколько
        Decimal? DisturbBeginAll { get; set; }  // Нарушено на начало отчетного периода
        Decimal? ProcessingBegin { get; set; }  // Из него рекультивировано и подготовлено на начало периода
        Decimal? DisturbAll { get; set; }  // Всего нарушено в отчетном
        Decimal? WorkedDisturb { get; set; }  // В т/ч работы по рекультивации проводились
        /// <summary>
        /// All is derived through CalcAll from Arable, Agricult, Forest and Waters.
        /// </summary>
        Decimal? All { get; set; }  // Рекультивировано и подготовлено в отчетном. всего
        //-------------- 1 литера п.27
        Decimal? Arable { get; set; } // Рекультивировано и подготовлено в отчетном. для пашни
        Decimal? Agricult { get; set; }  // Рек. и подгот. всего в отчетном: сеяные травы/сады и виноградники
        Decimal? Forest { get; set; }  // Рек. и подгот. всего в отчетном: лес
        Decimal? Waters { get; set; }  // Рек. и подгот. всего в отчетном: пруды и водоемы рыб хоз
        //-------------- 3 литера
        Decimal? DisturbEndAll { get; set; }  // Нарушено на конец отчетного периода
        /// <summary>
        /// DisturbEndAll and ProcessingEnd are derived through CalcDisturbEndAll and
        /// CalcProcessingEnd.
        /// </summary>
        Decimal? ProcessingEnd { get; set; }  // Из него рекультивировано и подготовлено на конец отчетного периода
    }
}
