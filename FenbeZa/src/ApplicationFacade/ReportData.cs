/*
 * Holds plain report rows with no behaviour of their own: a waste fact row, a stationary emission
 * fact row, a holder for a pollutant ID, and a document row with its dates and calculation fields.
 * Properties marked with ExportProperty carry a Russian caption. The two fact rows link to
 * documents through lists typed by ICpFactDocumentData, which ReportDocumentData implements.
 * ReportDocumentData.FromDoc is the expression that builds such a document row from a
 * CaltaVia.DocEntity. Callers fill and read every value; the only values a constructor sets are
 * four empty lists in ReportDocumentData.
 */
using System;
using System.Collections.Generic;
using CaltaVia;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Fact row for waste placement, implementing ICpWasteFact; some properties carry an
    /// ExportProperty caption and the rest carry none.
    /// </summary>
    public class ReportCpWasteFactData : ICpWasteFact
    {
        [ExportProperty(Caption = "ID записи")]
        public string Id { get; set; }
        [ExportProperty(Caption = "№ строки")]
        public short LineNum { get; set; }

        [ExportProperty(Caption = "Кф(сп)")]
        public decimal? CfSp { get; set; }
        /// <summary>
        /// CfFb is non-nullable, so a row where it was never set reads 0 rather than null, unlike
        /// CfSp above it.
        /// </summary>
        [ExportProperty(Caption = "Кф(фб)")]
        public decimal CfFb { get; set; }
        [ExportProperty(Caption = "ID платы за размещение отходов")]
        public string CpWastePaymentId { get; set; }
        [ExportProperty(Caption = "ID ед. измерения")]
        public string UnitMeasureId { get; set; }  
        public string UnitMeasureName { get; set; }
        [ExportProperty(Caption = "ID загрязняющего вещества")]
        public string OrgPolId { get; set; }
        [ExportProperty(Caption = "ID земель загрязнения")]
        public string CpTotalOkatoId { get; set; }
        [ExportProperty(Caption = "Фактическое размещение отходов нарастающим итогом по объекту (МТ)")]
        public decimal? BpAccumWaste { get; set; }


        #region пробные для экспорта
        public string CalcPaymentId { get; set; }
        public string WastePollutantName { get; set; }
        public decimal CfPa { get; set; }
        public decimal CfWf { get; set; }
        public decimal Eu { get; set; }
        public int Dp { get; set; }
        public decimal? LIMpss { get; set; }
        public string NoneFKKOName { get; set; }
        public byte? WSType { get; set; }
        public byte? Code { get; set; }
        public decimal? Limit { get; set; }
        public decimal? FRazmLimit { get; set; }
        public decimal? FRazmSVLimit { get; set; }
        public decimal? Forming { get; set; }
        public decimal? Arrival { get; set; }
        public decimal? ISPOTX { get; set; }
        public decimal? SOTX { get; set; }
        public decimal? Drpred { get; set; }
        public decimal? DrpredIsp { get; set; }
        public decimal? DrpredOb { get; set; }
        public decimal? DrpredHr { get; set; }
        public decimal? DrpredZah { get; set; }
        public decimal? DrpredRaz { get; set; }
        public decimal? AccumWaste { get; set; }
        public decimal? Razm { get; set; }
        public decimal? RazmLimit { get; set; }
        public decimal? RazmSVLimit { get; set; }
        public decimal? ACCUMUL_3Y { get; set; }
        public decimal? NPlataLimit { get; set; }
        public decimal? TotalLCostLim { get; set; }
        public decimal? TotalLCostSVLim { get; set; }
        public decimal SWaste { get; set; }
        public decimal? NPlataSVLimit { get; set; }
        public decimal CfEsWs { get; set; }
        /// <summary>
        /// The setter is protected, so outside code can read this flag but not assign it; nothing
        /// in this class assigns it, so it stays false unless a derived type sets it.
        /// </summary>
        public bool IsAccumWaste { get; protected set; }
        /// <summary>
        /// Being typed by the interface, this list can hold ReportDocumentData rows; the
        /// constructor leaves it null, so a caller must create it before adding documents.
        /// </summary>
        public List<ICpFactDocumentData> ListDocumentWasteFact { get; set; }
        #endregion пробные для экспорта

        public string OrganizationId { get; set; }
        public string CalcPayOrganizationId { get; set; }
        public string CObjectId { get; set; }
        public bool IsCloseCalcPayment { get; set; }
        public int FRof { get; set; }
        public string WastePolCode { get; set; }
        public string WSTypeName { get; set; }
        public string Name { get; set; }
        public int RptPeriod { get; set; }
        public bool IsOrgScale { get; set; }


        /// <summary>
        /// Проверяет статус доступа уровней норм (Read-Only)
        /// </summary>
        public bool ReadOnlyLimit { get; set;}

        #region Wastes находим загр. вещ-во

        public string WastePolName { get; set; }
        public string WastePolNameOrgPollution { get; set; }
        public byte? WSTypeOrgPollution { get; set; }

        #endregion Wastes находим загр. вещ-во

        /// <summary>
        /// Left null by the constructor like ListDocumentWasteFact, so callers create it before
        /// adding values.
        /// </summary>
        public List<decimal> ListCfPa { get; set; }

        /// <summary>
        /// Флаг проверки отсутствия плат в данном календарном периоде
        /// </summary>
        public bool IsChangeCpWastePayment { get; set; }
        /// <summary>
        /// Тип Отхода Отобаранный\Не отобранный(во избежаний нулл)
        /// </summary>
        public byte? WsDispType { get; set; }

        /// <summary>
        /// The Calc-suffixed members below sit beside same-named members (LimitCalc beside Limit,
        /// RazmCalc beside Razm), so one row can keep both values at once.
        /// </summary>
        public decimal? CfWs2016 { get; set; }
        public decimal? LimitCalc { get; set; }
        public decimal? FRazmLimitCalc { get; set; }
        public decimal? FRazmSVLimitCalc { get; set; }
        public decimal? RazmCalc { get; set; }
        public decimal? RazmLimitCalc { get; set; }
        public decimal? RazmSVLimitCalc { get; set; }
        public decimal? AccumWaste11 { get; set; }
        public decimal? DrpredTko { get; set; }

        /// <summary>
        /// Коэф. совершенства
        /// </summary>
        public decimal? CfSl { get; set; }
        //режим доступа к объекту - 0- запись, 1 - только чтение, 2 - только свои объекты
        public byte CalcMode { set; get; }
        public string CobjectTerrId { set; get; }

        /// <summary>
        /// Sets nothing, so every reference and nullable property starts as null and every
        /// non-nullable number as 0.
        /// </summary>
        public ReportCpWasteFactData()
        {

        }
    }

    /// <summary>
    /// Fact row for stationary-source emissions, implementing ICpStatObjEmissFactData; amounts come
    /// in PDV and VSV pairs, and per their captions NPlataPDV is the payment within limits and
    /// NPlataVSV the payment for excess emissions.
    /// </summary>
    public class ReportCpStatObjEmissFactData : ICpStatObjEmissFactData
    {
        [ExportProperty(Caption = "ID записи")]
        public string Id { get; set; }
        [ExportProperty(Caption = "№ строки")]
        public short LineNum { get; set; }
        [ExportProperty(Caption = "Кол-во часов истинной работы установки при нормативной очистке")]
        public decimal? KlOp { get; set; }
        [ExportProperty(Caption = "Фактические выбросы загрязняющих веществ")]
        public decimal? PDV { get; set; }
        [ExportProperty(Caption = "")]
        public decimal? VSV { get; set; }
        [ExportProperty(Caption = "")]
        public decimal? MOG { get; set; }
        [ExportProperty(Caption = "Ресурс 1")]
        public decimal? Rsg1 { get; set; }
        [ExportProperty(Caption = "Ресурс 2")]
        public decimal? Rsg2 { get; set; }
        [ExportProperty(Caption = "")]
        public decimal? LimG { get; set; }
        [ExportProperty(Caption = "Плата за НВОС(Пn) в пределах определенных лимитов")]
        public decimal? NPlataPDV { get; set; }
        [ExportProperty(Caption = "Плата за негативное воздействие на окружающую среду при сверхнормативных выбросах(ΣПn сверх)")]
        public decimal? NPlataVSV { get; set; }

        [ExportProperty(Caption = "Сводный коэф-т")]
        public decimal? CfSp { get; set; }

        [ExportProperty(Caption = "Кф Б/У (1 - Кэф(у))")]
        public decimal CfFb { get; set; }

        [ExportProperty(Caption = "")]
        public decimal? SumRsg1 { get; set; }
        [ExportProperty(Caption = "")]
        public decimal? SumRsg2 { get; set; }
        [ExportProperty(Caption = "")]
        public decimal? SumLimG { get; set; }
        /// <summary>
        /// SumSL and SEmiss are non-nullable, so unset values read 0, while SumRsg1, SumRsg2 and
        /// SumLimG stay null.
        /// </summary>
        [ExportProperty(Caption = "")]
        public decimal SumSL { get; set; }
        [ExportProperty(Caption = "")]
        public decimal SEmiss { get; set; }

        [ExportProperty(Caption = "ID выброса в атмосферу на источнике")]
        public string CpStatObjEmissId { get; set; }
        [ExportProperty(Caption = "ID ед. измерения")]
        public string UnitMeasureId { get; set; }  
        public string UnitMeasureName { get; set; }
        [ExportProperty(Caption = "ID загрязняющего вещества")]
        public string OrgPolId { get; set; }
        [ExportProperty(Caption = "ID земель загрязнения")]
        public string CpTotalOkatoId { get; set; }
        [ExportProperty(Caption = "")]
        public string CalcPaymentId { get; set; }
        public string AeroPollName { get; set; }

        public decimal CfEsEm { get; set; }
        public decimal CfPa { get; set; }
        public decimal CfUa { get; set; }
        public decimal? CfSr { get; set; }
        public decimal Eu { get; set; }
        public decimal NPlataSL { get; set; }
        public int Dp { get; set; }
        /// <summary>
        /// Left null by the constructor; callers create it before adding documents.
        /// </summary>
        public List<ICpFactDocumentData> ListDocumentEmissFact { get; set; }

        public decimal? LIMpssPDV { get; set; }
        public decimal? LIMpssVSV { get; set; }

        /// <summary> Абстрактный флаг, определяющий рассчитывается форма...
        /// <para>в этом документе или в оригинальном</para></summary>
        public bool IsCalculate { get; set; }

        public int? AeroPollutantCode { get; set; }

        public string CObjectId { get; set; }
        public bool IsCloseCalcPayment { get; set; }
        public int RptPeriod { get; set; }

        /// <summary>Нормативы коэффициента атмосферного воздуха</summary>
        public List<decimal> ListCfPa { get; set; }

        /// <summary>Нормативы коэффициента особо охраняемых природных территорий</summary>
        public List<decimal> ListCfUa { get; set; }

        /// <summary>Флаг проверки отсутствия плат в данном календарном периоде</summary>
        public bool IsChangeCpEmissPayment { get; set; }

        #region Calc

        /// <summary>
        /// These pair with Rsg1, Rsg2, LimG and Eu, so both values can be kept on one row.
        /// </summary>
        public decimal? Rsg1Calc { get; set; }
        public decimal? Rsg2Calc { get; set; }
        public decimal? LimGCalc { get; set; }
        public decimal? EuCalc { get; set; }

        #endregion

        public bool IsChanged { get; set; }

        /// <summary>режим доступа к объекту 0- запись, 1 - только чтение, 2 - только свои объекты</summary>
        public byte CalcMode { set; get; }

        /// <summary>название точечного источника (неорганизованный)</summary>

        public string NoneSPBName { get; set; }

        public string PolNameOrgPollution { get; set; }

        /// <summary>
        /// Empty constructor: ListDocumentEmissFact, ListCfPa and ListCfUa stay null until a caller
        /// assigns them.
        /// </summary>
        public ReportCpStatObjEmissFactData()
        {
        }
    }
    /// <summary>
    /// Вещество, по которому в документе установлен норматив выброса.
    /// </summary>
    public class ReportStatEmiss
    {
        public string OrgPollutantId { get; set; }
    }

    /// <summary>
    /// Document row implementing ICpFactDocumentData. The first block holds the document's own
    /// number and dates. The Спец region holds dates, day counts and amounts kept for calculation,
    /// many of them as PDV_ and VSV_ pairs.
    /// </summary>
    public class ReportDocumentData: ICpFactDocumentData
    {
        /// <summary>
        /// FromDoc fills Id, Date, Number, the five nullable dates and IsReCalc from the same-named
        /// DocEntity members, and Note is not mapped. FromDoc is an expression tree rather than a
        /// delegate, so it can be passed to Select on an IQueryable for translation, or compiled
        /// before being run on objects.
        /// </summary>
        public string Id { get; set; }
        public string Note { get; set; }
        /// <summary>
        /// Date is non-nullable while BeginDate through StopDate are nullable, so a document always
        /// has a Date but may lack any of its validity dates.
        /// </summary>
        public DateTime Date { get; set; }
        public string Number { get; set; }
        public DateTime? BeginDate { get; set; }
        public DateTime? EndDate { get; set; }
        public DateTime? ExtBDate { get; set; }
        public DateTime? ExtEDate { get; set; }
        public DateTime? StopDate { get; set; }
        public bool IsReCalc { set; get; }
        #region Спец
        /// <summary>
        /// OrgId is the one member of this region that FromDoc fills, taking it from
        /// DocEntity.OrganizationId; every other member here keeps its default after that
        /// projection.
        /// </summary>
        public string OrgId { get; set; }
        /// <summary>
        /// These report and calculation dates are non-nullable, so when unset they read
        /// DateTime.MinValue rather than null; code testing for a missing date has to compare
        /// against that value.
        /// </summary>
        public DateTime ReportBeginDate { get; set; }
        public DateTime ReportEndDate { get; set; }
        public DateTime ReportExtBeginDate { get; set; }
        public DateTime ReportExtEndDate { get; set; }
        public int Dpd { get; set; }
        public int DpdDx { get; set; }
        /// <summary>
        /// Даты для расчета периодов
        /// </summary>
        public DateTime CalcBeginDate { get; set; }
        public DateTime CalcEndDate { get; set; }
        public decimal Epd { get; set; }
        public decimal EpdDx { get; set; }

        public DateTime CalcBeginDateByYear { get; set; }
        public DateTime CalcEndDateByYear { get; set; }
        public DateTime CalcDocExtBDate { get; set; }
        public DateTime CalcDocExtBDateByYear { get; set; }
        public DateTime CalcDocExtEDate { get; set; }
        public DateTime CalcDocExtEDateByYear { get; set; }
        public DateTime CalcDocStopDate { get; set; }
        public DateTime CalcDocStopDateByYear { get; set; }

        /// <summary>
        /// Each PDV_ member has a VSV_ twin of the same type, so both sides can be kept apart on
        /// one document row.
        /// </summary>
        public int PDV_Dpld { get; set; }
        public int VSV_Dpld { get; set; }
        public int PDV_Dpld_q { get; set; }
        public int VSV_Dpld_q { get; set; }
        public int PDV_Dpld_year { get; set; }
        public int VSV_Dpld_year { get; set; }

        public bool IsByYearPDV { get; set; }
        public bool IsByYearVSV { get; set; }

        public decimal PDV_LIMp { get; set; }
        public decimal VSV_LIMp { get; set; }

        public decimal PDV_Dpl { get; set; }
        public decimal VSV_Dpl { get; set; }

        public decimal PDV_LIMpf { get; set; }
        public decimal VSV_LIMpf { get; set; }

        public decimal PDV_LIMfk { get; set; }
        public decimal VSV_LIMfk { get; set; }

        public decimal PDV_LIMps { get; set; }
        public decimal VSV_LIMps { get; set; }

        public decimal PDdf { get; set; }
        public decimal VSdf { get; set; }
        public decimal SLdf { get; set; }
        #endregion
        public decimal LIMp { get; set; }
        public decimal Dpl { get; set; }
        public decimal LIMpf { get; set; }
        public int Dpld { get; set; }

        public decimal LIMfk { get; set; }
        public decimal LIMps { get; set; }

        public string CobjectTerrId { set; get; }
        public string DocObjId { get; set; }
        public List<string> EmissId { get; set; }
        public List<string> OrgPollutionId { get; set; }

        /// <summary>
        /// Unlike the four lists below it, the constructor does not create this one, so it is null
        /// until a caller assigns it.
        /// </summary>
        public List<RptTechWasteDoc> ListRptTechWasteDoc { get; set; }
        public string TechWasteNote { get; set; }
        /// <summary>
        /// Вспомогательные коллекции для наполнения грида
        /// </summary>
        public List<DateTime?> ExtBDateTechWastes { get; set; } 
        public List<DateTime?> ExtEDateTechWastes { get; set; }
        public bool IsNeed { get; set; }

        /// <summary>
        /// Строка документа для расчета факта: реквизиты и сроки действия документа.
        /// </summary>
        public static readonly System.Linq.Expressions.Expression<Func<CaltaVia.DocEntity, ReportDocumentData>> FromDoc = d => new ReportDocumentData
        {
            Id = d.Id,
            Date = d.Date,
            Number = d.Number,
            BeginDate = d.BeginDate,
            EndDate = d.EndDate,
            ExtBDate = d.ExtBDate,
            ExtEDate = d.ExtEDate,
            StopDate = d.StopDate,
            OrgId = d.OrganizationId,
            IsReCalc = d.IsReCalc
        };

        /// <summary>
        /// Creates the four lists so callers can add IDs and dates without null checks.
        /// </summary>
        public ReportDocumentData()
        {
            EmissId = new List<string>();
            OrgPollutionId = new List<string>();
            ExtBDateTechWastes = new List<DateTime?>();
            ExtEDateTechWastes = new List<DateTime?>();
        }
    }


}
