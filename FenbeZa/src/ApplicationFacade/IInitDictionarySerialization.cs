/*
 * Declares conversions from one dictionary record, given as string keys mapped to string values,
 * into the matching entity type, with one method per reference table. The interface extends
 * IDisposable, so whoever creates an implementation owns it and must dispose it once the
 * conversions are done. Each method takes one record and returns one result, so the key names and
 * value formats that each method expects are set by its implementation.
 */
using System.Collections.Generic;
using CaltaVia;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Сериализация и десериализация записей таблиц справочников.<br/>
    /// <b>Используются только при синхронизации поставки справочников обновлений.</b>
    /// Допускается изменение реализации и использование сторонних библиотек.
    /// </summary>
    public interface IInitDictionarySerialization : System.IDisposable
    {
        /// <summary>
        /// EconomicRegion records and EconomicRegionCoeff records come through separate methods,
        /// and each returns its own entity type.
        /// </summary>
        EconomicRegionEntity EconomicRegionEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        EconomicRegionCoeffEntity EconomicRegionCoeffEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        /// <summary>
        /// Unlike its neighbours, this method's name drops the Entity suffix, yet it still returns
        /// RPNAgencyEntity.
        /// </summary>
        RPNAgencyEntity RPNAgencyFromInitDictionary(IDictionary<string, string> dataDictionary);
        OkatoEntity OkatoEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        /// <summary>
        /// This is the only converter that returns a list of strings rather than an entity, so one
        /// input record may yield several values, and callers must not assume exactly one.
        /// </summary>
        List<string> RPN_ATEFromInitDictionary(IDictionary<string, string> dataDictionary);
        OkvedEntity OkvedEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        EnTypeEntity EnTypeEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        UnitMeasureEntity UnitMeasureEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        BudgetClassCodeEntity BudgetClassCodeEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        FuelEntity FuelEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        FuelPayEntity FuelPayEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        /// <summary>
        /// The air tables come as a 344 variant, a plain variant and a separate Aero344Map entity,
        /// and each one has its own converter.
        /// </summary>
        AeroPollution344Entity AeroPollution344EntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        AeroPollutionEntity AeroPollutionEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        Aero344MapEntity Aero344MapEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        /// <summary>
        /// AeroPay records have a converter separate from the air pollutant records themselves.
        /// </summary>
        AeroPayEntity AeroPayEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        /// <summary>
        /// The water tables repeat the air pattern: AquaPollution, AquaPay, AquaPollution344 and
        /// Aqua344Map each have a converter.
        /// </summary>
        AquaPollutionEntity AquaPollutionEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        AquaPayEntity AquaPayEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        AquaPollution344Entity AquaPollution344EntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        Aqua344MapEntity Aqua344MapEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        /// <summary>
        /// Waste, WasteConv and WastePay are three separate tables, and each has its own entity
        /// type and converter.
        /// </summary>
        WasteEntity WasteEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        WasteConvEntity WasteConvEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        WastePayEntity WastePayEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        WatershedEntity WatershedEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        WatershedCoeffEntity WatershedCoeffEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        /// <summary>
        /// PayCoeff and PayCoeffValue are separate tables, so the value records come through their
        /// own converter.
        /// </summary>
        PayCoeffEntity PayCoeffEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        PayCoeffValueEntity PayCoeffValueEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        IcTypeEntity IcTypeEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        OROTypeEntity OROTypeEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        SubjectCodeEntity SubjectCodeEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        OkopfEntity OkopfEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        GasCleanEntity GasCleanEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        OkpdEntity OkpdEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        /// <summary>
        /// TnvdBase and Tnvd records are converted separately, each into its own entity.
        /// </summary>
        TnvdBaseEntity TnvdBaseEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        TnvdEntity TnvdEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        UtilEntity UtilEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        RateEnvChargeEntity RateEnvChargeEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        GrpGoodsPackEntity GrpGoodsPackEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        /// <summary>
        /// GrpOkpdTnvdMap has its own mapping entity, separate from the Okpd and Tnvd converters.
        /// </summary>
        GrpOkpdTnvdMapEntity GrpOkpdTnvdMapEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        PackMaterialEntity PackMaterialEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        ObjCatClassifCriteriaEntity ObjCatClassifCriteriaEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        WaterPurposeEntity WaterPurposeEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        WaterSpeciesEntity WaterSpeciesEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        SeaEntity SeaEntityFromInitDictionary(IDictionary<string, string> dataDictionary);
        /// <summary>
        /// This is the last converter, so a new reference table needs both a new method here and a
        /// matching method in every class that implements this interface.
        /// </summary>
        CfWs2016Entity CfWs2016EntityFromInitDictionary(IDictionary<string, string> dataDictionary);
    }
}
