/*
 * Resolves rate coefficients for MainCalc by looking up in-memory reference collections by code
 * and effective date. Single-value getters take the newest entry dated on or before the given
 * date, and fall back to the neutral 1 when their guard condition fails or nothing matches. List
 * getters return distinct candidate values, newest first, sometimes with a leading 1. The fact
 * lookups return the pollutant rate entity whose validity window covers the date. All methods read
 * shared class state: the coefficient collections and the RPT_YEAR, PakMode, ExceptionDebugInfo
 * and CalcUse* flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelteVo
{
    partial class MainCalc : IMainCalc
    {

        /// <summary>Получение Сезонного коэффициента 
        /// </summary>
        private double GetCfSp(DateTime beginDate, double? Limg)
        {
            try
            {
                // Filtering by CP_DATE <= beginDate and sorting descending puts the value in force
                // on beginDate first. For example, with rows dated 2010 and 2015 and a beginDate
                // in 2012, only the 2010 row qualifies.
                var result = PayCoefficients.Where(t => t.CP_CODE == "CF5_AIR" && t.CP_DATE <= beginDate).OrderByDescending(t => t.CP_DATE).ToList();
                // The CF5_AIR value is used only when a positive Limg is given and at least one
                // dated row exists; otherwise the coefficient is neutral 1.
                return Limg != null && Limg > 0 && result.Count > 0 ? result.FirstOrDefault().CP_VALUE : 1;
            }
            catch (Exception ex)
            {
                // The exception is rethrown as a plain Exception with the same message and the
                // original's InnerException. When ExceptionDebugInfo is set, the stack trace is
                // appended to the message. Every try/catch in this file follows this pattern.
                string mex = ex.Message;
                if (ExceptionDebugInfo)
                {
                    mex += Environment.NewLine + ex.StackTrace;
                }
                throw new Exception(mex, ex.InnerException);
            }
        }

        private double GetCfSpWater(DateTime beginDate, double? Limg)
        {
            try
            {
                // Same newest-on-or-before lookup as GetCfSp, but for the CF5_AQ code.
                var result = PayCoefficients.Where(t => t.CP_CODE == "CF5_AQ" && t.CP_DATE <= beginDate).OrderByDescending(t => t.CP_DATE).ToList();
                // A null or non-positive Limg, or no CF5_AQ row dated by beginDate, gives 1.
                return Limg != null && Limg > 0 && result.Count > 0 ? result.FirstOrDefault().CP_VALUE : 1;
            }
            catch (Exception ex)
            {
                string mex = ex.Message;
                if (ExceptionDebugInfo)
                {
                    mex += Environment.NewLine + ex.StackTrace;
                }
                throw new Exception(mex, ex.InnerException);
            }
        }

        /// <summary> Получение коэффициента W_F5  - сезонный коэффициент по размещению отходов производства и потребления (в сезон, не в сезон)
        /// </summary>
        private double GetCfSpWaste(DateTime beginDate, double RazmSvLimit)
        {
            try
            {
                // Same date-ordered lookup, here for the CF5_WS code.
                var result = PayCoefficients.Where(t => t.CP_CODE == "CF5_WS" && t.CP_DATE <= beginDate).OrderByDescending(t => t.CP_DATE).ToList();
                // RazmSvLimit is a non-nullable double, so only a value of zero or below
                // suppresses the coefficient and returns 1.
                return RazmSvLimit > 0 && result.Count > 0 ? result.FirstOrDefault().CP_VALUE : 1;
            }
            catch (Exception ex)
            {
                string mex = ex.Message;
                if (ExceptionDebugInfo)
                {
                    mex += Environment.NewLine + ex.StackTrace;
                }
                throw new Exception(mex, ex.InnerException);
            }
        }

        /// <summary> Добавлено в версию 2016
        /// </summary> 
        public double GetCfCalc2016(DateTime beginDate, string CF_CODE)
        {
            try
            {
                // CF_CODE is supplied by the caller, so any pay coefficient code can be resolved
                // here.
                var result = PayCoefficients.Where(t => t.CP_CODE == CF_CODE && t.CP_DATE <= beginDate).OrderByDescending(t => t.CP_DATE).ToList();
                // For reporting years before 2016, 1 is returned even when rows exist. From 2016
                // on, the newest value dated by beginDate is returned, or 1 when there is none.
                return (RPT_YEAR >= 2016 && result.Count > 0) ? result.FirstOrDefault().CP_VALUE : 1;
            }
            catch (Exception ex)
            {
                string mex = ex.Message;
                if (ExceptionDebugInfo)
                {
                    mex += Environment.NewLine + ex.StackTrace;
                }
                throw new Exception(mex, ex.InnerException);
            }
        }

        /// <summary> Получение коэффициента CF_FB1, CF_FB2 по размещению отходов производства и потребления
        /// </summary>
        public double GetWasteFactCfFb(DateTime beginDate, string wastePayId, byte wsType, byte indType, byte wpTKO)
        {
            // An empty or null id falls back to GetWastePayForFact, which selects by date and
            // type. This lookup sits outside the try, so its exceptions are not rewrapped.
            WastePayEntity wastePay = string.IsNullOrEmpty(wastePayId) ? GetWastePayForFact(beginDate, wsType, indType, wpTKO) : WastePayCoefficients.Where(t => t.WASTEPOLLUTION_ID == wastePayId).FirstOrDefault();
            DateTime newCoeffDate = new DateTime(2003, 6, 12); //стара дата
            // Only class 5 entries can change the reference date. Every other class keeps
            // 2003-06-12 and therefore resolves to CF_FB1.
            if (wastePay != null && wastePay.WP_CLASS == 5) /*код нетоксичные отходы*/
            {
                DateTime oldCoeffDate = new DateTime(2003, 6, 12); // old
                DateTime newCoeffDate2005 = new DateTime(2005, 7, 1); // new
                switch (wastePay.WP_INDTYPE)
                {
                    case 1://Добыча полезных ископаемых, исключая топливно-энергетические полезные ископаемые
                        // When the CalcUseHighCfFb* flag for the industry type is set, the older
                        // date is kept. When it is clear, the 2005 date is chosen, which leads to
                        // CF_FB2. An WP_INDTYPE outside 1–3 leaves the date unchanged.
                        newCoeffDate = CalcUseHighCfFbMining ? oldCoeffDate : newCoeffDate2005; break;
                    case 2://обрабатывающие производства
                        newCoeffDate = CalcUseHighCfFbProcessing ? oldCoeffDate : newCoeffDate2005; break;
                    case 3://остальные виды деятельности
                        newCoeffDate = CalcUseHighCfFbOther ? oldCoeffDate : newCoeffDate2005; break;
                }
            }
            // Worked cases: a class 3 entry gives CF_FB1. A class 5 entry with WP_INDTYPE 2 and
            // CalcUseHighCfFbProcessing false gives CF_FB2. A null wastePay also gives CF_FB2, but
            // the return below still yields 1.
            string Code = wastePay != null && newCoeffDate == new DateTime(2003, 6, 12) ? "CF_FB1" : "CF_FB2";
            try
            {
                var result = PayCoefficients.Where(t => t.CP_CODE == Code && t.CP_DATE <= beginDate).OrderByDescending(t => t.CP_DATE).ToList();
                // The result is 1 when no waste entry was found or when the chosen code has no row
                // dated by beginDate.
                return wastePay != null && result.Count > 0 ? result.FirstOrDefault().CP_VALUE : 1;
            }
            catch (Exception ex)
            {
                string mex = ex.Message;
                if (ExceptionDebugInfo)
                {
                    mex += Environment.NewLine + ex.StackTrace;
                }
                throw new Exception(mex, ex.InnerException);
            }
        }


        /// <summary> Коэффициент учитывающие территориальные особенности сбора платы за загрязнения от передвижных объектов. (25.12.2008). по параметрам
        /// </summary>
        private List<double> GetCfPaUaList(string cpTotalOkatoId, DateTime CalcPeriodBegin, string Code)
        {
            try
            {
                // The list is seeded with the neutral 1, so the result is never empty and 1 always
                // comes first.
                List<double> cfPaUaList = new List<double>() { 1 };

                // The rows come newest first, so the distinct values below keep that order after
                // the leading 1.
                var PayCoeff = PayCoefficients.Where(t => t.CP_CODE == Code && t.CP_DATE <= CalcPeriodBegin).OrderByDescending(t => t.CP_DATE).ToList();

                foreach (PayCoeffEntity tmp in PayCoeff)
                {
                    // Exact double equality removes repeats. For example, rows with values 1.0,
                    // 1.2 and 1.2 add only 1.2, because 1 is already present.
                    if (!cfPaUaList.Exists(t => t == tmp.CP_VALUE))
                    {
                        cfPaUaList.Add(tmp.CP_VALUE);
                    }
                }
                return cfPaUaList;
            }
            catch (Exception ex)
            {
                string mex = ex.Message;
                if (ExceptionDebugInfo)
                {
                    mex += Environment.NewLine + ex.StackTrace;
                }
                throw new Exception(mex, ex.InnerException);
            }
        }

        private List<double> GetCfEsEmList(string OkatoId, DateTime CalcPeriodBegin)
        {
            try
            {
                // The Okato's EconomicRegionId is resolved inside the predicate for every
                // coefficient row. If OkatoId matches no Okatos entry, FirstOrDefault gives null
                // and the dereference throws; the catch then rewraps it.
                var coeffs = EconomicRegionCoefficients.Where(t1 => t1.ER_ID == Okatos.Where(t3 => t3.Id == OkatoId).FirstOrDefault().EconomicRegionId
                    && t1.ER_DATE <= CalcPeriodBegin).OrderByDescending(t => t.ER_DATE).ToList();
                // Unlike the pay coefficient lists, there is no leading 1 here. The list is empty
                // when the region has no row dated by CalcPeriodBegin.
                List<double> cfEsEmList = new List<double>();
                foreach (EconomicRegionCoeffEntity tmp in coeffs)
                {
                    if (!cfEsEmList.Exists(t => t == tmp.ER_PAYAERO))
                    {
                        cfEsEmList.Add(tmp.ER_PAYAERO);
                    }
                }
                return cfEsEmList;
            }
            catch (Exception ex)
            {
                string mex = ex.Message;
                if (ExceptionDebugInfo)
                {
                    mex += Environment.NewLine + ex.StackTrace;
                }
                throw new Exception(mex, ex.InnerException);
            }
        }

        private List<double> GetCfFbList(string FuelId, DateTime CalcPeriodBegin)
        {
            try
            {
                string Code;
                DateTime newCoeffDate = new DateTime(2003, 6, 12);

                var fuelCf = FuelCoefficients.Where(t => t.FUEL_ID == FuelId && t.CF_DATE <= CalcPeriodBegin).OrderByDescending(t => t.CF_DATE).FirstOrDefault();
                // FirstOrDefault gives null when the fuel has no coefficient dated on or before
                // the period start; only the neutral coefficient is offered then.
                if (fuelCf == null) return new List<double>() { 1 };
                // Only the fuel coefficient date itself picks the code. An entry dated exactly
                // 2003-06-12 uses CF_FB1, and any other date uses CF_FB2.
                if (fuelCf.CF_DATE == newCoeffDate)
                {
                    Code = "CF_FB1";
                }
                else
                {
                    Code = "CF_FB2";
                }
                var coeffs = PayCoefficients.Where(t => t.CP_CODE == Code && t.CP_DATE <= CalcPeriodBegin).OrderByDescending(t => t.CP_DATE).ToList();
                // The list starts with the neutral 1, followed by the distinct values of the
                // chosen code, newest first.
                List<double> cfFbList = new List<double>() { 1 };
                foreach (PayCoeffEntity tmp in coeffs)
                {
                    if (!cfFbList.Exists(t => t == tmp.CP_VALUE))
                    {
                        cfFbList.Add(tmp.CP_VALUE);
                    }
                }
                return cfFbList;
            }
            catch (Exception ex)
            {
                string mex = ex.Message;
                if (ExceptionDebugInfo)
                {
                    mex += Environment.NewLine + ex.StackTrace;
                }
                throw new Exception(mex, ex.InnerException);
            }
        }

        private List<double> GetNPlataFuList(string FuelId, DateTime CalcPeriodBegin)
        {
            try
            {
                // Every fuel coefficient dated by CalcPeriodBegin is taken, not just the newest
                // one.
                var fuelCfs = FuelCoefficients.Where(t => t.FUEL_ID == FuelId && t.CF_DATE <= CalcPeriodBegin).OrderByDescending(t => t.CF_DATE).ToList();
                // No neutral 1 is added, so a fuel with no dated rows yields an empty list.
                List<double> nPlataFuList = new List<double>();
                foreach (FuelCoeffEntity tmp in fuelCfs)
                {
                    if (!nPlataFuList.Exists(t => t == tmp.CF_VALUE))
                    {
                        nPlataFuList.Add(tmp.CF_VALUE);
                    }
                }
                return nPlataFuList;
            }
            catch (Exception ex)
            {
                string mex = ex.Message;
                if (ExceptionDebugInfo)
                {
                    mex += Environment.NewLine + ex.StackTrace;
                }
                throw new Exception(mex, ex.InnerException);
            }
        }

        private List<double> GetCfSpList(DateTime beginDate, double? Limg)
        {
            try
            {
                var cfSpList = PayCoefficients.Where(t => t.CP_CODE == "CF5_AIR" && t.CP_DATE <= beginDate).OrderByDescending(t => t.CP_DATE).ToList();
                List<double> result = new List<double>();
                // 1 is prepended only when Limg is absent or non-positive. With a positive Limg,
                // the list holds only actual CF5_AIR values and may be empty.
                if (Limg == null || Limg <= 0)
                {
                    result.Add(1);
                }
                // Example: Limg is 0 and the rows hold 1.5 then 1.0. The result is [1, 1.5],
                // because 1.0 equals the seeded 1.
                foreach (PayCoeffEntity tmp in cfSpList)
                {
                    if (!result.Exists(t => t == tmp.CP_VALUE))
                    {
                        result.Add(tmp.CP_VALUE);
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                string mex = ex.Message;
                if (ExceptionDebugInfo)
                {
                    mex += Environment.NewLine + ex.StackTrace;
                }
                throw new Exception(mex, ex.InnerException);
            }
        }

        private AeroPayEntity GetAeroPayForFact(string AP_ID, string A344_ID, DateTime beginDate)
        {
            // Without the 344 identifier there is nothing to look up, so null is returned before
            // PakMode is checked.
            if (A344_ID == null) { return null; }
            else
            {
                // In PakMode the identifier is first mapped to AERO344_ID through
                // AeroPollutionMaps. The map row must have IS_AP2016 equal to whether RPT_YEAR is
                // 2016 or later.
                if (PakMode)
                {
                    //Если PAK_MODE - отдельная процедура
                    string AERO344_ID = AeroPollutionMaps.Where(t => t.AERO_ID == A344_ID && t.IS_AP2016 == RPT_YEAR >= 2016).FirstOrDefault()?.AERO344_ID;
                    if (AERO344_ID != null)
                    {
                        // A rate entry qualifies if it began on or before beginDate and either has
                        // no end date or ends on or after it. Among these, the latest-starting
                        // entry wins, or null is returned.
                        return AeroPayCoefficients.Where(t => t.AEROPOLLUTION_ID == AERO344_ID
                            && t.AP_BEGIN_DATE <= beginDate
                            ? (beginDate <= t.AP_END_DATE || t.AP_END_DATE == null ? true : false) : false
                            )
                        .OrderByDescending(t => t.AP_BEGIN_DATE).FirstOrDefault();
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    // Outside PakMode, A344_ID is matched directly against AEROPOLLUTION_ID, with
                    // the same validity window rule.
                    return AeroPayCoefficients.Where(t => t.AEROPOLLUTION_ID == A344_ID
                        && t.AP_BEGIN_DATE <= beginDate
                        ? (beginDate <= t.AP_END_DATE || t.AP_END_DATE == null ? true : false) : false
                        )
                        .OrderByDescending(t => t.AP_BEGIN_DATE).FirstOrDefault();
                }
            }

        }

        private AquaPayEntity GetAquaPayForFact(string AQ_ID, string A344_ID, DateTime beginDate)
        {
            // A null identifier short-circuits to null, as in GetAeroPayForFact.
            if (A344_ID == null)
            {
                return null;
            }

            // In PakMode the identifier is mapped through AquaPollutionMaps, using IS_AQP2016
            // against the same RPT_YEAR >= 2016 test. An unmapped identifier returns null.
            if (PakMode)
            {
                //Если PAK_MODE - отдельная процедура
                string AQUA344_ID = AquaPollutionMaps.Where(t => t.AQUA_ID == A344_ID && t.IS_AQP2016 == RPT_YEAR >= 2016).FirstOrDefault()?.AQUA344_ID;
                if (AQUA344_ID != null)
                {
                    // The entry is valid on beginDate when AQ_BEGIN_DATE <= beginDate and
                    // AQ_END_DATE is null or not earlier than beginDate. The newest begin date is
                    // chosen.
                    return AquaPayCoefficients.Where(t => t.AQUAPOLLUTION_ID == AQUA344_ID
                        && t.AQ_BEGIN_DATE <= beginDate
                        ? (beginDate <= t.AQ_END_DATE || t.AQ_END_DATE == null ? true : false) : false
                        )
                        .OrderByDescending(t => t.AQ_BEGIN_DATE).FirstOrDefault(); ;
                }
                else
                {
                    return null;
                }


            }
            else
            {
                // Without PakMode, the identifier is used as the AQUAPOLLUTION_ID itself.
                return AquaPayCoefficients.Where(t => t.AQUAPOLLUTION_ID == A344_ID
                 && t.AQ_BEGIN_DATE <= beginDate
                 ? (beginDate <= t.AQ_END_DATE || t.AQ_END_DATE == null ? true : false) : false
                 )
                 .OrderByDescending(t => t.AQ_BEGIN_DATE).FirstOrDefault();
            }
        }

        public static bool CheckOKATOCity(string Code)
        {
            // Any code that is not exactly 11 characters is rejected. A null Code throws when
            // Length is read.
            if (Code.Length != 11) return false;

            // int.Parse throws on non-digit characters, so the code is expected to be numeric at
            // the positions read.
            var code12 = int.Parse(Code.Substring(0, 2));
            if (code12 == 45 || code12 == 40) return true;

            // The digits read are: the third character alone, the sixth character alone,
            // characters four–five as a pair, and characters seven–eight as a pair.
            var code2 = int.Parse(Code.Substring(2, 1));
            var code5 = int.Parse(Code.Substring(5, 1));
            var code34 = int.Parse(Code.Substring(3, 2));
            var code67 = int.Parse(Code.Substring(6, 2));

            // Example: "11265000000" has a third digit of 2, a sixth digit of 0 and a pair of 65,
            // so it returns true here.
            if (code2 != 0 && code5 == 0)
            {
                if (code2 == 2 && code34 > 64 && code34 < 100)
                {
                    return true;
                }
                if (code2 == 4 && code34 > 0 && code34 < 50)
                {
                    return true;
                }
            }
            // Example: a sixth digit of 3 returns true. With a sixth digit of 5 or 6, the
            // seventh–eighth pair must be between 1 and 49. Any other sixth digit returns false.
            switch (code5)
            {
                case 0:
                    return false;
                case 3:
                    return true;
                case 5:
                case 6:
                    if (code67 > 0 && code67 < 50) { return true; };
                    break;
                default:
                    return false;
            }
            return false;
        }
        public double GetWaterFactCfSs(double MgFon, double CfPi, int CodeRfi)
        {
            double CfSs = 1;
            // The coefficient differs from 1 only for the suspended-substance code, and only when
            // the sum is non-zero, which avoids division by zero.
            if (CodeRfi == AquaCodeSuspended && MgFon + CfPi != 0)
            {
                // Example: MgFon 2 and CfPi 1 give 1/3, which rounds to 0.3333333.
                CfSs = 1 / (MgFon + CfPi);
            }
            return Math.Round(CfSs, 7);
        }
        public string GetOkatoRootId(string okatoId)
        {
            // First throws InvalidOperationException when okatoId is not in Okatos, so the id must
            // exist.
            OkatoEntity OkatoIdIn = Okatos.Where(t => t.Id == okatoId).First();
            string res = OkatoIdIn.Id;

            // The loop follows ParentId upward until no parent entry is found, and keeps the last
            // id reached. It relies on the parent chain ending.
            while (OkatoIdIn != null) // найти в справочнике по коду предок данного кода территории,
                                      // результат JNOM
            {
                OkatoIdIn = Okatos.Where(t => t.Id == OkatoIdIn.ParentId).FirstOrDefault();
                if (OkatoIdIn != null)
                {
                    res = OkatoIdIn.Id;
                }
            }
            return res;
        }
        public double GetCfPi(string cobjectId, DateTime beginDate)
        {
            double CF_PI = 0;
            // An unknown object id returns 0, not the neutral 1.
            CObject cod = CObjects.Where(t => t.OBJ_ID == cobjectId).FirstOrDefault();
            if (cod == null)
            {
                return CF_PI;
            }
            // An MG_FON of -1 fixes the coefficient at 1 and skips the table lookup.
            if (cod.MG_FON == -1)
            {
                CF_PI = 1;
            }
            else
            {
                List<PayCoeffEntity> tmp = new List<PayCoeffEntity>();
                // The CF_PI1 conditions are checked first. An object matching both branches, such
                // as FISH_CAT 1 with POPUL_LOC set, gets CF_PI1.
                if (cod.FISH_CAT == 1 || cod.FISH_CAT == 0 || cod.DRINK_WTS == true)
                {
                    tmp = PayCoefficients.Where(t => t.CP_CODE == "CF_PI1" && t.CP_DATE <= beginDate).OrderByDescending(t => t.CP_DATE).ToList();

                }
                else if (cod.FISH_CAT == 2 || cod.POPUL_LOC == true)
                {
                    tmp = PayCoefficients.Where(t => t.CP_CODE == "CF_PI2" && t.CP_DATE <= beginDate).OrderByDescending(t => t.CP_DATE).ToList();
                }
                // An object matching neither branch, or a code with no dated row, yields 0.
                CF_PI = tmp.Count > 0 ? tmp.FirstOrDefault().CP_VALUE : 0;
            }

            return Math.Round(CF_PI, 2);
        }
        public double GetCfWf(string cobjectId, DateTime beginDate, int FRof)
        {
            double CfWf;
            // A null or empty object id takes the newest general CF_WF value, or 1 when there is
            // none, without checking any object flags.
            if (string.IsNullOrEmpty(cobjectId))
            {
                try
                {
                    var result = PayCoefficients.Where(t => t.CP_CODE == "CF_WF" && t.CP_DATE <= beginDate).OrderByDescending(t => t.CP_DATE).ToList();
                    CfWf = result.Count > 0 ? result.FirstOrDefault().CP_VALUE : 1;
                }
                catch (Exception ex)
                {
                    string mex = ex.Message;
                    if (ExceptionDebugInfo)
                    {
                        mex += Environment.NewLine + ex.StackTrace;
                    }
                    throw new Exception(mex, ex.InnerException);
                }
            }
            else
            {
                // Find returns null for an unknown id, which yields the neutral 1, unlike
                // the null id path which uses the general CF_WF value.
                CObject cod = CObjects.Find(t => t.OBJ_ID == cobjectId);
                // A known object forwards its WSIND_SPEC and WSIND_ZONE flags to the bool
                // overload, which applies the FRof rule.
                CfWf = cod != null ? GetCfWf(cod.WSIND_SPEC, cod.WSIND_ZONE, beginDate, FRof) : 1;
            }
            return CfWf;
        }

        /// <summary> Получение коэффициента WF1  - коэф-т, учитывающий особый режим ведения деятельности.
        /// </summary>
        public double GetCfWf(bool indSpec, bool indZone, DateTime beginDate, int FRof)
        {
            try
            {
                var result = PayCoefficients.Where(t => t.CP_CODE == "CF_WF" && t.CP_DATE <= beginDate).OrderByDescending(t => t.CP_DATE).ToList();
                // indSpec is always required. When FRof is 2, CalcUseLowCoeffOnForeignObjs
                // replaces indZone as the second condition. Example: indSpec true, FRof 2 and the
                // flag false give 1, whatever indZone is.
                return indSpec && ((FRof == 2 ? CalcUseLowCoeffOnForeignObjs : indZone) && result.Count > 0) ? result.FirstOrDefault().CP_VALUE : 1;
            }
            catch (Exception ex)
            {
                string mex = ex.Message;
                if (ExceptionDebugInfo)
                {
                    mex += Environment.NewLine + ex.StackTrace;
                }
                throw new Exception(mex, ex.InnerException);
            }
        }
    }
}
