/*
 * Provides the calculator's list-maintenance helpers, a resolver for overlapping document active
 * days, rounding and day-count utilities, and the APG (associated petroleum gas) factor
 * calculations. The clear methods empty the calculator's shared collections and do nothing when a
 * collection is null. The APG methods read the report period, the calculator's own APG fields and
 * the ApgPolluterObjects and ApgPolluterOrgs lists, and return plain doubles. GetApgCfK_KI reads
 * the CF_Z and CF_I members, so those must hold current values before it runs. Each APG method
 * catches any exception and throws a new Exception carrying the message, plus the stack trace when
 * ExceptionDebugInfo is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelteVo
{
    internal partial class MainCalc : IMainCalc
    {
        #region --- Declares ---
        // Dates
        public static readonly DateTime DateMinValue = new DateTime(2000, 01, 01);

        /// <summary>
        /// Finds the first TotalOkato whose TOK_ID equals the argument, clears its object types and
        /// removes it from TotalOkatos. Returns true in every case, including when nothing matched.
        /// </summary>
        public bool DeleteTotalOkatoById(string TOK_ID)
        {
            TotalOkato totalOkatoSelected = null;
            for (int i = 0; i < GetTotalOkatoCount(); i++)
            {
                if (TOK_ID == TotalOkatos[i].TOK_ID)
                {
                    totalOkatoSelected = TotalOkatos[i];
                    break;
                }
            }

            if (totalOkatoSelected != null)
            {
                totalOkatoSelected.ClearObjTypes();
            }
            
            TotalOkatos.Remove(totalOkatoSelected);
            return true;
        }

        public double GetDoubleNull()
        {
            return 0;
        }

        public void ClearTotalOkato()
        {
            if (TotalOkatos != null)
            {
                TotalOkatos.Clear();
            }
        }

        public void ClearDocs()
        {
            if (Documents != null)
            {
                Documents.Clear();
            }
        }

        public void ClearTechReports()
        {
            if (TechReports != null)
            {
                TechReports.Clear();
            }
        }

        /// <summary>
        /// Creates an empty DocFact, registers it through AddAdditionalCalcDocFact and returns that
        /// same instance, so the caller fills in data on an item that is already in the list. The
        /// two methods below follow the same pattern for current and razm facts.
        /// </summary>
        public IDocFact AddNewAddCalcDocFactData()
        {
            DocFact addCalcDocFact = new DocFact();
            AddAdditionalCalcDocFact(addCalcDocFact);
            return addCalcDocFact;
        }

        public IDocFact AddNewCurCalcDocFactData()
        {
            DocFact curCalcDocFact = new DocFact();
            AddCurrentCalcDocFact(curCalcDocFact);
            return curCalcDocFact;
        }

        public IDocFact AddNewRazmDocFactData()
        {
            DocFact razmCalcFact = new DocFact();
            AddRazmCalcFact(razmCalcFact);
            return razmCalcFact;
        }

        public void ClearAdditionalCalcDocFacts()
        {
            if (AdditionalCalcDocFacts != null)
            {
                AdditionalCalcDocFacts.Clear();
            }
        }

        public void ClearCurrentCalcDocFacts()
        {
            if (CurrentCalcDocFacts != null)
            {
                CurrentCalcDocFacts.Clear();
            }
        }
        public void ClearRazmCalcFacts()
        {
            if (RazmCalcFacts != null)
            {
                RazmCalcFacts.Clear();
            }
        }

        public void ClearAeroPollutionMap()
        {
            if (AeroPollutionMaps != null)
            {
                AeroPollutionMaps.Clear();
            }
        }


        public void ClearAquaPollutionMap()
        {
            if (AquaPollutionMaps != null)
            {
                AquaPollutionMaps.Clear();
            }
        }

        public void ClearCFWS2016()
        {
            if (CFWS2016Coefficients != null)
            {
                CFWS2016Coefficients.Clear();
            }
        }

        /// <summary>
        /// Очистка Загрузки АПГ-установки
        /// </summary>
        public void ClearApgPolluterObjects()
        {
            if (ApgPolluterObjects != null)
                ApgPolluterObjects.Clear();
        }

        /// <summary>
        /// Очистка Организации загрузки АПГ-установки
        /// </summary>
        public void ClearApgPolluterOrgs()
        {
            if (ApgPolluterOrgs != null)
                ApgPolluterOrgs.Clear();
        }
        #endregion

        #region --- Customs ---

        /// <summary>
        /// Обработка пересечений по дням действия документов
        /// </summary>
        public void SolveIntersectsActiveTime(List<Document> Docs)
        {
            // First pass: each active document starts with every day of its ActiveTime counted as
            // solved. Days are indexed 1..366, so both arrays need at least 367 entries. Index 0
            // is never touched, and inactive documents keep whatever SolvedActiveTime they already
            // had.
            foreach (var doc in Docs.OrderBy(t => t.DOC_BEGIN_DATE))
                //Сначала заполняем все решенные пересечения,как все, описываемые данными документами
                //Заполняем только для активных документов
                if (doc.ActiveDoc)
                    for (int i = 1; i < 367; ++i)
                        doc.SolvedActiveTime[i] = doc.ActiveTime[i];//в решенных днях действия - дни действия

            // Second pass, in begin-date order: a document loses a day if any other active
            // document still holds that day as solved. Earlier documents are processed first, so
            // the last one in order keeps a shared day. Example: A, B and C all cover day 10. A
            // loses it because B and C hold it, B loses it because C holds it, and C keeps it
            // because A and B are already cleared.
            foreach (var doc in Docs.OrderBy(t => t.DOC_BEGIN_DATE))
            {
                // SolvedActiveDoc becomes true only if at least one of the document's active days
                // survives the check below.
                doc.SolvedActiveDoc = false;//Ставим по умолчанию его не активным
                for (int i = 1; i < 367; ++i)
                    //для рассматриваемого дня
                {
                    if (doc.ActiveTime[i])
                    {
                        foreach (var d in Docs)
                            if (doc.DOC_ID != d.DOC_ID && d.ActiveDoc && d.SolvedActiveTime[i])
                                //Ищем среди решенных в этот день, кроме нашего, который еще не решен
                                doc.SolvedActiveTime[i] = false;//если пересекается, то обнуляем, иначе останется решенным.

                        if (doc.SolvedActiveTime[i])
                            doc.SolvedActiveDoc = true;
                    }

                }
            }
        }
    #endregion


        #region --- Calculate Functions ---

        /// <summary>
        /// Округление до двух знаков (середина - от нуля)
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public double BankingRoundToSum(double d)
        {
            // Rounds through decimal, which keeps at most 15 significant digits of the double, so
            // a value like 2.675 becomes 2.675m and rounds to 2.68. Rounding the double directly
            // would give 2.67. Values outside the decimal range throw OverflowException.
            return Convert.ToDouble(Math.Round(Convert.ToDecimal(d), 2, MidpointRounding.AwayFromZero));
        }



        /// <summary>
        /// Получение количества дней в периоде без учета выходных
        /// </summary>
        /// <param name="beginDate">Начало периода</param>
        /// <param name="day">Количество дней</param>
        /// <returns></returns>
        public int GetDaysWithoutWeekendsInPeriod(DateTime beginDate, int day)
        {
            // Each Saturday or Sunday met raises the loop bound, so the result is the calendar-day
            // count needed to cover `day` weekdays from beginDate. Example: Friday with day=2
            // walks Fri, Sat (bound 3), Sun (bound 4), Mon and returns 4. Holidays are not
            // considered, and day ≤ 0 is returned unchanged.
            for (int i = 0; i < day; i++)
            {
                if (beginDate.DayOfWeek == DayOfWeek.Saturday || beginDate.DayOfWeek == DayOfWeek.Sunday)
                {
                    ++day;
                }

                beginDate = beginDate.AddDays(1);
            }

            return day;
        }

        /// <summary>
        /// Расчет фактического К(п-тов) недоплаты за отчётный период
        /// </summary>
        public double GetApgFactFactor()
        {
            try
            {
                var reportPeriod = new CalcPeriod(RPT_YEAR, RPT_PERIOD);

                double supException = 0;
                double totalBurning = 0;
                double totalOutput = 0;

                // The own-installation supply exception scales APG_SCOPE_SUPP by stop days over
                // working days. Example: 90-day period, 10 stop days, scope 800 gives 800·10/80 =
                // 100. Division is in double, so stop days equal to period days give Infinity or
                // NaN instead of throwing.
                supException = APG_SCOPE_SUPP * ((double)APG_PLAN_STOP / ((double)reportPeriod.Days - APG_PLAN_STOP));

                foreach (var polluter in ApgPolluterObjects)
                {
                    // Only objects that have APG_REG_SYS and are not in initial development
                    // contribute burning and output.
                    if (polluter.APG_REG_SYS && polluter.APG_INITIAL_DEV == false)
                    {
                        totalBurning = totalBurning + polluter.APG_BURNING;
                        totalOutput = totalOutput +
                                      polluter.APG_OUTPUT;
                    }
                }

                // Если разрешено использование с учетом организаций
                if (CM_APG_FACTOR == 1)
                {
                    foreach (var org in ApgPolluterOrgs)
                    {
                        if (org.APG_REG_SYS && org.APG_INITIAL_DEV == false)
                        {
                            // Each qualifying organisation adds its own supply exception with the
                            // same formula. The double denominator keeps the division
                            // floating-point.
                            supException = supException + (org.APG_SCOPE_SUPP *
                                                           (org.APG_PLAN_STOP / ((double)reportPeriod.Days -
                                                                                 org.APG_PLAN_STOP)));

                            totalBurning = totalBurning + org.APG_BURNING;
                            totalOutput = totalOutput + org.APG_OUTPUT;
                        }
                    }
                }

                // With no qualifying output the ratio is 1, giving 100. Example: burning 950,
                // exception 100, output 1000 gives 0.85, returned as 85.
                double tempRes = totalOutput != 0 ? ((totalBurning - supException) / totalOutput) : 1;

                return tempRes * 100;
            }
            catch (Exception e)
            {
                // The new exception takes the caught exception's InnerException, not the caught
                // exception itself, and its type becomes plain Exception.
                string m = e.Message;
                if (ExceptionDebugInfo)
                {
                    m = m + Environment.NewLine + e.StackTrace ;
                }
                throw new Exception(m, e.InnerException);
            }
        }

        /// <summary>
        /// Расчет фактического Z(т/т) недоплаты за отчётный период
        /// </summary>
        public double GetApgCfZ()
        {
            try
            {
                var reportPeriod = new CalcPeriod(RPT_YEAR, RPT_PERIOD);

                double supException = 0;
                double totalBurning = 0;
                double totalOutput = 0;

                supException = APG_SCOPE_SUPP * ((double)APG_PLAN_STOP / ((double)reportPeriod.Days - APG_PLAN_STOP));

                foreach (var polluter in ApgPolluterObjects)
                {
                    // Same sums as GetApgFactFactor, but objects with APG_VC_NONHC above 50 are
                    // excluded.
                    if (polluter.APG_REG_SYS && polluter.APG_INITIAL_DEV == false && polluter.APG_VC_NONHC <= 50)
                    {
                        totalBurning = totalBurning + polluter.APG_BURNING;
                        totalOutput = totalOutput +
                                      polluter.APG_OUTPUT;
                    }
                }

                // Если разрешено использование с учетом организаций
                if (CM_APG_FACTOR == 1)
                {
                    foreach (var org in ApgPolluterOrgs)
                    {
                        if (org.APG_REG_SYS && org.APG_INITIAL_DEV == false)
                        {
                            // The organisation's supply exception is added whether or not its
                            // APG_VC_NONHC passes the check below. Only burning and output are
                            // filtered.
                            supException = supException + (org.APG_SCOPE_SUPP *
                                                           (org.APG_PLAN_STOP / ((double)reportPeriod.Days -
                                                                                 org.APG_PLAN_STOP)));

                            if (org.APG_VC_NONHC <= 50)
                            {
                                totalBurning = totalBurning + org.APG_BURNING;
                                totalOutput = totalOutput +
                                              org.APG_OUTPUT;
                            }
                        }
                    }
                }

                double tempRes = totalOutput != 0 ? ((totalBurning - supException) / totalOutput) : 1;

                return tempRes * 100;
            }
            catch (Exception e)
            {
                string m = e.Message;
                if (ExceptionDebugInfo)
                {
                    m = m + Environment.NewLine + e.StackTrace;
                }
                throw new Exception(m, e.InnerException);
            }
        }

        /// <summary>
        /// Расчет фактического ^i коэффициента отношения затрат на эксплуатацию и 
        /// техническое обслуживание к балансовой стоимости АПГ-установок
        /// </summary>
        public double GetApgCfI()
        {
            try
            {
                double totalOperMaintanceCost = 0;
                double sumApgStk = 0;

                // Organisations are summed without the registration, initial-development or
                // CM_APG_FACTOR checks used by the other APG methods.
                foreach (var org in ApgPolluterOrgs)
                {
                    totalOperMaintanceCost = totalOperMaintanceCost + org.APG_SUM_EXPENSES;
                    sumApgStk = sumApgStk + org.APG_STK;
                }

                foreach (var polluter in ApgPolluterObjects)
                {
                    sumApgStk = sumApgStk + polluter.APG_STK;
                }

                totalOperMaintanceCost = totalOperMaintanceCost + APG_SUM_EXPENSES;
                // Example: organisation expenses 30 plus own expenses 20 over a total APG_STK of
                // 500 gives 0.1. A zero stock sum returns 1.
                return sumApgStk != 0 ? totalOperMaintanceCost / sumApgStk : 1;
            }
            catch (Exception e)
            {
                string m = e.Message;
                if (ExceptionDebugInfo)
                {
                    m = m + Environment.NewLine + e.StackTrace ;
                }
                throw new Exception(m, e.InnerException);
            }
        }
        
        /// <summary>
        /// Расчет фактических К и К(и-тов) платы за сверхлимитные выбросы АПГ-установок
        /// </summary>
        public void GetApgCfK_KI(string OBJ_ID, DateTime beginDate, out double CF_K, out double CF_KI)
        { 
            try
            {
                // Both factors stay at 1 when CF_Z is 5 or less or when no object matches OBJ_ID.
                CF_K = 1;
                CF_KI = 1;

                if (CF_Z > 5)
                {
                    foreach (var polluter in ApgPolluterObjects)
                    {
                        if (polluter.OBJ_ID == OBJ_ID)
                        {
                            if (polluter.APG_REG_SYS)
                            {
                                // && binds tighter than ||, so either a yearly output above 5 or a
                                // non-hydrocarbon share above 50 triggers the coefficient lookup.
                                // Otherwise both factors remain 1.
                                if (APG_YEAR_OUTPUT != 0 && APG_YEAR_OUTPUT > 5 ||
                                    polluter.APG_VC_NONHC > 50)
                                {
                                    // Takes the most recent CF_K coefficient dated on or before
                                    // beginDate, falling back to 1 when none exists.
                                    var CFKValues = PayCoefficients.Where(t => t.CP_CODE == "CF_K" && t.CP_DATE <= beginDate).OrderByDescending(t => t.CP_DATE).ToList();

                                    CF_K = CFKValues.Count > 0 ? CFKValues.FirstOrDefault().CP_VALUE : 1;

                                    if (APG_SUM_EXPENSES == 0)
                                    {
                                        CF_KI = CF_K;
                                    }
                                    else
                                    {
                                        // CF_KI is reduced by the CF_I share but never falls below
                                        // 1. Example: CF_K 100 and CF_I 0.1 give 90. With CF_I of
                                        // 1 or more, CF_KI stays 1.
                                        if (CF_I < 1)
                                        {
                                            CF_KI = Math.Max((1 - CF_I) * CF_K, 1);
                                        }
                                    }
                                }

                                // A registered matching object ends the search. An unregistered
                                // match falls through to the fixed value of 120 and the loop
                                // continues, so a later object with the same OBJ_ID can overwrite
                                // it.
                                break;
                            }

                            CF_K = 120;
                            CF_KI = CF_K;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                string m = e.Message;
                if (ExceptionDebugInfo)
                {
                    m = m + Environment.NewLine + e.StackTrace;
                }
                throw new Exception(m, e.InnerException);
            }
        }
    #endregion
    }
}
