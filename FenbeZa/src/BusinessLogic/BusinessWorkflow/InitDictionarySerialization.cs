/*
 * Turns flat rows of reference data into typed entity objects. Each row arrives as an IDictionary
 * that maps column names to text values, and there is one public method per entity kind. Every
 * method works alone: it builds a new object from its required columns, read with the indexer, and
 * then fills optional properties only when their key is present. A missing optional column
 * therefore leaves that property at its default. Text is converted with DateTime.Parse,
 * decimal.Parse and the integer Parse methods under the current culture, so malformed or
 * out-of-range text raises an exception to the caller. The only state is a disposed flag for the
 * Dispose pattern, so the mapping methods can be called in any order, any number of times, on one
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FenbeZa.BusinessLayer.ApplicationFacade;
using CaltaVia;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    /// <summary>
    /// Holds no resources apart from the disposed flag, so disposing an instance changes only that
    /// flag.
    /// </summary>
    public class InitDictionarySerialization : IInitDictionarySerialization, IDisposable
    {
        /// <summary>
        /// Set by Dispose(bool) on the first call, which turns every later Dispose call into a
        /// no-op.
        /// </summary>
        private bool disposed;

        #region IInitDictionarySerialization Members

        /// <summary>
        /// ATE_ID, OKATO_KODE and ATE_NAME are required. If one is absent, the indexer throws
        /// inside the object initializer, before any optional column is examined.
        /// </summary>
        public OkatoEntity OkatoEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            OkatoEntity retVal = new OkatoEntity()
            {
                Id = dataDictionary["ATE_ID"],
                Code = dataDictionary["OKATO_KODE"],
                Name = dataDictionary["ATE_NAME"]
            };
            // Optional columns are tested with Keys.Contains first, so an absent key leaves the
            // property at its default instead of throwing.
            if (dataDictionary.Keys.Contains("PARENT_ATE_ID")) retVal.ParentId = dataDictionary["PARENT_ATE_ID"];
            // DateTime.Parse reads the text under the current culture, so the date must be written
            // in a form that culture accepts; text it cannot read throws FormatException.
            if (dataDictionary.Keys.Contains("ATE_BEGIN")) retVal.Begin = DateTime.Parse(dataDictionary["ATE_BEGIN"]);
            if (dataDictionary.Keys.Contains("OKTMO_CODE")) retVal.OktmoCode = dataDictionary["OKTMO_CODE"];
            if (dataDictionary.Keys.Contains("OKTMO_NAME")) retVal.OktmoName = dataDictionary["OKTMO_NAME"];
            // ATE_BEGIN and ATE_END are checked separately, so a row can carry a start date
            // without an end date, or the reverse.
            if (dataDictionary.Keys.Contains("ATE_END")) retVal.End = DateTime.Parse(dataDictionary["ATE_END"]);
            // EREG_ID needs both the key and a non-empty value. A row with "EREG_ID" mapped to an
            // empty string leaves EconomicRegionId unset, just like a row without that column.
            if (dataDictionary.Keys.Contains("EREG_ID") && dataDictionary["EREG_ID"] != string.Empty) retVal.EconomicRegionId = dataDictionary["EREG_ID"];
            return retVal;
        }

        /// <summary>
        /// OKVED_ID, OKVED_CODE and OKVED_NOTE are required and copied as text without any parsing.
        /// </summary>
        public OkvedEntity OkvedEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            OkvedEntity retVal = new OkvedEntity()
            {
                Id = dataDictionary["OKVED_ID"],
                Code = dataDictionary["OKVED_CODE"],
                Note = dataDictionary["OKVED_NOTE"]
            };
            // Int32.Parse accepts only integer text within int range, so values such as "3.0", ""
            // or "abc" throw when the key is present.
            if (dataDictionary.Keys.Contains("OKVED_ORDER")) retVal.Order = Int32.Parse(dataDictionary["OKVED_ORDER"]);
            // As with EREG_ID in the OKATO mapping, an empty PARENT_OKVED_ID is treated the same
            // as a missing one, so it never becomes an empty ParentId.
            if (dataDictionary.Keys.Contains("PARENT_OKVED_ID") && dataDictionary["PARENT_OKVED_ID"] != string.Empty) retVal.ParentId = dataDictionary["PARENT_OKVED_ID"];
            return retVal;
        }

        /// <summary>
        /// All three columns are required. TP_KIND and TP_CODE go through byte.Parse, so any value
        /// outside 0 to 255, negatives included, throws OverflowException.
        /// </summary>
        public EnTypeEntity EnTypeEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            return new EnTypeEntity()
            {
                Kind = byte.Parse(dataDictionary["TP_KIND"]),
                Code = byte.Parse(dataDictionary["TP_CODE"]),
                Name = dataDictionary["TP_NAME"]
            };
        }

        /// <summary>
        /// Every column is required and there is no optional branch. UM_OKEI is parsed as an int,
        /// while the OKEI group and section columns must each fit in a byte.
        /// </summary>
        public UnitMeasureEntity UnitMeasureEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            return new UnitMeasureEntity()
            {
                Id = dataDictionary["UM_ID"],
                Name = dataDictionary["UM_NAME"],
                Note = dataDictionary["UM_NOTE"],
                Code = dataDictionary["UM_CODE"],
                OKEI = Int32.Parse(dataDictionary["UM_OKEI"]),
                OKEIGroup = byte.Parse(dataDictionary["UM_GROUP_OKEI"]),
                OKEISect = byte.Parse(dataDictionary["UM_SECT_OKEI"])
            };
        }

        /// <summary>
        /// BUDGET_KIND must parse as a byte. The begin and end dates after the initializer are
        /// optional and read independently of each other.
        /// </summary>
        public BudgetClassCodeEntity BudgetClassCodeEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            BudgetClassCodeEntity retVal = new BudgetClassCodeEntity()
            {
                Id = dataDictionary["BCC_ID"],
                Code = dataDictionary["BCC_CODE"],
                Name = dataDictionary["BCC_NAME"],
                BudgetKind = byte.Parse(dataDictionary["BUDGET_KIND"])
            };
            if (dataDictionary.Keys.Contains("BCC_BEGIN")) retVal.Begin = DateTime.Parse(dataDictionary["BCC_BEGIN"]);
            if (dataDictionary.Keys.Contains("BCC_END")) retVal.End = DateTime.Parse(dataDictionary["BCC_END"]);
            return retVal;
        }

        /// <summary>
        /// Both EREG_ID and ER_NAME are required and copied as text, so only a missing key can make
        /// this method throw.
        /// </summary>
        public EconomicRegionEntity EconomicRegionEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            return new EconomicRegionEntity()
            {
                Id = dataDictionary["EREG_ID"],
                Name = dataDictionary["ER_NAME"]
            };
        }

        /// <summary>
        /// Required: ECOREG_COEFF_ID, ERC_DATE, PAY_AERO, PAY_WASTE and EREG_ID. Only ORD_NUM is
        /// optional.
        /// </summary>
        public EconomicRegionCoeffEntity EconomicRegionCoeffEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            // Each "." in a decimal column is replaced with the current culture's decimal
            // separator before decimal.Parse. Under a comma culture, "1.25" becomes "1,25" and
            // parses as 1.25; under a dot culture the replace changes nothing.
            EconomicRegionCoeffEntity retVal = new EconomicRegionCoeffEntity()
            {
                Id = dataDictionary["ECOREG_COEFF_ID"],
                Date = DateTime.Parse(dataDictionary["ERC_DATE"]),
                PayAero = decimal.Parse(dataDictionary["PAY_AERO"].Replace(@".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)),
                PayWaste = decimal.Parse(dataDictionary["PAY_WASTE"].Replace(@".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)),
                EconomicRegionId = dataDictionary["EREG_ID"]
            };
            // ORD_NUM stays as text and is not parsed, so any string, including an empty one, is
            // accepted.
            if (dataDictionary.Keys.Contains("ORD_NUM")) retVal.OrdNum = dataDictionary["ORD_NUM"];
            return retVal;
        }

        /// <summary>
        /// Required: ORG_ID, LONG_NAME, ORG_NAME and RPN_TYPE. LONG_NAME fills FName, ORG_NAME
        /// fills SName, and RPN_TYPE must fit in a byte.
        /// </summary>
        public RPNAgencyEntity RPNAgencyFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            RPNAgencyEntity retVal = new RPNAgencyEntity
            {
                Id = dataDictionary["ORG_ID"],
                FName = dataDictionary["LONG_NAME"],
                SName = dataDictionary["ORG_NAME"],
                RpnType = byte.Parse(dataDictionary["RPN_TYPE"])
            };
            // PARENT_RPN_ID is checked only for the key and not for an empty value, so an empty
            // string present in the row becomes the ParentId.
            if (dataDictionary.Keys.Contains("PARENT_RPN_ID")) retVal.ParentId = dataDictionary["PARENT_RPN_ID"];
            // RPN_CODE is optional, but when its key is present the value must be integer text; an
            // empty value throws FormatException.
            if (dataDictionary.Keys.Contains("RPN_CODE")) retVal.Code = Int32.Parse(dataDictionary["RPN_CODE"]);
            // The begin and end dates are parsed independently, and each one is parsed only when
            // its own key is present.
            if (dataDictionary.Keys.Contains("BEGIN_DATE")) retVal.BeginDate = DateTime.Parse(dataDictionary["BEGIN_DATE"]);
            if (dataDictionary.Keys.Contains("END_DATE")) retVal.EndDate = DateTime.Parse(dataDictionary["END_DATE"]);
            return retVal;
        }

        /// <summary>
        /// Returns a two-item list instead of an entity: index 0 holds ATE_ID and index 1 holds
        /// RPN_ID, and both are required. Position alone tells the two ids apart.
        /// </summary>
        public List<string> RPN_ATEFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            return new List<string> { dataDictionary["ATE_ID"], dataDictionary["RPN_ID"] };
        }

        /// <summary>
        /// Copies three required text columns with no parsing, so only a missing key can make this
        /// method throw.
        /// </summary>
        public FuelEntity FuelEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            return new FuelEntity()
            {
                Id = dataDictionary["FUEL_ID"],
                Name = dataDictionary["FUEL_NAME"],
                Code = dataDictionary["FUEL_CODE"],
            };
        }

        /// <summary>
        /// Required: FUEL_PAY_ID, FP_DATE, FUEL_ID and UM_ID. Only FP_DATE is parsed; the two ids
        /// are stored as text.
        /// </summary>
        public FuelPayEntity FuelPayEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            FuelPayEntity retVal = new FuelPayEntity()
            {
                Id = dataDictionary["FUEL_PAY_ID"],
                Date = DateTime.Parse(dataDictionary["FP_DATE"]),
                FuelId = dataDictionary["FUEL_ID"],
                UnitMeasureId = dataDictionary["UM_ID"]
            };
            // FP_NORM_PAY uses the same dot-to-culture-separator replacement as the other decimal
            // columns. If the key is present but the value is empty, decimal.Parse throws.
            if (dataDictionary.Keys.Contains("FP_NORM_PAY")) retVal.NormPay = decimal.Parse(dataDictionary["FP_NORM_PAY"].Replace(@".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator));
            if (dataDictionary.Keys.Contains("ORD_NUM")) retVal.OrdNum = dataDictionary["ORD_NUM"];
            return retVal;
        }

        /// <summary>
        /// AERO344_ID, AP344_NAME and AP344_CODE are required, and AP344_CODE must be integer text.
        /// </summary>
        public AeroPollution344Entity AeroPollution344EntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            AeroPollution344Entity retVal = new AeroPollution344Entity()
            {
                Id = dataDictionary["AERO344_ID"],
                Name = dataDictionary["AP344_NAME"],
                Code = Int32.Parse(dataDictionary["AP344_CODE"])
            };
            // IsAP2016 becomes true only for the exact text "1". Values such as "0", "true" or "
            // 1" all give false, and an absent key leaves the default.
            if (dataDictionary.Keys.Contains("IS_AP2016")) retVal.IsAP2016 = dataDictionary["IS_AP2016"] == "1";
            if (dataDictionary.Keys.Contains("AERO2016_ID")) retVal.Aero2016Id = dataDictionary["AERO2016_ID"];
            return retVal;
        }

        /// <summary>
        /// AP_CODE_SPB is required and parsed as an int. Every column after the initializer is
        /// optional and is read only when its key exists.
        /// </summary>
        public AeroPollutionEntity AeroPollutionEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            AeroPollutionEntity retVal = new AeroPollutionEntity()
            {
                Id = dataDictionary["AERO_ID"],
                Name = dataDictionary["AP_NAME"],
                CodeSpb = Int32.Parse(dataDictionary["AP_CODE_SPB"])
            };
            // The two SPB dates are independent, so either one can be set without the other.
            if (dataDictionary.Keys.Contains("AP_BDATE_SPB")) retVal.BDateSpb = DateTime.Parse(dataDictionary["AP_BDATE_SPB"]);
            if (dataDictionary.Keys.Contains("AP_EDATE_SPB")) retVal.EDateSpb = DateTime.Parse(dataDictionary["AP_EDATE_SPB"]);
            if (dataDictionary.Keys.Contains("AP_CAS_NUM")) retVal.CasNum = dataDictionary["AP_CAS_NUM"];
            // AP_SOURCE and AP_DCLASS must each fit in a byte when present; values above 255 throw
            // OverflowException.
            if (dataDictionary.Keys.Contains("AP_SOURCE")) retVal.Source = byte.Parse(dataDictionary["AP_SOURCE"]);
            if (dataDictionary.Keys.Contains("AP_DCLASS")) retVal.DClass = byte.Parse(dataDictionary["AP_DCLASS"]);
            // The three limit values each go through the separator replacement. The key check does
            // not look at the value, so a present but empty value throws FormatException.
            if (dataDictionary.Keys.Contains("AP_PDK_MR")) retVal.PdkMr = decimal.Parse(dataDictionary["AP_PDK_MR"].Replace(@".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator));
            if (dataDictionary.Keys.Contains("AP_PDK_SS")) retVal.PdkSs = decimal.Parse(dataDictionary["AP_PDK_SS"].Replace(@".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator));
            if (dataDictionary.Keys.Contains("AP_OBUV")) retVal.Obuv = decimal.Parse(dataDictionary["AP_OBUV"].Replace(@".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator));
            return retVal;
        }

        /// <summary>
        /// All three columns are required, and AMP_BEGIN_DATE is the only one that is parsed.
        /// </summary>
        public Aero344MapEntity Aero344MapEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            return new Aero344MapEntity()
            {
                AeroPollutionId = dataDictionary["AERO_ID"],
                AeroPollution344Id = dataDictionary["AERO344_ID"],
                BeginDate = DateTime.Parse(dataDictionary["AMP_BEGIN_DATE"])
            };
        }

        /// <summary>
        /// Follows the same shape as the aero map, using AQUA_ID, AQUA344_ID and AQMP_BEGIN_DATE,
        /// all of them required.
        /// </summary>
        public Aqua344MapEntity Aqua344MapEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            return new Aqua344MapEntity()
            {
                AquaPollutionId = dataDictionary["AQUA_ID"],
                AquaPollution344Id = dataDictionary["AQUA344_ID"],
                BeginDate = DateTime.Parse(dataDictionary["AQMP_BEGIN_DATE"])
            };
        }

        /// <summary>
        /// Same layout as the AeroPollution344 mapping, but with AQUA344_ID and AQP344_ keys.
        /// AQP344_CODE must be integer text.
        /// </summary>
        public AquaPollution344Entity AquaPollution344EntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            AquaPollution344Entity retVal = new AquaPollution344Entity()
            {
                Id = dataDictionary["AQUA344_ID"],
                Name = dataDictionary["AQP344_NAME"],
                Code = Int32.Parse(dataDictionary["AQP344_CODE"])
            };
            // IsAQP2016 is true only for the exact text "1"; any other value gives false.
            if (dataDictionary.Keys.Contains("IS_AQP2016")) retVal.IsAQP2016 = dataDictionary["IS_AQP2016"] == "1";
            if (dataDictionary.Keys.Contains("AQUA2016_ID")) retVal.Aqua2016Id = dataDictionary["AQUA2016_ID"];
            return retVal;
        }

        /// <summary>
        /// Required: AERO_PAY_ID, AERO_ID and AP_DATE. The AERO_ID value is stored in
        /// AeroPollution344Id.
        /// </summary>
        public AeroPayEntity AeroPayEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            AeroPayEntity retVal = new AeroPayEntity()
            {
                Id = dataDictionary["AERO_PAY_ID"],
                AeroPollution344Id = dataDictionary["AERO_ID"],
                Date = DateTime.Parse(dataDictionary["AP_DATE"])
            };
            // The two pay rates are optional and parsed separately, so a row can carry NpdvPay
            // without NvsvPay, or the reverse.
            if (dataDictionary.Keys.Contains("AP_NPDV_PAY")) retVal.NpdvPay = decimal.Parse(dataDictionary["AP_NPDV_PAY"].Replace(@".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator));
            if (dataDictionary.Keys.Contains("AP_NVSV_PAY")) retVal.NvsvPay = decimal.Parse(dataDictionary["AP_NVSV_PAY"].Replace(@".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator));
            if (dataDictionary.Keys.Contains("ORD_NUM")) retVal.OrdNum = dataDictionary["ORD_NUM"];
            // AP_END_DATE is parsed only when present; without it, EndDate keeps its default.
            if (dataDictionary.Keys.Contains("AP_END_DATE")) retVal.EndDate = DateTime.Parse(dataDictionary["AP_END_DATE"]);
            return retVal;
        }

        /// <summary>
        /// Required: AQUA_ID, AQP_NAME, and AQP_CODE_RFI parsed as an int.
        /// </summary>
        public AquaPollutionEntity AquaPollutionEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            AquaPollutionEntity retVal = new AquaPollutionEntity()
            {
                Id = dataDictionary["AQUA_ID"],
                Name = dataDictionary["AQP_NAME"],
                CodeRfi = Int32.Parse(dataDictionary["AQP_CODE_RFI"])
            };
            if (dataDictionary.Keys.Contains("AQP_BDATE_RFI")) retVal.BDateRfi = DateTime.Parse(dataDictionary["AQP_BDATE_RFI"]);
            if (dataDictionary.Keys.Contains("AQP_EDATE_RFI")) retVal.EDateRfi = DateTime.Parse(dataDictionary["AQP_EDATE_RFI"]);
            // PDK, LPV and AMETHOD are stored as raw text without parsing, whereas the air
            // pollutant limits in the aero mapping are parsed as decimals.
            if (dataDictionary.Keys.Contains("AQP_PDK")) retVal.Pdk = dataDictionary["AQP_PDK"];
            if (dataDictionary.Keys.Contains("AQP_LPV")) retVal.Lpv = dataDictionary["AQP_LPV"];
            if (dataDictionary.Keys.Contains("AQP_AMETHOD")) retVal.Amethod = dataDictionary["AQP_AMETHOD"];
            if (dataDictionary.Keys.Contains("AQP_CAS_NUM")) retVal.CasNum = dataDictionary["AQP_CAS_NUM"];
            // AQP_CODE_STAT must be integer text when its key is present.
            if (dataDictionary.Keys.Contains("AQP_CODE_STAT")) retVal.CodeStat = Int32.Parse(dataDictionary["AQP_CODE_STAT"]);
            if (dataDictionary.Keys.Contains("AQP_GROUP")) retVal.Group = dataDictionary["AQP_GROUP"];
            if (dataDictionary.Keys.Contains("AQP_FIRM_NAME")) retVal.FirmName = dataDictionary["AQP_FIRM_NAME"];
            // AQP_DCLASS must fit in a byte.
            if (dataDictionary.Keys.Contains("AQP_DCLASS")) retVal.DClass = byte.Parse(dataDictionary["AQP_DCLASS"]);
            return retVal;
        }

        /// <summary>
        /// Same layout as the AeroPay mapping, with AQUA_PAY_ID, AQUA_ID and AQP_ keys. AQP_DATE is
        /// required.
        /// </summary>
        public AquaPayEntity AquaPayEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            AquaPayEntity retVal = new AquaPayEntity()
            {
                Id = dataDictionary["AQUA_PAY_ID"],
                AquaPollution344Id = dataDictionary["AQUA_ID"],
                Date = DateTime.Parse(dataDictionary["AQP_DATE"])
            };
            // Both rates use the dot-to-culture-separator replacement and are parsed only when
            // their keys exist.
            if (dataDictionary.Keys.Contains("AQP_NPDV_PAY")) retVal.NpdvPay = decimal.Parse(dataDictionary["AQP_NPDV_PAY"].Replace(@".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator));
            if (dataDictionary.Keys.Contains("AQP_NVSV_PAY")) retVal.NvsvPay = decimal.Parse(dataDictionary["AQP_NVSV_PAY"].Replace(@".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator));
            if (dataDictionary.Keys.Contains("ORD_NUM")) retVal.OrdNum = dataDictionary["ORD_NUM"];
            if (dataDictionary.Keys.Contains("AQP_END_DATE")) retVal.EndDate = DateTime.Parse(dataDictionary["AQP_END_DATE"]);
            return retVal;
        }

        /// <summary>
        /// Required: WASTE_ID, WST_NAME, WST_CODE, WST_SOURCE as a byte, and WST_START_DATE as a
        /// date. Only the stop date and TKO are optional.
        /// </summary>
        public WasteEntity WasteEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            WasteEntity retVal = new WasteEntity()
            {
                Id = dataDictionary["WASTE_ID"],
                Name = dataDictionary["WST_NAME"],
                Code = dataDictionary["WST_CODE"],
                Source = byte.Parse(dataDictionary["WST_SOURCE"]),
                StartDate = DateTime.Parse(dataDictionary["WST_START_DATE"])
            };
            if (dataDictionary.Keys.Contains("WST_STOP_DATE")) retVal.StopDate = DateTime.Parse(dataDictionary["WST_STOP_DATE"]);
            // WST_TKO is optional here, but WastePayEntityFromInitDictionary requires it.
            if (dataDictionary.Keys.Contains("WST_TKO")) retVal.Tko = byte.Parse(dataDictionary["WST_TKO"]);
            return retVal;
        }

        /// <summary>
        /// Reads the keys "WasteId2002" and "WasteId2014", written in mixed case unlike the
        /// upper-case column names elsewhere. Whether a key with different casing matches depends
        /// on the dictionary's comparer.
        /// </summary>
        public WasteConvEntity WasteConvEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            return new WasteConvEntity()
            {
                WasteId2002 = dataDictionary["WasteId2002"],
                WasteId2014 = dataDictionary["WasteId2014"]
            };
        }

        /// <summary>
        /// Required: RWP_ID, UM_ID, WST_CLASS, WP_DATE and WST_TKO. The class and TKO values must
        /// fit in a byte, and WP_DATE must parse as a date.
        /// </summary>
        public WastePayEntity WastePayEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            WastePayEntity retVal = new WastePayEntity()
            {
                Id = dataDictionary["RWP_ID"],
                UnitMeasureId = dataDictionary["UM_ID"],
                Class = byte.Parse(dataDictionary["WST_CLASS"]),
                Date = DateTime.Parse(dataDictionary["WP_DATE"]),
                Tko = byte.Parse(dataDictionary["WST_TKO"])
            };
            // IND_TYPE must fit in a byte when present.
            if (dataDictionary.Keys.Contains("IND_TYPE")) retVal.IndType = byte.Parse(dataDictionary["IND_TYPE"]);
            // WST_NORM_PAY is normalised to the current culture's decimal separator before
            // parsing.
            if (dataDictionary.Keys.Contains("WST_NORM_PAY")) retVal.NormPay = decimal.Parse(dataDictionary["WST_NORM_PAY"].Replace(@".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator));
            if (dataDictionary.Keys.Contains("ORD_NUM")) retVal.OrdNum = dataDictionary["ORD_NUM"];
            return retVal;
        }

        /// <summary>
        /// WSH_CODE must be integer text. PARENT_WSH_ID is optional and is accepted even when its
        /// value is empty.
        /// </summary>
        public WatershedEntity WatershedEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            WatershedEntity retVal = new WatershedEntity()
            {
                Id = dataDictionary["WSH_ID"],
                Name = dataDictionary["WSH_NAME"],
                Code = Int32.Parse(dataDictionary["WSH_CODE"])
            };
            if (dataDictionary.Keys.Contains("PARENT_WSH_ID")) retVal.ParentId = dataDictionary["PARENT_WSH_ID"];
            return retVal;
        }

        /// <summary>
        /// Required: WSHED_COEFF_ID, WSH_ID, WCF_DATE, and PAY_AQUA parsed as a decimal after the
        /// separator replacement.
        /// </summary>
        public WatershedCoeffEntity WatershedCoeffEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            WatershedCoeffEntity retVal = new WatershedCoeffEntity()
            {
                Id = dataDictionary["WSHED_COEFF_ID"],
                WatershedId = dataDictionary["WSH_ID"],
                Date = DateTime.Parse(dataDictionary["WCF_DATE"]),
                PayAqua = decimal.Parse(dataDictionary["PAY_AQUA"].Replace(@".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator))
            };
            if (dataDictionary.Keys.Contains("ORD_NUM")) retVal.OrdNum = dataDictionary["ORD_NUM"];
            // OKATO_ID is optional and copied as text.
            if (dataDictionary.Keys.Contains("OKATO_ID")) retVal.OkatoId = dataDictionary["OKATO_ID"];
            return retVal;
        }

        /// <summary>
        /// Copies three required text columns with no parsing.
        /// </summary>
        public PayCoeffEntity PayCoeffEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            return new PayCoeffEntity()
            {
                Id = dataDictionary["CF_ID"],
                Name = dataDictionary["CF_NAME"],
                Code = dataDictionary["CF_CODE"]
            };
        }

        /// <summary>
        /// Required: PAY_COEFF_VAL_ID, CF_ID, CF_DATE and CF_VALUE. CF_ID fills PayCoeffId, and
        /// CF_VALUE goes through the separator replacement.
        /// </summary>
        public PayCoeffValueEntity PayCoeffValueEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            PayCoeffValueEntity retVal = new PayCoeffValueEntity()
            {
                Id = dataDictionary["PAY_COEFF_VAL_ID"],
                PayCoeffId = dataDictionary["CF_ID"],
                Date = DateTime.Parse(dataDictionary["CF_DATE"]),
                Value = decimal.Parse(dataDictionary["CF_VALUE"].Replace(@".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator))
            };
            // ORD_NUM is optional text.
            if (dataDictionary.Keys.Contains("ORD_NUM")) retVal.OrdNum = dataDictionary["ORD_NUM"];
            return retVal;
        }

        /// <summary>
        /// IC_TYPE supplies the Id, and all three columns are copied as text.
        /// </summary>
        public IcTypeEntity IcTypeEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            return new IcTypeEntity()
            {
                Id = dataDictionary["IC_TYPE"],
                Name = dataDictionary["IC_TYPE_NAME"],
                Category = dataDictionary["IC_CATEGORY"]
            };
        }

        /// <summary>
        /// Copies three required text columns with no parsing.
        /// </summary>
        public OROTypeEntity OROTypeEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            return new OROTypeEntity()
            {
                Id = dataDictionary["ORO_TYPE_ID"],
                Name = dataDictionary["ORO_TYPE_NAME"],
                Code = dataDictionary["ORO_TYPE_CODE"]
            };
        }

        /// <summary>
        /// Copies three required text columns with no parsing.
        /// </summary>
        public SubjectCodeEntity SubjectCodeEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            return new SubjectCodeEntity()
            {
                Id = dataDictionary["SUBJ_CODE_ID"],
                Name = dataDictionary["SUBJ_NAME"],
                Code = dataDictionary["SUBJ_CODE"]
            };
        }

        /// <summary>
        /// OKOPF_ID, OKOPF_CODE and OKOPF_NAME are required text.
        /// </summary>
        public OkopfEntity OkopfEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            OkopfEntity retVal = new OkopfEntity()
            {
                Id = dataDictionary["OKOPF_ID"],
                Code = dataDictionary["OKOPF_CODE"],
                Name = dataDictionary["OKOPF_NAME"]
            };
            // The start and stop dates are optional and independent of each other.
            if (dataDictionary.Keys.Contains("OKOPF_START_DATE")) retVal.StartDate = DateTime.Parse(dataDictionary["OKOPF_START_DATE"]);
            if (dataDictionary.Keys.Contains("OKOPF_STOP_DATE")) retVal.StopDate = DateTime.Parse(dataDictionary["OKOPF_STOP_DATE"]);
            return retVal;
        }

        /// <summary>
        /// Reads the generic keys TYPE and DESCR along with GC_ID, and all three are required.
        /// </summary>
        public GasCleanEntity GasCleanEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            return new GasCleanEntity()
            {
                Id = dataDictionary["GC_ID"],
                Type = dataDictionary["TYPE"],
                Descr = dataDictionary["DESCR"]
            };
        }

        /// <summary>
        /// GROUP_ID is parsed as Int16, so its text must lie between -32768 and 32767.
        /// </summary>
        public OkpdEntity OkpdEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            OkpdEntity retVal = new OkpdEntity()
            {
                Id = dataDictionary["OKPD_ID"],
                Code = dataDictionary["OKPD_CODE"],
                Name = dataDictionary["OKPD_NAME"],
                GroupId = Int16.Parse(dataDictionary["GROUP_ID"])
            };
            // OKPD_ORDER must be integer text when present.
            if (dataDictionary.Keys.Contains("OKPD_ORDER")) retVal.Order = Int32.Parse(dataDictionary["OKPD_ORDER"]);
            // PARENT_OKPD_ID is taken whenever its key exists, even if the value is empty.
            if (dataDictionary.Keys.Contains("PARENT_OKPD_ID")) retVal.ParentId = dataDictionary["PARENT_OKPD_ID"];
            return retVal;
        }

        /// <summary>
        /// Reads the generic keys CODE and NAME, which TnvdEntityFromInitDictionary also reads;
        /// here both are required.
        /// </summary>
        public TnvdBaseEntity TnvdBaseEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            TnvdBaseEntity retVal = new TnvdBaseEntity()
            {
                Id = dataDictionary["TNVDB_ID"],
                Code = dataDictionary["CODE"],
                Name = dataDictionary["NAME"]
            };
            // DATED is optional and is parsed with the current culture.
            if (dataDictionary.Keys.Contains("DATED")) retVal.Dated = DateTime.Parse(dataDictionary["DATED"]);
            if (dataDictionary.Keys.Contains("PARENT_ID")) retVal.ParentId = dataDictionary["PARENT_ID"];
            return retVal;
        }

        /// <summary>
        /// Unlike the base mapping, CODE is optional here. Only TNVD_ID, NAME and GROUP_ID (Int16)
        /// are required.
        /// </summary>
        public TnvdEntity TnvdEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            TnvdEntity retVal = new TnvdEntity()
            {
                Id = dataDictionary["TNVD_ID"],
                Name = dataDictionary["NAME"],
                GroupId = Int16.Parse(dataDictionary["GROUP_ID"])
            };
            if (dataDictionary.Keys.Contains("CODE")) retVal.Code = dataDictionary["CODE"];
            // TAX_RATE must be integer text when present; a value such as "18.5" throws.
            if (dataDictionary.Keys.Contains("TAX_RATE")) retVal.TaxRate = Int32.Parse(dataDictionary["TAX_RATE"]);
            if (dataDictionary.Keys.Contains("DATED")) retVal.Dated = DateTime.Parse(dataDictionary["DATED"]);
            if (dataDictionary.Keys.Contains("PARENT_ID")) retVal.ParentId = dataDictionary["PARENT_ID"];
            // TNVDB_ID, when present, fills TnvdBaseId, which matches the Id that
            // TnvdBaseEntityFromInitDictionary reads from the same key.
            if (dataDictionary.Keys.Contains("TNVDB_ID")) retVal.TnvdBaseId = dataDictionary["TNVDB_ID"];
            return retVal;
        }

        /// <summary>
        /// Required: UTL_ID, GROUP_ID and YEAR as Int16, RATIO as a decimal after the separator
        /// replacement, and UM_ID.
        /// </summary>
        public UtilEntity UtilEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            UtilEntity retVal = new UtilEntity()
            {
                Id = dataDictionary["UTL_ID"],
                GroupId = Int16.Parse(dataDictionary["GROUP_ID"]),
                Year = Int16.Parse(dataDictionary["YEAR"]),
                Ratio = decimal.Parse(dataDictionary["RATIO"].Replace(@".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)),
                UnitMeasureId = dataDictionary["UM_ID"]
            };
            // OKPD_ID and TNVD_ID are checked independently, so a row may carry either one, both
            // or neither.
            if (dataDictionary.Keys.Contains("OKPD_ID")) retVal.OkpdId = dataDictionary["OKPD_ID"];
            if (dataDictionary.Keys.Contains("TNVD_ID")) retVal.TnvdId = dataDictionary["TNVD_ID"];
            return retVal;
        }

        /// <summary>
        /// All four columns are required. REC_YEAR is parsed as Int16, and CHARGE_RATE is
        /// normalised to the culture's separator before decimal.Parse.
        /// </summary>
        public RateEnvChargeEntity RateEnvChargeEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            return new RateEnvChargeEntity()
            {
                Id = dataDictionary["REC_ID"],
                GroupId = Int16.Parse(dataDictionary["GROUP_ID"]),
                Year = Int16.Parse(dataDictionary["REC_YEAR"]),
                Rate = decimal.Parse(dataDictionary["CHARGE_RATE"].Replace(@".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator))
            };
        }

        /// <summary>
        /// Id here is an Int16 parsed from GROUP_ID, not text as in most other entities.
        /// </summary>
        public GrpGoodsPackEntity GrpGoodsPackEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            // IsPack depends only on whether the GRP_PACK key exists and ignores its value, so a
            // GRP_PACK of "0" still yields true.
            GrpGoodsPackEntity retVal = new GrpGoodsPackEntity()
            {
                Id = Int16.Parse(dataDictionary["GROUP_ID"]),
                Num = Int16.Parse(dataDictionary["GRP_NUM"]),
                Name = dataDictionary["GRP_NAME"],
                Begin = DateTime.Parse(dataDictionary["GRP_BEGIN"]),
                IsPack = dataDictionary.Keys.Contains("GRP_PACK")
            };
            // GRP_END is optional; GRP_BEGIN is required.
            if (dataDictionary.Keys.Contains("GRP_END")) retVal.End = DateTime.Parse(dataDictionary["GRP_END"]);
            return retVal;
        }

        /// <summary>
        /// Only GOTM_ID and GROUP_ID (Int16) are required; every link after them is optional.
        /// </summary>
        public GrpOkpdTnvdMapEntity GrpOkpdTnvdMapEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            GrpOkpdTnvdMapEntity retVal = new GrpOkpdTnvdMapEntity()
            {
                Id = dataDictionary["GOTM_ID"],
                GroupId = Int16.Parse(dataDictionary["GROUP_ID"])
            };
            // The OKPD, TNVD and pack material links are each set only when their own key exists.
            if (dataDictionary.Keys.Contains("OKPD_ID")) retVal.OkpdId = dataDictionary["OKPD_ID"];
            if (dataDictionary.Keys.Contains("TNVD_ID")) retVal.TnvdId = dataDictionary["TNVD_ID"];
            if (dataDictionary.Keys.Contains("PM_ID")) retVal.PackMaterialId = dataDictionary["PM_ID"];
            // CAT_GOODS_PACK must fit in a byte.
            if (dataDictionary.Keys.Contains("CAT_GOODS_PACK")) retVal.Category = byte.Parse(dataDictionary["CAT_GOODS_PACK"]);
            return retVal;
        }

        /// <summary>
        /// All four columns are required. PM_LCODE stays as text, while PM_CCODE is parsed as
        /// Int16.
        /// </summary>
        public PackMaterialEntity PackMaterialEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            return new PackMaterialEntity()
            {
                Id = dataDictionary["PM_ID"],
                Name = dataDictionary["PM_NAME"],
                LCode = dataDictionary["PM_LCODE"],
                CCode = Int16.Parse(dataDictionary["PM_CCODE"])
            };
        }

        /// <summary>
        /// OBJ_CATEGORY must fit in a byte, and CRITERIA_DESCR fills Descr.
        /// </summary>
        public ObjCatClassifCriteriaEntity ObjCatClassifCriteriaEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            ObjCatClassifCriteriaEntity retVal = new ObjCatClassifCriteriaEntity()
            {
                Id = dataDictionary["OCC_ID"],
                Descr = dataDictionary["CRITERIA_DESCR"],
                Category = byte.Parse(dataDictionary["OBJ_CATEGORY"])
            };
            // PARENT_OCC_ID is taken whenever its key exists, even if the value is empty.
            if (dataDictionary.Keys.Contains("PARENT_OCC_ID")) retVal.ParentId = dataDictionary["PARENT_OCC_ID"];
            return retVal;
        }

        /// <summary>
        /// Two required text columns, copied without parsing.
        /// </summary>
        public WaterPurposeEntity WaterPurposeEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            return new WaterPurposeEntity()
            {
                Id = dataDictionary["WP_ID"],
                Descr = dataDictionary["WP_DESCR"]
            };
        }

        /// <summary>
        /// Two required text columns, copied without parsing.
        /// </summary>
        public WaterSpeciesEntity WaterSpeciesEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            return new WaterSpeciesEntity()
            {
                Id = dataDictionary["WS_ID"],
                Descr = dataDictionary["WS_DESCR"]
            };
        }

        /// <summary>
        /// Three required text columns; SEA_CODE stays as text.
        /// </summary>
        public SeaEntity SeaEntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            return new SeaEntity()
            {
                Id = dataDictionary["SEA_ID"],
                Name = dataDictionary["SEA_NAME"],
                Code = dataDictionary["SEA_CODE"]
            };
        }

        /// <summary>
        /// Required: CFW_ID, WSDISP_TYPE and WSTYPE as bytes, CFWS_DATE as a date, and CF_WS2016 as
        /// a decimal after the separator replacement.
        /// </summary>
        public CfWs2016Entity CfWs2016EntityFromInitDictionary(IDictionary<string, string> dataDictionary)
        {
            CfWs2016Entity retVal = new CfWs2016Entity()
            {
                Id = dataDictionary["CFW_ID"],
                WsDispType = byte.Parse(dataDictionary["WSDISP_TYPE"]),
                WsType = byte.Parse(dataDictionary["WSTYPE"]),
                Date = DateTime.Parse(dataDictionary["CFWS_DATE"]),
                Value = decimal.Parse(dataDictionary["CF_WS2016"].Replace(@".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator))
            };
            // WSIND_TYPE must fit in a byte when present.
            if (dataDictionary.Keys.Contains("WSIND_TYPE")) retVal.WsIndType = byte.Parse(dataDictionary["WSIND_TYPE"]);
            if (dataDictionary.Keys.Contains("ORD_NUM")) retVal.OrdNum = dataDictionary["ORD_NUM"];
            return retVal;
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Ignores its argument because there is nothing to release. It only sets the flag the
        /// first time it is called.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                this.disposed = true;
            }
        }

        /// <summary>
        /// Runs only when Dispose() was not called, because Dispose() suppresses finalization; it
        /// passes false.
        /// </summary>
        ~InitDictionarySerialization()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Tells the runtime to skip the finalizer once Dispose has run, so the dispose step is
            // not repeated at collection time.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
