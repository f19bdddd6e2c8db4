/*
 * Assembles a report model for one calculation-payment id. It loads header fields, factor rows and
 * expense rows through the business layer, splits the factors into object and organization lists
 * with headers and summary rows, and sorts the expenses into display order. GetData fills every
 * list itself. When CmApgFactor is 1 (a stored null becomes 2), it also builds the organization
 * lists, a summary row and extra expense headers; otherwise those lists stay null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenbeZa.BusinessLayer;
using CaltaVia;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;

namespace BelneVia.Model
{
    public class Apg
    {
        public byte RptPeriod { get; set; }
        public short RptYear { get; set; }
        public string OrgName { get; set; }
        public string ChiefPost { get; set; }
        public string Date { get; set; }
        public byte? CmApgFactor { get; set; }
        public string GrpApgName { get; set; }
        public decimal? FactApgFactor { get; set; }
        public decimal? IntegrApgFactor { get; set; }
        public decimal? CcApgFactor { get; set; }
        public decimal Cc1ApgFactor { get; set; }
        public decimal? ApgSumExpenses { get; set; }
        public decimal STotalWoRegSys { get; set; }
        /// <summary>
        /// Holds every loaded factor row before it is split into the public lists.
        /// </summary>
        List<Factor> Factors { get; set; }
        /// <summary>
        /// Contains the object header plus only the rows that fail the selection test in GetData,
        /// whereas FactorsObj gets the header and every object row.
        /// </summary>
        public List<Factor> FactorsObj1 { get; set; }
        /// <summary>
        /// Semicolon-separated text of the object rows that pass the selection test; FactorsOrg2 is
        /// the same for organization rows.
        /// </summary>
        public string FactorsObj2 { get; set; }
        public List<Factor> FactorsOrg1 { get; set; }
        public string FactorsOrg2 { get; set; }
        public List<Factor> FactorsObj { get; set; }
        public List<Factor> FactorsOrg { get; set; }
        public List<Expense> Expenses { get; set; }

        public static Apg GetData(string cpId)
        {
            const int vcNonHcMin = 50;
            const int yearOutputMax = 5;
            const int factApgFactorDef = 1;

            string str;

            Apg apg = ApplicationFacade.TheBusinessLayer.CalcPaymentLogic.GetCalcPayment<Apg>(cpId, x => new Apg()
                {
                    RptPeriod = x.RptPeriod,
                    RptYear = x.RptYear,
                    OrgName = x.Organization.Sname,
                    ChiefPost = x.Organization.ChiefPost,
                    CmApgFactor = x.CmApgFactor ?? 2,
                    GrpApgName = x.GrpApgName,
                    FactApgFactor = x.FactApgFactor,
                    IntegrApgFactor = x.IntegrApgFactor,
                    CcApgFactor = x.CcApgFactor,
                    ApgSumExpenses = x.ApgSumExpenses
                });

            apg.Factors = ApplicationFacade.TheBusinessLayer.CalcPaymentLogic.GetFactors(cpId, f => f.Select(t => new Factor
                {
                    Name = (t.CObjectId == null) ? t.Organization.Sname : t.CObject.Name,
                    Output = t.Output,
                    Burning = t.Burning,
                    InitialDev = t.InitialDev,
                    VcNonHc = t.VcNonHc,
                    FactFactor = t.FactFactor,
                    STotal = t.STotal,
                    Stk = t.Stk,
                    STotalI = t.STotalI,
                    StkI = t.StkI,
                    BurningZle = t.BurningZle,
                    BurningZm = t.BurningZm,
                    SumExpenses = t.SumExpenses,
                    YearOutput = t.YearOutput,
                    STotalWoRegSys = t.STotalWoRegSys,
                    IsOrg = t.CObjectId == null
                }));

            // Any period outside 1..4 leaves only the year in Date, with no quarter prefix.
            string period = apg.RptPeriod > 0 && apg.RptPeriod < 5 ? apg.RptPeriod + " квартал " : "";
            apg.Date = period + apg.RptYear + " г.";

            apg.FactorsObj = new List<Factor>() { new Factor() { Name = "I. " + apg.OrgName } };
            // Shares the same header Factor instance as FactorsObj, so changing one header changes
            // both.
            apg.FactorsObj1 = new List<Factor>() { apg.FactorsObj.First() };

            if (apg.CmApgFactor == 1)
            {
                apg.FactorsOrg = new List<Factor>() { new Factor() { Name = "II. " + apg.GrpApgName } };
                apg.FactorsOrg1 = new List<Factor>() { apg.FactorsOrg.First() };
            }

            foreach (Factor f in apg.Factors)
            {
                // A row is selected if it has InitialDev, if VcNonHc is above 50, or if it is an
                // organization row with YearOutput below 5. Selected rows go into the text and the
                // full list only; every other row goes into both the "1" list and the full list.
                if (f.InitialDev || f.VcNonHc > vcNonHcMin || (f.IsOrg && f.YearOutput < yearOutputMax))
                {
                    // Output and Burning are appended only when present, e.g. name "A", Output 10,
                    // no Burning gives "A, 10; ".
                    str = f.Name + (f.Output.HasValue ? ", " + f.Output.ToString() : "") + (f.Burning.HasValue ? ", " + f.Burning.ToString() : "") + "; ";

                    if (f.IsOrg)
                    {
                        apg.FactorsOrg2 += str;
                        // The null-conditional is needed because the organization lists exist only
                        // when CmApgFactor is 1. Otherwise organization rows reach only the text
                        // field.
                        apg.FactorsOrg?.Add(f);
                    }
                    else
                    {
                        apg.FactorsObj2 += str;
                        apg.FactorsObj.Add(f);
                    }
                }
                else
                {
                    if (f.IsOrg)
                    {
                        apg.FactorsOrg1?.Add(f);
                        apg.FactorsOrg?.Add(f);
                    }
                    else
                    {
                        apg.FactorsObj1.Add(f);
                        apg.FactorsObj.Add(f);
                    }
                }
            }

            if (apg.CmApgFactor == 1)
            {
                // Inserting at index 1 puts the organization's own summary right after the group
                // header. The sums include the header row, whose null values Sum skips.
                apg.FactorsOrg1.Insert(1, new Factor()
                {
                    Name = apg.OrgName,
                    Output = apg.FactorsObj1.Sum(t => t.Output),
                    Burning = apg.FactorsObj1.Sum(t => t.Burning),
                    FactFactor = apg.FactApgFactor,
                    BurningZle = apg.FactorsObj1.Sum(t => t.BurningZle),
                    BurningZm = apg.FactorsObj1.Sum(t => t.BurningZm)
                });

                apg.FactorsOrg.Insert(1, new Factor()
                {
                    Name = apg.OrgName,
                    STotal = apg.FactorsObj.Sum(t => t.STotal),
                    Stk = apg.FactorsObj.Sum(t => t.Stk),
                    FactFactor = apg.FactApgFactor,
                    STotalI = apg.FactorsObj.Sum(t => t.STotalI),
                    StkI = apg.FactorsObj.Sum(t => t.StkI)
                });

                // Null values count as 0 here. STotalWoRegSys stays 0 when CmApgFactor is not 1.
                apg.STotalWoRegSys = apg.FactorsOrg.Sum(t => t.STotalWoRegSys ?? 0);
            }

            // The minus binds tighter than ??, so this is (1 - CcApgFactor) ?? 0. For example, 0.3
            // gives 0.7 and null gives 0.
            apg.Cc1ApgFactor = factApgFactorDef - apg.CcApgFactor ?? 0M;

            apg.Expenses = ApplicationFacade.TheBusinessLayer.CalcPaymentLogic.GetExpenses(cpId, f => f.Select(t => new Expense()
                {
                    Name = t.ObjName ?? t.Organization.Sname,
                    ObjPurpose = t.ObjPurpose,
                    Type = t.Type,
                    DocDetails = t.DocDetails,
                    MasteredExpend = t.MasteredExpend,
                    Sum1 = t.Sum1,
                    Sum2 = t.Sum2,
                    Sum3 = t.Sum3,
                    Sum4 = t.Sum4,
                    Order = (byte)(t.ObjName == null ? 4 : 1)
                }));

            if (apg.CmApgFactor == 1)
            {
                // After sorting, these rows fall in order: object expenses (1), the total row (2),
                // the group header (3), then organization expenses (4). The position of Insert(0)
                // does not matter because the sort follows.
                apg.Expenses.Add(new Expense() { Name = "Итого: ", Order = 2 });
                apg.Expenses.Insert(0, new Expense() { Name = "II. " + apg.GrpApgName, Order = 3 });
            }

            // OrderBy is stable, so rows that share an order keep the sequence they were loaded
            // in.
            apg.Expenses = apg.Expenses.OrderBy(t => t.Order).ToList();

            // This header is added after sorting, which keeps it first in every case.
            apg.Expenses.Insert(0, new Expense() { Name = "I. " + apg.OrgName, Order = 0 });

            return apg;
        }
    }
}
