/*
 * Recalculates the charges for one reporting year and period into a new CalculatedData object
 * built from this instance, and reads the original rows only as a source. First it replaces null
 * coefficient collections with empty lists, computes each document's active days and reads the
 * period-wide 2016 coefficients. It then walks each TotalOkato and, inside it, the vehicle,
 * stationary, water, waste and APG object types. For each pollution row it makes a copy, fills its
 * coefficients from lookups, splits its mass across the permits of the matching documents as
 * DocFact entries, and derives totals and money sums. Vehicle rows also fill OfferedCalcData with
 * one slot per alternative coefficient value. Any exception is rethrown with a prefixed message.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelteVo
{
    internal partial class MainCalc : IMainCalc
    {
        /// <summary>
        /// Calc_Type 1 makes the coefficients below be looked up again even when the copied row
        /// already holds a nonzero value. Any other value only fills coefficients that are still 0,
        /// and in some blocks also CF_FB values of 1. Rows with CALC_MODE 0 get their split over
        /// documents recomputed. Other modes keep the RSG values already stored in
        /// CurrentCalcDocFacts for the same document.
        /// </summary>
        public void DoCalculation(byte Calc_Type,byte Calc_Target, EntityType EntType, string ID)
        {
            // Each coefficient collection that is null is replaced by an empty list before any
            // lookup runs, so none of these members is null once the calculation starts.
            if (PayCoefficients == null)
                PayCoefficients = new List<PayCoeffEntity>();
            if (FuelCoefficients == null)
                FuelCoefficients = new List<FuelCoeffEntity>();
            if (WaterCoefficients == null)
                WaterCoefficients = new List<WatershedCoeffEntity>();
            if (AeroPayCoefficients == null)
                AeroPayCoefficients = new List<AeroPayEntity>();
            if (AquaPayCoefficients == null)
                AquaPayCoefficients = new List<AquaPayEntity>();
            if (WastePayCoefficients == null)
                WastePayCoefficients = new List<WastePayEntity>();
            if (EconomicRegionCoefficients == null)
                EconomicRegionCoefficients = new List<EconomicRegionCoeffEntity>();
            if (Okatos == null)
                Okatos = new List<OkatoEntity>();
            if (CFWS2016Coefficients == null)
                CFWS2016Coefficients = new List<CFWS2016Entity>();
            // DebugText is built by putting each new entry in front, so the most recent okato,
            // object type or pollution id comes first. It is added to the rethrown message only
            // when ExceptionDebugInfo is set.
            string DebugText = "";
            // Everything that can fail is inside this try, so any exception from a lookup, a
            // missing offered slot or an out-of-range day index ends the whole calculation through
            // the catch block at the end.
            try
            {
                // IsComplete is set to true and is not reassigned in this method, so each block it
                // guards runs: the clearing of OfferedCalcData, the alternative-coefficient
                // lookups and the filling of offered slots.
                bool IsComplete = true;
                // This is the running maximum of alternative values returned by any list lookup.
                // It is not reset inside the loops, so OfferedCalcData grows to the largest count
                // seen across all vehicle rows of the call.
                int OfferedDataCount = 0;

                // OfferedCalcData is indexed directly and the two DocFact lists are filtered by
                // DOC_ID further down, so a null value for any of them becomes an empty list
                // first.
                if (OfferedCalcData == null) OfferedCalcData = new List<MainCalc>();
                if (AdditionalCalcDocFacts == null) AdditionalCalcDocFacts = new List<DocFact>();
                if (CurrentCalcDocFacts == null) CurrentCalcDocFacts = new List<DocFact>();

                if (RazmCalcFacts == null) RazmCalcFacts = new List<DocFact>();

                // Offered slots left over from a previous call are removed before new ones are
                // created for the vehicle rows below.
                if (IsComplete)
                    OfferedCalcData.Clear();
                // Results go into a new MainCalc built from this instance. Its TotalOkatos list is
                // replaced with an empty one, and each recalculated TotalOkato is appended once
                // all five pollution kinds for it are done.
                CalculatedData = new MainCalc(this);
                CalculatedData.TotalOkatos = new List<TotalOkato>();
                // The period object supplies Begin, End and Days for every proration below. The
                // day loops use Begin.DayOfYear and End.DayOfYear as indexes into each document's
                // active-day arrays, so those arrays must hold an entry for every day number up to
                // 31 December of RPT_YEAR.
                CalcPeriod oCalcPeriod = new CalcPeriod(RPT_YEAR, RPT_PERIOD);
                // Tech reports are used only when the list is non-null and holds at least one
                // entry.
                bool HaveTechReports = TechReports != null && TechReports.Any();
                // CF_SR and CF_SL are locals of this call. CF_ND, CF_VR and CF_L, assigned just
                // below, are members, so their values stay on this instance after the call.
                double CF_SR, CF_SL;
               
                // Every document first gets its general active-day calculation. The two later
                // calls to CalcActiveTimeWaste replace it for documents used in waste rows.
                foreach (Document item in Documents)
                    item.CalcActiveTime();
                // Documents that have tech reports get their waste active time from those reports,
                // bounded by the period. Documents without reports are handled per waste row
                // further down.
                if (HaveTechReports)
                {
                    foreach (Document tmpDoc in Documents)
                    {
                        // Reports belong to a document when their DocId equals its DOC_ID.
                        var Reports = TechReports.Where(x => x.DocId == tmpDoc.DOC_ID).ToList();
                        if (Reports.Any())
                            tmpDoc.CalcActiveTimeWaste(Reports, oCalcPeriod.Begin, oCalcPeriod.End);
                    }
                }
                // All five 2016 coefficients are read once for the period start and reused for
                // every row. CF_SR goes into stationary, water and APG rows, and CF_SL into waste
                // rows. CF_ND and CF_VR scale the air and water pay rates, and CF_L scales the
                // waste limit rate.
                CF_SR = GetCfCalc2016(oCalcPeriod.Begin, "CF_SR");
                CF_SL = GetCfCalc2016(oCalcPeriod.Begin, "CF_SL");
                CF_ND = GetCfCalc2016(oCalcPeriod.Begin, "CF_ND");
                CF_VR = GetCfCalc2016(oCalcPeriod.Begin, "CF_VR");
                CF_L = GetCfCalc2016(oCalcPeriod.Begin, "CF_L");
                #region обработка каждого объекта
                // When TotalOkatos is null nothing is calculated and CalculatedData keeps its
                // empty TotalOkatos list.
                if (TotalOkatos != null)
                    foreach (var tmpTotalOkato in TotalOkatos)
                    {
                        // The copy tmpOkato collects each recalculated object type and is added to
                        // CalculatedData only at the end of this iteration.
                        var tmpOkato = new TotalOkato(tmpTotalOkato, CalculatedData);

                        #region загрязнители ЭЛ
                        // A null list of vehicle object types is skipped. An object type whose own
                        // pollution list is null is neither recalculated nor added to tmpOkato.
                        if (tmpTotalOkato.GetObjTypeVehicles() != null)
                            foreach (var tmpObjType in tmpTotalOkato.GetObjTypeVehicles())
                            {
                                // The okato and object type ids go in front of the trace, so a
                                // failure inside this object type shows them near the top.
                                DebugText = "okato: " + tmpObjType.TOK_ID +
                                            " obt: " + tmpObjType.OBT_ID +
                                            Environment.NewLine + DebugText;
                                // The copy is tied to CalculatedData and tmpOkato. The source
                                // tmpObjType is still used afterwards to read the original rows
                                // and ids.
                                var tmpObjType2 = new ObjTypeVehicle(tmpObjType, CalculatedData, tmpOkato);

                                if (tmpObjType.GetVehiclePollutions() != null)
                                {
                                    // Vehicle rows are matched to an object by the object type's OBJ_ID.
                                    var oObject = CObjects.Find(delegate(CObject obj)
                                    {
                                        // List.Find returns null when no object has this OBJ_ID,
                                        // and null selects the no-object branches of the CF_PA and
                                        // CF_UA choices below.
                                        return obj.OBJ_ID == tmpObjType.OBJ_ID;
                                    });

                                    // Every date-based lookup for this object type uses the period
                                    // start.
                                    var dDatePeriodBegin = oCalcPeriod.Begin;
                                    // CfEsEm depends only on the period start and the okato id, so
                                    // one lookup serves every row of this object type.
                                    var CfEsEm = GetCfEsEm(dDatePeriodBegin, tmpOkato.OkatoId);
                                    // Without an object CF_PA is 1. With one, element 1 of the
                                    // GetCfPaUa result is used when any protection flag is set,
                                    // and NORTH_AREA counts only for years before 2016. Example:
                                    // an object with only NORTH_AREA set gets the table value for
                                    // 2015 and 1 for 2016.
                                    var dCFPA = oObject == null
                                                    ? 1
                                                    : (oObject.PROTECT_AREA || oObject.MED_AREA ||
                                                       (RPT_YEAR < 2016 && oObject.NORTH_AREA) ||
                                                       oObject.BAIKAL_AREA || oObject.ECODIS_ZONE
                                                           ? GetCfPaUa(null, dDatePeriodBegin, "CF_PA")[1]
                                                           : 1);
                                    // Without an object, the table CF_UA is used only when
                                    // Calc_Type is 1 and CheckOKATOCity accepts the okato's
                                    // CPM_OKATO_CODE; otherwise it is 1. With an object, URBAN_AIR
                                    // alone decides.
                                    var dCFUA = oObject == null
                                                                         ? (((CheckOKATOCity(tmpOkato.CPM_OKATO_CODE)) && Calc_Type == 1)
                                                                                ? GetCfPaUa(null, dDatePeriodBegin, "CF_UA")[1]
                                                                                : 1)
                                                                         : (oObject.URBAN_AIR
                                                                                ? GetCfPaUa(null, dDatePeriodBegin, "CF_UA")[1]
                                                                                : 1);


                                    // These lists hold every alternative value of a coefficient
                                    // for this okato and period start. Slot j of OfferedCalcData
                                    // later receives element j of each list.
                                    var lCF_EsEm = new List<double>();
                                    var lCF_PA = new List<double>();
                                    var lCF_UA = new List<double>();
                                    if (IsComplete)
                                    {
                                        lCF_EsEm =GetCfEsEmList(tmpOkato.OkatoId, dDatePeriodBegin);
                                        lCF_PA =GetCfPaUaList(null, dDatePeriodBegin, "CF_PA");
                                        lCF_UA = GetCfPaUaList(null, dDatePeriodBegin, "CF_UA");
                                        // The nested Math.Max keeps the largest of the three list
                                        // counts and the running count. Example: list counts 2, 3
                                        // and 1 with a running count of 2 give 3.
                                        OfferedDataCount =Math.Max(Math.Max(Math.Max(lCF_EsEm.Count(), OfferedDataCount), lCF_PA.Count()),lCF_UA.Count());
                                    }
                                    foreach (var tmpVehPollution in tmpObjType.GetVehiclePollutions())
                                    {
                                        // The copy starts from the source row's values. Its
                                        // coefficients are filled only when they are 0 or
                                        // Calc_Type is 1: CF_FB and NPLATA_FU come from FUEL_ID
                                        // lookups, and the others from the per-object values
                                        // computed above.
                                        var tmpVehPollution2 = new VehiclePollution(tmpVehPollution, CalculatedData, tmpObjType2);

                                        //загрузка коэф только для очистки
                                        if (tmpVehPollution2.CF_FB == 0 || Calc_Type == 1)
                                            tmpVehPollution2.CF_FB = GetCfFb(tmpVehPollution2.FUEL_ID, dDatePeriodBegin);
                                        if (tmpVehPollution2.NPLATA_FU == 0 || Calc_Type == 1)
                                            tmpVehPollution2.NPLATA_FU = GetNPlataFu(tmpVehPollution2.FUEL_ID, dDatePeriodBegin);
                                        if (tmpVehPollution2.CF_PA == 0 || Calc_Type == 1)
                                            tmpVehPollution2.CF_PA = dCFPA;
                                        if (tmpVehPollution2.CF_UA == 0 || Calc_Type == 1)
                                            tmpVehPollution2.CF_UA = dCFUA;
                                        if (tmpVehPollution2.CF_ES_EM == 0 || Calc_Type == 1)
                                            tmpVehPollution2.CF_ES_EM = CfEsEm;

                                        // The emission sum comes from the row's own CalcSVEmiss,
                                        // fed with the fuel amount RASX, the pay rate and the four
                                        // coefficients just filled, and is rounded to 2 decimals.
                                        tmpVehPollution2.S_VEMISS =
                                            Math.Round(tmpVehPollution2.CalcSVEmiss(tmpVehPollution2.RASX,
                                                                                    tmpVehPollution2.NPLATA_FU,
                                                                                    tmpVehPollution2.CF_ES_EM,
                                                                                    tmpVehPollution2.CF_PA,
                                                                                    tmpVehPollution2.CF_UA,
                                                                                    tmpVehPollution2.CF_FB), 2);
                                        // The row is attached only after its sum is set, so the
                                        // object type never holds a row without S_VEMISS.
                                        tmpObjType2.AddVehiclePollution(tmpVehPollution2);
                                        // This marks the row as finished in the trace, so an error
                                        // in the offered-slot step below can be told apart from
                                        // one in the main calculation.
                                        DebugText = "VP: " + tmpVehPollution.VEF_ID + " calc complete ;" + DebugText;
                                        if (IsComplete)
                                        {
                                            // Fuel-dependent alternatives are fetched per row, so
                                            // the offered count can rise within this loop.
                                            var lCF_FB = GetCfFbList(tmpVehPollution.FUEL_ID, dDatePeriodBegin);
                                            var lFuelValues = GetNPlataFuList(tmpVehPollution.FUEL_ID, dDatePeriodBegin);
                                            OfferedDataCount =Math.Max(Math.Max(lCF_FB.Count(), OfferedDataCount),lFuelValues.Count());
                                            // New offered slots are created until there are at
                                            // least OfferedDataCount, because the loop below reads
                                            // OfferedCalcData[j] for each j below that count.
                                            while (OfferedDataCount > GetOfferedDataCount())
                                                CreateNewOfferedCalcData();
                                            for (int j = 0; j < OfferedDataCount; j++)
                                            {
                                                // Each offered slot must already contain a
                                                // TotalOkato with this TOK_ID, an object type with
                                                // this OBT_ID and a pollution with this VEF_ID. The
                                                // chain has no null checks, so a missing level
                                                // throws and the whole calculation fails through the
                                                // catch block.
                                                var offeredObjType = OfferedCalcData[j].GetTotalOkatoById(tmpTotalOkato.TOK_ID).GetObjTypeVehicleById(tmpObjType.OBT_ID);
                                                var offeredVehPollution = offeredObjType.GetPollutionById(tmpVehPollution.VEF_ID);
                                                // A slot whose index is past the end of a list gets
                                                // 0 for that coefficient. Example: three CF_PA
                                                // values and two CF_FB values give slot 2 a CF_PA
                                                // from the list and a CF_FB of 0.
                                                offeredVehPollution.CF_PA = j < lCF_PA.Count() ? lCF_PA[j] : 0;
                                                offeredVehPollution.CF_UA = j < lCF_UA.Count() ? lCF_UA[j] : 0;
                                                offeredVehPollution.CF_FB = j < lCF_FB.Count() ? lCF_FB[j] : 0;
                                                offeredVehPollution.CF_ES_EM = j < lCF_EsEm.Count() ? lCF_EsEm[j] : 0;
                                                offeredVehPollution.NPLATA_FU = j < lFuelValues.Count() ? lFuelValues[j] : 0;

                                                // Only slot 0 receives the fuel amount and an
                                                // emission sum. Higher slots hold coefficients only.
                                                if (j == 0)
                                                {
                                                    offeredVehPollution.RASX = tmpVehPollution.RASX;
                                                    // Slot 0's sum uses the object-level CfEsEm, dCFPA
                                                    // and dCFUA rather than the row's stored
                                                    // coefficients. For NPLATA_FU and CF_FB it takes the
                                                    // copy's filled value when the source row held 0,
                                                    // and otherwise a fresh lookup by FUEL_ID.
                                                    offeredVehPollution.S_VEMISS = Math.Round(tmpVehPollution.CalcSVEmiss(tmpVehPollution.RASX, tmpVehPollution.NPLATA_FU == 0 ? tmpVehPollution2.NPLATA_FU : GetNPlataFu(tmpVehPollution.FUEL_ID, dDatePeriodBegin), CfEsEm, dCFPA, dCFUA, tmpVehPollution.CF_FB == 0 ? tmpVehPollution2.CF_FB : GetCfFb(tmpVehPollution.FUEL_ID, dDatePeriodBegin)), 2);
                                                }
                                                // This is prepended once per slot, so with many
                                                // offered slots the trace grows by one entry per
                                                // slot and row.
                                                DebugText = "VP: " + tmpVehPollution.VEF_ID + " offered complete ;" + DebugText;
                                            }
                                        }
                                    }
                                    // The object type is attached to tmpOkato after all its rows,
                                    // so its pollution list is complete when added.
                                    tmpOkato.AddObjTypeVehicle(tmpObjType2);
                                }
                            }
                        #endregion

                        #region загрязнители ст
                        // A null list of stationary object types is skipped. An object type whose
                        // pollution list is null is not added to tmpOkato.
                        if (tmpTotalOkato.GetObjTypeStats() != null)
                            foreach (var tmpObjType in tmpTotalOkato.GetObjTypeStats())
                            {
                                // The copy keeps the source object type's CF_PA and CF_UA, and
                                // they are replaced below only when they are 0.
                                var tmpObjType2 = new ObjTypeStat(tmpObjType, CalculatedData, tmpOkato);

                                if (tmpObjType.GetStatPollutions() != null)
                                {
                                    // The object is matched through the copy's OBJ_ID. Null
                                    // selects the no-object defaults below and matches only
                                    // permissions without an OBJ_ID.
                                    var oObject = CObjects.Find(delegate(CObject obj)
                                    {
                                        return obj.OBJ_ID == tmpObjType2.OBJ_ID;
                                    });

                                    var dDatePeriodBegin = oCalcPeriod.Begin;
                                    // One CF_ES_EM lookup per object type serves all its rows.
                                    var dCFESEM = GetCfEsEm(dDatePeriodBegin, tmpOkato.OkatoId);
                                    // Here CF_PA and CF_UA are stored on the object type and
                                    // filled only when 0, whatever Calc_Type is. The flag rules
                                    // are the same as for vehicles, including NORTH_AREA counting
                                    // only before 2016.
                                    if (tmpObjType2.CF_PA == 0)
                                        tmpObjType2.CF_PA = oObject == null
                                                                ? 1
                                                                : (oObject.PROTECT_AREA || oObject.MED_AREA ||
                                                                   (RPT_YEAR < 2016 && oObject.NORTH_AREA) ||
                                                                   oObject.BAIKAL_AREA || oObject.ECODIS_ZONE
                                                                       ? GetCfPaUa(null, dDatePeriodBegin, "CF_PA")[1]
                                                                       : 1);
                                    // With no object, the table CF_UA needs both Calc_Type 1 and a
                                    // CheckOKATOCity match. With an object, URBAN_AIR alone
                                    // decides. Otherwise the value is 1.
                                    if (tmpObjType2.CF_UA == 0)
                                        tmpObjType2.CF_UA = (oObject == null
                                                                 ? (((Calc_Type == 1) && CheckOKATOCity(tmpOkato.CPM_OKATO_CODE))
                                                                        ? GetCfPaUa(null, dDatePeriodBegin, "CF_UA")[1]
                                                                        : 1)
                                                                 : (oObject.URBAN_AIR
                                                                        ? GetCfPaUa(null, dDatePeriodBegin, "CF_UA")[1]
                                                                        : 1));

                                    foreach (var tmpStatPollution in tmpObjType.GetStatPollutions())
                                    {
                                        // The copy is tied to CalculatedData and this object type.
                                        // Its EU, RSG and money fields are all recomputed below.
                                        var tmpStatPollution2 = new StatPollution(tmpStatPollution, CalculatedData,
                                                                                  tmpObjType2);
                                        // The pay entry is looked up by AERO_ID and AERO344_ID for
                                        // the period start. When none is found, both pay rates
                                        // keep the copied values.
                                        AeroPayEntity oAeroPay =
                                            GetAeroPayForFact(tmpStatPollution.AERO_ID, tmpStatPollution.AERO344_ID,
                                                              dDatePeriodBegin);

                                        //загрузка коэф только для очистки
                                        if (tmpStatPollution2.NPLATA_PDV == 0 || Calc_Type == 1)
                                            if (oAeroPay != null)
                                                tmpStatPollution2.NPLATA_PDV = Math.Round(oAeroPay.AP_NPDVPAY, 2);
                                        // Both pay rates are taken from the entry rounded to 2
                                        // decimals, and are replaced only when 0 or Calc_Type is
                                        // 1.
                                        if (tmpStatPollution2.NPLATA_VSV == 0 || Calc_Type == 1)
                                            if (oAeroPay != null)
                                                tmpStatPollution2.NPLATA_VSV = Math.Round(oAeroPay.AP_NVSVPAY, 2);
                                        // A CF_FB of 1 counts as unset. The date passed is
                                        // POL_NDATE when it is not before DateMinValue, otherwise
                                        // the pay entry's AP_BEGIN_DATE, and null when there is no
                                        // pay entry either.
                                        if (tmpStatPollution2.CF_FB == 0 || tmpStatPollution2.CF_FB == 1 ||
                                            Calc_Type == 1)
                                            tmpStatPollution2.CF_FB = GetNDateCfFb(dDatePeriodBegin,
                                                                                   tmpStatPollution2.POL_NDATE >=
                                                                                   DateMinValue
                                                                                       ? (DateTime?)
                                                                                         tmpStatPollution2.POL_NDATE
                                                                                       : (oAeroPay == null
                                                                                              ? (DateTime?) null
                                                                                              : oAeroPay.AP_BEGIN_DATE));
                                        // CF_ES_EM and CF_SR are filled from the per-object and
                                        // period-wide values when 0 or Calc_Type is 1.
                                        if (tmpStatPollution2.CF_ES_EM == 0 || Calc_Type == 1)
                                            tmpStatPollution2.CF_ES_EM = dCFESEM;
                                        if (tmpStatPollution2.CF_SR == 0 || Calc_Type == 1)
                                            tmpStatPollution2.CF_SR = CF_SR;

                                        //подготовка документов

                                        var lDocs = new List<Document>();
                                        // A document is selected when it is active, belongs to
                                        // this object type in PakMode, and has a permission for
                                        // the same object (both without object, or equal OBJ_ID).
                                        // That permission's WASTE_ID must equal the row's AP_ID,
                                        // or in PakMode its NONE_FKKO_NAME must match. A document
                                        // is added once per matching permission.
                                        foreach (var tmpDoc in Documents)
                                        {
                                            if (tmpDoc.ActiveDoc)
                                                if (!PakMode || tmpObjType.GetDocuments().Contains(tmpDoc.DOC_ID))
                                                    foreach (var tmpDocPerm in tmpDoc.GetPerms())
                                                        if (oObject == null && tmpDocPerm.OBJ_ID == null ||
                                                            oObject != null && tmpDocPerm.OBJ_ID == oObject.OBJ_ID)
                                                            if ((tmpDocPerm.WASTE_ID == tmpStatPollution2.AP_ID &&
                                                                 tmpDocPerm.WASTE_ID != null)
                                                                ||
                                                                (PakMode && tmpDocPerm.NONE_FKKO_NAME != null &&
                                                                 tmpDocPerm.NONE_FKKO_NAME ==
                                                                 tmpStatPollution2.NONE_FKKO_NAME))
                                                                lDocs.Add(tmpDoc);
                                        }
                                        // The selected documents are resolved together before any
                                        // day counting, because the counts below read
                                        // SolvedActiveDoc and SolvedActiveTime.
                                        SolveIntersectsActiveTime(lDocs);
                                        // DaysNum ends as the number of period days that no
                                        // selected document covers. Example: a 90-day period in
                                        // which 60 days are covered leaves DaysNum at 30.
                                        int DaysNum = oCalcPeriod.Days;
                                        for (int i = oCalcPeriod.Begin.DayOfYear; i <= oCalcPeriod.End.DayOfYear; i++)
                                            foreach (var tmpDoc in lDocs)
                                                if (tmpDoc.SolvedActiveDoc && tmpDoc.SolvedActiveTime[i])
                                                {
                                                    DaysNum--;
                                                    // The break stops the inner loop, so a day covered
                                                    // by several documents is subtracted only once.
                                                    break;
                                                }
                                        // EU is the part of the mass MOG that falls on uncovered
                                        // days, rounded to 13 decimals. Example: MOG 9, Days 90
                                        // and DaysNum 30 give EU 3. When every day is covered, EU
                                        // is 0.
                                        double EU;
                                        if (DaysNum > 0)
                                            EU = Math.Round(tmpStatPollution2.MOG * DaysNum / oCalcPeriod.Days, 13);
                                        else
                                            EU = 0;

                                        // DP always gets the period length. RSG1 and RSG2 are
                                        // reset because they are summed over documents below.
                                        tmpStatPollution2.DP = oCalcPeriod.Days;
                                        tmpStatPollution2.RSG1 = 0;
                                        tmpStatPollution2.RSG2 = 0;

                                        // Only CALC_MODE 0 stores the new EU and resets the PDV
                                        // and VSV sums. In other modes the copied EU, PDV and VSV
                                        // stay and are not added to.
                                        if (tmpStatPollution.CALC_MODE == 0)
                                        {
                                            tmpStatPollution2.EU = EU;
                                            tmpStatPollution2.PDV = 0;
                                            tmpStatPollution2.VSV = 0;
                                        }
                                        //расчет для каждого документа
                                        foreach (var tmpDoc in lDocs)
                                            if (tmpDoc.ActiveDoc)
                                            {

                                                // Fresh per-document values: the two day counters,
                                                // the limit being processed, the document's share
                                                // EPD, its two covered amounts, and whether each
                                                // limit is yearly.
                                                int PDV_DPLD = 0;
                                                int VSV_DPLD = 0;
                                                double PDV_LIMP = 0;
                                                double EPD = 0;
                                                double RSG1 = 0;
                                                double RSG2 = 0;
                                                bool PDV_ISBYYEAR = false;
                                                bool VSV_ISBYYEAR = false;
                                                // PDV_DPLD counts the document's active days over
                                                // the whole year (before, inside and after the
                                                // period), and VSV_DPLD only inside the period.
                                                for (int i = 1; i < oCalcPeriod.Begin.DayOfYear; i++)
                                                    if (tmpDoc.SolvedActiveTime[i])
                                                        PDV_DPLD++;
                                                for (int i = oCalcPeriod.Begin.DayOfYear;
                                                     i <= oCalcPeriod.End.DayOfYear;
                                                     i++)
                                                    if (tmpDoc.SolvedActiveTime[i])
                                                    {
                                                        PDV_DPLD++;
                                                        VSV_DPLD++;
                                                    }
                                                // The upper bound is the day number of 31 December
                                                // of RPT_YEAR, which is 365 or 366.
                                                for (int i = oCalcPeriod.End.DayOfYear + 1;
                                                     i <= new DateTime(RPT_YEAR, 12, 31).DayOfYear;
                                                     i++)
                                                    if (tmpDoc.SolvedActiveTime[i])
                                                        PDV_DPLD++;

                                                // EPD is the document's share of the covered mass,
                                                // in proportion to its active days in the period.
                                                // Example: MOG 9, EU 3, 60 covered days and a
                                                // document active on 30 of them give EPD = 6 × 30 /
                                                // 60 = 3. It is 0 when no day is covered.
                                                if (oCalcPeriod.Days - DaysNum > 0)
                                                    EPD = Math.Round((tmpStatPollution2.MOG - EU) * VSV_DPLD /
                                                                     (oCalcPeriod.Days - DaysNum), 13);
                                                else
                                                    EPD = 0;
                                                // The DocFact records the document's share EPD and
                                                // active days DPD. Its limit fields are filled and
                                                // it is added to CalculatedData once for each
                                                // matching permission below.
                                                var tmpDocFact = new DocFact();
                                                tmpDocFact.DOC_ID = tmpDoc.DOC_ID;
                                                tmpDocFact.POL_ID = tmpStatPollution.SEF_ID;
                                                tmpDocFact.PDV_LIMfk = 0;
                                                tmpDocFact.VSV_LIMfk = 0;
                                                tmpDocFact.EPD = EPD;
                                                tmpDocFact.DPD = VSV_DPLD;
                                                foreach (var tmpDocPerm in tmpDoc.GetPerms())
                                                {
                                                    // Same object and substance match as in the
                                                    // selection above, so a document selected through
                                                    // several permissions is processed once per
                                                    // permission here too.
                                                    if (oObject == null && tmpDocPerm.OBJ_ID == null ||
                                                        oObject != null && tmpDocPerm.OBJ_ID == oObject.OBJ_ID)
                                                        if (tmpDocPerm.WASTE_ID == tmpStatPollution2.AP_ID &&
                                                            tmpDocPerm.WASTE_ID != null
                                                            ||
                                                            (PakMode && tmpDocPerm.NONE_FKKO_NAME != null &&
                                                             tmpDocPerm.NONE_FKKO_NAME ==
                                                             tmpStatPollution2.NONE_FKKO_NAME))
                                                        {
                                                            //PDV(ЗВ)
                                                            bool IsSetPDV = false;
                                                            // The permission's yearly entries are scanned for
                                                            // RPT_YEAR. If several entries match, the last one
                                                            // sets PDV_LIMP.
                                                            foreach (var tmpPdvYear in tmpDocPerm.PdvYears)
                                                            {
                                                                if (tmpPdvYear.EpdvYear == RPT_YEAR )
                                                                {
                                                                    IsSetPDV = true;
                                                                    // Period 0 or 5 takes the yearly total EpdvTy and
                                                                    // marks the limit as yearly.
                                                                    if (RPT_PERIOD == 5 || RPT_PERIOD == 0)
                                                                    {
                                                                        PDV_LIMP = tmpPdvYear.EpdvTy;
                                                                        PDV_ISBYYEAR = true;
                                                                    }
                                                                    else
                                                                        if (tmpPdvYear.Epdv1 != 0 || tmpPdvYear.Epdv2 != 0 ||
                                                                            tmpPdvYear.Epdv3 != 0 || tmpPdvYear.Epdv4 != 0)
                                                                        {
                                                                            // For periods 1 to 4, the matching per-period value
                                                                            // is used when any of the four is nonzero. Any other
                                                                            // period gives 0. When all four are 0, the yearly
                                                                            // EpdvTy is used and the limit is yearly.
                                                                            switch (RPT_PERIOD)
                                                                            {
                                                                                case 1:
                                                                                    PDV_LIMP = tmpPdvYear.Epdv1;
                                                                                    break;
                                                                                case 2:
                                                                                    PDV_LIMP = tmpPdvYear.Epdv2;
                                                                                    break;
                                                                                case 3:
                                                                                    PDV_LIMP = tmpPdvYear.Epdv3;
                                                                                    break;
                                                                                case 4:
                                                                                    PDV_LIMP = tmpPdvYear.Epdv4;
                                                                                    break;
                                                                                default:
                                                                                    PDV_LIMP = 0;
                                                                                    break;
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            PDV_LIMP = tmpPdvYear.EpdvTy;
                                                                            PDV_ISBYYEAR = true;
                                                                        }
                                                                }
                                                            }
                                                            // This runs only when no entry had RPT_YEAR, so the
                                                            // Any test is false and the permission's own EpdvTy
                                                            // is used as a yearly limit.
                                                            if (!IsSetPDV)
                                                            {
                                                                PDV_LIMP = tmpDocPerm.PdvYears.Any(x => x.EpdvYear == RPT_YEAR)
                                                                               ? 0
                                                                               : tmpDocPerm.EpdvTy;
                                                                PDV_ISBYYEAR = true;
                                                            }
                                                            tmpDocFact.PDV_ISBYYEAR = PDV_ISBYYEAR;
                                                            // The divisor Dpl is the number of days in RPT_YEAR
                                                            // for a yearly limit and the period length
                                                            // otherwise. A document with IS_RECALC false uses
                                                            // its own Dplr instead.
                                                            tmpDocFact.PDV_Dpl = (!PDV_ISBYYEAR
                                                                                      ? oCalcPeriod.Days
                                                                                      : new DateTime(RPT_YEAR, 12, 31).DayOfYear);
                                                            if (!tmpDoc.IS_RECALC)
                                                                tmpDocFact.PDV_Dpl = tmpDoc.Dplr;
                                                            // Dpld is the whole-year active count for a yearly
                                                            // limit and the period count otherwise, so a yearly
                                                            // limit is prorated by the document's active days
                                                            // over the year.
                                                            tmpDocFact.PDV_Dpld = PDV_ISBYYEAR ? PDV_DPLD : VSV_DPLD;

                                                            PDV_LIMP = Math.Round(PDV_LIMP, 13);
                                                            tmpDocFact.PDV_LIMp = PDV_LIMP;
                                                            // The prorated limit is Dpld × limit / Dpl, or 0
                                                            // when Dpl is 0. Example: a yearly limit of 73 with
                                                            // Dpl 365 and Dpld 100 gives 20.
                                                            double PDV_LIMPF = tmpDocFact.PDV_Dpl == 0
                                                                                    ? 0
                                                                                    :
                                                                                        Math.Round(
                                                                                            tmpDocFact.PDV_Dpld *
                                                                                            PDV_LIMP /
                                                                                            tmpDocFact.
                                                                                                PDV_Dpl,
                                                                                            13);
                                                            tmpDocFact.PDV_LIMpf = PDV_LIMPF;
                                                            // For a yearly limit in periods 1 to 4, each earlier
                                                            // fact of the same document in
                                                            // AdditionalCalcDocFacts uses up its RSG1 from the
                                                            // prorated limit, floored at 0, and these amounts
                                                            // add up in PDV_LIMfk. Example: 20 with earlier RSG1
                                                            // values 8 and 15 gives 12, then 0, and PDV_LIMfk
                                                            // 23.
                                                            if (PDV_ISBYYEAR && RPT_PERIOD > 0 && RPT_PERIOD < 5)
                                                                foreach (DocFact AdditionalDocFact in
                                                                    AdditionalCalcDocFacts.Where(
                                                                        x => x.DOC_ID == tmpDocFact.DOC_ID))
                                                                {
                                                                    PDV_LIMPF =
                                                                        Math.Max(
                                                                            Math.Round(PDV_LIMPF -
                                                                                       AdditionalDocFact.RSG1,
                                                                                       13), 0);
                                                                    tmpDocFact.PDV_LIMfk +=
                                                                        AdditionalDocFact.RSG1;
                                                                }

                                                            // PDV_LIMps holds what is left of the first limit,
                                                            // and RSG1 is the part of the document's share EPD
                                                            // that it covers.
                                                            tmpDocFact.PDV_LIMps = PDV_LIMPF;

                                                            RSG1 = Math.Min(PDV_LIMPF, EPD);

                                                            // The second limit comes from the Evsv fields and
                                                            // reuses the PDV_LIMP variable. For a period outside
                                                            // 0 to 5 no case matches, so PDV_LIMP keeps the
                                                            // rounded first-limit value.
                                                            switch (RPT_PERIOD)
                                                            {
                                                                case 0:
                                                                case 5:
                                                                    PDV_LIMP = tmpDocPerm.EvsvTy;
                                                                    VSV_ISBYYEAR = true;
                                                                    break;

                                                                case 1:
                                                                    PDV_LIMP = tmpDocPerm.Evsv1;
                                                                    break;

                                                                case 2:
                                                                    PDV_LIMP = tmpDocPerm.Evsv2;
                                                                    break;
                                                                case 3:
                                                                    PDV_LIMP = tmpDocPerm.Evsv3;
                                                                    break;
                                                                case 4:
                                                                    PDV_LIMP = tmpDocPerm.Evsv4;
                                                                    break;
                                                            }
                                                            // In periods 1 to 4 where all four per-period values
                                                            // are 0, the yearly EvsvTy is used. It counts as
                                                            // yearly only when positive, so a yearly value of 0
                                                            // is prorated over the period length.
                                                            if (RPT_PERIOD > 0 && RPT_PERIOD < 5 && tmpDocPerm.Evsv1 == 0 &&
                                                                tmpDocPerm.Evsv2 == 0 &&
                                                                tmpDocPerm.Evsv3 == 0 && tmpDocPerm.Evsv4 == 0)
                                                            {
                                                                PDV_LIMP = tmpDocPerm.EvsvTy;
                                                                VSV_ISBYYEAR = PDV_LIMP > 0;
                                                            }

                                                            tmpDocFact.VSV_ISBYYEAR = VSV_ISBYYEAR;
                                                            // Same divisor rule as for the first limit: days in
                                                            // the year when yearly, the period length otherwise,
                                                            // and Dplr for a document with IS_RECALC false.
                                                            tmpDocFact.VSV_Dpl = (!VSV_ISBYYEAR
                                                                                      ? oCalcPeriod.Days
                                                                                      : new DateTime(RPT_YEAR, 12, 31).DayOfYear);
                                                            if (!tmpDoc.IS_RECALC)
                                                                tmpDocFact.VSV_Dpl = tmpDoc.Dplr;
                                                            // The whole-year count pairs with a yearly second
                                                            // limit, and the period count with a per-period one.
                                                            tmpDocFact.VSV_Dpld = VSV_ISBYYEAR ? PDV_DPLD : VSV_DPLD;
                                                            PDV_LIMP = Math.Round(PDV_LIMP, 13);
                                                            tmpDocFact.VSV_LIMp = PDV_LIMP;
                                                            // Example: a per-period second limit of 30 with Dpl
                                                            // 90 and Dpld 45 gives 15.
                                                            double PDV_LIMPF2 = tmpDocFact.VSV_Dpl == 0
                                                                                    ? 0
                                                                                    :
                                                                                        Math.Round(
                                                                                            tmpDocFact.VSV_Dpld *
                                                                                            PDV_LIMP /
                                                                                            tmpDocFact.
                                                                                                VSV_Dpl,
                                                                                            13);
                                                            tmpDocFact.VSV_LIMpf = PDV_LIMPF2;
                                                            // For a yearly second limit in periods 1 to 4,
                                                            // earlier facts use up their RSG2 and VSV_LIMfk
                                                            // collects them. After that, the first-limit amount
                                                            // already used up (PDV_LIMfk) is also subtracted,
                                                            // floored at 0.
                                                            if (VSV_ISBYYEAR && RPT_PERIOD > 0 && RPT_PERIOD < 5)
                                                            {
                                                                foreach (DocFact AdditionalDocFact in
                                                                    AdditionalCalcDocFacts.Where(
                                                                        x => x.DOC_ID == tmpDocFact.DOC_ID))
                                                                {
                                                                    PDV_LIMPF2 =
                                                                        Math.Max(
                                                                            Math.Round(PDV_LIMPF2 -
                                                                                       AdditionalDocFact.RSG2,
                                                                                       13), 0);
                                                                    tmpDocFact.VSV_LIMfk +=
                                                                        AdditionalDocFact.RSG2;
                                                                }
                                                                PDV_LIMPF2 = Math.Max(Math.Round(PDV_LIMPF2 - tmpDocFact.PDV_LIMfk,13), 0);
                                                            }
                                                            tmpDocFact.VSV_LIMps = PDV_LIMPF2;
                                                            // RSG2 is the part of EPD inside the second limit
                                                            // that RSG1 has not already covered, and is never
                                                            // negative. Example: EPD 10, remaining first limit 6
                                                            // and second limit 8 give RSG1 6, RSG2 min(8, 10) −
                                                            // 6 = 2, and SLIM 10 − 6 − 2 = 2.
                                                            RSG2 =
                                                                Math.Round(
                                                                    Math.Max(0,
                                                                             Math.Min(PDV_LIMPF2, EPD) - RSG1), 13);

                                                            // In CALC_MODE 0 the new split is stored on the
                                                            // fact, and the prorated limits before the
                                                            // earlier-fact deductions add to the pollution's PDV
                                                            // and VSV sums.
                                                            if (tmpStatPollution.CALC_MODE == 0)
                                                            {
                                                                tmpDocFact.RSG1 = RSG1;
                                                                tmpDocFact.RSG2 = RSG2;
                                                                tmpDocFact.SLIM = Math.Round(EPD - RSG1 - RSG2, 13);
                                                                tmpStatPollution2.PDV += PDV_LIMPF;
                                                                tmpStatPollution2.VSV += PDV_LIMPF2;
                                                            }
                                                            else
                                                            {
                                                                // In other modes the first fact in
                                                                // CurrentCalcDocFacts with this DOC_ID supplies RSG1
                                                                // and RSG2, with the fresh values used when none
                                                                // exists. SLIM is then recomputed from whichever
                                                                // values were taken.
                                                                var tmpFact = CurrentCalcDocFacts.Where(x=>x.DOC_ID==tmpDocFact.DOC_ID).FirstOrDefault();
                                                                tmpDocFact.RSG1 = tmpFact == null ? RSG1 : tmpFact.RSG1;
                                                                tmpDocFact.RSG2 = tmpFact == null ? RSG2 : tmpFact.RSG2;
                                                                tmpDocFact.SLIM = Math.Round(EPD - tmpDocFact.RSG1 - tmpDocFact.RSG2, 13);
                                                            }
                                                            // The pollution's RSG1 and RSG2 are the sums over
                                                            // every fact added for it, in both modes.
                                                            tmpStatPollution2.RSG1 += tmpDocFact.RSG1;
                                                            tmpStatPollution2.RSG2 += tmpDocFact.RSG2;
                                                            CalculatedData.AddDocFact(tmpDocFact);
                                                        }
                                                }
                                            }
                                        // LIMG is the mass outside both limits, rounded to 13
                                        // decimals, and it also selects CF_SP.
                                        tmpStatPollution2.LIMG =
                                            Math.Round(tmpStatPollution2.MOG - tmpStatPollution2.RSG1 -
                                                       tmpStatPollution2.RSG2, 13);
                                        tmpStatPollution2.CF_SP = GetCfSp(dDatePeriodBegin, tmpStatPollution2.LIMG);

                                        // From 2016, NPLATA_PDV is multiplied by CF_ND. NPLATA_VSV
                                        // and NPLATA_SL are then both derived from that scaled
                                        // value, by CF_VR and by the row's CF_SR. Example: a base
                                        // of 10 with CF_ND 2 and CF_VR 5 gives NPLATA_PDV 20 and
                                        // NPLATA_VSV 100.
                                        if (RPT_YEAR >= 2016)
                                        {
                                            tmpStatPollution2.NPLATA_PDV = tmpStatPollution2.NPLATA_PDV * CF_ND;
                                            tmpStatPollution2.NPLATA_VSV = tmpStatPollution2.NPLATA_PDV * CF_VR;
                                            tmpStatPollution2.NPLATA_SL = tmpStatPollution2.NPLATA_PDV * tmpStatPollution2.CF_SR;
                                        }
                                        else
                                        {
                                            // Before 2016 only NPLATA_SL is derived: CF_SP times
                                            // NPLATA_VSV, multiplied by a further GetCfSp value at
                                            // a fixed argument when LIMG is 0, and rounded to 2
                                            // decimals.
                                            tmpStatPollution2.NPLATA_SL =
                                            Math.Round(
                                                tmpStatPollution2.CF_SP * tmpStatPollution2.NPLATA_VSV *
                                                (tmpStatPollution2.LIMG == 0
                                                     ? GetCfSp(dDatePeriodBegin, 100500)
                                                     : 1), 2);
                                        }

                                        // The money sums come from the pollution's own methods.
                                        // The area coefficients CF_UA and CF_PA are taken from the
                                        // object type, not from the row.
                                        tmpStatPollution2.SUMRSG1 =
                                            tmpStatPollution2.GetStatFactSumRsg1(tmpStatPollution2.RSG1,
                                                                                 tmpStatPollution2.NPLATA_PDV,
                                                                                 tmpStatPollution2.CF_ES_EM,
                                                                                 tmpObjType2.CF_UA,
                                                                                 tmpObjType2.CF_PA,
                                                                                 tmpStatPollution2.CF_FB);
                                        tmpStatPollution2.SUMRSG2 =
                                            tmpStatPollution2.GetStatFactSumRsg2(tmpStatPollution2.RSG2,
                                                                                 tmpStatPollution2.NPLATA_VSV,
                                                                                 tmpStatPollution2.CF_ES_EM,
                                                                                 tmpObjType2.CF_UA,
                                                                                 tmpObjType2.CF_PA,
                                                                                 tmpStatPollution2.CF_FB);
                                        // SUMLIMG and SUMSL call the same method with LIMG and EU.
                                        // The rate is NPLATA_SL from 2016 and NPLATA_VSV before.
                                        tmpStatPollution2.SUMLIMG =
                                            tmpStatPollution2.GetStatFactSumLimg(tmpStatPollution2.LIMG,
                                                                                 RPT_YEAR >= 2016
                                                                                     ? tmpStatPollution2.NPLATA_SL
                                                                                     : tmpStatPollution2.NPLATA_VSV,
                                                                                 tmpStatPollution2.CF_SP,
                                                                                 tmpStatPollution2.CF_ES_EM,
                                                                                 tmpObjType2.CF_UA,
                                                                                 tmpObjType2.CF_PA,
                                                                                 tmpStatPollution2.CF_FB);
                                        tmpStatPollution2.SUMSL =
                                            tmpStatPollution2.GetStatFactSumLimg(tmpStatPollution2.EU,
                                                                                 RPT_YEAR >= 2016
                                                                                     ? tmpStatPollution2.NPLATA_SL
                                                                                     : tmpStatPollution2.NPLATA_VSV,
                                                                                 tmpStatPollution2.CF_SP,
                                                                                 tmpStatPollution2.CF_ES_EM,
                                                                                 tmpObjType2.CF_UA,
                                                                                 tmpObjType2.CF_PA,
                                                                                 tmpStatPollution2.CF_FB);
                                        // S_EMISS combines SUMRSG1, SUMRSG2 and SUMLIMG. SUMSL is
                                        // not part of it.
                                        tmpStatPollution2.S_EMISS =
                                            tmpStatPollution2.GetStatFactSEmiss(tmpStatPollution2.SUMRSG1,
                                                                                tmpStatPollution2.SUMRSG2,
                                                                                tmpStatPollution2.SUMLIMG);

                                        // The finished row is attached to the object type copy,
                                        // and the object type is attached to tmpOkato after its
                                        // last row.
                                        tmpObjType2.AddStatPollution(tmpStatPollution2);
                                    }
                                    tmpOkato.AddObjTypeStat(tmpObjType2);
                                }
                            }
                        #endregion

                        #region загрязнители вода
                        // A null list of water object types is skipped. An object type whose
                        // pollution list is null is not added to tmpOkato.
                        if (tmpTotalOkato.GetObjTypeWaters() != null)
                            foreach (var tmpObjType in tmpTotalOkato.GetObjTypeWaters())
                            {
                                var tmpObjType2 = new ObjTypeWater(tmpObjType, CalculatedData, tmpOkato);

                                if (tmpObjType.GetWaterPollutions() != null)
                                {
                                    // The object is matched through the copy's OBJ_ID. Null
                                    // restricts the selection below to documents and limits
                                    // without an OBJ_ID.
                                    var oObject = CObjects.Find(delegate(CObject obj)
                                    {
                                        return obj.OBJ_ID == tmpObjType2.OBJ_ID;
                                    });

                                    var dDatePeriodBegin = oCalcPeriod.Begin;
                                    // CF_ES_WT is looked up by object id, okato id and period
                                    // start, once per object type.
                                    var dCFESWT = GetCfEsWt(tmpObjType2.OBJ_ID, tmpOkato.TOK_ID, dDatePeriodBegin);

                                    // CF_PA is refreshed only when a matching object exists.
                                    // Without one, the copied value stays even when it is 0.
                                    if (oObject != null)
                                        if (tmpObjType2.CF_PA == 0 || Calc_Type == 1)
                                            tmpObjType2.CF_PA = oObject == null
                                                                    ? 1
                                                                    : (oObject.PROTECT_AREA || oObject.MED_AREA ||
                                                                       (RPT_YEAR < 2016 && oObject.NORTH_AREA) ||
                                                                       oObject.BAIKAL_AREA || oObject.ECODIS_ZONE
                                                                           ? GetCfPaUa(null, dDatePeriodBegin, "CF_PA")[
                                                                               1]
                                                                           : 1)
                                                                    ;
                                    // CF_PI and CF_ES_WT are refreshed when 0 or Calc_Type is 1,
                                    // and CF_PI depends only on the object id and period start.
                                    if (tmpObjType2.CF_PI == 0 || Calc_Type == 1)
                                        tmpObjType2.CF_PI = GetCfPi(tmpObjType2.OBJ_ID, dDatePeriodBegin);
                                    if (tmpObjType2.CF_ES_WT == 0 || Calc_Type == 1)
                                        tmpObjType2.CF_ES_WT = dCFESWT;
                                    // MG_FON is taken from the object only when the copy holds 0
                                    // and an object exists. It later feeds CF_SS.
                                    if (oObject != null)
                                        if (tmpObjType2.MG_FON == 0)
                                            tmpObjType2.MG_FON = oObject.MG_FON;

                                    foreach (var tmpWP in tmpObjType.GetWaterPollutions())
                                    {
                                        // Each water row is copied and filled like a stationary
                                        // row, but against the document's limits rather than its
                                        // permissions.
                                        var tmpWaterPollution2 = new WaterPollution(tmpWP, CalculatedData, tmpObjType2);
                                        // The pay entry is looked up by AQUA_ID and AQUA344_ID.
                                        // When none is found, NPLATA_PDS and NPLATA_VSS keep the
                                        // copied values.
                                        AquaPayEntity oAquaPay = GetAquaPayForFact(tmpWP.AQUA_ID, tmpWP.AQUA344_ID,
                                                                                   dDatePeriodBegin);
                                        //нормативы только для очистки
                                        if (tmpWaterPollution2.NPLATA_PDS == 0 || Calc_Type == 1)
                                            if (oAquaPay != null)
                                                tmpWaterPollution2.NPLATA_PDS = Math.Round(oAquaPay.AQ_NPDVPAY, 2);
                                        if (tmpWaterPollution2.NPLATA_VSS == 0 || Calc_Type == 1)
                                            if (oAquaPay != null)
                                                tmpWaterPollution2.NPLATA_VSS = Math.Round(oAquaPay.AQ_NVSVPAY, 2);
                                        // A CF_FB of 1 counts as unset. The date is POL_NDATE when
                                        // it is not before DateMinValue, then AQ_BEGIN_DATE of the
                                        // pay entry, then null.
                                        if (tmpWaterPollution2.CF_FB == 0 || tmpWaterPollution2.CF_FB == 1 ||
                                            Calc_Type == 1)
                                            tmpWaterPollution2.CF_FB = GetNDateCfFb(dDatePeriodBegin,
                                                                                    tmpWaterPollution2.POL_NDATE >= DateMinValue
                                                                                        ? (DateTime?) tmpWaterPollution2.POL_NDATE
                                                                                        : (oAquaPay == null
                                                                                               ? (DateTime?) null
                                                                                               : oAquaPay.AQ_BEGIN_DATE));
                                        // CF_SR comes from the period-wide value when 0 or
                                        // Calc_Type is 1.
                                        if (tmpWaterPollution2.CF_SR == 0 || Calc_Type == 1)
                                            tmpWaterPollution2.CF_SR = CF_SR;


                                        //подготовка документов
                                        var lDocs = new List<Document>();
                                        // A document is selected when it is active, in PakMode
                                        // belongs to this object type, and has no OBJ_ID or the
                                        // object's OBJ_ID. One of its limits must then match the
                                        // object, with WASTE_ID equal to the row's AQ_ID or, in
                                        // PakMode, the same NONE_FKKO_NAME. It is added once per
                                        // matching limit.
                                        foreach (var tmpDoc in Documents)
                                        {
                                            if (tmpDoc.ActiveDoc)
                                                if (!PakMode || tmpObjType.GetDocuments().Contains(tmpDoc.DOC_ID))
                                                    if(tmpDoc.OBJ_ID == null || (oObject != null && tmpDoc.OBJ_ID == oObject.OBJ_ID))
                                                        foreach (var tmpDocLimit in tmpDoc.GetLimits())
                                                            if (oObject == null && tmpDocLimit.OBJ_ID == null ||
                                                                oObject != null && tmpDocLimit.OBJ_ID == oObject.OBJ_ID)
                                                                if ((tmpDocLimit.WASTE_ID ==
                                                                     tmpWaterPollution2.AQ_ID && tmpDocLimit.WASTE_ID != null) 
                                                                    ||
                                                                    (PakMode && tmpDocLimit.NONE_FKKO_NAME != null &&
                                                                     tmpDocLimit.NONE_FKKO_NAME ==
                                                                     tmpWaterPollution2.NONE_FKKO_NAME))
                                                                    lDocs.Add(tmpDoc);
                                        }
                                        // The documents are resolved together before the
                                        // per-document counts below, which read SolvedActiveTime.
                                        SolveIntersectsActiveTime(lDocs);
                                        int DaysNum = oCalcPeriod.Days;
                                        // The uncovered-day count here tests ActiveDoc and
                                        // ActiveTime, while the per-document counts below read
                                        // SolvedActiveTime.
                                        for (int i = oCalcPeriod.Begin.DayOfYear; i <= oCalcPeriod.End.DayOfYear; i++)
                                            foreach (var tmpDoc in lDocs)
                                                if (tmpDoc.ActiveDoc && tmpDoc.ActiveTime[i])
                                                {
                                                    DaysNum--;
                                                    break;
                                                }
                                        double EU;
                                        // EU is the share of SBG on uncovered days, rounded to 13
                                        // decimals. Example: SBG 12, Days 90 and DaysNum 45 give
                                        // EU 6.
                                        if (DaysNum > 0)
                                            EU = Math.Round(tmpWaterPollution2.SBG * DaysNum / oCalcPeriod.Days, 13);
                                        else
                                            EU = 0;

                                        // PDSG and WTF_LIMG are reset because they are summed per
                                        // document. EU is stored only in mode 0, but PDS and VSS
                                        // are reset in every mode since they are summed below in
                                        // every mode.
                                        tmpWaterPollution2.DP = oCalcPeriod.Days;
                                        tmpWaterPollution2.PDSG = 0;
                                        tmpWaterPollution2.WTF_LIMG = 0;

                                        if (tmpWP.CALC_MODE == 0)
                                            tmpWaterPollution2.EU = EU;
                                        tmpWaterPollution2.PDS = 0;
                                        tmpWaterPollution2.VSS = 0;
                                        //расчет для каждого документа
                                        foreach (var tmpDoc in lDocs)
                                            if (tmpDoc.ActiveDoc)
                                            {
                                                // PDS_DPLD counts the document's active days over
                                                // the whole year, and VSS_DPLD only inside the
                                                // period.
                                                int PDS_DPLD = 0;
                                                int VSS_DPLD = 0;
                                                double PDV_LIM = 0;
                                                double EPD = 0;
                                                double RSG1 = 0;
                                                double RSG2 = 0;
                                                bool PDV_ISBYYEAR = false;
                                                bool VSV_ISBYYEAR = false;
                                                for (int i = 1; i < oCalcPeriod.Begin.DayOfYear; i++)
                                                    if (tmpDoc.SolvedActiveTime[i])
                                                        PDS_DPLD++;
                                                for (int i = oCalcPeriod.Begin.DayOfYear;
                                                     i <= oCalcPeriod.End.DayOfYear;
                                                     i++)
                                                    if (tmpDoc.SolvedActiveTime[i])
                                                    {
                                                        PDS_DPLD++;
                                                        VSS_DPLD++;
                                                    }
                                                for (int i = oCalcPeriod.End.DayOfYear + 1;
                                                     i <= new DateTime(RPT_YEAR, 12, 31).DayOfYear;
                                                     i++)
                                                    if (tmpDoc.SolvedActiveTime[i])
                                                        PDS_DPLD++;

                                                // EPD is the document's share of SBG minus EU,
                                                // proportional to its active days among the covered
                                                // days, and 0 when no day is covered.
                                                if (oCalcPeriod.Days - DaysNum > 0)
                                                    EPD = Math.Round((tmpWaterPollution2.SBG - EU) * VSS_DPLD /
                                                                     (oCalcPeriod.Days - DaysNum), 13);
                                                else
                                                    EPD = 0;
                                                // POL_ID on the fact is the water row's WEF_ID, and
                                                // the fact is added once per matching limit.
                                                var tmpDocFact = new DocFact();
                                                tmpDocFact.DOC_ID = tmpDoc.DOC_ID;
                                                tmpDocFact.POL_ID = tmpWP.WEF_ID;
                                                tmpDocFact.PDV_LIMfk = 0;
                                                tmpDocFact.VSV_LIMfk = 0;
                                                tmpDocFact.EPD = EPD;
                                                tmpDocFact.DPD = VSS_DPLD;
                                                foreach (var tmpDocLimit in tmpDoc.GetLimits())
                                                {
                                                    // Same object and substance match as in the
                                                    // selection, comparing WASTE_ID to AQ_ID.
                                                    if (oObject == null && tmpDocLimit.OBJ_ID == null ||
                                                        oObject != null && tmpDocLimit.OBJ_ID == oObject.OBJ_ID)
                                                        if (tmpDocLimit.WASTE_ID == tmpWaterPollution2.AQ_ID &&
                                                            tmpDocLimit.WASTE_ID != null
                                                            ||
                                                            (PakMode && tmpDocLimit.NONE_FKKO_NAME != null &&
                                                             tmpDocLimit.NONE_FKKO_NAME ==
                                                             tmpWaterPollution2.NONE_FKKO_NAME))
                                                        {
                                                            //PDV(ЗВ)
                                                            if (tmpDocLimit.PermPDS1Q != 0 || tmpDocLimit.PermPDS2Q != 0 ||
                                                                tmpDocLimit.PermPDS3Q != 0 || tmpDocLimit.PermPDS4Q != 0)
                                                            {
                                                                // When any per-period PDS value is nonzero, period 0
                                                                // or 5 takes the yearly PermPDSY as a yearly limit,
                                                                // periods 1 to 4 take their own value, and any other
                                                                // period gives 0. When all four are 0, the yearly
                                                                // value is used as a yearly limit.
                                                                switch (RPT_PERIOD)
                                                                {
                                                                    case 0:
                                                                    case 5:
                                                                        PDV_LIM = tmpDocLimit.PermPDSY;
                                                                        PDV_ISBYYEAR = true;
                                                                        break;
                                                                    case 1:
                                                                        PDV_LIM = tmpDocLimit.PermPDS1Q;
                                                                        break;
                                                                    case 2:
                                                                        PDV_LIM = tmpDocLimit.PermPDS2Q;
                                                                        break;
                                                                    case 3:
                                                                        PDV_LIM = tmpDocLimit.PermPDS3Q;
                                                                        break;
                                                                    case 4:
                                                                        PDV_LIM = tmpDocLimit.PermPDS4Q;
                                                                        break;
                                                                    default:
                                                                        PDV_LIM = 0;
                                                                        break;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                PDV_LIM = tmpDocLimit.PermPDSY;
                                                                PDV_ISBYYEAR = true;
                                                            }

                                                            tmpDocFact.PDV_ISBYYEAR = PDV_ISBYYEAR;
                                                            // Yearly limits divide by the days in RPT_YEAR and
                                                            // others by the period length. A document with
                                                            // IS_RECALC false uses its Dplr.
                                                            tmpDocFact.PDV_Dpl = (!PDV_ISBYYEAR
                                                                                      ? oCalcPeriod.Days
                                                                                      : new DateTime(RPT_YEAR, 12, 31).DayOfYear);
                                                            if (!tmpDoc.IS_RECALC)
                                                                tmpDocFact.PDV_Dpl = tmpDoc.Dplr;
                                                            tmpDocFact.PDV_Dpld = PDV_ISBYYEAR ? PDS_DPLD : VSS_DPLD;
                                                            PDV_LIM = Math.Round(PDV_LIM, 13);
                                                            tmpDocFact.PDV_LIMp = PDV_LIM;
                                                            // Prorated first limit: Dpld × limit / Dpl, 0 when
                                                            // Dpl is 0. Example: PermPDSY 365, Dpl 365 and 120
                                                            // active days give 120.
                                                            double PDV_LIMPF = tmpDocFact.PDV_Dpl == 0
                                                                                   ? 0
                                                                                   :
                                                                                       Math.Round(
                                                                                           tmpDocFact.PDV_Dpld *
                                                                                           PDV_LIM /
                                                                                           tmpDocFact.
                                                                                               PDV_Dpl,
                                                                                           13);
                                                            tmpDocFact.PDV_LIMpf = PDV_LIMPF;
                                                            // For a yearly first limit in periods 1 to 4,
                                                            // earlier facts of this document use up their RSG1,
                                                            // floored at 0, and PDV_LIMfk collects the total.
                                                            if (PDV_ISBYYEAR && RPT_PERIOD > 0 && RPT_PERIOD < 5)
                                                                foreach (DocFact AdditionalDocFact in
                                                                    AdditionalCalcDocFacts.Where(
                                                                        x => x.DOC_ID == tmpDocFact.DOC_ID))
                                                                {
                                                                    PDV_LIMPF =
                                                                        Math.Max(
                                                                            Math.Round(PDV_LIMPF -
                                                                                       AdditionalDocFact.RSG1,
                                                                                       13), 0);
                                                                    tmpDocFact.PDV_LIMfk +=
                                                                        AdditionalDocFact.RSG1;
                                                                }
                                                            tmpDocFact.PDV_LIMps = PDV_LIMPF;
                                                            // RSG1 is the part of EPD within the remaining first
                                                            // limit.
                                                            RSG1 = Math.Min(PDV_LIMPF, EPD);
                                                            //VSV(ЗВ)
                                                            if (tmpDocLimit.PermVSS1Q != 0 || tmpDocLimit.PermVSS2Q != 0 ||
                                                                tmpDocLimit.PermVSS3Q != 0 || tmpDocLimit.PermVSS4Q != 0)
                                                            {
                                                                // The second limit follows the same pattern with the
                                                                // PermVSS fields.
                                                                switch (RPT_PERIOD)
                                                                {
                                                                    case 0:
                                                                    case 5:
                                                                        PDV_LIM = tmpDocLimit.PermVSSY;
                                                                        VSV_ISBYYEAR = true;
                                                                        break;
                                                                    case 1:
                                                                        PDV_LIM = tmpDocLimit.PermVSS1Q;
                                                                        break;
                                                                    case 2:
                                                                        PDV_LIM = tmpDocLimit.PermVSS2Q;
                                                                        break;
                                                                    case 3:
                                                                        PDV_LIM = tmpDocLimit.PermVSS3Q;
                                                                        break;
                                                                    case 4:
                                                                        PDV_LIM = tmpDocLimit.PermVSS4Q;
                                                                        break;
                                                                    default:
                                                                        PDV_LIM = 0;
                                                                        break;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                PDV_LIM = tmpDocLimit.PermVSSY;
                                                                VSV_ISBYYEAR = true;
                                                            }
                                                            tmpDocFact.VSV_ISBYYEAR = VSV_ISBYYEAR;
                                                            tmpDocFact.VSV_Dpl = (!VSV_ISBYYEAR
                                                                                      ? oCalcPeriod.Days
                                                                                      : new DateTime(RPT_YEAR, 12, 31).DayOfYear);
                                                            if (!tmpDoc.IS_RECALC)
                                                                tmpDocFact.VSV_Dpl = tmpDoc.Dplr;
                                                            tmpDocFact.VSV_Dpld = VSV_ISBYYEAR ? PDS_DPLD : VSS_DPLD;
                                                            PDV_LIM = Math.Round(PDV_LIM, 13);
                                                            tmpDocFact.VSV_LIMp = PDV_LIM;
                                                            // Example: PermVSS2Q 40 in period 2 with Dpl 91 and
                                                            // Dpld 91 gives 40.
                                                            double PDV_LIMPF2 = tmpDocFact.VSV_Dpl == 0
                                                                                    ? 0
                                                                                    :
                                                                                        Math.Round(
                                                                                            tmpDocFact.VSV_Dpld *
                                                                                            PDV_LIM /
                                                                                            tmpDocFact.VSV_Dpl,
                                                                                            13);
                                                            tmpDocFact.VSV_LIMpf = PDV_LIMPF2;
                                                            // For a yearly second limit in periods 1 to 4,
                                                            // earlier facts use up their RSG2 and VSV_LIMfk
                                                            // collects the total.
                                                            if (VSV_ISBYYEAR && RPT_PERIOD > 0 && RPT_PERIOD < 5)
                                                                foreach (DocFact AdditionalDocFact in
                                                                    AdditionalCalcDocFacts.Where(
                                                                        x => x.DOC_ID == tmpDocFact.DOC_ID))
                                                                {
                                                                    PDV_LIMPF2 =
                                                                        Math.Max(
                                                                            Math.Round(PDV_LIMPF2 -
                                                                                       AdditionalDocFact.RSG2,
                                                                                       13), 0);
                                                                    tmpDocFact.VSV_LIMfk +=
                                                                        AdditionalDocFact.RSG2;
                                                                }
                                                            // Here the first-limit amount PDV_LIMfk is
                                                            // subtracted from the second limit for every period
                                                            // and limit kind, floored at 0. PDV_LIMfk is nonzero
                                                            // only after the yearly-limit step above.
                                                            PDV_LIMPF2 = Math.Max(Math.Round(PDV_LIMPF2 - tmpDocFact.PDV_LIMfk, 13), 0);
                                                            tmpDocFact.VSV_LIMps = PDV_LIMPF2;
                                                            // RSG2 covers only the part of EPD that the second
                                                            // limit reaches beyond RSG1, never below 0.
                                                            RSG2 =
                                                                Math.Round(
                                                                    Math.Max(0,
                                                                             Math.Min(PDV_LIMPF2, EPD) - RSG1), 13);

                                                            // Mode 0 stores the new split. Other modes take RSG1
                                                            // and RSG2 from the first fact in
                                                            // CurrentCalcDocFacts with this DOC_ID, falling back
                                                            // to the new values.
                                                            if (tmpWP.CALC_MODE == 0)
                                                            {
                                                                tmpDocFact.RSG1 = RSG1;
                                                                tmpDocFact.RSG2 = RSG2;
                                                                tmpDocFact.SLIM = Math.Round(EPD - RSG1 - RSG2, 13);
                                                            }
                                                            else
                                                            {
                                                                var tmpFact = CurrentCalcDocFacts.Where(x => x.DOC_ID == tmpDocFact.DOC_ID).FirstOrDefault();
                                                                tmpDocFact.RSG1 = tmpFact == null ? RSG1 : tmpFact.RSG1;
                                                                tmpDocFact.RSG2 = tmpFact == null ? RSG2 : tmpFact.RSG2;
                                                                tmpDocFact.SLIM = Math.Round(EPD - tmpDocFact.RSG1 - tmpDocFact.RSG2, 13);
                                                            }
                                                            // In every mode, PDS and VSS collect the prorated
                                                            // limits before deductions, and PDSG and WTF_LIMG
                                                            // collect the split stored on each fact.
                                                            tmpWaterPollution2.PDS += PDV_LIMPF;
                                                            tmpWaterPollution2.VSS += PDV_LIMPF2;
                                                            tmpWaterPollution2.PDSG += tmpDocFact.RSG1;
                                                            tmpWaterPollution2.WTF_LIMG += tmpDocFact.RSG2;
                                                            CalculatedData.AddDocFact(tmpDocFact);
                                                        }
                                                }
                                            }

                                        // With WO_LIM positive and no selected document, the whole
                                        // SBG is treated as within one limit. WO_LIM 1 puts it
                                        // into PDS and PDSG, and any other positive value into VSS
                                        // and WTF_LIMG. Example: SBG 5 and WO_LIM 1 give PDSG 5
                                        // and then SVLIMG 0.
                                        if (tmpObjType2.WO_LIM > 0 && lDocs.Count==0)
                                        {
                                            if (tmpObjType2.WO_LIM == 1)
                                                tmpWaterPollution2.PDS = tmpWaterPollution2.PDSG = tmpWaterPollution2.SBG;
                                            else
                                                tmpWaterPollution2.VSS = tmpWaterPollution2.WTF_LIMG = tmpWaterPollution2.SBG;
                                        }
                                        // SVLIMG is the mass outside both limits, rounded to 13
                                        // decimals. It selects the water CF_SP and feeds SSVLIM.
                                        tmpWaterPollution2.SVLIMG =
                                            Math.Round(
                                                tmpWaterPollution2.SBG - tmpWaterPollution2.PDSG -
                                                tmpWaterPollution2.WTF_LIMG, 13);
                                        // CF_SS is derived from the object type's MG_FON and CF_PI
                                        // and the row's CodeRfi.
                                        tmpWaterPollution2.CF_SS = GetWaterFactCfSs(tmpObjType2.MG_FON,
                                                                                        tmpObjType2.CF_PI,
                                                                                        tmpWaterPollution2.CodeRfi);
                                        tmpWaterPollution2.CF_SP = GetCfSpWater(dDatePeriodBegin, tmpWaterPollution2.SVLIMG);

                                        // From 2016, NPLATA_PDS is scaled by CF_ND, and NPLATA_VSS
                                        // and NPLATA_SL are derived from that scaled value by
                                        // CF_VR and CF_SR. Before 2016 only NPLATA_SL is derived,
                                        // from CF_SP and NPLATA_VSS.
                                        if (RPT_YEAR >= 2016)
                                        {
                                            tmpWaterPollution2.NPLATA_PDS = tmpWaterPollution2.NPLATA_PDS * CF_ND;
                                            tmpWaterPollution2.NPLATA_VSS = tmpWaterPollution2.NPLATA_PDS * CF_VR;
                                            tmpWaterPollution2.NPLATA_SL = tmpWaterPollution2.NPLATA_PDS * tmpWaterPollution2.CF_SR;
                                        }
                                        else
                                            tmpWaterPollution2.NPLATA_SL =
                                                Math.Round(
                                                    tmpWaterPollution2.CF_SP * tmpWaterPollution2.NPLATA_VSS *
                                                    (tmpWaterPollution2.SVLIMG == 0
                                                         ? GetCfSp(dDatePeriodBegin, 100500)
                                                         : 1), 2);
                                        // SPDS and SLIM charge the masses within the first and
                                        // second limits, using the object type's CF_ES_WT and
                                        // CF_PA with the row's CF_FB and CF_SS.
                                        tmpWaterPollution2.SPDS =
                                            tmpWaterPollution2.GetWaterFactSPds(tmpWaterPollution2.PDSG,
                                                                                tmpWaterPollution2.NPLATA_PDS,
                                                                                tmpObjType2.CF_ES_WT,
                                                                                tmpObjType2.CF_PA,
                                                                                tmpWaterPollution2.CF_FB,
                                                                                tmpWaterPollution2.CF_SS);
                                        tmpWaterPollution2.SLIM =
                                            tmpWaterPollution2.GetWaterFactSLim(tmpWaterPollution2.WTF_LIMG,
                                                                                tmpWaterPollution2.NPLATA_VSS,
                                                                                tmpObjType2.CF_ES_WT,
                                                                                tmpObjType2.CF_PA,
                                                                                tmpWaterPollution2.CF_FB,
                                                                                tmpWaterPollution2.CF_SS);
                                        // In the WO_LIM case without documents, the excess charge
                                        // is 0. Otherwise SSVLIM is computed from SVLIMG and EU
                                        // with the year-dependent rate.
                                        if (tmpObjType2.WO_LIM > 0 && lDocs.Count == 0)              
                                            tmpWaterPollution2.SSVLIM = 0;                          
                                        else								                           
                                            tmpWaterPollution2.SSVLIM = tmpWaterPollution2.GetWaterFactSSvLimNew(tmpWaterPollution2.SVLIMG, 
                                                                                                                tmpWaterPollution2.EU,
                                                                                                                RPT_YEAR >= 2016
                                                                                                               ? tmpWaterPollution2.NPLATA_SL
                                                                                                               : tmpWaterPollution2.NPLATA_VSS,
                                                                                                                tmpWaterPollution2.CF_SP,
                                                                                                                tmpObjType2.CF_ES_WT,
                                                                                                                tmpObjType2.CF_PA,
                                                                                                                tmpWaterPollution2.CF_FB,
                                                                                                                tmpWaterPollution2.CF_SS);

                                        // SUMSL charges EU. From 2016, CF_SS is passed as 1 and
                                        // the rate is NPLATA_SL.
                                        tmpWaterPollution2.SUMSL =
                                            tmpWaterPollution2.GetWaterFactSumSl(tmpWaterPollution2.EU,
                                                                                 RPT_YEAR >= 2016
                                                                                     ? tmpWaterPollution2.NPLATA_SL
                                                                                     : tmpWaterPollution2.NPLATA_VSS,
                                                                                 tmpWaterPollution2.CF_SP,
                                                                                 tmpObjType2.CF_ES_WT,
                                                                                 tmpObjType2.CF_PA,
                                                                                 tmpWaterPollution2.CF_FB,
                                                                                 RPT_YEAR >= 2016 ? 1 : tmpWaterPollution2.CF_SS);
                                        // S_WATER combines SSVLIM, SLIM and SPDS. SUMSL is not
                                        // part of it.
                                        tmpWaterPollution2.S_WATER =
                                            tmpWaterPollution2.GetWaterFactSWater(tmpWaterPollution2.SSVLIM,
                                                                                  tmpWaterPollution2.SLIM,
                                                                                  tmpWaterPollution2.SPDS);

                                        // The row is attached to its object type copy, and the
                                        // object type to tmpOkato after all rows.
                                        tmpObjType2.AddWaterPollution(tmpWaterPollution2);
                                    }
                                    tmpOkato.AddObjTypeWater(tmpObjType2);
                                }
                            }
                        #endregion

                        #region загрязнители отходы
                        // A null list of waste object types is skipped. An object type whose
                        // pollution list is null is not added to tmpOkato.
                        if (tmpTotalOkato.GetObjTypeWastes() != null)
                            foreach (var tmpObjType in tmpTotalOkato.GetObjTypeWastes())
                            {
                                var tmpObjType2 = new ObjTypeWaste(tmpObjType, CalculatedData, tmpOkato);

                                if (tmpObjType.GetWastePollutions() != null)
                                {
                                    var oObject = CObjects.Find(delegate(CObject obj)
                                    {
                                        return obj.OBJ_ID == tmpObjType2.OBJ_ID;
                                    });

                                    var dDatePeriodBegin = oCalcPeriod.Begin;
                                    // CF_PA follows the same flag rules as the air blocks and is
                                    // refreshed when 0 or Calc_Type is 1.
                                    if (tmpObjType2.CF_PA == 0 || Calc_Type == 1)
                                        tmpObjType2.CF_PA = oObject == null
                                                                ? 1
                                                                : (oObject.PROTECT_AREA || oObject.MED_AREA ||
                                                                   (RPT_YEAR < 2016 && oObject.NORTH_AREA) ||
                                                                   oObject.BAIKAL_AREA || oObject.ECODIS_ZONE
                                                                       ? GetCfPaUa(null, dDatePeriodBegin, "CF_PA")[1]
                                                                       : 1);
                                    // CF_ES_WS and CF_ES_EM are looked up by period start and
                                    // okato id when 0 or Calc_Type is 1.
                                    if (tmpObjType2.CF_ES_WS == 0 || Calc_Type == 1)
                                        tmpObjType2.CF_ES_WS = GetCfEsWs(dDatePeriodBegin, tmpOkato.OkatoId);
                                    if (tmpObjType2.CF_ES_EM == 0 || Calc_Type == 1)
                                        tmpObjType2.CF_ES_EM = GetCfEsEm(dDatePeriodBegin, tmpOkato.OkatoId);
                                    // CF_WF is filled only when 0. FROF 0 looks it up by IND_SPEC
                                    // and IND_ZONE, and any other FROF by OBJ_ID. Both lookups
                                    // also get FROF as an int.
                                    if (tmpObjType2.CF_WF == 0)
                                        tmpObjType2.CF_WF = tmpObjType2.FROF == 0
                                                                ? GetCfWf(tmpObjType2.IND_SPEC, tmpObjType2.IND_ZONE,
                                                                          oCalcPeriod.Begin, (int) tmpObjType2.FROF)
                                                                : GetCfWf(tmpObjType2.OBJ_ID, oCalcPeriod.Begin,
                                                                          (int) tmpObjType2.FROF);

                                    foreach (var tmpWP in tmpObjType.GetWastePollutions())
                                    {
                                        var tmpWastePollution2 = new WastePollution(tmpWP, CalculatedData, tmpObjType2);
                                        // WSIND_TYPE is filled when 0 or Calc_Type is 1. An
                                        // ORG_WS_INDTYPE of 0 is passed as null, and a null result
                                        // becomes 3.
                                        if (tmpWastePollution2.WSIND_TYPE == 0 || Calc_Type == 1)
                                            tmpWastePollution2.WSIND_TYPE = tmpWastePollution2.GetWsIndType(ORG_WS_INDTYPE==0?(byte?)null:ORG_WS_INDTYPE,
                                                                                                           tmpObjType2.OBJ_TERID,
                                                                                                            tmpWastePollution2.WSTYPE)??3;
                                        // For an object type with WSP_TKO 1, type 3 is passed to
                                        // the pay lookup instead of the row's WSIND_TYPE. The
                                        // period start is used.
                                        WastePayEntity oWastePay = GetWastePayForFact(oCalcPeriod.Begin,
                                                                                      tmpWastePollution2.WSTYPE,
                                                                                      tmpObjType.WSP_TKO == 1
                                                                                          ? (byte) 3
                                                                                          : tmpWastePollution2.
                                                                                                WSIND_TYPE, tmpObjType.WSP_TKO);
                                        // The CFWS2016 entry is looked up by the period end, not
                                        // its start.
                                        CFWS2016Entity oCFWS2016 = GetCFWS2016ForFact(oCalcPeriod.End,
                                                                                      tmpWastePollution2.WSTYPE,
                                                                                      tmpWastePollution2.WSIND_TYPE,
                                                                                      tmpWastePollution2.WSDISP_TYPE);
                                        // wp_id is the pay entry's WASTEPOLLUTION_ID when an entry
                                        // was found, or an empty string otherwise.
                                        string wp_id = oWastePay == null ? "" : oWastePay.WASTEPOLLUTION_ID;
                                        // A CF_FB of 1 counts as unset. The lookup receives the
                                        // same type substitution for WSP_TKO 1 as the pay lookup.
                                        if (tmpWastePollution2.CF_FB == 0 || tmpWastePollution2.CF_FB == 1 || Calc_Type == 1)
                                            tmpWastePollution2.CF_FB = GetWasteFactCfFb(dDatePeriodBegin,wp_id,tmpWastePollution2.WSTYPE, tmpObjType.WSP_TKO == 1? (byte) 3: tmpWastePollution2.WSIND_TYPE, tmpObjType.WSP_TKO);
                                        // CF_WS2016 is refreshed when 0, when a pay entry was
                                        // found, or when Calc_Type is 1. Without a CFWS2016 entry
                                        // it becomes 1.
                                        if (tmpWastePollution2.CF_WS2016 == 0 || oWastePay != null || Calc_Type == 1)
                                            tmpWastePollution2.CF_WS2016 = oCFWS2016 == null ? 1 : oCFWS2016.CF_WS2016;
                                        // CF_SL comes from the period-wide value when 0 or
                                        // Calc_Type is 1.
                                        if (tmpWastePollution2.CF_SL == 0 || Calc_Type == 1)
                                            tmpWastePollution2.CF_SL = CF_SL;

                                        //подготовка документов
                                        var lDocs = new List<Document>();
                                        // Selection depends on the object type's FROF. FROF 1
                                        // searches waste limit years, FROF 2 the Tr limit years,
                                        // and FROF 0 the norms. Each document is added at most
                                        // once, on its first matching entry.
                                        foreach (var tmpDoc in Documents)
                                        {
                                            if (tmpDoc.ActiveDoc)
                                                if (!PakMode || tmpObjType.GetDocuments().Contains(tmpDoc.DOC_ID))
                                                {
                                                    // IsDocChoosed stops a later FROF branch from adding
                                                    // the same document again.
                                                    bool IsDocChoosed = false;
                                                    #region выбор
                                                    // A FROF 1 entry matches the object (both without
                                                    // object, or equal OBJ_ID). Its POL_ID must equal
                                                    // AP_ID, or in PakMode its WSTYPE must be 0 or the
                                                    // row's WSTYPE and its POL_ID must equal
                                                    // NEW_WASTE_ID or its NONE_FKKO_NAME either name of
                                                    // the row. In PakMode OBJ_TERID must also match.
                                                    if (tmpObjType2.FROF == 1)
                                                        foreach (var tmpDocPerm in tmpDoc.GetWasteLimitYears())
                                                            if (oObject == null && tmpDocPerm.OBJ_ID == null ||
                                                                oObject != null && tmpDocPerm.OBJ_ID == oObject.OBJ_ID)
                                                                if ((tmpDocPerm.POL_ID ==
                                                                     tmpWastePollution2.AP_ID && tmpDocPerm.POL_ID != null) ||
                                                                    (PakMode && (tmpDocPerm.WSTYPE == 0 ||
                                                                                tmpDocPerm.WSTYPE == tmpWastePollution2.WSTYPE)
                                                                                && ((tmpDocPerm.POL_ID ==
                                                                                        tmpWastePollution2.NEW_WASTE_ID && 
                                                                                        tmpDocPerm.POL_ID != null) ||
                                                                                    (tmpDocPerm.NONE_FKKO_NAME != null &&
                                                                                    (tmpDocPerm.NONE_FKKO_NAME == tmpWastePollution2.NONE_FKKO_NAME ||
                                                                                     tmpDocPerm.NONE_FKKO_NAME == tmpWastePollution2.NEW_NONE_FKKO_NAME)))))
                                                                    if (!PakMode ||
                                                                        tmpDocPerm.OBJ_TERID ==
                                                                        tmpObjType2.OBJ_TERID)
                                                                    {
                                                                        lDocs.Add(tmpDoc);
                                                                        IsDocChoosed = true;
                                                                        break;
                                                                    }
                                                    // FROF 2 applies the same match rules to the Tr
                                                    // limit years.
                                                    if (!IsDocChoosed && tmpObjType2.FROF == 2)
                                                        foreach (var tmpDocPerm in tmpDoc.GetWasteTrLimitYears())
                                                            if (oObject == null && tmpDocPerm.OBJ_ID == null ||
                                                                oObject != null && tmpDocPerm.OBJ_ID == oObject.OBJ_ID)
                                                                if ((tmpDocPerm.POL_ID ==
                                                                     tmpWastePollution2.AP_ID && tmpDocPerm.POL_ID != null) ||
                                                                    (PakMode && (tmpDocPerm.WSTYPE == 0 ||
                                                                                tmpDocPerm.WSTYPE == tmpWastePollution2.WSTYPE)
                                                                                && ((tmpDocPerm.POL_ID ==
                                                                                        tmpWastePollution2.NEW_WASTE_ID && 
                                                                                        tmpDocPerm.POL_ID != null) ||
                                                                                    (tmpDocPerm.NONE_FKKO_NAME != null && 
                                                                                    (tmpDocPerm.NONE_FKKO_NAME == tmpWastePollution2.NONE_FKKO_NAME ||
                                                                                     tmpDocPerm.NONE_FKKO_NAME == tmpWastePollution2.NEW_NONE_FKKO_NAME)))))
                                                                    if (!PakMode ||
                                                                        tmpDocPerm.OBJ_TERID ==
                                                                        tmpObjType2.OBJ_TERID)
                                                                    {
                                                                        lDocs.Add(tmpDoc);
                                                                        IsDocChoosed = true;
                                                                        break;
                                                                    }
                                                    // FROF 0 matches norms by substance only and checks
                                                    // neither OBJ_ID nor OBJ_TERID.
                                                    if (!IsDocChoosed && tmpObjType2.FROF == 0)
                                                        foreach (var tmpDocPerm in tmpDoc.GetWasteNormys())
                                                            if ((tmpDocPerm.POL_ID ==
                                                                     tmpWastePollution2.AP_ID && tmpDocPerm.POL_ID != null) ||
                                                                    (PakMode && (tmpDocPerm.WSTYPE == 0 ||
                                                                                tmpDocPerm.WSTYPE == tmpWastePollution2.WSTYPE)
                                                                                && ( (tmpDocPerm.POL_ID ==
                                                                                        tmpWastePollution2.NEW_WASTE_ID && 
                                                                                        tmpDocPerm.POL_ID != null) ||
                                                                                    (tmpDocPerm.NONE_FKKO_NAME != null && 
                                                                                    (tmpDocPerm.NONE_FKKO_NAME == tmpWastePollution2.NONE_FKKO_NAME ||
                                                                                     tmpDocPerm.NONE_FKKO_NAME == tmpWastePollution2.NEW_NONE_FKKO_NAME)))))
                                                            {
                                                                lDocs.Add(tmpDoc);
                                                                break;
                                                            }
                                                    #endregion
                                                }
                                        }
                                        // This runs for each waste row, before the intersection
                                        // step, so a document selected for several rows has its
                                        // waste active time recomputed each time.
                                        foreach (Document tmpDoc in lDocs)
                                            if (TechReports == null || !TechReports.Any(x => x.DocId == tmpDoc.DOC_ID))
                                                // нет тех отчетов для данного документа, расчитать все дни как активные
                                                tmpDoc.CalcActiveTimeWaste(new List<DocTechReport>(),
                                                                           oCalcPeriod.Begin,
                                                                           oCalcPeriod.End);
                                        // The documents are resolved together before the
                                        // per-document counts below, which read SolvedActiveTime.
                                        SolveIntersectsActiveTime(lDocs);
                                        int DaysNum = oCalcPeriod.Days;
                                        double LIMR = 0;
                                        // The uncovered-day count here tests ActiveDoc and
                                        // ActiveTime. A day is subtracted once however many
                                        // documents cover it.
                                        for (int i = oCalcPeriod.Begin.DayOfYear; i <= oCalcPeriod.End.DayOfYear; i++)
                                            foreach (var tmpDoc in lDocs)
                                                if (tmpDoc.ActiveDoc && tmpDoc.ActiveTime[i])
                                                {
                                                    DaysNum--;
                                                    break;
                                                }
                                        // RAZM_CALC is the row's amount for the period, computed
                                        // by its own GetWasteEp from the ten quantity fields
                                        // passed.
                                        double RAZM_CALC=tmpWastePollution2.GetWasteEp(tmpWastePollution2.FORMING,
                                                                                         tmpWastePollution2.ARRIVAL,
                                                                                         tmpWastePollution2.ISPOTX,
                                                                                         tmpWastePollution2.SOTX,
                                                                                         tmpWastePollution2.DRPRED,
                                                                                         tmpWastePollution2.DRPREDRAZ,
                                                                                         tmpWastePollution2.BP_ACCUM_WASTE,
                                                                                         tmpWastePollution2.ACCUM_WASTE,
                                                                                         tmpWastePollution2.ACCUM_WASTE_11,
                                                                                         tmpWastePollution2.DRPRED_TKO);
                                                                                         
                                        // LIMR is the share of RAZM_CALC on uncovered days,
                                        // rounded to 6 decimals. Example: RAZM_CALC 120, Days 90
                                        // and DaysNum 30 give LIMR 40.
                                        if (DaysNum > 0)
                                            LIMR = Math.Round(RAZM_CALC * DaysNum / oCalcPeriod.Days, 6);
                                        else
                                            LIMR = 0;
                                        
                                        // DP always gets the period length. EU is stored only in
                                        // CALC_MODE 0.
                                        tmpWastePollution2.DP = oCalcPeriod.Days;
                                        if (tmpWP.CALC_MODE == 0)
                                            tmpWastePollution2.EU = LIMR;

                                        // useConstLimit, chosen per object id, makes the whole
                                        // limit count for each document rather than a share
                                        // prorated by days.
                                        bool useConstLimit = UseConstLimit(tmpObjType2.OBJ_ID);
                                        // In PakMode with CALC_MODE 0 the three sums start at 0
                                        // before the documents add to them. Otherwise the copied
                                        // values stay and the document amounts are added on top.
                                        if ((PakMode) && (tmpWP.CALC_MODE == 0))
                                        {
                                            tmpWastePollution2.RAZM_SVLIMIT = 0;
                                            tmpWastePollution2.RAZM_LIMIT = 0;
                                            tmpWastePollution2.LIMIT = 0;
                                        }

                                        //расчет для каждого документа
                                        foreach (var tmpDoc in lDocs)
                                            if (tmpDoc.ActiveDoc)
                                            {
                                                // LIM_DPLD counts active days over the whole year
                                                // and SVLIM_DPLD over the period. NORM_DPLD counts
                                                // period days up to DAY_NORM_REPORT.
                                                int LIM_DPLD = 0;
                                                int SVLIM_DPLD = 0;
                                                int NORM_DPLD = 0;
                                                double PDV_LIM = 0;
                                                double RSG1;
                                                // DPL_Norm stays 999 when RAZM_CALC is 0, so
                                                // DAY_NORM_REPORT becomes the period end and
                                                // NORM_DPLD equals SVLIM_DPLD.
                                                int DPL_Norm = 999;
                                                // A limit is searched for only when AP_ID is set or,
                                                // in PakMode, one of the alternative names or ids is
                                                // set. Otherwise it is 0.
                                                if ((tmpWastePollution2.AP_ID != null) ||
                                                    (PakMode && ((tmpWastePollution2.NONE_FKKO_NAME != null)
                                                                || (tmpWastePollution2.NEW_WASTE_ID != null)
                                                                || (tmpWastePollution2.NEW_NONE_FKKO_NAME != null))))
                                                {
                                                    switch (tmpObjType2.FROF)
                                                    {
                                                        case 1://лимит год
                                                            // FROF 1 takes the first limit-year entry whose
                                                            // POL_ID equals AP_ID or, in PakMode, that matches
                                                            // on WSTYPE and either name or NEW_WASTE_ID. Its
                                                            // LimitSY is the limit, and no match leaves 0.
                                                            DocWasteLimitYear oDocWasteLimitYear = tmpDoc.GetWasteLimitYears().Where(x => 
                                                                (x.POL_ID == tmpWastePollution2.AP_ID)||
                                                                            (PakMode && ((tmpWastePollution2.WSTYPE == 0 || x.WSTYPE == tmpWastePollution2.WSTYPE) 
                                                                            && ((tmpWastePollution2.NONE_FKKO_NAME != null && x.NONE_FKKO_NAME == tmpWastePollution2.NONE_FKKO_NAME)
                                                                            || (tmpWastePollution2.NEW_NONE_FKKO_NAME != null && x.NONE_FKKO_NAME == tmpWastePollution2.NEW_NONE_FKKO_NAME)
                                                                            || (tmpWastePollution2.NEW_WASTE_ID != null && x.POL_ID == tmpWastePollution2.NEW_WASTE_ID)))))
                                                                .FirstOrDefault();
                                                            if (oDocWasteLimitYear != null)
                                                                PDV_LIM = oDocWasteLimitYear.LimitSY;
                                                            break;
                                                        case 2://лимит год
                                                            // FROF 2 takes the first Tr limit-year entry under
                                                            // the same rules, and LimitTR is the limit.
                                                            DocWasteTrLimitYear oDocWasteTrLimitYear = tmpDoc.GetWasteTrLimitYears().Where(x => 
                                                                (x.POL_ID == tmpWastePollution2.AP_ID)||
                                                                            (PakMode && ((tmpWastePollution2.WSTYPE == 0 || x.WSTYPE == tmpWastePollution2.WSTYPE) 
                                                                            && ((tmpWastePollution2.NONE_FKKO_NAME != null && x.NONE_FKKO_NAME == tmpWastePollution2.NONE_FKKO_NAME)
                                                                            || (tmpWastePollution2.NEW_NONE_FKKO_NAME != null && x.NONE_FKKO_NAME == tmpWastePollution2.NEW_NONE_FKKO_NAME)
                                                                            || (tmpWastePollution2.NEW_WASTE_ID != null && x.POL_ID == tmpWastePollution2.NEW_WASTE_ID)))))
                                                                .FirstOrDefault();
                                                            if (oDocWasteTrLimitYear != null)
                                                                PDV_LIM = oDocWasteTrLimitYear.LimitTR!= 0 ? oDocWasteTrLimitYear.LimitTR
                                                                              : 0;
                                                            break;
                                                        case 0://нормативы
                                                            DocWasteNormy oDocWasteNormy;
                                                            // If any norm has POL_ID equal to AP_ID, or PakMode
                                                            // has a new id or new name set, the first norm with
                                                            // POL_ID equal to AP_ID is taken, and in the PakMode
                                                            // case that can be null. Otherwise a norm is matched
                                                            // by WSTYPE and the names or NEW_WASTE_ID.
                                                            if (tmpDoc.GetWasteNormys().Any(x =>
                                                                     x.POL_ID == tmpWastePollution2.AP_ID) ||
                                                                    (PakMode && (tmpWastePollution2.NEW_WASTE_ID != null || tmpWastePollution2.NEW_NONE_FKKO_NAME != null)))
                                                            {
                                                                oDocWasteNormy =
                                                                    tmpDoc.GetWasteNormys().Where(
                                                                        x => x.POL_ID == tmpWastePollution2.AP_ID)
                                                                          .FirstOrDefault();
                                                            }
                                                            else
                                                            {
                                                                oDocWasteNormy =
                                                                    tmpDoc.GetWasteNormys().Where(
                                                                        x => (x.WSTYPE == 0 ||
                                                                              x.WSTYPE == tmpWastePollution2.WSTYPE)
                                                                             &&
                                                                             ((tmpWastePollution2.NONE_FKKO_NAME != null && x.NONE_FKKO_NAME ==
                                                                              tmpWastePollution2.NONE_FKKO_NAME) || 
                                                                             (tmpWastePollution2.NEW_NONE_FKKO_NAME != null && x.NONE_FKKO_NAME ==
                                                                              tmpWastePollution2.NEW_NONE_FKKO_NAME) || 
                                                                             (tmpWastePollution2.NEW_WASTE_ID != null && x.POL_ID == tmpWastePollution2.NEW_WASTE_ID)))
                                                                          .FirstOrDefault();
                                                            }
                                                            
                                                            // A missing norm gives a limit of 0. Otherwise its
                                                            // WsNormy is used.
                                                            PDV_LIM = (oDocWasteNormy == null
                                                                           ? 0
                                                                           :
                                                                               (oDocWasteNormy.WsNormy != 0
                                                                                    ? oDocWasteNormy.WsNormy
                                                                                    : 0
                                                                               )
                                                                      );
                                                            break;
                                                        default:
                                                            break;
                                                    }
                                                }
                                                else
                                                    PDV_LIM = 0;

                                                // DPL_Norm is the number of days until the limit,
                                                // net of ACCUM_WASTE, is used up at the period's
                                                // average daily amount. It is rounded up and floored
                                                // at 0. Example: limit 50, ACCUM_WASTE 10, Days 90
                                                // and RAZM_CALC 120 give ceil(40 × 90 / 120) = 30.
                                                if (RAZM_CALC != 0)
                                                {
                                                    DPL_Norm =
                                                        (int)
                                                        Math.Ceiling(
                                                            (PDV_LIM -
                                                             tmpWastePollution2.ACCUM_WASTE)*
                                                            oCalcPeriod.Days /
                                                            RAZM_CALC);
                                                    if (DPL_Norm < 0)
                                                        DPL_Norm = 0;
                                                }
                                                // DPL_Norm_End is the last day number still within
                                                // the limit. With Begin on day 91 and DPL_Norm 30 it
                                                // is 120, and DAY_NORM_REPORT caps it at the period
                                                // end.
                                                int DPL_Norm_End = oCalcPeriod.Begin.DayOfYear + DPL_Norm - 1;
                                                int DAY_NORM_REPORT = Math.Min(DPL_Norm_End,oCalcPeriod.End.DayOfYear);
                                                for (int i = 1; i < oCalcPeriod.Begin.DayOfYear; i++)
                                                    if (tmpDoc.SolvedActiveTime[i])
                                                        LIM_DPLD++;
                                                // Each active day in the period counts toward
                                                // LIM_DPLD and SVLIM_DPLD. It counts toward
                                                // NORM_DPLD only up to DAY_NORM_REPORT.
                                                for (int i = oCalcPeriod.Begin.DayOfYear;
                                                     i <= oCalcPeriod.End.DayOfYear;
                                                     i++)
                                                    if (tmpDoc.SolvedActiveTime[i])
                                                    {
                                                        LIM_DPLD++;
                                                        SVLIM_DPLD++; 
                                                        if (i <= DAY_NORM_REPORT)
                                                            NORM_DPLD++;
                                                    }
                                                // Days after the period count only toward the
                                                // whole-year LIM_DPLD.
                                                for (int i = oCalcPeriod.End.DayOfYear + 1;
                                                     i <= new DateTime(RPT_YEAR, 12, 31).DayOfYear;
                                                     i++)
                                                    if (tmpDoc.SolvedActiveTime[i])
                                                        LIM_DPLD++;

                                        // LimEp is the document's share of RAZM_CALC minus LIMR,
                                        // proportional to its active days among covered days and
                                        // rounded to 6 decimals. Example: 120 − 40 = 80 over 60
                                        // covered days gives 40 for a document active on 30 of
                                        // them.
                                        double LimEp = 0; 
                                                
                                                if (oCalcPeriod.Days - DaysNum > 0)
                                                    LimEp = Math.Round((RAZM_CALC - LIMR) * SVLIM_DPLD /
                                                            (oCalcPeriod.Days - DaysNum), 6);
                                                else
                                                    LimEp = 0;

                                                // POL_ID on the fact is the row's WST_ID, which
                                                // later rows use to find it. The tech report ids are
                                                // copied into a new list owned by the fact.
                                                var tmpDocFact = new DocFact();
                                                tmpDocFact.DOC_ID = tmpDoc.DOC_ID;
                                                tmpDocFact.POL_ID = tmpWP.WST_ID;
                                                tmpDocFact.TechRepIdList = new List<string>();
                                                tmpDocFact.TechRepIdList.AddRange(tmpDoc.TechRepIdList);
                                                tmpDocFact.NeedTechRep = tmpDoc.NeedTechRep;
                                                tmpDocFact.PDV_LIMfk = 0;
                                                // ACCUM_WASTE_LIMIT is the part of the limit left
                                                // after the accumulated waste, and it can be
                                                // negative.
                                                double ACCUM_WASTE_LIMIT = PDV_LIM - tmpWastePollution2.ACCUM_WASTE;
                                                double LimEp3 = 0;
                                                // With a constant limit, LimEp3 counts only active
                                                // days up to DAY_NORM_REPORT. It is capped at
                                                // ACCUM_WASTE_LIMIT when that is positive and
                                                // smaller. Example: 80 × 20 / 60 = 26.67 with
                                                // ACCUM_WASTE_LIMIT 25 gives 25.
                                                if (useConstLimit)
                                                {
                                                    LimEp3 = oCalcPeriod.Days - DaysNum > 0
                                                                ? Math.Round((RAZM_CALC - LIMR) * NORM_DPLD/(oCalcPeriod.Days - DaysNum),6)
                                                                : 0;
                                                    if ((LimEp3 > ACCUM_WASTE_LIMIT) && (ACCUM_WASTE_LIMIT > 0))
                                                        LimEp3 = ACCUM_WASTE_LIMIT;
                                                }
                                                tmpDocFact.EPD = LimEp;
                                                tmpDocFact.DPD = SVLIM_DPLD;
                                                // The divisor is the number of days in RPT_YEAR for
                                                // a document with IS_RECALC set, and its Dplr
                                                // otherwise. Waste has no period-length case.
                                                tmpDocFact.PDV_Dpl = tmpDocFact.PDV_Dpl = (tmpDoc.IS_RECALC?new DateTime(RPT_YEAR, 12, 31).DayOfYear:tmpDoc.Dplr); 
                                                tmpDocFact.PDV_Dpld = LIM_DPLD;
                                                tmpDocFact.PDV_LIMp = PDV_LIM;
                                                // A constant limit keeps the whole PDV_LIM.
                                                // Otherwise the limit is prorated by whole-year
                                                // active days, rounded to 6 decimals, and is 0 when
                                                // the divisor is not positive.
                                                double PDV_LIMPF =useConstLimit ? PDV_LIM : (tmpDocFact.PDV_Dpl > 0 ? Math.Round(
                                                                                  tmpDocFact.PDV_Dpld * PDV_LIM /
                                                                                  tmpDocFact.PDV_Dpl,
                                                                                  6)
                                                        : 0);
                                                tmpDocFact.PDV_LIMpf = PDV_LIMPF;
                                                // In a quarterly report, earlier-period facts of the
                                                // same waste always add to PDV_LIMfk, whether or not
                                                // the limit is annual.
                                                if (RPT_PERIOD > 0 && RPT_PERIOD < 5)
                                                    foreach (DocFact AdditionalDocFact in
                                                            AdditionalCalcDocFacts.Where(
                                                                x => x.DOC_ID == tmpDocFact.DOC_ID && x.POL_ID == tmpWP.AP_ID))
                                                    {
                                                        // With a constant limit, earlier facts only add to
                                                        // PDV_LIMfk and do not reduce the remaining limit.
                                                        if (!useConstLimit)
                                                            PDV_LIMPF =
                                                                Math.Max(
                                                                    Math.Round(PDV_LIMPF - AdditionalDocFact.RSG1,
                                                                               13), 0);
                                                        tmpDocFact.PDV_LIMfk +=
                                                            AdditionalDocFact.RSG1;
                                                    }
                                                // Facts already added to CalculatedData in this call
                                                // by earlier rows with the same AP_ID and a lower
                                                // RowNum also use up this document's limit. Only
                                                // rows processed earlier in this loop have facts
                                                // there, so the result depends on rows coming in
                                                // RowNum order.
                                                foreach (var tmpWP2 in tmpObjType.GetWastePollutions())
                                                    if (tmpWP2.AP_ID == tmpWP.AP_ID && tmpWP2.RowNum < tmpWP.RowNum)
                                                        foreach (DocFact AdditionalDocFact in
                                                                    CalculatedData.DocFacts.Where(x => x.POL_ID == tmpWP2.WST_ID && x.DOC_ID ==  tmpDocFact.DOC_ID))
                                                        {
                                                            if (!useConstLimit)
                                                                PDV_LIMPF =
                                                                    Math.Max(
                                                                        Math.Round(PDV_LIMPF - AdditionalDocFact.RSG1,
                                                                                   13), 0);
                                                            tmpDocFact.PDV_LIMfk +=
                                                                AdditionalDocFact.RSG1;
                                                        }
                                                // The remaining limit is kept at 0 or above before
                                                // it is stored as PDV_LIMps.
                                                if (PDV_LIMPF<0)
                                                    PDV_LIMPF=0;
                                                tmpDocFact.PDV_LIMps = PDV_LIMPF;

                                                // RowNum is stored on the fact with the row's
                                                // number.
                                                tmpDocFact.RowNum = tmpWastePollution2.RowNum;
                                                // RSG1 is the smaller of the remaining limit and the
                                                // document's share: LimEp3 with a constant limit,
                                                // LimEp otherwise.
                                                RSG1 = Math.Min(PDV_LIMPF, useConstLimit?LimEp3:LimEp);

                                                // In CALC_MODE 0, SLIM is the share beyond the
                                                // limit, and the three waste sums add this
                                                // document's SLIM, RSG1 and remaining limit.
                                                if (tmpWP.CALC_MODE == 0)
                                                {
                                                    tmpDocFact.RSG1 = RSG1;
                                                    tmpDocFact.SLIM = Math.Round(LimEp - RSG1, 13);
                                                    tmpWastePollution2.RAZM_SVLIMIT += tmpDocFact.SLIM;
                                                    tmpWastePollution2.RAZM_LIMIT += tmpDocFact.RSG1;
                                                    tmpWastePollution2.LIMIT += PDV_LIMPF;
                                                }
                                                else
                                                {
                                                    // Other modes take RSG1 from the first current fact
                                                    // matching both DOC_ID and WST_ID, falling back to
                                                    // the new value, and do not change the sums.
                                                    var tmpFact = CurrentCalcDocFacts.Where(x => x.DOC_ID == tmpDocFact.DOC_ID && x.POL_ID == tmpWP.WST_ID).FirstOrDefault();
                                                    tmpDocFact.RSG1 = tmpFact == null ? RSG1 : tmpFact.RSG1;
                                                    tmpDocFact.SLIM = Math.Round(LimEp - tmpDocFact.RSG1, 13);
                                                }

                                                CalculatedData.AddDocFact(tmpDocFact);
                                            }
                                        // With no documents in CALC_MODE 0, RAZM_LIMIT becomes the
                                        // smaller of LIMIT and RAZM_CALC, floored at 0. LIMIT is 0
                                        // here in PakMode after the reset above, and otherwise
                                        // keeps the copied value.
                                        if (lDocs.Count == 0 && tmpWP.CALC_MODE == 0)
                                            tmpWastePollution2.RAZM_LIMIT =
                                                Math.Max(Math.Min(tmpWastePollution2.LIMIT, RAZM_CALC),
                                                         0);

                                        // For WSP_TKO 1 the amount is ARRIVAL and all of it counts
                                        // as within the limit, so there is no excess.
                                        if (tmpObjType.WSP_TKO == 1)
                                        {
                                            tmpWastePollution2.RAZM = tmpWastePollution2.ARRIVAL;
                                            tmpWastePollution2.RAZM_LIMIT = tmpWastePollution2.RAZM;
                                            tmpWastePollution2.RAZM_SVLIMIT = 0;
                                        }
                                        else
                                        {
                                            // Otherwise RAZM is recomputed only in CALC_MODE 0,
                                            // and the excess is RAZM minus RAZM_LIMIT, rounded to
                                            // 13 decimals.
                                            if(tmpWP.CALC_MODE == 0)
                                                tmpWastePollution2.RAZM = Math.Round(RAZM_CALC, 6);
                                            tmpWastePollution2.RAZM_SVLIMIT =
                                                Math.Round(tmpWastePollution2.RAZM - tmpWastePollution2.RAZM_LIMIT,
                                                           13);
                                        }

                                        // In CALC_MODE 0 the F totals add this row's limit and
                                        // excess amounts to the copied values.
                                        if (tmpWP.CALC_MODE == 0)
                                        {
                                            tmpWastePollution2.FRAZM_LIMIT += tmpWastePollution2.RAZM_LIMIT;
                                            tmpWastePollution2.FRAZM_SVLIMIT += tmpWastePollution2.RAZM_SVLIMIT;
                                        }
                                        // CF_SP depends on the excess amount RAZM_SVLIMIT.
                                        tmpWastePollution2.CF_SP = GetCfSpWaste(dDatePeriodBegin,
                                                                                tmpWastePollution2.RAZM_SVLIMIT);
                                        
                                        // From 2016 the excess rate is the unscaled base rate
                                        // times CF_SL, and only after that is the limit rate
                                        // multiplied by CF_L. Example: base 10, CF_SL 5 and CF_L 2
                                        // give NPLATA_SVLIMIT 50 and NPLATA_LIMIT 20.
                                        if (RPT_YEAR >= 2016)
                                        {
                                            tmpWastePollution2.NPLATA_LIMIT = tmpWastePollution2.GetWasteFactNplataLimit(oWastePay);
                                            tmpWastePollution2.NPLATA_SVLIMIT = tmpWastePollution2.NPLATA_LIMIT * tmpWastePollution2.CF_SL;
                                            tmpWastePollution2.NPLATA_LIMIT = tmpWastePollution2.NPLATA_LIMIT * CF_L;
                                        }
                                        else
                                        {
                                            // Before 2016 the excess rate comes from
                                            // GetWasteFactNPlataSVLimit. When there is no excess,
                                            // it gets a GetCfSpWaste value at a fixed argument
                                            // instead of CF_SP.
                                            tmpWastePollution2.NPLATA_LIMIT =
                                                tmpWastePollution2.GetWasteFactNplataLimit(oWastePay);
                                            tmpWastePollution2.NPLATA_SVLIMIT =
                                                tmpWastePollution2.GetWasteFactNPlataSVLimit(tmpWastePollution2.NPLATA_LIMIT,
                                                                                             tmpWastePollution2.
                                                                                                 RAZM_SVLIMIT == 0
                                                                                                 ? GetCfSpWaste(
                                                                                                         dDatePeriodBegin,
                                                                                                         100500)
                                                                                                 : tmpWastePollution2.
                                                                                                       CF_SP);
                                        }
                                        // Object types flagged NO_EFFECT get zero charges, while
                                        // their amounts are still recorded.
                                        if (tmpObjType.NO_EFFECT)
                                        {
                                            tmpWastePollution2.TOTALLCOST_LIM = 0;
                                            tmpWastePollution2.TOTALLCOST_SVLIM = 0;
                                            tmpWastePollution2.S_WASTE = 0;
                                        }
                                        else
                                        {
                                            // WSP_TKO 1 uses the short overload with RAZM_LIMIT,
                                            // the limit rate and CF_PA. Other object types pass
                                            // the full coefficient set, and since WSP_TKO is not 1
                                            // in that branch, CF_WF is always the value passed
                                            // there.
                                            tmpWastePollution2.TOTALLCOST_LIM = tmpObjType.WSP_TKO == 1 ?
                                                tmpWastePollution2.GetWasteFactTotalCostLim(tmpWastePollution2.RAZM_LIMIT, tmpWastePollution2.NPLATA_LIMIT, tmpObjType2.CF_PA) :
                                                tmpWastePollution2.GetWasteFactTotalCostLim(tmpWastePollution2.RAZM_LIMIT,
                                                                                            tmpWastePollution2.ACCUMUL_3Y,
                                                                                            tmpWastePollution2.NPLATA_LIMIT,
                                                                                            tmpObjType2.CF_ES_WS,
                                                                                            tmpObjType2.CF_PA, tmpWastePollution2.CF_FB,
                                                                                            tmpObjType.WSP_TKO == 1?1:tmpObjType2.CF_WF, 
                                                                                            tmpWastePollution2.CF_WS2016,
                                                                                            false);
                                            // The excess charge uses NPLATA_SVLIMIT from 2016 and
                                            // NPLATA_LIMIT before, together with CF_SP and the
                                            // coefficients.
                                            tmpWastePollution2.TOTALLCOST_SVLIM = tmpWastePollution2.GetWasteFactTotalCostSVLim(tmpWastePollution2.RAZM_SVLIMIT, RPT_YEAR >= 2016 ? tmpWastePollution2.NPLATA_SVLIMIT : tmpWastePollution2.NPLATA_LIMIT, tmpObjType2.CF_ES_WS, tmpObjType2.CF_PA, tmpWastePollution2.CF_FB, tmpWastePollution2.CF_SP, tmpWastePollution2.CF_WS2016);
                                            // S_WASTE combines the limit and excess charges.
                                            tmpWastePollution2.S_WASTE = tmpWastePollution2.GetWasteFactSWaste(tmpWastePollution2.TOTALLCOST_LIM, tmpWastePollution2.TOTALLCOST_SVLIM);
                                        }
                                        // The row is attached to its object type copy, and the
                                        // object type to tmpOkato after all rows.
                                        tmpObjType2.AddWastePollution(tmpWastePollution2);
                                    }
                                    tmpOkato.AddObjTypeWaste(tmpObjType2);
                                }
                            }
                        #endregion
                        #region APG
                        // A null list of APG object types is skipped. An object type whose
                        // pollution list is null is not added to tmpOkato.
                        if (tmpTotalOkato.GetObjTypeApgs() != null)
                            foreach (var tmpObjType in tmpTotalOkato.GetObjTypeApgs())
                            {
                                var tmpObjType2 = new ObjTypeApg(tmpObjType, CalculatedData, tmpOkato);

                                if (tmpObjType.GetApgPollutions() != null)
                                {
                                    // The object is matched through the copy's OBJ_ID. Null
                                    // selects the no-object defaults and matches only permissions
                                    // without an OBJ_ID.
                                    var oObject = CObjects.Find(delegate(CObject obj)
                                    {
                                        return obj.OBJ_ID == tmpObjType2.OBJ_ID;
                                    });

                                    var dDatePeriodBegin = oCalcPeriod.Begin;
                                    var dCFESEM = GetCfEsEm(dDatePeriodBegin, tmpOkato.OkatoId);
                                    // CF_PA and CF_UA are filled only when 0, whatever Calc_Type
                                    // is, using the same flag and city rules as the stationary
                                    // block.
                                    if (tmpObjType2.CF_PA == 0)
                                        tmpObjType2.CF_PA = oObject == null
                                                                ? 1
                                                                : (oObject.PROTECT_AREA || oObject.MED_AREA ||
                                                                   (RPT_YEAR < 2016 && oObject.NORTH_AREA) ||
                                                                   oObject.BAIKAL_AREA || oObject.ECODIS_ZONE
                                                                       ? GetCfPaUa(null, dDatePeriodBegin, "CF_PA")[1]
                                                                       : 1);
                                    if (tmpObjType2.CF_UA == 0)
                                        tmpObjType2.CF_UA = (oObject == null
                                                                 ? (((Calc_Type == 1) && CheckOKATOCity(tmpOkato.CPM_OKATO_CODE))
                                                                        ? GetCfPaUa(null, dDatePeriodBegin, "CF_UA")[1]
                                                                        : 1)
                                                                 : (oObject.URBAN_AIR
                                                                        ? GetCfPaUa(null, dDatePeriodBegin, "CF_UA")[1]
                                                                        : 1));
                                    // CF_K and CF_KI are loaded together through the out
                                    // parameters when CF_K is 0. A nonzero CF_K keeps both copied
                                    // values, even a CF_KI of 0.
                                    if (tmpObjType2.CF_K == 0)
                                    {
                                        double K, CI;
                                        GetApgCfK_KI(tmpObjType2.OBJ_ID, dDatePeriodBegin, out K, out CI);
                                        tmpObjType2.CF_K = K;
                                        tmpObjType2.CF_KI = CI;                                        
                                    }

                                    foreach (var tmpSP in tmpObjType.GetApgPollutions())
                                    {
                                        // APG rows are copied, filled and split over permissions
                                        // the same way as stationary rows.
                                        var tmpApgPollution2 = new ApgPollution(tmpSP, CalculatedData,
                                                                                  tmpObjType2);
                                        // The pay entry is looked up by AERO_ID and AERO344_ID.
                                        // When none is found, both pay rates keep the copied
                                        // values.
                                        AeroPayEntity oAeroPay =
                                            GetAeroPayForFact(tmpSP.AERO_ID, tmpSP.AERO344_ID,
                                                              dDatePeriodBegin);

                                        //загрузка коэф только для очистки
                                        if (tmpApgPollution2.NPLATA_PDV == 0 || Calc_Type == 1)
                                            if (oAeroPay != null)
                                                tmpApgPollution2.NPLATA_PDV = Math.Round(oAeroPay.AP_NPDVPAY, 2);
                                        if (tmpApgPollution2.NPLATA_VSV == 0 || Calc_Type == 1)
                                            if (oAeroPay != null)
                                                tmpApgPollution2.NPLATA_VSV = Math.Round(oAeroPay.AP_NVSVPAY, 2);
                                        // A CF_FB of 1 counts as unset. The date is POL_NDATE,
                                        // then AP_BEGIN_DATE, then null, as in the stationary
                                        // block.
                                        if (tmpApgPollution2.CF_FB == 0 || tmpApgPollution2.CF_FB == 1 ||
                                            Calc_Type == 1)
                                            tmpApgPollution2.CF_FB = GetNDateCfFb(dDatePeriodBegin,
                                                                                   tmpApgPollution2.POL_NDATE >=
                                                                                   DateMinValue
                                                                                       ? (DateTime?)
                                                                                         tmpApgPollution2.POL_NDATE
                                                                                       : (oAeroPay == null
                                                                                              ? (DateTime?) null
                                                                                              : oAeroPay.AP_BEGIN_DATE));
                                        // CF_ES_EM and CF_SR are filled from the per-object and
                                        // period-wide values when 0 or Calc_Type is 1.
                                        if (tmpApgPollution2.CF_ES_EM == 0 || Calc_Type == 1)
                                            tmpApgPollution2.CF_ES_EM = dCFESEM;
                                        if (tmpApgPollution2.CF_SR == 0 || Calc_Type == 1)
                                            tmpApgPollution2.CF_SR = CF_SR;
                                                    
                                        //подготовка документов
                                        var lDocs = new List<Document>();                                                    
                                        // Selection matches the stationary rule: active, part of
                                        // this object type in PakMode, and a permission for the
                                        // same object whose WASTE_ID equals AP_ID or, in PakMode,
                                        // whose NONE_FKKO_NAME matches. A document is added once
                                        // per matching permission.
                                        foreach (var tmpDoc in Documents)
                                        {
                                            if (tmpDoc.ActiveDoc)
                                                if (!PakMode || tmpObjType.GetDocuments().Contains(tmpDoc.DOC_ID))
                                                    foreach (var tmpDocPerm in tmpDoc.GetPerms())
                                                        if (oObject == null && tmpDocPerm.OBJ_ID == null ||
                                                            oObject != null && tmpDocPerm.OBJ_ID == oObject.OBJ_ID)
                                                            if ((tmpDocPerm.WASTE_ID == tmpApgPollution2.AP_ID &&
                                                                 tmpDocPerm.WASTE_ID != null)
                                                                ||
                                                                (PakMode && tmpDocPerm.NONE_FKKO_NAME != null &&
                                                                 tmpDocPerm.NONE_FKKO_NAME ==
                                                                 tmpApgPollution2.NONE_FKKO_NAME))
                                                                lDocs.Add(tmpDoc);
                                        }
                                        // The documents are resolved together first, because the
                                        // counts below read SolvedActiveDoc and SolvedActiveTime.
                                        SolveIntersectsActiveTime(lDocs);
                                        int DaysNum = oCalcPeriod.Days;

                                        // A day is subtracted once when any selected document
                                        // covers it, which leaves DaysNum as the uncovered period
                                        // days.
                                        for (int i = oCalcPeriod.Begin.DayOfYear; i <= oCalcPeriod.End.DayOfYear; i++)
                                            foreach (var tmpDoc in lDocs)
                                                if (tmpDoc.SolvedActiveDoc && tmpDoc.SolvedActiveTime[i])
                                                {
                                                    DaysNum--;
                                                    break;
                                                }
                                        double EU;
                                        // EU is the share of MOG on uncovered days, and 0 when
                                        // every day is covered.
                                        if (DaysNum > 0)
                                            EU = Math.Round(tmpApgPollution2.MOG * DaysNum / oCalcPeriod.Days, 13);
                                        else
                                            EU = 0;

                                        tmpApgPollution2.DP = oCalcPeriod.Days;
                                        tmpApgPollution2.RSG1 = 0;
                                        tmpApgPollution2.RSG2 = 0;

                                        // Only CALC_MODE 0 stores EU and resets the PDV and VSV
                                        // sums.
                                        if (tmpSP.CALC_MODE == 0)
                                        {
                                            tmpApgPollution2.EU = EU;
                                            tmpApgPollution2.PDV = 0;
                                            tmpApgPollution2.VSV = 0;
                                        }
                                        //расчет для каждого документа
                                        foreach (var tmpDoc in lDocs)
                                            if (tmpDoc.ActiveDoc)
                                            {
                                                // In this block VSV_DPLD counts the whole year and
                                                // PDV_DPLD only the period, the reverse of the
                                                // stationary block's naming. EPD and DPD use the
                                                // period count PDV_DPLD.
                                                int VSV_DPLD = 0;
                                                int PDV_DPLD = 0;
                                                double PDV_LIMP = 0;
                                                double EPD = 0;
                                                double RSG1 = 0;
                                                double RSG2 = 0;
                                                bool PDV_ISBYYEAR = false;
                                                bool VSV_ISBYYEAR = false;
                                                for (int i = 1; i < oCalcPeriod.Begin.DayOfYear; i++)
                                                    if (tmpDoc.SolvedActiveTime[i])
                                                        VSV_DPLD++;
                                                for (int i = oCalcPeriod.Begin.DayOfYear;
                                                     i <= oCalcPeriod.End.DayOfYear;
                                                     i++)
                                                    if (tmpDoc.SolvedActiveTime[i])
                                                    {
                                                        VSV_DPLD++;
                                                        PDV_DPLD++;
                                                    }
                                                for (int i = oCalcPeriod.End.DayOfYear + 1;
                                                     i <= new DateTime(RPT_YEAR, 12, 31).DayOfYear;
                                                     i++)
                                                    if (tmpDoc.SolvedActiveTime[i])
                                                        VSV_DPLD++;

                                                // Example: MOG 12, EU 4, 40 covered days and a
                                                // document active on 20 of them give EPD = 8 × 20 /
                                                // 40 = 4.
                                                if (oCalcPeriod.Days - DaysNum > 0)
                                                    EPD = Math.Round((tmpApgPollution2.MOG - EU) * PDV_DPLD /
                                                                     (oCalcPeriod.Days - DaysNum), 13);
                                                else
                                                    EPD = 0;
                                                var tmpDocFact = new DocFact();
                                                tmpDocFact.DOC_ID = tmpDoc.DOC_ID;
                                                // POL_ID on the fact is the APG row's AGF_ID.
                                                tmpDocFact.POL_ID = tmpSP.AGF_ID;
                                                tmpDocFact.PDV_LIMfk = 0;
                                                tmpDocFact.VSV_LIMfk = 0;
                                                tmpDocFact.EPD = EPD;
                                                tmpDocFact.DPD = PDV_DPLD;
                                                foreach (var tmpDocPerm in tmpDoc.GetPerms())
                                                {
                                                    if (oObject == null && tmpDocPerm.OBJ_ID == null ||
                                                        oObject != null && tmpDocPerm.OBJ_ID == oObject.OBJ_ID)
                                                        if (tmpDocPerm.WASTE_ID == tmpApgPollution2.AP_ID &&
                                                            tmpDocPerm.WASTE_ID != null
                                                            ||
                                                            (PakMode && tmpDocPerm.NONE_FKKO_NAME != null &&
                                                             tmpDocPerm.NONE_FKKO_NAME ==
                                                             tmpApgPollution2.NONE_FKKO_NAME))
                                                        {
                                                            //PDV(ЗВ)
                                                            bool IsSetPDV = false;
                                                            // The permission's yearly entries are scanned for
                                                            // RPT_YEAR, and the last match decides. Periods 0
                                                            // and 5 use EpdvTy as a yearly limit, periods 1 to 4
                                                            // use their own value when any is nonzero, and
                                                            // otherwise EpdvTy is used as a yearly limit.
                                                            foreach (var tmpPdvYear in tmpDocPerm.PdvYears)
                                                            {
                                                                if (tmpPdvYear.EpdvYear == RPT_YEAR)
                                                                {
                                                                    IsSetPDV = true;
                                                                    if (RPT_PERIOD == 5 || RPT_PERIOD == 0)
                                                                    {
                                                                        PDV_LIMP = tmpPdvYear.EpdvTy;
                                                                        PDV_ISBYYEAR = true;
                                                                    }
                                                                    else
                                                                        if (tmpPdvYear.Epdv1 != 0 || tmpPdvYear.Epdv2 != 0 ||
                                                                            tmpPdvYear.Epdv3 != 0 || tmpPdvYear.Epdv4 != 0)
                                                                        {
                                                                            switch (RPT_PERIOD)
                                                                            {
                                                                                case 1:
                                                                                    PDV_LIMP = tmpPdvYear.Epdv1;
                                                                                    break;
                                                                                case 2:
                                                                                    PDV_LIMP = tmpPdvYear.Epdv2;
                                                                                    break;
                                                                                case 3:
                                                                                    PDV_LIMP = tmpPdvYear.Epdv3;
                                                                                    break;
                                                                                case 4:
                                                                                    PDV_LIMP = tmpPdvYear.Epdv4;
                                                                                    break;
                                                                                default:
                                                                                    PDV_LIMP = 0;
                                                                                    break;
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            PDV_LIMP = tmpPdvYear.EpdvTy;
                                                                            PDV_ISBYYEAR = true;
                                                                        }
                                                                }
                                                            }
                                                            // This runs only when no entry matched, so the Any
                                                            // test is false and the permission's EpdvTy becomes
                                                            // a yearly limit.
                                                            if (!IsSetPDV)
                                                            {
                                                                PDV_LIMP = tmpDocPerm.PdvYears.Any(x => x.EpdvYear == RPT_YEAR)
                                                                               ? 0
                                                                               : tmpDocPerm.EpdvTy;
                                                                PDV_ISBYYEAR = true;
                                                            }
                                                            tmpDocFact.PDV_ISBYYEAR = PDV_ISBYYEAR;
                                                            // Yearly limits divide by the days in RPT_YEAR and
                                                            // others by the period length. A document with
                                                            // IS_RECALC false uses its Dplr.
                                                            tmpDocFact.PDV_Dpl = (!PDV_ISBYYEAR
                                                                                      ? oCalcPeriod.Days
                                                                                      : new DateTime(RPT_YEAR, 12, 31).DayOfYear);
                                                            if (!tmpDoc.IS_RECALC)
                                                                tmpDocFact.PDV_Dpl = tmpDoc.Dplr;
                                                            // The whole-year count VSV_DPLD pairs with a yearly
                                                            // limit, and the period count PDV_DPLD with a
                                                            // per-period one.
                                                            tmpDocFact.PDV_Dpld = PDV_ISBYYEAR ? VSV_DPLD : PDV_DPLD;

                                                            PDV_LIMP = Math.Round(PDV_LIMP, 13);
                                                            tmpDocFact.PDV_LIMp = PDV_LIMP;
                                                            double PDV_LIMPF = tmpDocFact.PDV_Dpl == 0
                                                                                    ? 0
                                                                                    :
                                                                                        Math.Round(
                                                                                            tmpDocFact.PDV_Dpld *
                                                                                            PDV_LIMP /
                                                                                            tmpDocFact.
                                                                                                PDV_Dpl,
                                                                                            13);
                                                            tmpDocFact.PDV_LIMpf = PDV_LIMPF;
                                                            // For a yearly first limit in periods 1 to 4,
                                                            // earlier facts of this document use up their RSG1,
                                                            // floored at 0, and PDV_LIMfk collects the total.
                                                            if (PDV_ISBYYEAR && RPT_PERIOD > 0 && RPT_PERIOD < 5)
                                                                foreach (DocFact AdditionalDocFact in
                                                                    AdditionalCalcDocFacts.Where(
                                                                        x => x.DOC_ID == tmpDocFact.DOC_ID))
                                                                {
                                                                    PDV_LIMPF =
                                                                        Math.Max(
                                                                            Math.Round(PDV_LIMPF -
                                                                                       AdditionalDocFact.RSG1,
                                                                                       13), 0);
                                                                    tmpDocFact.PDV_LIMfk +=
                                                                        AdditionalDocFact.RSG1;
                                                                }

                                                            tmpDocFact.PDV_LIMps = PDV_LIMPF;

                                                            // RSG1 is the part of EPD within the remaining first
                                                            // limit.
                                                            RSG1 = Math.Min(PDV_LIMPF, EPD);

                                                            // The second limit comes from the Evsv fields. A
                                                            // period outside 0 to 5 leaves PDV_LIMP at the
                                                            // first-limit value.
                                                            switch (RPT_PERIOD)
                                                            {
                                                                case 0:
                                                                case 5:
                                                                    PDV_LIMP = tmpDocPerm.EvsvTy;
                                                                    VSV_ISBYYEAR = true;
                                                                    break;

                                                                case 1:
                                                                    PDV_LIMP = tmpDocPerm.Evsv1;
                                                                    break;

                                                                case 2:
                                                                    PDV_LIMP = tmpDocPerm.Evsv2;
                                                                    break;
                                                                case 3:
                                                                    PDV_LIMP = tmpDocPerm.Evsv3;
                                                                    break;
                                                                case 4:
                                                                    PDV_LIMP = tmpDocPerm.Evsv4;
                                                                    break;
                                                            }
                                                            // In periods 1 to 4 where all four Evsv values are
                                                            // 0, EvsvTy is used, and it counts as yearly only
                                                            // when positive.
                                                            if (RPT_PERIOD > 0 && RPT_PERIOD < 5 && tmpDocPerm.Evsv1 == 0 &&
                                                                tmpDocPerm.Evsv2 == 0 &&
                                                                tmpDocPerm.Evsv3 == 0 && tmpDocPerm.Evsv4 == 0)
                                                            {
                                                                PDV_LIMP = tmpDocPerm.EvsvTy;
                                                                VSV_ISBYYEAR = PDV_LIMP > 0;
                                                            }

                                                            tmpDocFact.VSV_ISBYYEAR = VSV_ISBYYEAR;
                                                            tmpDocFact.VSV_Dpl = (!VSV_ISBYYEAR
                                                                                      ? oCalcPeriod.Days
                                                                                      : new DateTime(RPT_YEAR, 12, 31).DayOfYear);
                                                            if (!tmpDoc.IS_RECALC)
                                                                tmpDocFact.VSV_Dpl = tmpDoc.Dplr;
                                                            tmpDocFact.VSV_Dpld = VSV_ISBYYEAR ? VSV_DPLD : PDV_DPLD;
                                                            PDV_LIMP = Math.Round(PDV_LIMP, 13);
                                                            tmpDocFact.VSV_LIMp = PDV_LIMP;
                                                            double PDV_LIMPF2 = tmpDocFact.VSV_Dpl == 0
                                                                                    ? 0
                                                                                    :
                                                                                        Math.Round(
                                                                                            tmpDocFact.VSV_Dpld *
                                                                                            PDV_LIMP /
                                                                                            tmpDocFact.
                                                                                                VSV_Dpl,
                                                                                            13);
                                                            tmpDocFact.VSV_LIMpf = PDV_LIMPF2;
                                                            // For a yearly second limit in periods 1 to 4,
                                                            // earlier facts use up their RSG2 and VSV_LIMfk
                                                            // collects the total. Then PDV_LIMfk is subtracted
                                                            // too, floored at 0.
                                                            if (VSV_ISBYYEAR && RPT_PERIOD > 0 && RPT_PERIOD < 5)
                                                            {
                                                                foreach (DocFact AdditionalDocFact in
                                                                    AdditionalCalcDocFacts.Where(
                                                                        x => x.DOC_ID == tmpDocFact.DOC_ID))
                                                                {
                                                                    PDV_LIMPF2 =
                                                                        Math.Max(
                                                                            Math.Round(PDV_LIMPF2 -
                                                                                       AdditionalDocFact.RSG2,
                                                                                       13), 0);
                                                                    tmpDocFact.VSV_LIMfk +=
                                                                        AdditionalDocFact.RSG2;
                                                                }

                                                                PDV_LIMPF2 = Math.Max(Math.Round(PDV_LIMPF2 - tmpDocFact.PDV_LIMfk, 13), 0);
                                                            }
                                                            tmpDocFact.VSV_LIMps = PDV_LIMPF2;
                                                            // RSG2 is the part of EPD inside the second limit
                                                            // beyond RSG1, never below 0, so RSG1 + RSG2 never
                                                            // exceeds EPD when EPD is not negative.
                                                            RSG2 =
                                                                Math.Round(
                                                                    Math.Max(0,
                                                                             Math.Min(PDV_LIMPF2, EPD) - RSG1), 13);

                                                            // Mode 0 stores the new split and adds the prorated
                                                            // limits to PDV and VSV. Other modes reuse the first
                                                            // current fact with this DOC_ID.
                                                            if (tmpSP.CALC_MODE == 0)
                                                            {
                                                                tmpDocFact.RSG1 = RSG1;
                                                                tmpDocFact.RSG2 = RSG2;
                                                                tmpDocFact.SLIM = Math.Round(EPD - RSG1 - RSG2, 13);
                                                                tmpApgPollution2.PDV += PDV_LIMPF;
                                                                tmpApgPollution2.VSV += PDV_LIMPF2;
                                                            }
                                                            else
                                                            {
                                                                var tmpFact = CurrentCalcDocFacts.Where(x => x.DOC_ID == tmpDocFact.DOC_ID).FirstOrDefault();
                                                                tmpDocFact.RSG1 = tmpFact == null ? RSG1 : tmpFact.RSG1;
                                                                tmpDocFact.RSG2 = tmpFact == null ? RSG2 : tmpFact.RSG2;
                                                                tmpDocFact.SLIM = Math.Round(EPD - tmpDocFact.RSG1 - tmpDocFact.RSG2, 13);
                                                            }
                                                            tmpApgPollution2.RSG1 += tmpDocFact.RSG1;
                                                            tmpApgPollution2.RSG2 += tmpDocFact.RSG2;
                                                            CalculatedData.AddDocFact(tmpDocFact);
                                                        }
                                                }
                                            }
                                        // LIMG is the mass outside both limits, rounded to 13
                                        // decimals.
                                        tmpApgPollution2.LIMG =
                                            Math.Round(tmpApgPollution2.MOG - tmpApgPollution2.RSG1 -
                                                       tmpApgPollution2.RSG2, 13);
                                        tmpApgPollution2.CF_SP = GetCfSp(dDatePeriodBegin, tmpApgPollution2.LIMG);

                                        // Rate derivation matches the stationary block: from 2016
                                        // NPLATA_VSV and NPLATA_SL come from the CF_ND-scaled
                                        // NPLATA_PDV, and before 2016 only NPLATA_SL is derived.
                                        if (RPT_YEAR >= 2016)
                                        {
                                            tmpApgPollution2.NPLATA_PDV = tmpApgPollution2.NPLATA_PDV * CF_ND;
                                            tmpApgPollution2.NPLATA_VSV = tmpApgPollution2.NPLATA_PDV * CF_VR;
                                            tmpApgPollution2.NPLATA_SL = tmpApgPollution2.NPLATA_PDV * tmpApgPollution2.CF_SR;
                                        }
                                        else
                                        {
                                            tmpApgPollution2.NPLATA_SL =
                                            Math.Round(
                                                tmpApgPollution2.CF_SP * tmpApgPollution2.NPLATA_VSV *
                                                (tmpApgPollution2.LIMG == 0
                                                     ? GetCfSp(dDatePeriodBegin, 100500)
                                                     : 1), 2);
                                        }
                                        // SUMRSG1 and SUMRSG2 charge the masses within each limit
                                        // with the object type's CF_UA and CF_PA.
                                        tmpApgPollution2.SUMRSG1 =
                                            tmpApgPollution2.GetApgFactSumRsg1(tmpApgPollution2.RSG1,
                                                                                 tmpApgPollution2.NPLATA_PDV,
                                                                                 tmpApgPollution2.CF_ES_EM,
                                                                                 tmpObjType2.CF_UA,
                                                                                 tmpObjType2.CF_PA,
                                                                                 tmpApgPollution2.CF_FB);
                                        tmpApgPollution2.SUMRSG2 =
                                            tmpApgPollution2.GetApgFactSumRsg2(tmpApgPollution2.RSG2,
                                                                                 tmpApgPollution2.NPLATA_VSV,
                                                                                 tmpApgPollution2.CF_ES_EM,
                                                                                 tmpObjType2.CF_UA,
                                                                                 tmpObjType2.CF_PA,
                                                                                 tmpApgPollution2.CF_FB);

                                        // SUMLIMG and SUMSL pass the object type's CF_K as the
                                        // last argument.
                                        tmpApgPollution2.SUMLIMG =
                                            tmpApgPollution2.GetApgFactSumLimg(tmpApgPollution2.LIMG,
                                                                                 RPT_YEAR >= 2016
                                                                                     ? tmpApgPollution2.NPLATA_SL
                                                                                     : tmpApgPollution2.NPLATA_VSV,
                                                                                 tmpApgPollution2.CF_SP,
                                                                                 tmpApgPollution2.CF_ES_EM,
                                                                                 tmpObjType2.CF_UA,
                                                                                 tmpObjType2.CF_PA,
                                                                                 tmpApgPollution2.CF_FB,
                                                                                 tmpObjType2.CF_K);
                                        tmpApgPollution2.SUMSL =
                                            tmpApgPollution2.GetApgFactSumLimg(tmpApgPollution2.EU,
                                                                                 RPT_YEAR >= 2016
                                                                                     ? tmpApgPollution2.NPLATA_SL
                                                                                     : tmpApgPollution2.NPLATA_VSV,
                                                                                 tmpApgPollution2.CF_SP,
                                                                                 tmpApgPollution2.CF_ES_EM,
                                                                                 tmpObjType2.CF_UA,
                                                                                 tmpObjType2.CF_PA,
                                                                                 tmpApgPollution2.CF_FB,
                                                                                 tmpObjType2.CF_K);
                                        // SUMAPG uses the same method and mass as SUMLIMG but
                                        // passes CF_KI instead of CF_K.
                                        tmpApgPollution2.SUMAPG =
                                            tmpApgPollution2.GetApgFactSumLimg(tmpApgPollution2.LIMG,
                                                                                 RPT_YEAR >= 2016
                                                                                     ? tmpApgPollution2.NPLATA_SL
                                                                                     : tmpApgPollution2.NPLATA_VSV,
                                                                                 tmpApgPollution2.CF_SP,
                                                                                 tmpApgPollution2.CF_ES_EM,
                                                                                 tmpObjType2.CF_UA,
                                                                                 tmpObjType2.CF_PA,
                                                                                 tmpApgPollution2.CF_FB,
                                                                                 tmpObjType2.CF_KI);
                                        // S_EMISS combines SUMRSG1, SUMRSG2 and SUMAPG. SUMLIMG
                                        // and SUMSL are not part of it.
                                        tmpApgPollution2.S_EMISS =
                                            tmpApgPollution2.GetApgFactSEmiss(tmpApgPollution2.SUMRSG1,
                                                                                tmpApgPollution2.SUMRSG2,
                                                                                tmpApgPollution2.SUMAPG);

                                        tmpObjType2.AddApgPollution(tmpApgPollution2);
                                    }
                                    tmpOkato.AddObjTypeApg(tmpObjType2);
                                }
                            }
                        #endregion

                        // The TotalOkato is added only after all five kinds, so a failure partway
                        // leaves CalculatedData without it.
                        CalculatedData.AddTotalOkato(tmpOkato);
                    }
                #endregion

                // NeedRecalc is cleared only after every TotalOkato has been processed. An
                // exception leaves it as it was.
                NeedRecalc = false;
            }
            catch (Exception ex)
            {
                // The message gets a fixed prefix. The trace and the stack trace are appended only
                // when ExceptionDebugInfo is set.
                var ErrText = "Ошибка разработчика: " + ex.Message;
                if (ExceptionDebugInfo)
                    ErrText = ErrText + Environment.NewLine + DebugText + Environment.NewLine + ex.StackTrace;
                // The new exception carries ex.InnerException as its inner exception, so ex's own
                // stack trace survives only as text in the message when ExceptionDebugInfo is set.
                Exception newex = new Exception(ErrText, ex.InnerException);
                throw newex;
            }
        }
    }
}
