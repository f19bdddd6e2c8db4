using System;
using System.Globalization;
using BelteVo;
using Xunit;

namespace PelveRel.Tests
{
    /// <summary>
    /// The payment calculation engine, driven as FenbeZa drives Common.CLMain: DictionaryLogic.CLInit
    /// imports the dictionaries, CalculateLogic.CLLoadTotalOkato sets the report and the territory,
    /// the Cp*Logic classes add objects, documents and pollutions, run DoCalculation and read back
    /// the calculated copy. Expected values are worked out by hand from the formulas.
    /// </summary>
    public class BelteVoTests
    {
        static DateTime D(string s) { return s == null ? DateTime.MinValue : DateTime.Parse(s, CultureInfo.InvariantCulture); }

        static CLMain NewEngine(int year, byte period)
        {
            // DictionaryLogic.CLInit
            var cl = new CLMain();
            cl.GetMainCalc();
            cl.ImportERCoeff("ER1", D("2010-01-01"), 1.5, 1.2);
            cl.ImportPayCoeff("CF_ND", D("2016-01-01"), 2);
            cl.ImportPayCoeff("CF_ND", D("2018-01-01"), 9); // not yet in force for 2017
            cl.ImportPayCoeff("CF_VR", D("2016-01-01"), 5);
            cl.ImportPayCoeff("CF_SR", D("2016-01-01"), 25);
            cl.ImportPayCoeff("CF_SL", D("2016-01-01"), 5);
            cl.ImportPayCoeff("CF_L", D("2016-01-01"), 2);
            cl.ImportPayCoeff("CF_FB1", D("2003-06-12"), 3);
            cl.ImportPayCoeff("CF_FB2", D("2005-07-01"), 1.5);
            cl.ImportPayCoeff("CF_UA", D("2010-01-01"), 1.2);
            cl.ImportPayCoeff("CF_PA", D("2010-01-01"), 2);
            cl.ImportPayCoeff("CF_PA", D("2016-01-01"), 4);
            cl.ImportCFWS2016(1, 0, 4, D("2016-01-01"), 0.5);
            cl.ImportFuelCoeff("F1", D("2003-06-12"), 10);
            cl.ImportFuelCoeff("F2", D("2010-01-01"), 30);
            cl.ImportAeroPay("A344", D("2010-01-01"), D("2015-12-31"), 7, 8);
            cl.ImportAeroPay("A344", D("2016-01-01"), DateTime.MaxValue, 100, 500);
            cl.ImportAquaPay("Q344", D("2016-01-01"), DateTime.MaxValue, 1000, 5000);
            cl.ImportWastePay("WP4", 4, D("2017-01-01"), 100, 0, 0);
            cl.ImportWastePay("WP4T", 4, D("2017-01-01"), 50, 0, 1);
            // CalculateLogic.CLLoadTotalOkato -> CLLoadMainCalc, GeneralLogic.CLLoadOkato (leaf first)
            var calc = cl.GetMainCalc();
            calc.ClearTotalOkato();
            calc.RPT_YEAR = year;
            calc.RPT_PERIOD = period;
            cl.ImportOkato("OK1", "OK0", DateTime.MinValue, DateTime.MinValue, "Town", "45000000000", "ER1");
            cl.ImportOkato("OK0", null, DateTime.MinValue, DateTime.MinValue, "Region", "45000000000", null);
            var tot = calc.AddNewTotalOkato();
            tot.TOK_ID = "TOK1";
            tot.OkatoId = "OK1";
            tot.CPM_OKATO_CODE = "45000000000";
            return cl;
        }

        // CpStatObjEmissLogic.CLLoadDocs: one document with one permit for POL1
        static IDocPerm AddDoc(IMainCalc calc, string begin, string end, string stop = null, string extB = null, string extE = null)
        {
            var doc = calc.AddNewDocument();
            doc.DOC_ID = "DOC1";
            doc.DOC_DATE = D(begin);
            doc.DOC_BEGIN_DATE = D(begin);
            doc.DOC_END_DATE = D(end);
            doc.DOC_STOP_DATE = D(stop);
            doc.DOC_EXT_BDATE = D(extB);
            doc.DOC_EXT_EDATE = D(extE);
            doc.IS_RECALC = true;
            var perm = doc.AddNewPerm();
            perm.WASTE_ID = "POL1";
            return perm;
        }

        // CpStatObjEmissLogic.CLLoadCalc + CpStatObjEmissFactLogic.RecalcEmissFact, then DoCalculation
        static IStatPollution RunStat(CLMain cl, double mog, string objId = null)
        {
            var calc = cl.GetMainCalc();
            var ot = calc.GetTotalOkatoById("TOK1").AddNewObjTypeStat();
            ot.OBT_ID = "OT1";
            ot.OBJ_ID = objId;
            var sp = calc.GetObjTypeStatById("OT1").AddNewStatPollution();
            sp.SEF_ID = "SEF1";
            sp.AP_ID = "POL1";
            sp.AERO344_ID = "A344";
            sp.POL_NDATE = DateTime.MinValue;
            sp.MOG = mog;
            cl.DoCalculation(0, 4, EntityType.EPollution, sp.SEF_ID);
            return calc.GetCalculatedData().GetStatPollutionById("SEF1");
        }

        [Fact]
        public void StationaryEmissionPaymentForTheYear()
        {
            var cl = NewEngine(2017, 0);
            var calc = cl.GetMainCalc();
            var obj = calc.AddNewCObject(); // CalculateLogic.CLLoadCObject
            obj.OBJ_ID = "OBJ1";
            obj.URBAN_AIR = true;
            obj.NORTH_AREA = true; // counts for CF_PA only before 2016
            // Permit valid to 30 June: days 1..181 covered, 184 of 365 days without a permit.
            var perm = AddDoc(calc, "2016-01-01", "2017-06-30");
            perm.OBJ_ID = "OBJ1";
            perm.EpdvTy = 36.5;
            perm.EvsvTy = 54.75;

            var r = RunStat(cl, 73, "OBJ1");

            Assert.Equal(36.8, r.EU, 9);                 // 73 * 184 / 365
            Assert.Equal(18.1, r.RSG1, 9);               // 36.5 * 181 / 365
            Assert.Equal(9.05, r.RSG2, 9);               // 54.75 * 181 / 365 - 18.1
            Assert.Equal(45.85, r.LIMG, 9);              // 73 - 18.1 - 9.05
            Assert.Equal(200, r.NPLATA_PDV, 9);          // 100 * CF_ND 2 (2016 value; 2018's 9 not yet in force)
            Assert.Equal(1000, r.NPLATA_VSV, 9);         // 200 * CF_VR 5
            Assert.Equal(5000, r.NPLATA_SL, 9);          // 200 * CF_SR 25
            Assert.Equal(1.5, r.CF_ES_EM, 9);
            Assert.Equal(1.5, r.CF_FB, 9);               // rate dated 2016 -> CF_FB2
            var ot = calc.GetCalculatedData().GetObjTypeStatById("OT1");
            Assert.Equal(1, ot.CF_PA, 9);
            Assert.Equal(1.2, ot.CF_UA, 9);
            // factor per tonne: CF_ES_EM 1.5 * CF_PA 1 * CF_UA 1.2 * CF_FB 1.5 = 2.7
            Assert.Equal(9774, r.SUMRSG1, 2);            // 18.1 * 200 * 2.7
            Assert.Equal(24435, r.SUMRSG2, 2);           // 9.05 * 1000 * 2.7
            Assert.Equal(618975, r.SUMLIMG, 2);          // 45.85 * 5000 * 2.7
            Assert.Equal(496800, r.SUMSL, 2);            // 36.8 * 5000 * 2.7
            Assert.Equal(653184, r.S_EMISS, 2);
            var df = calc.GetCalculatedData().GetDocFactData("DOC1", "SEF1");
            Assert.Equal(36.2, df.EPD, 9);
            Assert.Equal(9.05, df.SLIM, 9);
            Assert.Equal(365, df.PDV_Dpl);
        }

        [Theory]
        [InlineData(2015, false, true, false, 2)]  // north counts before 2016; 2010 value in force
        [InlineData(2017, false, true, false, 1)]  // north no longer counts
        [InlineData(2017, true, false, false, 4)]  // protected area, newest value dated by the period start
        [InlineData(2017, false, false, true, 4)]  // Baikal
        [InlineData(2017, false, false, false, 1)]
        public void ProtectedAreaCoefficient(int year, bool protect, bool north, bool baikal, double expected)
        {
            var calc = NewEngine(year, 0).GetMainCalc();
            var obj = calc.AddNewCObject();
            obj.OBJ_ID = "OBJ1";
            obj.PROTECT_AREA = protect;
            obj.NORTH_AREA = north;
            obj.BAIKAL_AREA = baikal;
            Assert.Equal(expected, calc.GetCfPa(new DateTime(year, 1, 1), "OBJ1"), 9);
        }

        [Theory]
        [InlineData(true, null, 1.2)]             // object in a city
        [InlineData(false, "45000000000", 1)]     // the object's flag wins over the code
        [InlineData(null, "45000000000", 1.2)]    // no object: 45.. and 40.. are cities
        [InlineData(null, "40123456789", 1.2)]
        [InlineData(null, "01270000000", 1.2)]    // 3rd digit 2, digits 4-5 in 65..99, 6th 0
        [InlineData(null, "01210000000", 1)]
        [InlineData(null, "01440000000", 1.2)]    // 3rd digit 4, digits 4-5 in 1..49
        [InlineData(null, "01000300000", 1.2)]    // 6th digit 3
        [InlineData(null, "01000501000", 1.2)]    // 6th digit 5, digits 7-8 in 1..49
        [InlineData(null, "01000550000", 1)]
        [InlineData(null, "4500000000", 1)]       // not 11 digits
        [InlineData(null, null, 1)]
        public void UrbanAirCoefficient(bool? urban, string okatoCode, double expected)
        {
            var calc = NewEngine(2017, 0).GetMainCalc();
            if (urban.HasValue)
            {
                var obj = calc.AddNewCObject();
                obj.OBJ_ID = "OBJ1";
                obj.URBAN_AIR = urban.Value;
            }
            Assert.Equal(expected, calc.GetCfUa(D("2017-01-01"), "OBJ1", okatoCode), 9);
        }

        [Theory]
        [InlineData("2016-01-01", "2018-12-31", null, null, null, 0)]
        [InlineData("2016-01-01", "2017-06-30", null, null, null, 184)]             // days 1..181 covered
        [InlineData("2017-03-01", "2018-12-31", null, null, null, 59)]              // from day 60
        [InlineData("2016-01-01", "2018-12-31", "2017-03-01", null, null, 306)]     // stop day itself excluded
        [InlineData("2016-01-01", "2017-03-31", null, "2017-07-01", "2017-09-30", 183)] // 90 + 92 days
        [InlineData("2015-01-01", "2016-12-31", null, null, null, 365)]             // expired: no covered day
        [InlineData("2018-03-01", "2019-12-31", null, null, null, 365)]             // not yet begun: no covered day
        public void EmissionOnDaysWithoutPermit(string begin, string end, string stop, string extB, string extE, double eu)
        {
            var cl = NewEngine(2017, 0);
            AddDoc(cl.GetMainCalc(), begin, end, stop, extB, extE).EpdvTy = 1000; // ample limit
            var r = RunStat(cl, 365);
            Assert.Equal(eu, r.EU, 9);                   // 365 t spread evenly: EU = uncovered days
            Assert.Equal(365 - eu, r.RSG1, 9);           // the covered days fall within the limit
            Assert.Equal(eu, r.LIMG, 9);
            Assert.Equal(365, r.DP);
        }

        [Fact]
        public void GasFlaringEmissionWithinPermit()
        {
            // CpStatObjEmissFactLogic.RecalcApgFact: a permit covering the whole year
            var cl = NewEngine(2017, 0);
            var calc = cl.GetMainCalc();
            AddDoc(calc, "2016-01-01", "2018-12-31").EpdvTy = 1000;
            var ot = calc.GetTotalOkatoById("TOK1").AddNewObjTypeApg();
            ot.OBT_ID = "OA1";
            var ap = ot.AddNewApgPollution();
            ap.AGF_ID = "AGF1";
            ap.AP_ID = "POL1";
            ap.AERO344_ID = "A344";
            ap.MOG = 365;
            cl.DoCalculation(0, 4, EntityType.EPollution, ap.AGF_ID);
            var r = calc.GetCalculatedData().GetApgPollutionById("AGF1");
            Assert.Equal(0, r.EU, 9);
            Assert.Equal(365, r.RSG1, 9);                // all within the permit
            Assert.Equal(0, r.LIMG, 9);
        }

        [Theory]
        // a year row with quarter values: the 2nd quarter's own limit
        [InlineData(2017, 30, 0, 999, 80, 0, 0, 0, 30, 50)]
        // a year row without quarters: the annual limit less what earlier quarters used
        [InlineData(2017, 0, 365, 999, 80, 0, 300, 0, 65, 15)]
        // a row for another year only: the document's annual limit
        [InlineData(2016, 30, 0, 50, 80, 0, 0, 0, 50, 30)]
        // annual temporary limit: less earlier RSG2 and earlier RSG1 (480 - 100 - 300 = 80)
        [InlineData(0, 0, 0, 365, 0, 480, 300, 100, 65, 15)]
        public void QuarterLimitsVersusFacts(int rowYear, double rowQ2, double rowYear_, double docYear, double evsvQ2, double evsvYear,
            double earlierRsg1, double earlierRsg2, double rsg1, double rsg2)
        {
            var cl = NewEngine(2017, 2); // 2nd quarter: 91 days
            var calc = cl.GetMainCalc();
            var perm = AddDoc(calc, "2017-01-01", "2017-12-31");
            perm.EpdvTy = docYear;
            perm.Evsv2 = evsvQ2;
            perm.EvsvTy = evsvYear;
            if (rowYear != 0)
            {
                var row = perm.AddNewPermPdVYears();
                row.EpdvYear = rowYear;
                row.Epdv2 = rowQ2;
                row.EpdvTy = rowYear_;
            }
            if (earlierRsg1 + earlierRsg2 > 0)
            {
                var prev = calc.AddNewAddCalcDocFactData(); // CpStatObjEmissFactLogic: earlier periods
                prev.DOC_ID = "DOC1";
                prev.RSG1 = earlierRsg1;
                prev.RSG2 = earlierRsg2;
            }
            var r = RunStat(cl, 91);
            Assert.Equal(0, r.EU, 9);
            Assert.Equal(rsg1, r.RSG1, 9);
            Assert.Equal(rsg2, r.RSG2, 9);
            Assert.Equal(91 - rsg1 - rsg2, r.LIMG, 9);
        }

        [Theory]
        [InlineData("F1", 0, 4500)]  // fuel rate dated 12.06.2003 -> CF_FB1 3: 100 * 10 * 1.5 * 3
        [InlineData("F2", 0, 6750)]  // other date -> CF_FB2 1.5: 100 * 30 * 1.5 * 1.5
        [InlineData("F2", 1, 8100)]  // Calc_Type 1, no object, city code -> CF_UA 1.2
        public void VehicleEmissionPayment(string fuel, byte calcType, double expected)
        {
            // CpVehiclesEmissLogic / CpVehiclesEmissFactLogic
            var cl = NewEngine(2017, 0);
            var calc = cl.GetMainCalc();
            var ot = calc.GetTotalOkatoById("TOK1").AddNewObjTypeVehicle();
            ot.OBT_ID = "OV1";
            var vp = ot.AddNewVehiclePollution();
            vp.VEF_ID = "VEF1";
            vp.FUEL_ID = fuel;
            vp.RASX = 100;
            cl.DoCalculation(calcType, 4, EntityType.EPollution, "VEF1");
            var r = calc.GetCalculatedData().GetTotalOkatoByNum(0).GetObjTypeVehicleByNum(0).GetPollutionByNum(0);
            Assert.Equal(expected, r.S_VEMISS, 2);
            Assert.Equal(1.5, r.CF_ES_EM, 9);
        }

        [Theory]
        // (ind. type 0 -> 3; class 4 -> CF_FB1 3; CF_WS2016 0.5; CF_ES_WS 1.2; limit rate 100*CF_L 2, above 100*CF_SL 5)
        [InlineData(0, false, true, 60, 40, 57600)]  // 60 * 200 * 1.8 + 40 * 500 * 1.8
        [InlineData(0, true, true, 60, 40, 0)]       // NO_EFFECT: masses kept, nothing charged
        [InlineData(0, false, false, 0, 100, 90000)] // no document: all above limit
        [InlineData(1, false, true, 30, 0, 3000)]    // TKO: the arrival within limit at 50 * 2 * CF_PA only
        public void WastePlacementPayment(byte tko, bool noEffect, bool withDoc, double lim, double svLim, double sWaste)
        {
            // CpWastePaymentLogic / CpWasteFactLogic
            var cl = NewEngine(2017, 0);
            var calc = cl.GetMainCalc();
            var ot = calc.GetTotalOkatoById("TOK1").AddNewObjTypeWaste();
            ot.OBT_ID = "OW1";
            ot.FROF = 1;
            ot.WSP_TKO = tko;
            ot.NO_EFFECT = noEffect;
            if (withDoc)
            {
                var doc = calc.AddNewDocument();
                doc.DOC_ID = "DOC1";
                doc.DOC_DATE = doc.DOC_BEGIN_DATE = D("2017-01-01"); // valid a year from DOC_DATE
                doc.DOC_END_DATE = D("2021-12-31");
                doc.IS_RECALC = true;
                var ly = doc.AddNewWasteLimitYear();
                ly.POL_ID = "W1";
                ly.LimitSY = 60;
            }
            var wp = ot.AddNewWastePollution();
            wp.WST_ID = "WST1";
            wp.AP_ID = "W1";
            wp.WSTYPE = 4;
            wp.WSDISP_TYPE = 1;
            wp.FORMING = 90;
            wp.ARRIVAL = 30;
            wp.SOTX = 20;
            cl.DoCalculation(0, 4, EntityType.EObject, "OW1");
            var r = calc.GetCalculatedData().GetWastePollutionById("WST1");
            Assert.Equal(lim, r.RAZM_LIMIT, 6);
            Assert.Equal(svLim, r.RAZM_SVLIMIT, 6);
            Assert.Equal(sWaste, r.S_WASTE, 2);
        }

        [Theory]
        [InlineData(4, false, false, false, 3)]   // other classes keep the 2003 date: CF_FB1
        [InlineData(5, false, false, false, 1.5)] // class 5 mining: 2005 date, CF_FB2
        [InlineData(5, true, false, false, 3)]    // unless the high coefficient is asked for
        [InlineData(6, false, true, false, 3)]    // class 5 processing
        [InlineData(6, true, false, false, 1.5)]  // another activity's flag does not count
        [InlineData(7, false, false, true, 3)]    // class 5 other activities
        public void WasteClassFiveCoefficient(int kind, bool mining, bool processing, bool other, double expected)
        {
            var cl = NewEngine(2017, 0);
            cl.ImportWastePay("W5M", 5, D("2017-01-01"), 1, 1, 0);
            cl.ImportWastePay("W5P", 5, D("2017-01-01"), 1, 2, 0);
            cl.ImportWastePay("W5O", 5, D("2017-01-01"), 1, 3, 0);
            var calc = cl.GetMainCalc();
            calc.CalcUseHighCfFbMining = mining;
            calc.CalcUseHighCfFbProcessing = processing;
            calc.CalcUseHighCfFbOther = other;
            string id = kind == 4 ? "WP4" : kind == 5 ? "W5M" : kind == 6 ? "W5P" : "W5O";
            Assert.Equal(expected, calc.GetWasteFactCfFb(D("2017-01-01"), id, 0, 0, 0), 9);
        }

        [Theory]
        // rates: 1000 * CF_ND 2 = 2000; 2000 * CF_VR 5 = 10000; 2000 * CF_SR 25 = 50000; CF_FB2 1.5
        [InlineData(1, false, 0, false, 10, 0, 0, 30000)]    // WO_LIM 1 without document: all within NDS
        [InlineData(2, false, 0, false, 0, 10, 0, 150000)]   // WO_LIM 2: all within the limit
        [InlineData(0, false, 0, false, 0, 0, 10, 750000)]   // nothing covered: all above limit
        [InlineData(0, true, 0, false, 4, 3, 3, 282000)]     // limits 4 and 7 of 10 t
        [InlineData(0, true, 143, false, 4, 3, 3, 339000)]   // suspended: CF_SS = 1 / (MG_FON 0.3 + CF_PI 0.2) = 2
        [InlineData(0, true, 143, true, 4, 3, 3, 564000)]    // and with MG_FON in use also above limit
        public void WaterDischargePayment(byte woLim, bool withDoc, int codeRfi, bool useMgFon,
            double pdsg, double wtfLimg, double svLimg, double sWater)
        {
            // CpWaterPaymentLogic / CpWaterFactLogic
            var cl = NewEngine(2017, 0);
            cl.ImportPayCoeff("CF_PI1", D("2010-01-01"), 0.2);
            var calc = cl.GetMainCalc();
            calc.CalcUseMGFon = useMgFon;
            var obj = calc.AddNewCObject();
            obj.OBJ_ID = "OBJ1";
            obj.FISH_CAT = 1;
            obj.MG_FON = 0.3;
            var ot = calc.GetTotalOkatoById("TOK1").AddNewObjTypeWater();
            ot.OBT_ID = "OWT1";
            ot.OBJ_ID = "OBJ1";
            ot.WO_LIM = woLim;
            if (withDoc)
            {
                var doc = calc.AddNewDocument();
                doc.DOC_ID = "DOC1";
                doc.DOC_BEGIN_DATE = D("2017-01-01");
                doc.DOC_END_DATE = D("2017-12-31");
                doc.IS_RECALC = true;
                var lim = doc.AddNewLim();
                lim.OBJ_ID = "OBJ1";
                lim.WASTE_ID = "Q1";
                lim.PermPDSY = 4;
                lim.PermVSSY = 7;
            }
            var wp = ot.AddNewWaterPollution();
            wp.WEF_ID = "WEF1";
            wp.AQ_ID = "Q1";
            wp.AQUA344_ID = "Q344";
            wp.CodeRfi = codeRfi;
            wp.SBG = 10;
            cl.DoCalculation(0, 4, EntityType.EObject, "OWT1");
            var r = calc.GetCalculatedData().GetWaterPollutionById("WEF1");
            Assert.Equal(pdsg, r.PDSG, 9);
            Assert.Equal(wtfLimg, r.WTF_LIMG, 9);
            Assert.Equal(svLimg, r.SVLIMG, 9);
            Assert.Equal(sWater, r.S_WATER, 2);
        }

        [Theory]
        [InlineData(5, true, 10, 0, 0, 0, 1, 1)]        // CF_Z not above 5: no raise
        [InlineData(10, true, 10, 0, 0, 0, 100, 100)]   // CF_K from the table; no expenses: KI = K
        [InlineData(10, true, 10, 0, 50, 0.25, 100, 75)] // KI = (1 - CF_I) * K
        [InlineData(10, true, 10, 0, 50, 1.5, 100, 1)]  // CF_I >= 1 keeps KI at 1
        [InlineData(10, true, 3, 40, 0, 0, 1, 1)]       // small output and low non-HC content
        [InlineData(10, true, 3, 60, 0, 0, 100, 100)]   // non-HC content above 50
        [InlineData(10, false, 10, 0, 0, 0, 120, 120)]  // no registration system: fixed 120
        public void GasFlaringCoefficients(double cfZ, bool regSys, double yearOutput, double nonHc, double expenses, double cfI,
            double expK, double expKi)
        {
            var cl = NewEngine(2017, 0);
            cl.ImportPayCoeff("CF_K", D("2016-01-01"), 100);
            var calc = cl.GetMainCalc();
            calc.CF_Z = cfZ;
            calc.CF_I = cfI;
            calc.APG_YEAR_OUTPUT = yearOutput;
            calc.APG_SUM_EXPENSES = expenses;
            var p = calc.AddNewApgPolluterObject();
            p.OBJ_ID = "OBJ1";
            p.APG_REG_SYS = regSys;
            p.APG_VC_NONHC = nonHc;
            double k, ki;
            calc.GetApgCfK_KI("OBJ1", D("2017-01-01"), out k, out ki);
            Assert.Equal(expK, k, 9);
            Assert.Equal(expKi, ki, 9);
        }
    }
}
