/*
 * Models one pollution row that belongs to an ObjTypeApg and a MainCalc, holding ids, quantities,
 * rates, coefficients and dates as settable properties. ObjTypeApg.AddNewApgPollution builds rows
 * with both links set. The copying constructor rebuilds a row from an IApgPollution record, and
 * live links there override the record's MC_ID and OBT_ID. The calculation methods read nothing
 * from the row itself: they combine the values passed in, and all but the mass sum round through
 * MainCalc.BankingRoundToSum, so they need MainCalc to be set.
 */
using System;

namespace BelteVo
{
    class ApgPollution : IApgPollution
    {
        #region вспомагательные функции
        public string AGF_ID { get; set; }
        public int KL_OP { get; set; }
        public string AP_ID { get; set; }
        public string NONE_FKKO_NAME { get; set; }
        public string AERO_ID { get; set; }
        public string AERO344_ID { get; set; }
        public double PDV { get; set; }
        public double VSV { get; set; }
        public double MOG { get; set; }
        public double RSG1 { get; set; }
        public double RSG2 { get; set; }
        public double LIMG { get; set; }
        public double NPLATA_PDV { get; set; }
        public double NPLATA_VSV { get; set; }
        public double NPLATA_SL { get; set; }
        public double CF_SP { get; set; }
        public double CF_FB { get; set; }

        public double SUMRSG1 { get; set; }
        public double SUMRSG2 { get; set; }
        public double SUMLIMG { get; set; }
        public double SUMSL { get; set; }
        public double SUMAPG { get; set; }
        public double S_EMISS { get; set; }

        public double CF_ES_EM { get; set; }   // Дополнительное поле для хранения Кэс     
        public double EU { get; set; }
        public double CF_SR { get; set; }
 
        public int DP { get; set;}

        public int CALC_MODE { get; set; }
        public DateTime POL_NDATE { get; set; }
        public DateTime START_NEGIMP { get; set; }
        public DateTime END_NEGIMP { get; set; }
        public string OBT_ID { get; set; }
        public string MC_ID { get; set; }

        //system fields
        private MainCalc MainCalc;
        /// <summary>
        /// Both links stay null after the parameterless constructor or null arguments. GetParent
        /// and GetMainCalc then return null, and the rounding calculations below throw because they
        /// call through MainCalc.
        /// </summary>
        private ObjTypeApg Parent;

        public IObjTypeApg GetParent()
        {
            return this.Parent;
        }

        public IMainCalc GetMainCalc()
        {
            return this.MainCalc;
        }
        #endregion
        #region сохранение, загрузка, получение даных из формы, получние данных из структутуры
        public ApgPollution() 
        {
            this.MainCalc = null;
            this.Parent = null;
        }
        /// <summary>
        /// Links a fresh, otherwise empty row to its calculation and owner. MC_ID and OBT_ID are
        /// filled only from the arguments that are non-null.
        /// </summary>
        public ApgPollution(MainCalc CalcData, ObjTypeApg ObjTypeData)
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
        /// ApgData must not be null. For MC_ID and OBT_ID a non-null CalcData or ObjTypeData wins
        /// and also becomes the stored link; only when it is null does the id come from ApgData,
        /// leaving that link null.
        /// </summary>
        public ApgPollution(IApgPollution ApgData, MainCalc CalcData, ObjTypeApg ObjTypeData)
        {
            this.AGF_ID = ApgData.AGF_ID;
            this.AP_ID = ApgData.AP_ID;
            this.NONE_FKKO_NAME = ApgData.NONE_FKKO_NAME;
            this.AERO_ID = ApgData.AERO_ID;
            this.KL_OP = ApgData.KL_OP;
            this.PDV = ApgData.PDV;
            this.VSV = ApgData.VSV;
            this.MOG = ApgData.MOG;
            this.RSG1 = ApgData.RSG1;
            this.RSG2 = ApgData.RSG2;
            this.LIMG = ApgData.LIMG;
            this.NPLATA_PDV = ApgData.NPLATA_PDV;
            this.NPLATA_VSV = ApgData.NPLATA_VSV;
            this.CF_SP = ApgData.CF_SP;
            this.CF_FB = ApgData.CF_FB;
            this.CF_SR = ApgData.CF_SR;
            this.POL_NDATE = ApgData.POL_NDATE;
            this.S_EMISS = ApgData.S_EMISS;
            this.CALC_MODE = ApgData.CALC_MODE;
            this.AERO344_ID = ApgData.AERO344_ID;
            this.NPLATA_SL = ApgData.NPLATA_SL;
            this.CF_ES_EM = ApgData.CF_ES_EM;
            this.EU = ApgData.EU;
            this.START_NEGIMP = ApgData.START_NEGIMP;
            this.END_NEGIMP = ApgData.END_NEGIMP;
            if (CalcData != null) 
            {
                this.MC_ID = CalcData.MC_ID;
                this.MainCalc = CalcData;
            }
            else 
            {   
                this.MC_ID = ApgData.MC_ID;
            }
            if (ObjTypeData != null)
            {
                this.OBT_ID = ObjTypeData.OBT_ID;
                this.Parent = ObjTypeData;
            }
            else 
            {
                this.OBT_ID = ApgData.OBT_ID;
            }
        }
        #endregion
        #region рассчеты
        public double GetApgFactSumRsg1(double? Rsg1, double? NPlataPdv, double CfEsEm, double CfUa, double CfPa, double CfFb) // Фактический размер платы   по выбросам загрязняющих веществ за выбросы в пределах лимитов
        {
            // Nulls count as 0, so a missing quantity or rate gives a charge of 0. All factors are
            // multiplied before one rounding, e.g. Rsg1 10, NPlataPdv 2, CfFb 1.5 and the rest 1
            // give 30.
            return this.MainCalc.BankingRoundToSum((Rsg1 ?? 0) * (NPlataPdv ?? 0) * CfEsEm * CfPa * CfUa * CfFb);
        }

        public double GetApgFactSumRsg2(double? Rsg2, double? NPlataVsv, double CfEsEm, double CfUa, double CfPa, double CfFb) // фактический размер платы  по выбросам загрязняющих веществ за  сверхустановленных лимитов
        {
            return this.MainCalc.BankingRoundToSum((Rsg2 ?? 0) * (NPlataVsv ?? 0) * CfEsEm * CfPa * CfUa * CfFb);
        }

        public double GetApgFactSumLimg(double? Limg, double? NPlataVsv, double CfSp, double CfEsEm, double CfUa, double CfPa, double CfFb, double CfK) // Фактический размер платы  сверх установленных лимитов
        {
            // Adds CfSp and CfK to the factor chain: Limg 4, NPlataVsv 2, CfSp 5 and the rest 1
            // give 40 before rounding.
            return this.MainCalc.BankingRoundToSum((Limg ?? 0) * (NPlataVsv ?? 0) * CfSp * CfEsEm * CfPa * CfUa * CfFb * CfK);
        }

        public double GetApgFactNewMog(double? Rsg1, double? Rsg2, double? Limg) // Фактическое ОГО
        {
            // Rounds to 13 places with Math.Round rather than BankingRoundToSum, keeping the mass
            // precise while cutting floating-point noise, e.g. 0.1 + 0.2 yields 0.3 instead of
            // 0.30000000000000004.
            return Math.Round((Rsg1 ?? 0) + (Rsg2 ?? 0) + (Limg ?? 0), 13);
        }

        public double GetApgFactSEmiss(double? sumRsg1, double? sumRsg2, double? sumLimg) // Всего выбросов
        {
            // Each null sum counts as 0 and the total is rounded once, e.g. 1.5 + null + 2.25
            // gives 3.75 before rounding.
            return this.MainCalc.BankingRoundToSum((sumRsg1 ?? 0) + (sumRsg2 ?? 0) + (sumLimg ?? 0));
        }

        public double GetApgFactSumSl(double Eu, double? NPlataVsv, double CfSp, double CfEsEm, double CfPa, double CfUa, double CfFb, double CfK)
        {
            // Same factor chain as the above-limit charge, but the quantity Eu is non-nullable, so
            // only the rate can fall back to 0.
            return this.MainCalc.BankingRoundToSum(Eu * (NPlataVsv ?? 0) * CfSp * CfEsEm * CfPa * CfUa * CfFb * CfK);
        }
        #endregion
    }
}
