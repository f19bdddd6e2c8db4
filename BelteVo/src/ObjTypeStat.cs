/*
 * ObjTypeStat groups StatPollution rows under a TotalOkato parent within one MainCalc and also
 * keeps a list of document ids; each StatPollution points back to its ObjTypeStat and the same
 * MainCalc. Constructors copy MC_ID, TOK_ID and OBT_ID from the given parent objects when present
 * and from the source data otherwise, and start with empty pollution and document lists.
 * StatPollution adds sum helpers that multiply a quantity by a rate and coefficients and pass the
 * product to MainCalc.BankingRoundToSum, so those helpers need a non-null MainCalc.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelteVo
{
    class ObjTypeStat : IObjTypeStat
    {
        private MainCalc MainCalc;
        private TotalOkato Parent;
        public string OBT_ID { get; set; }
        public int PollutionType { get; set; }
        private List<StatPollution> StatPollutions;
        public int DocCount { get; set; }
        public string OBJ_ID { get; set; }
        public string TOK_ID { get; set; }
        public string MC_ID { get; set; }
        public double CF_PA { get; set; }
        public double CF_UA { get; set; }
        public double SUMRSG1 { get; set; }
        public double SUMRSG2 { get; set; }
        public double SUMLIMG { get; set; }
        /// <summary>
        /// Document ids in insertion order; duplicates are kept.
        /// </summary>
        private System.Collections.Generic.List<string> Documents;
        public ITotalOkato GetParent() { return Parent; }
        public IMainCalc GetMainCalc() { return MainCalc; }
        public ObjTypeStat() 
        {
            MainCalc = null;
            Parent = null;
            PollutionType = 0;
            StatPollutions = new List<StatPollution>();
            Documents = new List<string>();
        }
        /// <summary>
        /// TOK_ID and MC_ID are copied at construction, so later changes on the parent or calc do
        /// not reach them.
        /// </summary>
        public ObjTypeStat(MainCalc CalcData, TotalOkato OkatoData)
        {
            PollutionType = 0;
            if (CalcData != null)
            {
                MC_ID = CalcData.MC_ID;
                MainCalc = CalcData;
            }
            if (OkatoData != null)
            {
                TOK_ID = OkatoData.TOK_ID;
                Parent = OkatoData;
            }
            StatPollutions = new List<StatPollution>();
            Documents = new List<string>();
        }
        /// <summary>
        /// Copies the stored fields from ObjTypeData but not DocCount or any rows, so it starts
        /// with no pollutions or documents. Ids fall back to ObjTypeData when the matching object
        /// is null.
        /// </summary>
        public ObjTypeStat(IObjTypeStat ObjTypeData, MainCalc CalcData, TotalOkato OkatoData)
        {
            OBT_ID = ObjTypeData.OBT_ID;
            CF_PA = ObjTypeData.CF_PA;
            CF_UA = ObjTypeData.CF_UA;
            PollutionType = ObjTypeData.PollutionType;
            OBJ_ID = ObjTypeData.OBJ_ID;
            SUMRSG1 = ObjTypeData.SUMRSG1;
            SUMRSG2 = ObjTypeData.SUMRSG2;
            SUMLIMG = ObjTypeData.SUMLIMG;
            if (CalcData != null)
            {
                MC_ID = CalcData.MC_ID;
                MainCalc = CalcData;
            }
            else
            {
                MC_ID = ObjTypeData.MC_ID;
            }
            if (OkatoData != null)
            {
                TOK_ID = OkatoData.TOK_ID;
                Parent = OkatoData;
            }
            else
            {
                TOK_ID = ObjTypeData.TOK_ID;
            }
            StatPollutions = new List<StatPollution>();
            Documents = new List<string>();
        }
        public List<string> GetDocuments() { return Documents; }
        public IStatPollution AddNewStatPollution()
        {
            // The new row takes this object as parent and copies its current OBT_ID and MainCalc.
            StatPollution newStat = new StatPollution(MainCalc, this);
            AddStatPollution(newStat);
            return newStat;
        }
        public int GetPollutionCount()
        {
            if (StatPollutions == null) { return 0; }
            return StatPollutions.Count;
        }
        /// <summary>
        /// An index at or past Count returns null; a negative index reaches the list indexer, which
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public IStatPollution GetPollutionByNum(int NumInList)
        {
            if (NumInList >= StatPollutions.Count) { return null; }
            else { return StatPollutions[NumInList]; }
        }
        /// <summary>
        /// Linear search returning the first row whose SEF_ID equals POL_ID, or null.
        /// </summary>
        public IStatPollution GetPollutionById(string POL_ID)
        {
            foreach (IStatPollution p in StatPollutions)
            {
                if (p.SEF_ID == POL_ID) { return p; }
            }
            return null;
        }
        public void AddStatPollution(StatPollution NewStatPollutionData)
        {
            if (StatPollutions == null) { StatPollutions = new List<StatPollution>(); }
            StatPollutions.Add(NewStatPollutionData);
        }
        public List<StatPollution> GetStatPollutions()
        {
            // Returns the live list, not a copy.
            return StatPollutions;
        }
        public void ClearPollutions()
        {
            if (StatPollutions != null)
            {
                StatPollutions.Clear();
            }
        }
        /// <summary>
        /// Removes only the first row with a matching SEF_ID; with no match Remove is called with
        /// null. Returns true in every case, so the result does not tell whether anything was
        /// removed.
        /// </summary>
        public bool DeletePollutionById(string POL_ID)
        {
            StatPollution pol = null;
            for (int i = 0; i < GetPollutionCount(); i++)
            {
                if (POL_ID == StatPollutions[i].SEF_ID)
                {
                    pol = StatPollutions[i];
                    break;
                }
            }
            StatPollutions.Remove(pol);
            return true;
        }
        /// <summary>
        /// Both document methods always return true; AddDocument does not check for duplicates or
        /// null.
        /// </summary>
        public bool ClearDocuments()
        {
            bool result = true;
            Documents.Clear();
            return result;
        }
        public bool AddDocument(string DOC_ID)
        {
            bool result = true;
            Documents.Add(DOC_ID);
            return result;
        }
    }
    class StatPollution : IStatPollution
    {
        private MainCalc MainCalc;
        private ObjTypeStat Parent;
        public string SEF_ID { get; set; }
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
        public double S_EMISS { get; set; }
        public double CF_ES_EM { get; set; }
        public double EU { get; set; }
        public double CF_SR { get; set; }
        public int DP { get; set; }
        public int CALC_MODE { get; set; }
        public DateTime POL_NDATE { get; set; }
        public DateTime START_NEGIMP { get; set; }
        public DateTime END_NEGIMP { get; set; }
        public string OBT_ID { get; set; }
        public string MC_ID { get; set; }
        public IObjTypeStat GetParent() { return Parent; }
        public IMainCalc GetMainCalc() { return MainCalc; }
        public StatPollution() 
        {
            MainCalc = null;
            Parent = null;
        }
        public StatPollution(MainCalc CalcData, ObjTypeStat ObjTypeData)
        {
            if (CalcData != null)
            {
                MC_ID = CalcData.MC_ID;
                MainCalc = CalcData;
            }
            if (ObjTypeData != null)
            {
                OBT_ID = ObjTypeData.OBT_ID;
                Parent = ObjTypeData;
            }
        }
        /// <summary>
        /// Copies the listed fields; SUMRSG1, SUMRSG2, SUMLIMG, SUMSL, NPLATA_SL, CF_ES_EM, EU, DP,
        /// AERO344_ID, START_NEGIMP and END_NEGIMP are not copied and start at their defaults.
        /// </summary>
        public StatPollution(IStatPollution StatData, MainCalc CalcData, ObjTypeStat ObjTypeData)
        {
            SEF_ID = StatData.SEF_ID;
            AP_ID = StatData.AP_ID;
            NONE_FKKO_NAME = StatData.NONE_FKKO_NAME;
            AERO_ID = StatData.AERO_ID;
            KL_OP = StatData.KL_OP;
            PDV = StatData.PDV;
            VSV = StatData.VSV;
            MOG = StatData.MOG;
            RSG1 = StatData.RSG1;
            RSG2 = StatData.RSG2;
            LIMG = StatData.LIMG;
            NPLATA_PDV = StatData.NPLATA_PDV;
            NPLATA_VSV = StatData.NPLATA_VSV; 
            CF_SP = StatData.CF_SP;
            CF_FB = StatData.CF_FB;
            CF_SR = StatData.CF_SR;
            POL_NDATE = StatData.POL_NDATE;
            S_EMISS = StatData.S_EMISS;
            CALC_MODE = StatData.CALC_MODE;
            if (CalcData != null)
            {
                MC_ID = CalcData.MC_ID;
                MainCalc = CalcData;
            }
            else
            {
                MC_ID = StatData.MC_ID;
            }
            if (ObjTypeData != null)
            {
                OBT_ID = ObjTypeData.OBT_ID;
                Parent = ObjTypeData;
            }
            else
            {
                OBT_ID = StatData.OBT_ID;
            }
        }
        /// <summary>
        /// A null quantity or rate counts as 0, making the result 0; e.g. Rsg1 2.5, NPlataPdv 100
        /// and all coefficients 1 give 250 before BankingRoundToSum. Coefficient order differs
        /// between these helpers (CfUa before CfPa here, CfPa before CfUa in GetStatFactSumSl), so
        /// callers must match each signature by position even though the product does not depend on
        /// order.
        /// </summary>
        public double GetStatFactSumRsg1(double? Rsg1, double? NPlataPdv, double CfEsEm, double CfUa, double CfPa, double CfFb)
        {
            return MainCalc.BankingRoundToSum((Rsg1 ?? 0) * (NPlataPdv ?? 0) * CfEsEm * CfPa * CfUa * CfFb);
        }
        public double GetStatFactSumRsg2(double? Rsg2, double? NPlataVsv, double CfEsEm, double CfUa, double CfPa, double CfFb)
        {
            return MainCalc.BankingRoundToSum((Rsg2 ?? 0) * (NPlataVsv ?? 0) * CfEsEm * CfPa * CfUa * CfFb);
        }
        /// <summary>
        /// Same as the Rsg helpers with the extra CfSp factor.
        /// </summary>
        public double GetStatFactSumLimg(double? Limg, double? NPlataLim, double CfSp, double CfEsEm, double CfUa, double CfPa, double CfFb)
        {
            return MainCalc.BankingRoundToSum((Limg ?? 0) * (NPlataLim ?? 0) * CfSp * CfEsEm * CfPa * CfUa * CfFb);
        }
        /// <summary>
        /// Adds the three quantities with null as 0 and rounds to 13 decimals using Math.Round's
        /// default to-even midpoint rule; MainCalc is not used.
        /// </summary>
        public double GetStatFactNewMog(double? Rsg1, double? Rsg2, double? Limg)
        {
            return Math.Round(((Rsg1 ?? 0) + (Rsg2 ?? 0) + (Limg ?? 0)), 13);
        }
        /// <summary>
        /// Totals three sums, null as 0, and rounds the total again through BankingRoundToSum.
        /// </summary>
        public double GetStatFactSEmiss(double? sumRsg1, double? sumRsg2, double? sumLimg)
        {
            return MainCalc.BankingRoundToSum((sumRsg1 ?? 0) + (sumRsg2 ?? 0) + (sumLimg ?? 0));
        }
        /// <summary>
        /// Eu is not nullable, unlike the other quantities; the rate is NPlataVsv, and CfSp is
        /// included.
        /// </summary>
        public double GetStatFactSumSl(double Eu, double? NPlataVsv, double CfSp, double CfEsEm, double CfPa, double CfUa, double CfFb)
        {
            return MainCalc.BankingRoundToSum(Eu * (NPlataVsv ?? 0) * CfSp * CfEsEm * CfPa * CfUa * CfFb);
        }
    }
}
