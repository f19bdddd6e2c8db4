using System.Collections.Generic;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
     /// <summary>
     /// Contract for one line of a waste payment calculation: limits, coefficients, totals, and the
     /// permit documents the line rests on.
     /// </summary>
     public  interface ICpWasteFact
     {
         /// <summary>
         /// id
         /// </summary>
         string Id { get; set; }
         /// <summary>
         /// номер строки
         /// </summary>
         short LineNum { get; set; }
         string NoneFKKOName { get; set; }
         byte? WSType { get; set; }
         byte? Code { get; set; }
         /// <summary>
         /// В прошлые годы, тонн в год
         /// </summary>
         decimal? BpAccumWaste { get; set; }
         /// <summary>
         /// лимит
         /// </summary>
         decimal? Limit { get; set; }
         decimal? FRazmLimit { get; set; }
         decimal? FRazmSVLimit { get; set; }
         /// <summary>
         /// В пределах норматива
         /// </summary>
         decimal? Razm { get; set; }
         /// <summary>
         /// В пределах лимита
         /// </summary>
         decimal? RazmLimit { get; set; }
         /// <summary>
         /// В пределах СВ лимита
         /// </summary>
         decimal? RazmSVLimit { get; set; }
         /// <summary>
         /// % утилизации
         /// </summary>
         decimal Eu { get; set; }
         /// <summary>
         /// The *Calc members sit beside the entered values of the same name, so a recalculation
         /// can be told apart from what was typed; CalcMode records which one the line holds.
         /// </summary>
         decimal? LimitCalc { get; set; }
         decimal? FRazmLimitCalc { get; set; }
         decimal? FRazmSVLimitCalc { get; set; }
         decimal? RazmCalc { get; set; }
         decimal? RazmLimitCalc { get; set; }
         decimal? RazmSVLimitCalc { get; set; }
         /// <summary>
         /// Фактическое
         /// </summary>
         decimal? Forming { get; set; }

         decimal? Arrival { get; set; }
         decimal? ISPOTX { get; set; }
         decimal? SOTX { get; set; }
         /// <summary>
         /// Отходы, всего направлено
         /// </summary>
         decimal? Drpred { get; set; }
         decimal? DrpredIsp { get; set; }
         /// <summary>
         ///  На обезвреживание
         /// </summary>
         decimal? DrpredOb { get; set; }
         /// <summary>
         /// На хранение
         /// </summary>
         decimal? DrpredHr { get; set; }
         /// <summary>
         /// На захоронение
         /// </summary>
         decimal? DrpredZah { get; set; }
         decimal? DrpredRaz { get; set; }

         /// <summary>
         /// Накопленный объем ОПО
         /// <para>Рассчитывается по формуле: Округл(ф.11 + ф.24 - ф.25;3)</para>
         /// <para>ф11-Всего образовано отходов</para>
         /// <para>ф24-Обезвреживание</para>
         /// <para>ф25-Размещение</para>
         /// </summary>
         decimal? AccumWaste { get; set; }
         /// <summary>
         /// Накопленный объем ОПО за последние 3 года
         /// </summary>
         decimal? ACCUMUL_3Y { get; set; }
         /// <summary>
         /// Nullable, so a line with no limit payment can be told apart from one whose payment came
         /// out to zero.
         /// </summary>
         decimal? NPlataLimit { get; set; }


         /// <summary>
         ///  Коэф. эк.сост. среды, применённый при расчёте платы за в пределах лимита и за превышения ПДРО ВМЛ
         /// </summary>
         decimal? CfSp { get; set; }
         /// <summary>
         /// Коэффициент, учитывающий категорию опасности отходов
         /// </summary>
         decimal CfFb { get; set; }
         /// <summary>
         /// CfPa and CfWf are non-nullable here, unlike CfSp, so every line must carry a value for
         /// them.
         /// </summary>
         decimal CfPa { get; set; }
         decimal CfWf { get; set; }

         /// <summary>
         /// Лимит
         /// </summary>
         decimal? TotalLCostLim { get; set; }
         decimal? TotalLCostSVLim { get; set; }

         /// <summary>
         /// Сумма перечисленного платежа
         /// </summary>
         decimal SWaste { get; set; }

         /// <summary>
         /// CP_WASTE_PAYMENT_ID
         /// </summary>
         string CpWastePaymentId { get; set; }

         /// <summary>
         /// UNIT_MEASURE_ID
         /// </summary>
         string UnitMeasureId { get; set; }

         /// <summary>
         /// ORG_POLLUTION_ID
         /// </summary>
         string OrgPolId { get; set; }

         /// <summary>
         /// LIMSVPrim
         /// </summary>
         decimal? NPlataSVLimit { get; set; }

        /// <summary>
        /// Коэф. эк.сост. в районах Мон
        /// </summary>
        decimal CfEsWs { get; set; }
        /// <summary>
        /// Список оснований из доков
        /// </summary>
        List<ICpFactDocumentData> ListDocumentWasteFact { get; set; }
        
        /// <summary>
        /// MWDocDate
        /// </summary>
        int Dp { get; set; }

        /// <summary>
        /// Read-only, so it is derived by the implementation and never set by a caller.
        /// </summary>
        bool IsAccumWaste { get; }
        string OrganizationId { get; set; }
        string CalcPayOrganizationId { get; set; }
        string CObjectId { get; set; }
        bool IsCloseCalcPayment { get; set; }
        string CpTotalOkatoId { get; set; }
        int FRof { get; set; }
        string WastePolCode { get; set; }
        string WSTypeName { get; set; }
        string Name { get; set; }
        int RptPeriod { get; set; }
        bool IsOrgScale { get; set; }
        /// <summary>
        /// Read-only flag; a caller cannot force the limit to be editable through this contract.
        /// </summary>
        bool ReadOnlyLimit { get; }
        string WastePolName { get; set; }
        string WastePolNameOrgPollution { get; set; }
        string UnitMeasureName { get; set; }
        /// <summary>
        /// 0 обычный, 1 промстоки, 2 хоз-быт
        /// </summary>
        byte? WsDispType { get; set; }

        /// <summary>
        /// Коэффициент учитывающий категорию опасности отходов к поэлементному отходу для 2016
        /// </summary>
        decimal? CfWs2016 { get; set; }
        /// <summary>
        /// 0 - расчитанный, 1 - введенный время пересчета, 2 - введенный не пересчитанный
        /// </summary>
        byte CalcMode { get; set; }

        /// <summary>
        /// Owner of the line together with CObjectId, and passed with it to
        /// CalcAccumWasteinLastPeriods on ICpWasteFactLogic.
        /// </summary>
        string CobjectTerrId { get; set; }

        decimal? AccumWaste11 { get; set; }

        decimal? DrpredTko { get; set; }

        /// <summary>
        /// Коэффициент, учитывающий способ обращения
        /// </summary>
        decimal? CfSl { get; set; }
    }

}
