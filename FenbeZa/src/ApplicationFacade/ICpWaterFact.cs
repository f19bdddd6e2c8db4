using System.Collections.Generic;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Contract for one line of a water discharge payment: pollutant volumes against limits,
    /// coefficients and the resulting charges.
    /// </summary>
    public interface ICpWaterFact
     {
         /// <summary>
         /// id
         /// </summary>
         string Id { get; set; }
         /// <summary>
         /// номер строки
         /// </summary>
         short LineNum { get; set; }
         /// <summary>
         /// Volume pairs with a G suffix appear in an entered form and a *Calc form, matching
         /// CalcMode.
         /// </summary>
         decimal? PDS { get; set; }
         decimal? VSS { get; set; }
         decimal? SBG { get; set; }
         decimal? PDSG { get; set; }
         decimal? LimG { get; set; }
         decimal? SVLimG { get; set; }
         decimal? PDSGCalc { get; set; }
         decimal? LimGCalc { get; set; }
         decimal? SVLimGCalc { get; set; }
         /// <summary>
        ///  Справочно: КОЭФФИЦИЕНТ, учитывающий характер распределения в природной среде (Eu)
         /// </summary>
         decimal? EuCalc { get; set; }
         /// <summary>
         /// Плата за сбросы в пределах ПДС
         /// </summary>
         decimal NPlataPDS { get; set; }
         /// <summary>
         /// Плата за сбросы сверх ПДС
         /// </summary>
         decimal NPlataVSS { get; set; }
         /// <summary>
         /// Фоновая концентрация
         /// </summary>
         decimal? MgFon { get; set; }
         /// <summary>
         ///  Коэффициент экологического состояния акватории
         /// </summary>
         decimal? CfSp { get; set; }
         /// <summary>
         /// Nullable coefficients may be absent on a line; CfFb and CfPi are not nullable and must
         /// always be set.
         /// </summary>
         decimal? CfSs { get; set; }
         /// <summary>
         /// Коэффициент, учитывающий категорию водопользователя
         /// </summary>
         decimal CfFb { get; set; }
         /// <summary>
         /// Коэффициент, учитывающий коммерческий/бюджетный стаус
         /// </summary>
         decimal CfPi { get; set; }
         /// <summary>
         /// Nullable sums for the in-limit parts of the charge, while SWater always holds a value.
         /// </summary>
         decimal? SPDS { get; set; }
         decimal? SLim { get; set; }
         decimal? SSvLim { get; set; }
         /// <summary>
         /// Сумма задолженности
         /// </summary>
         decimal SWater { get; set; }

         /// <summary>
         /// CP_WATER_PAYMENT_id
         /// </summary>
         string CpWaterPaymentId { get; set; }

         /// <summary>
         /// ORG_POLLUTION_id
         /// </summary>
         string OrgPolId { get; set; }

         /// <summary>
         /// CPTOTAL_OKATO_id
         /// <para>Состав - РасчетПлаты, Ведомство, Организация </para>
         /// </summary>
         string CpTotalOkatoId { get; set; }

         /// <summary>
         /// CALC_PAYMENT_id
         /// </summary>
         string CalcPaymentId { get; set; }
         /// <summary>
         /// Display name only; WaterPollutantCode is used when loading the document list.
         /// </summary>
         string WaterPollutantName { get; set; }
         decimal CfEsWt { get; set; }
         decimal CfPa { get; set; }
         decimal? CfSr { get; set; }
         /// <summary>
         /// КОЭФФИЦИЕНТ, учитывающий характер распределения в природной среде (Eu)
         /// </summary>
         decimal Eu { get; set; }
         /// <summary>
         /// авто, если существует ХОЗ-БЫТ, показывает код документа (формы 2.2)
         /// </summary>
         int Dp { get; set; }
         /// <summary>
         /// список документов
         /// </summary>
         List<ICpFactDocumentData> ListDocumentWaterFact { get; set; }
         /// <summary>
         /// Limit values taken from the linked permit document, used next to the fact's own limits.
         /// </summary>
         decimal? LIMpssPDV { get; set; }
         /// <summary>
         /// VSS от LIM_PSS
         /// </summary>
         decimal? LIMpssVSV { get; set; }

         /// <summary>
         /// Плата за сбросы в пределах ПДС
         /// </summary>
         decimal NPlataSL { get; set; }
         /// <summary>
         /// Сумма задолженности
         /// </summary>
         decimal SumSL { get; set; }

         bool IsCloseCalcPayment { get; set; }
         string OrganizationId { get; set; }
         string CObjectId { get; set; }
         int RptPeriod { get; set; }
         /// <summary>
         /// нужно для подгрузки списка документов
         /// </summary>
         int? WaterPollutantCode { get; set; }
         /// <summary>
         ///  0 - расчитанный, 1 - введенный время пересчета, 2 - введенный не пересчитанный
         /// </summary>
         byte CalcMode { get; set; }
         /// <summary>
         /// Name used when the pollutant has no code in the reference list.
         /// </summary>
         string NoneRFIName { get; set; }
    }
}
