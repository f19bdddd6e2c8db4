/*
 * Models one waste row under an ObjTypeWaste and a MainCalc, holding waste codes, masses moved in
 * and out, limits, rates, coefficients and charges as settable properties. The copying constructor
 * rebuilds a row from an IWastePollution record and prefers the live links' ids over the record's.
 * Calculations take their inputs as parameters. GetWasteEp derives the mass from the movement
 * figures, the rate methods round norms to two places, and the cost methods multiply mass, rate
 * and coefficients and round through MainCalc.BankingRoundToSum. MainCalc.RPT_YEAR switches rules
 * at 2016 in both the mass and the within-limit cost.
 */
using System;

namespace BelteVo
{
    internal class WastePollution : IWastePollution
    {
        #region вспомогательные функции
        public string WST_ID { get; set; }
        public string AP_ID { get; set; }
        public string WASTE_ID { get; set; }
        public string WASTE344_ID { get; set; }
        public string NONE_FKKO_NAME { get; set; }
        public string NEW_WASTE_ID { get; set; }
        public string NEW_NONE_FKKO_NAME { get; set; }

        public byte WSTYPE { get; set; }
        public byte WSIND_TYPE { get; set; }
        // Тип процедуры обезвреживания
        public byte WSDISP_TYPE { get; set; }

        public int RowNum { get; set; }
        // Строка №
        public double LIMIT { get; set; }
        // Лимит 
        public double FRAZM_LIMIT { get; set; }
        // Фактический размер за отходы, в пределах установленных лимитов *
        public double FRAZM_SVLIMIT { get; set; }
        // Фактический размер за отходы сверхлимитные *
        public double FORMING { get; set; }
        // Образовалось
        public double ARRIVAL { get; set; }
        // Поступило (+) 
        public double ISPOTX { get; set; }
        // Использовано в технологических целях (-)
        public double SOTX { get; set; }
        // Передано сторонним организациям (-)
        public double DRPRED { get; set; }
        // Лимит дополнительный (–) 
        public double DRPREDISP { get; set; }
        // Передано на обезвреживание (-) 
        public double DRPREDOB { get; set; }
        // передано на обработку (-) 
        public double DRPREDHR { get; set; }
        // передано на хранение (-)
        public double DRPREDZAH { get; set; }
        // Передано на захоронение (-)*
        public double DRPREDRAZ { get; set; }
        // включен в стр270 (-) *
        public double ACCUM_WASTE { get; set; }
        // Накоплено (-)*
        public double RAZM { get; set; }
        // Размер фактической платы 
        public double RAZM_LIMIT { get; set; }
        // Фактический платы в пределах лимита 
        public double RAZM_SVLIMIT { get; set; }
        // Фактический платы сверх лимита 
        public double ACCUMUL_3Y { get; set; }
        // накоплено в 3y *
        public double NPLATA_LIMIT { get; set; }
        // Норматив платы в пределах лимита. 
        public double NPLATA_SVLIMIT { get; set; }
        // Норматив платы сверх лимита
        public double CF_SP { get; set; }
        // Коэффициент индексации нормативов платы
        public double CF_FB { get; set; }
        // Коэффициент экологического ущерба в ФБ
        public double CF_WS2016 { get; set; }
        // Коэффициент экологического ущерба 2016г.
        public double TOTALLCOST_LIM { get; set; }
        // Всего за размещение отходов
        public double TOTALLCOST_SVLIM { get; set; }
        // Всего за размещение отходов SVLIM
        public double S_WASTE { get; set; }

        public double BP_ACCUM_WASTE { get; set; }
        public double EU { get; set; }
        public double WsNormY { get; set; }
        public double CF_SL { get; set; }
        public double ACCUM_WASTE_11 { get; set; }
        public double DRPRED_TKO { get; set; }

        public int DP { get; set;}

        public byte CALC_MODE { get; set; }
        // Расчетный режим таблицы 
        public DateTime POL_NDATE { get; set; }
        // Дата норматива платы 
        public DateTime START_NEGIMP { get; set; }
        // Дата начала применения норматива платы 
        public DateTime END_NEGIMP { get; set; }
        // Дата окончания применения норматива платы 
        public string OBT_ID { get; set; }
        // Ссылочное поле от сущности "Категория источника"
        public string MC_ID { get; set; }
        // Ссылочное поле от сущности "Расчёт НВОС"
 
        private MainCalc MainCalc;
        /// <summary>
        /// Both links are null after the parameterless constructor or null arguments. The cost and
        /// mass calculations then throw because they read MainCalc, while the two rate methods do
        /// not need it.
        /// </summary>
        private ObjTypeWaste Parent;

        public IObjTypeWaste GetParent()
        {
            return this.Parent;
        }

        public IMainCalc GetMainCalc()
        {
            return this.MainCalc;
        }
        #endregion
        #region методы сохранение в базу, загрузка из базы, залить данные из формы, залить данные из стрктуры
        public WastePollution()
        {
            this.MainCalc = null;
            this.Parent = null;
        }

        /// <summary>
        /// Links an otherwise empty row; MC_ID and OBT_ID are filled only from the non-null
        /// arguments.
        /// </summary>
        public WastePollution(MainCalc CalcData, ObjTypeWaste ObjTypeData)
        {
            if (CalcData != null)
            {
                this.MC_ID = CalcData.MC_ID;
                this.MainCalc = CalcData;
            }
            if (ObjTypeData != null)
            {
                this.OBT_ID = ObjTypeData.OBT_ID;
                this.Parent = ObjTypeData;
            }
        }

        /// <summary>
        /// WasteData must not be null. Its values are copied first, then a non-null CalcData or
        /// ObjTypeData supplies MC_ID or OBT_ID and becomes the stored link; otherwise the id comes
        /// from WasteData.
        /// </summary>
        public WastePollution(IWastePollution WasteData, MainCalc CalcData, ObjTypeWaste ObjTypeData)
        { 
            this.WST_ID = WasteData.WST_ID;
            this.AP_ID = WasteData.AP_ID;
            this.WASTE_ID = WasteData.WASTE_ID;
            this.NEW_WASTE_ID = WasteData.NEW_WASTE_ID;
            this.NONE_FKKO_NAME = WasteData.NONE_FKKO_NAME;
            this.NEW_NONE_FKKO_NAME = WasteData.NEW_NONE_FKKO_NAME;
            this.WASTE344_ID = WasteData.WASTE344_ID;
            this.WSTYPE = WasteData.WSTYPE;
            this.WSIND_TYPE = WasteData.WSIND_TYPE;
            this.LIMIT = WasteData.LIMIT;
            this.FRAZM_LIMIT = WasteData.FRAZM_LIMIT;
            this.FRAZM_SVLIMIT = WasteData.FRAZM_SVLIMIT;
            this.FORMING = WasteData.FORMING;
            this.ARRIVAL = WasteData.ARRIVAL;
            this.ISPOTX = WasteData.ISPOTX;
            this.SOTX = WasteData.SOTX;
            this.DRPRED = WasteData.DRPRED;
            this.DRPREDISP = WasteData.DRPREDISP;
            this.DRPREDOB = WasteData.DRPREDOB;
            this.DRPREDHR = WasteData.DRPREDHR;
            this.DRPREDZAH = WasteData.DRPREDZAH;
            this.DRPREDRAZ = WasteData.DRPREDRAZ;
            this.ACCUM_WASTE = WasteData.ACCUM_WASTE;
            this.RAZM = WasteData.RAZM;
            this.RAZM_LIMIT = WasteData.RAZM_LIMIT;
            this.RAZM_SVLIMIT = WasteData.RAZM_SVLIMIT;
            this.ACCUMUL_3Y = WasteData.ACCUMUL_3Y;
            this.NPLATA_LIMIT = WasteData.NPLATA_LIMIT;
            this.CF_SP = WasteData.CF_SP;
            this.CF_FB = WasteData.CF_FB;
            this.CF_SL = WasteData.CF_SL;
            this.ACCUM_WASTE_11 = WasteData.ACCUM_WASTE_11;
            this.DRPRED_TKO = WasteData.DRPRED_TKO;
            this.TOTALLCOST_LIM = WasteData.TOTALLCOST_LIM;
            this.TOTALLCOST_SVLIM = WasteData.TOTALLCOST_SVLIM;
            this.S_WASTE = WasteData.S_WASTE;
            this.BP_ACCUM_WASTE = WasteData.BP_ACCUM_WASTE;
            this.CALC_MODE = WasteData.CALC_MODE;
            this.START_NEGIMP = WasteData.START_NEGIMP;
            this.END_NEGIMP = WasteData.END_NEGIMP;
            this.WSDISP_TYPE = WasteData.WSDISP_TYPE;
            this.CF_WS2016 = WasteData.CF_WS2016;
            this.RowNum = WasteData.RowNum;

            if (CalcData != null) 
            {
                this.MC_ID = CalcData.MC_ID;
                this.MainCalc = CalcData;
            }
            else 
            {   
                this.MC_ID = WasteData.MC_ID;
            }
            if (ObjTypeData != null)
            {
                this.OBT_ID = ObjTypeData.OBT_ID;
                this.Parent = ObjTypeData;
            }
            else 
            {
                this.OBT_ID = WasteData.OBT_ID;
            }
        }
        #endregion
        #region расчеты
        public double GetWasteFactNplataLimit(WastePayEntity wastePay) // расчет фактического норматива в пределах лимита
        {
            // A missing pay entry yields 1, which leaves later products unchanged. Otherwise
            // WP_NORMPAY is rounded to two places with Math.Round's default to-even midpoint rule,
            // e.g. 1.234 becomes 1.23.
            if (wastePay != null)
                return Math.Round(wastePay.WP_NORMPAY, 2);
            return 1;
        }

        public double GetWasteFactTotalCostLim(double? RazmLimit, double? Accumul3Y, double NPlataLimit, double CfEsWs, double CfPa, double CfFb, double CfWf, double CfWs2016, bool isHadleCorrection) // расчет фактического размера платы за отходы  в пределах установленных лимитов
        {
            // From the 2016 reporting year the three-year accumulation no longer reduces the mass:
            // RazmLimit 5 with Accumul3Y 2 charges 3 units before 2016 and 5 from 2016.
            if (MainCalc.RPT_YEAR >= 2016) Accumul3Y = 0;
            // A hand correction may keep a negative difference and so a negative charge: RazmLimit
            // 5 with Accumul3Y 8 before 2016 charges -3 units times the factors.
            if (isHadleCorrection)
                return MainCalc.BankingRoundToSum(((RazmLimit ?? 0) - (Accumul3Y ?? 0)) * NPlataLimit * CfEsWs * CfPa * CfFb * CfWf * CfWs2016);

            // Without correction the difference is floored at 0, so the same figures charge 0.
            return MainCalc.BankingRoundToSum(Math.Max(0, (RazmLimit ?? 0) - (Accumul3Y ?? 0)) * NPlataLimit * CfEsWs * CfPa * CfFb * CfWf * CfWs2016);
        }

        public double GetWasteFactTotalCostLim(double? RazmLimit, double NPlataLimit, double CfPa) // расчет фактического размера платы за отходы  в пределах установленных лимитов
        {
            // Short form with mass, rate and CfPa only, no year rule, and a null mass counted as
            // 0.
            return MainCalc.BankingRoundToSum((RazmLimit ?? 0) * NPlataLimit * CfPa);
        }
        
        public double GetWasteFactTotalCostSVLim(double? RazmSVLimit, double NPlataLimit, double CfEsWs, double CfPa, double CfFb, double CfSp, double CfWs2016) // фактически размер платы за отход сверхустановленных лимитов
        {
            // The passed rate is multiplied by CfSp here: mass 2, rate 3, CfSp 5 and the rest 1
            // give 30 before rounding.
            return MainCalc.BankingRoundToSum((RazmSVLimit ?? 0) * NPlataLimit * CfSp * CfPa * CfEsWs * CfFb * CfWs2016);
        }

        public double GetWasteFactSWaste(double? TotalCostLim, double? TotalCostSVLim) // Всего за размещение отходов
        {
            // Null costs count as 0, e.g. 120.5 + null gives 120.5 before rounding.
            return MainCalc.BankingRoundToSum((TotalCostLim ?? 0) + (TotalCostSVLim ?? 0));
        }

        public double GetWasteFactNPlataSVLimit(double? NPlataLimit, double CfSp) // Нормативы платы за размещение отходов сверхустановленных лимитов
        {
            // Rounds to two places only, not through BankingRoundToSum: rate 1.5 with CfSp 5 gives
            // 7.5, and a null rate gives 0.
            return Math.Round((NPlataLimit ?? 0) * CfSp, 2);
        }

        public double GetWasteEp(double? Forming, double? Arrival, double? ISPOTX, double? SOTX, double? Drpred, double? DrpredRaz, double? BpAccumWaste, double? AccumWaste, double? AccumWaste11, double? DpredTko) // масса отходов: EP
        {
            // Starts from formed plus received mass, subtracts used, transferred and accumulated
            // amounts, and adds earlier and carried accumulations, with nulls counting as 0.
            // Drpred and DrpredRaz are subtracted only before 2016. With Forming 10, Arrival 2,
            // ISPOTX 1, SOTX 3, Drpred 1, DrpredRaz 0.5, BpAccumWaste 4, AccumWaste 2,
            // AccumWaste11 1 and DpredTko 0.5, the result is 9 for 2015 and 10.5 for 2016. No
            // rounding or floor is applied, so the mass can go negative.
            var res =
                (Forming ?? 0) //образовалось
                + (Arrival ?? 0) //поступило 
                - (ISPOTX ?? 0) //использовано
                - (SOTX ?? 0) //передано
                - (this.MainCalc.RPT_YEAR < 2016 ? 
                    (Drpred ?? 0) + (DrpredRaz ?? 0) // дополнительный лимит
                    : 0) 
                + (BpAccumWaste ?? 0) //bp_accum_waste
                - (AccumWaste ?? 0) //accum_waste
                + (AccumWaste11 ?? 0) //накопленные на НО
                - (DpredTko ?? 0); //дополнительный лимит на ТКО
            return res;
        }

        public byte? GetWsIndType(byte? OrgWsIndType, string cobjectTerrId, byte? wasteClass)
        {
            byte? wsIndType = null;

            // Only class 5 waste gets an individual type; any other class, including null, returns
            // null at once.
            if (wasteClass != 5)
                return null;
            
            // Find returns null when no object matches the id; the fallback below then applies.
            if (!string.IsNullOrEmpty(cobjectTerrId) && this.MainCalc.GetCObjectCount() > 0)
            {
                // An empty territory id or an empty object list skips the lookup; otherwise the
                // first object whose OBJ_ID equals the id supplies WSIND_TYPE.
                wsIndType = this.MainCalc.GetCObjects().Find(
                    t => t.OBJ_ID == cobjectTerrId)
                    ?.WSIND_TYPE;
            }
            // The fallback order is the found object's type, then OrgWsIndType, then 3; no match
            // with a null OrgWsIndType gives 3.
            return wsIndType ?? OrgWsIndType ?? 3;
        }
        #endregion
    }
}
