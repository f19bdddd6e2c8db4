/*
 * Reads, saves and recalculates waste placement fact rows that belong to one waste payment record,
 * along with their links to documents, using Entity Framework. Every public method opens and
 * disposes its own MainContext, so no tracked entities carry over between calls; read-only methods
 * switch off automatic change detection. CreateOrUpdate chooses between Create and Update by
 * whether the Id is empty, and both copy values through FillFields. RecalcFacts loads the given
 * facts, rows from earlier quarters and document rows into the calculation object from
 * Common.CLMain. It then runs DoCalculation and copies the results back onto the same fact
 * objects, which the caller saves afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.Data.Entity.Validation;

using CaltaVia;
using BelteVo;

using FenbeZa.BusinessLayer.ApplicationFacade;
using DalsaZo;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    public class CpWasteFactLogic : ICpWasteFactLogic
    {
        /// <summary>
        /// Returns the facts of one payment record, where CpWastePaymentId equals cpId, ordered by
        /// LineNum. The caller's projection is composed onto the query before ToList.
        /// </summary>
        public List<T> GetCpWasteFactsFilter<T>(string cpId, Func<IQueryable<CpWasteFactEntity>, IQueryable<T>> projectionMethod)
        {
            using (MainContext context = new MainContext())
            {
                // Nothing is saved here, so change detection is off to save work on
                // materialization.
                context.Configuration.AutoDetectChangesEnabled = false;

                // ToList must run before the context is disposed. Returning the unmaterialized
                // query would fail on later enumeration.
                return projectionMethod(context.CpWasteFacts.Where(t => t.CpWastePaymentId == cpId).OrderBy(t => t.LineNum)).ToList();
            }
        }

        public List<T> GetCpWasteFacts<T>(Func<IQueryable<CpWasteFactEntity>, IQueryable<T>> projectionMethod)
        {
            using (MainContext context = new MainContext())
            {
                context.Configuration.AutoDetectChangesEnabled = false;

                // No filter is applied, so the projection alone decides which rows and columns are
                // loaded.
                return projectionMethod(context.CpWasteFacts).ToList();
            }
        }

        public T GetCpWasteFact<T>(string cpFactId, Func<CpWasteFactEntity, T> projectionMethod)
        {
            using (MainContext context = new MainContext())
            {
                context.Configuration.AutoDetectChangesEnabled = false;

                // Find looks up the primary key. When no row matches it yields null, and that null
                // is passed to projectionMethod.
                return projectionMethod(context.CpWasteFacts.Find(cpFactId));
            }
        }

        public void CreateOrUpdate(ICpWasteFact data)
        {
            try
            {
                // A null or empty Id marks an unsaved fact, which gets a new key and line number
                // in Create.
                if (string.IsNullOrEmpty(data.Id))
                {
                    Create(data);
                }
                else
                {
                    Update(data);
                }
            }
            catch (DbEntityValidationException ex)
            {
                // Only the first error of the first failed entity becomes the message, and the
                // original message is used when that error is null. The rebuilt exception keeps
                // the inner exception but not the validation result list.
                throw new DbEntityValidationException((ex.EntityValidationErrors.First() as DbEntityValidationResult) != null && (ex.EntityValidationErrors.First() as DbEntityValidationResult).ValidationErrors.First() != null ? (ex.EntityValidationErrors.First() as DbEntityValidationResult).ValidationErrors.First().ErrorMessage : ex.Message, ex.InnerException);
            }
            catch (System.Data.Entity.Infrastructure.DbUpdateException ex)
            {
                // If the second-level inner exception mentions the unique key UK_CP_WASTE_FACT,
                // the message is replaced by user text. That text says the waste name, hazard
                // class and formation/placement clarification must be unique, and asks the user to
                // edit the class or clarification. Otherwise the original message is kept. The new
                // exception has no inner exception.
                throw new System.Data.Entity.Infrastructure.DbUpdateException(ex.InnerException != null && ex.InnerException.InnerException != null && ex.InnerException.InnerException.Message.Contains("UK_CP_WASTE_FACT") ? "Нарушение уникальности в размещении отходов по видам: Наименование отхода, Класс опасности, Уточнение образования/размещения отходов." + Environment.NewLine + "Отредактируйте Класc опасности или Уточнение образования/размещения отходов." : ex.Message);
            }
            catch (Exception ex)
            {
                // Any other failure is rethrown as a base Exception with the same message and
                // inner exception, so callers lose the original exception type.
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        public void Create(ICpWasteFact data)
        {
            using (MainContext context = new MainContext())
            {
                CpWasteFactEntity dbEntity = new CpWasteFactEntity();
                // RecalcFacts later treats Ids of exactly 32 characters as stored keys and clears
                // any other Id.
                dbEntity.Id = Common.NewGuid();
                // The line number comes from a separate query that runs before this insert. It is
                // written onto data first so that FillFields copies it into the entity.
                data.LineNum = GetNextLineNumberInCpWasteFact(data.CpWastePaymentId);
                FillFields(data, ref dbEntity);

                context.CpWasteFacts.Add(dbEntity);
                context.SaveChanges();

                // Writing the key back means a later CreateOrUpdate with this object goes to
                // Update.
                data.Id = dbEntity.Id;
            }
        }

        public void Update(ICpWasteFact data)
        {
            using (MainContext context = new MainContext())
            {
                // The entity found here is tracked. FillFields overwrites every mapped field,
                // including LineNum and CpWastePaymentId, with values from data, and change
                // detection stays on so SaveChanges writes them.
                var dbEntity = context.CpWasteFacts.Find(data.Id);
                FillFields(data, ref dbEntity);
                context.SaveChanges();
            }
        }

        public void Delete(string cpFactId)
        {
            using (MainContext context = new MainContext())
            {
                // The row is loaded by key first because Remove needs a tracked instance.
                context.CpWasteFacts.Remove(context.CpWasteFacts.Find(cpFactId));
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Inserts the fact-document link or updates its limit. The existence check uses this
        /// context, but AddDoc and UpdateDoc each open their own.
        /// </summary>
        public void CreateOrUpdateDoc(string cpFactId, string docId, decimal razmlimit)
        {
            using (MainContext context = new MainContext())
            {
                if (context.CpWasteFactDocs.Any(t => t.CpWasteFactId == cpFactId && t.DocId == docId))
                {
                    UpdateDoc(cpFactId, docId, razmlimit);
                }
                else
                {
                    AddDoc(cpFactId, docId, razmlimit);
                }
            }
        }

        /// <summary>
        /// Creates a link row between a fact and a document that stores the placement limit amount
        /// razmlimit.
        /// </summary>
        public void AddDoc(string cpFactId, string docId, decimal razmlimit)
        {
            using (MainContext context = new MainContext())
            {
                CpWasteFactEntity cpWasteFactEntity = context.CpWasteFacts.Find(cpFactId);
                ICollection<CpWasteFactDocEntity> factDocs = cpWasteFactEntity.CpWasteFactDocs;
                CpWasteFactDocEntity factDoc = new CpWasteFactDocEntity();

                factDoc.Doc = context.Docs.Find(docId);
                factDoc.CpWasteFact = cpWasteFactEntity;
                factDoc.RazmLimit = razmlimit;

                // Both navigation properties are set, and the row is added through the fact's
                // collection, so SaveChanges inserts it with keys taken from the fact and the
                // document.
                factDocs.Add(factDoc);

                context.SaveChanges();
            }
        }

        public void UpdateDoc(string cpFactId, string docId, decimal razmlimit)
        {
            using (MainContext context = new MainContext())
            {
                // Find takes the composite key in the order the entity declares it, here fact id
                // then document id.
                var factDocEntity = context.CpWasteFactDocs.Find(cpFactId, docId);
                factDocEntity.RazmLimit = razmlimit;
                context.SaveChanges();
            }
        }

        public bool ExistsDoc(string cpFactId, string docId)
        {
            using (MainContext context = new MainContext())
            {
                context.Configuration.AutoDetectChangesEnabled = false;

                return context.CpWasteFactDocs.Any(t => t.CpWasteFactId == cpFactId && t.DocId == docId);
            }
        }

        public void DeleteDoc(string cpFactId, string docId)
        {
            using (MainContext context = new MainContext())
            {
                context.CpWasteFactDocs.Remove(context.CpWasteFactDocs.Find(cpFactId, docId));
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Keeps only the links whose DocId appears in DocIdList and removes the fact's other
        /// links. An empty list removes every link of the fact.
        /// </summary>
        public void DeleteInvalidDocs(string cpFactId, List<string> DocIdList)
        {
            using (MainContext context = new MainContext())
            {
                foreach (var EntRemove in context.CpWasteFactDocs.Where(t => t.CpWasteFactId == cpFactId && !DocIdList.Contains(t.DocId)))
                {
                    context.CpWasteFactDocs.Remove(EntRemove);
                }
                // All removals are saved together in one SaveChanges call.
                context.SaveChanges();
            }
        }

        public void DeleteDocs(string cpFactId)
        {
            using (MainContext context = new MainContext())
            {
                // Clears the fact's link collection and saves, detaching every document from the
                // fact in one call.
                context.CpWasteFacts.Find(cpFactId).CpWasteFactDocs.Clear();
                context.SaveChanges();
            }
        }

        public short GetNextLineNumberInCpWasteFact(string cpId)
        {
            using (MainContext context = new MainContext())
            {
                context.Configuration.AutoDetectChangesEnabled = false;

                var factQuery = context.CpWasteFacts.Where(t => t.CpWastePaymentId == cpId);

                // Any() is checked first because Max over an empty set would throw.
                return (short)(factQuery.Any() ? factQuery.Max(t => t.LineNum) + 1 : 1);
            }
        }

        /// <summary>
        /// Copies every editable value from data onto the entity. Id is not copied, WSindType takes
        /// data.Code, and OrgPollutantId takes data.OrgPolId.
        /// </summary>
        private void FillFields(ICpWasteFact data, ref CpWasteFactEntity cpWasteFactEntity)
        {
            cpWasteFactEntity.LineNum = data.LineNum;
            cpWasteFactEntity.NoneFKKOName = data.NoneFKKOName;
            cpWasteFactEntity.WSindType = data.Code;
            cpWasteFactEntity.WSType = data.WSType;
            cpWasteFactEntity.Limit = data.Limit;
            cpWasteFactEntity.FRazmLimit = data.FRazmLimit;
            cpWasteFactEntity.FRazmSVLimit = data.FRazmSVLimit;
            cpWasteFactEntity.Forming = data.Forming;
            cpWasteFactEntity.Arrival = data.Arrival;
            cpWasteFactEntity.ISPOTX = data.ISPOTX;
            cpWasteFactEntity.SOTX = data.SOTX;
            cpWasteFactEntity.Drpred = data.Drpred;
            cpWasteFactEntity.DrpredIsp = data.DrpredIsp;
            cpWasteFactEntity.DrpredOb = data.DrpredOb;
            cpWasteFactEntity.DrpredHr = data.DrpredHr;
            cpWasteFactEntity.DrpredZah = data.DrpredZah;
            cpWasteFactEntity.DrpredRaz = data.DrpredRaz;
            cpWasteFactEntity.AccumWaste = data.AccumWaste;
            cpWasteFactEntity.Razm = data.Razm;
            cpWasteFactEntity.RazmLimit = data.RazmLimit;
            cpWasteFactEntity.RazmSVLimit = data.RazmSVLimit;
            cpWasteFactEntity.ACCUMUL_3Y = data.ACCUMUL_3Y;
            cpWasteFactEntity.NPlataLimit = data.NPlataLimit;
            cpWasteFactEntity.CfFb = data.CfFb;
            cpWasteFactEntity.CfSp = data.CfSp;
            cpWasteFactEntity.TotalLCostLim = data.TotalLCostLim;
            cpWasteFactEntity.TotalLCostSVLim = data.TotalLCostSVLim;
            cpWasteFactEntity.SWaste = data.SWaste;
            cpWasteFactEntity.CpWastePaymentId = data.CpWastePaymentId;
            cpWasteFactEntity.UnitMeasureId = data.UnitMeasureId;
            cpWasteFactEntity.OrgPollutantId = data.OrgPolId;
            cpWasteFactEntity.BpAccumWaste = data.BpAccumWaste;
            cpWasteFactEntity.WsDispType = data.WsDispType;
            cpWasteFactEntity.CfWs2016 = data.CfWs2016;
            cpWasteFactEntity.CalcMode = data.CalcMode;
            cpWasteFactEntity.AccumWaste11 = data.AccumWaste11;
            cpWasteFactEntity.DrpredTko = data.DrpredTko;
            cpWasteFactEntity.CfSl = data.CfSl;
        }

        public List<T> GetCpWasteFactsFilterOkatoId<T>(string cpOkatoId, Func<IQueryable<CpWasteFactEntity>, IQueryable<T>> projectionMethod)
        {
            // Reuses GetCpWasteFacts so that the OKATO filter and the caller's projection run
            // inside its context.
            return GetCpWasteFacts(t =>
            {
                // Matches facts through their payment's CpTotalOkato navigation, so cpOkatoId is a
                // CpTotalOkato key.
                return projectionMethod(t.Where(a => a.CpWastePayment.CpTotalOkato.Id == cpOkatoId));
            });
        }

        /// <summary>
        /// Sums accumulated waste from the matching facts of the previous report, the one before
        /// the report owning cpTotalOkatoId. Razm is added when Common.UseConstLimit allows it.
        /// Returns 0 when there is no previous report.
        /// </summary>
        public decimal CalcAccumWasteinLastPeriods(string cpTotalOkatoId, string orgPollutionId, string cobjectId, string cobjectTerrId)
        {
            decimal result = 0;

            using (MainContext context = new MainContext())
            {
                context.Configuration.AutoDetectChangesEnabled = false;

                var cpTotalOkato = context.CpTotalOkatos.Find(cpTotalOkatoId);
                var calc = cpTotalOkato.CalcPayment;

                // The query is typed as IEnumerable. The later Where and OrderBy calls therefore
                // run in memory over all of the organization's reports that have CpmState set.
                IEnumerable<CalcPaymentEntity> calcQuery = context.CalcPayments.Where(cp => cp.Organization.Id == calc.Organization.Id && cp.CpmState);

                if (calc.RptPeriod == 0 || calc.RptPeriod == 5)
                {
                    // For periods 0 and 5 it looks at the prior year's periods 0 and 4. Period 0
                    // sorts ahead of 4, and within each period the highest NumbCorRpt comes first.
                    calcQuery = calcQuery.Where(cp => (cp.RptYear == calc.RptYear - 1) && (cp.RptPeriod == 0 || cp.RptPeriod == 4))
                        .OrderBy(t => t.RptPeriod).ThenByDescending(t => t.NumbCorRpt);
            }
            else if (calc.RptPeriod > 1)
            {
                // For periods above 1 it takes the latest correction of the previous period in the
                // same year. For example, period 3 of a year uses period 2 of that year.
                calcQuery = calcQuery.Where(calcPay => calcPay.RptYear == calc.RptYear && calcPay.RptPeriod == calc.RptPeriod - 1)
                    .OrderByDescending(calcPay => calcPay.NumbCorRpt);
            }
            else // calc.RptPeriod == 1
            {
                // Period 1, and any other remaining value, falls back to period 4 of the prior
                // year.
                calcQuery = calcQuery.Where(calcPay => calcPay.RptYear == calc.RptYear - 1 && calcPay.RptPeriod == 4)
                    .OrderByDescending(calcPay => calcPay.NumbCorRpt);
            }

            // calc now holds the previous report rather than the current one, or null when none
            // was found.
            calc = calcQuery.FirstOrDefault();

            if (calc != null)
            {
                // Keeps facts of that report for the same OKATO and the same organization
                // pollutant. The later Where calls run in memory because of the IEnumerable type.
                IEnumerable<CpWasteFactEntity> query = context.CpWasteFacts.Where(t => t.CpWastePayment.CpTotalOkato.CalcPayment.Id == calc.Id
                    && t.CpWastePayment.CpTotalOkato.OkatoId == cpTotalOkato.Okato.Id
                    && t.OrgPollutant.Id == orgPollutionId);

                // A null cobjectId matches only facts that have no object. A non-null id requires
                // an exact match. The territory filter below follows the same rule.
                if (cobjectId != null)
                {
                    query = query.Where(f => f.CpWastePayment.CObjectId != null && f.CpWastePayment.CObjectId == cobjectId);
                }
                else
                {
                    query = query.Where(f => f.CpWastePayment.CObjectId == null);
                }

                if (cobjectTerrId != null)
                {
                    query = query.Where(f => f.CpWastePayment.CObjectTerrId != null && f.CpWastePayment.CObjectTerrId == cobjectTerrId);
                }
                else
                {
                    query = query.Where(f => f.CpWastePayment.CObjectTerrId == null);
                }

                // Null AccumWaste and Razm values count as 0. For example, AccumWaste 2 and 3 with
                // Razm 1 and null give 6 when UseConstLimit is true, and 5 when it is false.
                result = query.Sum(f => f.AccumWaste ?? 0) + ((Common.UseConstLimit(cobjectId) ? query.Sum(f => f.Razm ?? 0) : 0));
            }
        }

        return result;
    }
        /// <summary>
        /// Метод возвращает признак определения сведений при введении новой характеристики объекта
        /// (Используется в Сводных данных и начислениях).
        /// WsIndType
        /// 1 - Определен на территории муниципального образования
        /// 2 - Определен на объекте размещения отходов
        /// 3 - При определении отходов в организации
        /// 4 - На территории объекта негативного воздействия
        /// 5 - На объекте негативного воздействия
        /// </summary>
        /// <param name="orgId"> Id организации </param>
        /// <param name="cobjectTerrId"> егрпо объекта НВОС </param>
        /// <param name="wasteClass"> Класс опасности отхода </param>
        /// <returns> Признак определения сведений(WsIndType) </returns>
        public byte? GetWsIndType(string orgId, string cobjectTerrId, byte? wasteClass)
        {
            using (MainContext context = new MainContext())
            {
                context.Configuration.AutoDetectChangesEnabled = false;
                byte? wsIndType = null;

                // Only hazard class 5 gets a value. Every other class, including null, returns
                // null.
                if (wasteClass == 5)
                {
                    if (!string.IsNullOrEmpty(cobjectTerrId))
                    {
                        // The value set on the territory object takes precedence over the
                        // organization's value.
                        wsIndType = context.CObjects.Find(cobjectTerrId).WsIndType;
                    }
                    // Used when the territory gives nothing: the organization's value first, then
                    // 3. For example, class 5 with no territory and no value on the organization
                    // gives 3.
                    wsIndType = wsIndType ?? (context.Organizations.Find(orgId).WsIndType ?? 3);
                }

                return wsIndType;
            }
        }

        /// <summary>
        /// Sets WSType on every fact of the organization pollutant whose report has CpmClose false,
        /// so facts in closed reports keep their value.
        /// </summary>
        public void SetWSTypeByOrgPollutant(string orgPollutantId, byte? wsType)
        {
            using (MainContext context = new MainContext())
            {
                // ToList loads the rows before the loop changes them, and SaveChanges writes all
                // changes at once.
                foreach (var fact in context.CpWasteFacts.Where(w => w.OrgPollutant.Id == orgPollutantId
                    && w.CpWastePayment.CpTotalOkato.CalcPayment.CpmClose == false).ToList())
                {
                    fact.WSType = wsType;
                }

                context.SaveChanges();
            }
        }

        /// <summary>
        /// Runs the calculation for the facts in fList and writes the results back onto those
        /// objects. fList[0] is read, so the list must not be empty, and its first fact's payment
        /// id selects the object used for all facts. When factId is given, only that fact receives
        /// results.
        /// </summary>
        public void RecalcFacts(List<ICpWasteFact> fList, string factId)
        {
            IMainCalc calc = Common.CLMain.GetMainCalc();

            IObjTypeWaste objTypeWaste = calc.GetObjTypeWasteById(fList[0].CpWastePaymentId);

            // Deletes entry 0 again and again until the count reaches zero, so only the facts
            // added below take part in the calculation.
            while (objTypeWaste.GetPollutionCount() > 0)
                objTypeWaste.DeletePollutionById(objTypeWaste.GetPollutionByNum(0).WST_ID);

            using (MainContext context = new MainContext())
            {
                context.Configuration.AutoDetectChangesEnabled = false;

                // The additional document rows are kept for all facts together, so they are
                // cleared once before the facts are added. Rows from an earlier run must not
                // carry over.
                calc.ClearAdditionalCalcDocFacts();

                //'''Очищение таблицы CURRENT_CALC_DOC_FACT
                calc.ClearCurrentCalcDocFacts();

                // Facts of the same waste share their earlier-period rows, which are added once.
                var loadedPrevDocs = new HashSet<CpWasteFactDocEntity>();

                foreach (ICpWasteFact f in fList)
                {
                    IWastePollution wastePollution = objTypeWaste.AddNewWastePollution();
                    short mayLineNum = fList.Max(t => t.LineNum);

                    if (f.Id == null)
                    {
                        mayLineNum++;
                        // The temporary Id is the line number as a string. It links the fact to
                        // its calculated row and is cleared at the end because it is not 32
                        // characters long.
                        f.Id = mayLineNum.ToString();
                        f.LineNum = mayLineNum;
                    }

                    wastePollution.WST_ID = f.Id;
                    wastePollution.AP_ID = f.OrgPolId;

                    var calcPayment = context.CpTotalOkatos.Find(f.CpTotalOkatoId).CalcPayment;
                    var orgPollutant = context.OrgPollutants.Find(f.OrgPolId);
                    // WASTE_ID stays unset when the organization pollutant has no linked waste.
                    if (orgPollutant.Waste != null)
                    {
                        wastePollution.WASTE_ID = orgPollutant.Waste.Id;
                    }
                    // A missing NDate is passed as DateTime.MinValue.
                    wastePollution.POL_NDATE = orgPollutant.NDate ?? DateTime.MinValue;
                    wastePollution.RowNum = (int)f.LineNum;
                    wastePollution.ARRIVAL = Convert.ToDouble(f.Arrival);
                    wastePollution.WSTYPE = f.WSType ?? 0;
                    wastePollution.WSIND_TYPE = f.Code ?? 0;
                    wastePollution.CALC_MODE = f.CalcMode;

                    // When WSP_TKO is 0, the detailed accumulation and formation inputs are
                    // passed. Otherwise they are left at the calculation's defaults.
                    if (objTypeWaste.WSP_TKO == 0)
                    {
                        wastePollution.WSDISP_TYPE = f.WsDispType ?? 0;
                        wastePollution.BP_ACCUM_WASTE = Convert.ToDouble(f.BpAccumWaste);
                        wastePollution.FORMING = Convert.ToDouble(f.Forming);
                        wastePollution.ISPOTX = Convert.ToDouble(f.ISPOTX);
                        wastePollution.SOTX = Convert.ToDouble(f.SOTX);
                        wastePollution.DRPRED = Convert.ToDouble(f.Drpred);
                        wastePollution.DRPREDRAZ = Convert.ToDouble(f.DrpredRaz);
                        wastePollution.ACCUM_WASTE = Convert.ToDouble(f.AccumWaste);
                        wastePollution.ACCUMUL_3Y = Convert.ToDouble(f.ACCUMUL_3Y);
                        wastePollution.ACCUM_WASTE_11 = Convert.ToDouble(f.AccumWaste11);
                        wastePollution.DRPRED_TKO = Convert.ToDouble(f.DrpredTko);
                        // A read-only limit is left for the calculation to determine and is not
                        // taken from the fact.
                        if (!f.ReadOnlyLimit)
                        {
                            wastePollution.LIMIT = Convert.ToDouble(f.Limit);
                        }
                    }

                    List<string> cpList = new List<string>();
                    List<CpWasteFactEntity> prevFactList = new List<CpWasteFactEntity>();

                    // Earlier-quarter data is gathered only for periods 2 to 4. For other periods
                    // prevFactList stays empty, and the FRAZM values below become 0 unless
                    // CalcMode is 1.
                    if (calcPayment.RptPeriod > 1 && calcPayment.RptPeriod < 5)
                    {
                        // Walks each earlier quarter of the year. For example, period 3 visits
                        // quarters 1 and 2.
                        for (byte q = 1; q < calcPayment.RptPeriod; q++)
                        {
                            var HistoryRpnIdList = TheBusinessLayer.CalculateLogic.GetHistoryRpnIds(calcPayment.RPNId, calcPayment.RptYear, q);

                            // Reports that share year, quarter and organization and whose RPNId is
                            // in the history list are sorted by TypeDoc, then NumbCorRpt.
                            var calcList = (from cp in context.CalcPayments
                                            where cp.RptYear == calcPayment.RptYear
                                            && cp.RptPeriod == q
                                            && cp.OrganizationId == calcPayment.OrganizationId
                                            && HistoryRpnIdList.Contains(cp.RPNId)
                                            orderby cp.TypeDoc, cp.NumbCorRpt
                                            select cp).ToList();

                            if (calcList.Any())
                            {
                                // The last report in that order is taken, one per quarter that has
                                // any report, so cpList is ordered by quarter.
                                cpList.Add(calcList.Last().Id);
                            }
                        }

                        var okato = context.CpTotalOkatos.Find(f.CpTotalOkatoId).OkatoId;

                        //Получение предыдущего Факта
                        var q1 = context.CpWasteFacts.Where(t => t.OrgPollutantId == f.OrgPolId
                            && t.CpWastePayment.CObjectId == f.CObjectId
                            && t.CpWastePayment.CObjectTerrId == f.CobjectTerrId
                            && t.CpWastePayment.OrganizationId == f.OrganizationId
                            && t.CpWastePayment.CpTotalOkato.OkatoId == okato && cpList.Contains(t.CpWastePayment.CpTotalOkato.CalcPaymentId));

                        prevFactList = q1.ToList();

                        //'''Заполнение вспомогательного Документов
                        if (objTypeWaste.WSP_TKO == 0)
                        {
                            // Only earlier link rows for documents attached to the current fact
                            // are copied.
                            HashSet<string> DocIdList = new HashSet<string>(f.ListDocumentWasteFact.Select(t => t.Id));

                            HashSet<string> PrevFactIdList = new HashSet<string>(prevFactList.Select(t => t.Id));

                            foreach (var EntRSG1 in context.CpWasteFactDocs.Where(t => DocIdList.Contains(t.DocId) && PrevFactIdList.Contains(t.CpWasteFactId)))
                            {
                                // Within one context the same row comes back as the same tracked
                                // instance, so the set skips rows another fact already added.
                                if (!loadedPrevDocs.Add(EntRSG1)) continue;
                                IDocFact additionalCalcDocFactData = calc.AddNewAddCalcDocFactData();
                                additionalCalcDocFactData.POL_ID = EntRSG1.CpWasteFact.OrgPollutantId;
                                additionalCalcDocFactData.DOC_ID = EntRSG1.DocId;
                                // The previous placement limit is passed as RSG1 of an additional
                                // document row.
                                additionalCalcDocFactData.RSG1 = Convert.ToDouble(EntRSG1.RazmLimit);
                            }
                        }
                    }

                    //'''Заполнение фактических типов отхода
                    if (f.CalcMode == 1)
                    {
                        // In CalcMode 1 the placement values entered on the fact are passed
                        // directly, and the results step below does not overwrite them.
                        wastePollution.FRAZM_LIMIT = Convert.ToDouble(f.FRazmLimit);
                        wastePollution.FRAZM_SVLIMIT = Convert.ToDouble(f.FRazmSVLimit);
                        wastePollution.RAZM = Convert.ToDouble(f.Razm);
                        wastePollution.RAZM_LIMIT = Convert.ToDouble(f.RazmLimit);
                    }
                    else
                    {
                        if (prevFactList.Any())
                        {
                            // Only facts from the latest earlier quarter that has a report are
                            // kept. cpList cannot be empty here because prevFactList came from its
                            // ids.
                            prevFactList = prevFactList.Where(t => t.CpWastePayment.CpTotalOkato.CalcPaymentId == cpList.Last()).ToList();
                        }

                        // For example, with period 3 and earlier facts of quarter 2 having
                        // FRazmLimit 10 and 5, FRAZM_LIMIT becomes 15. With no earlier facts it
                        // becomes 0.
                        wastePollution.FRAZM_LIMIT = Convert.ToDouble(prevFactList.Any() ? prevFactList.Sum(t => t.FRazmLimit ?? 0) : 0);
                        wastePollution.FRAZM_SVLIMIT = Convert.ToDouble(prevFactList.Any() ? prevFactList.Sum(t => t.FRazmSVLimit ?? 0) : 0);
                    }

                    //'''Заполнение CURRENT_CALC_DOC_FACT таблицы
                    if (objTypeWaste.WSP_TKO == 0)
                    {
                        foreach (var dfd in f.ListDocumentWasteFact)
                        {
                            IDocFact currentCalcDocFactData = calc.AddNewCurCalcDocFactData();
                            // Document rows are keyed by the fact Id, which may still be a
                            // temporary Id, matching WST_ID above.
                            currentCalcDocFactData.POL_ID = wastePollution.WST_ID;
                            currentCalcDocFactData.DOC_ID = dfd.Id;
                            currentCalcDocFactData.RSG1 = Convert.ToDouble(dfd.PDdf);
                        }
                    }
                }

                //ВЫЧИСЛЕНИЕ
                Common.CLMain.DoCalculation(0, 4, EntityType.EObject, objTypeWaste.OBT_ID);
                // With a factId only that fact gets results. With a null factId every fact in the
                // list is updated.
                IEnumerable<ICpWasteFact> lc = (factId != null) ? fList.Where(t => t.Id == factId) : fList;

                //'''Update Формы 2
                foreach (ICpWasteFact cpFact in lc)
                {
                    // Results are looked up by the same Id given as WST_ID, so temporary Ids must
                    // still be in place here.
                    IWastePollution wastePollution = calc.GetCalculatedData().GetWastePollutionById(cpFact.Id);

                    cpFact.NPlataLimit = Convert.ToDecimal(wastePollution.NPLATA_LIMIT);
                    cpFact.Arrival = Convert.ToDecimal(wastePollution.ARRIVAL);
                    cpFact.TotalLCostLim = Convert.ToDecimal(wastePollution.TOTALLCOST_LIM);
                    cpFact.SWaste = Convert.ToDecimal(wastePollution.S_WASTE);

                    if (objTypeWaste.WSP_TKO == 0)
                    {
                        cpFact.BpAccumWaste = Convert.ToDecimal(wastePollution.BP_ACCUM_WASTE);

                        // For CalcMode 1 the entered limit and placement values are kept, not
                        // replaced by calculated ones.
                        if (cpFact.CalcMode != 1)
                        {
                            cpFact.Limit = Convert.ToDecimal(wastePollution.LIMIT);
                            cpFact.FRazmLimit = Convert.ToDecimal(wastePollution.FRAZM_LIMIT);
                            cpFact.FRazmSVLimit = Convert.ToDecimal(wastePollution.FRAZM_SVLIMIT);
                            cpFact.Razm = Convert.ToDecimal(wastePollution.RAZM);
                            cpFact.RazmLimit = Convert.ToDecimal(wastePollution.RAZM_LIMIT);
                        }

                        cpFact.Forming = Convert.ToDecimal(wastePollution.FORMING);
                        cpFact.ISPOTX = Convert.ToDecimal(wastePollution.ISPOTX);
                        cpFact.SOTX = Convert.ToDecimal(wastePollution.SOTX);
                        cpFact.Drpred = Convert.ToDecimal(wastePollution.DRPRED);
                        cpFact.DrpredRaz = Convert.ToDecimal(wastePollution.DRPREDRAZ);
                        cpFact.AccumWaste = Convert.ToDecimal(wastePollution.ACCUM_WASTE);
                        cpFact.ACCUMUL_3Y = Convert.ToDecimal(wastePollution.ACCUMUL_3Y);

                        cpFact.RazmSVLimit = Convert.ToDecimal(wastePollution.RAZM_SVLIMIT);
                        cpFact.NPlataSVLimit = Convert.ToDecimal(wastePollution.NPLATA_SVLIMIT);
                        cpFact.TotalLCostSVLim = Convert.ToDecimal(wastePollution.TOTALLCOST_SVLIM);
                        cpFact.Dp = wastePollution.DP;
                        cpFact.Eu = Convert.ToDecimal(wastePollution.EU);

                        cpFact.CfSp = Convert.ToDecimal(wastePollution.CF_SP);
                        cpFact.CfFb = Convert.ToDecimal(wastePollution.CF_FB);
                        cpFact.CfSl = Convert.ToDecimal(wastePollution.CF_SL);
                        cpFact.CfWs2016 = Convert.ToDecimal(wastePollution.CF_WS2016);

                        // The *Calc fields keep a copy of the values just calculated, next to the
                        // editable ones.
                        cpFact.RazmCalc = cpFact.Razm;
                        cpFact.LimitCalc = cpFact.Limit;
                        cpFact.RazmLimitCalc = cpFact.RazmLimit;
                        cpFact.RazmSVLimitCalc = cpFact.RazmSVLimit;

                        //Формирование ListRptTechWasteDoc для Сведений о документальном подтверждении
                        List<string> RemoveList = new List<string>();

                        foreach (var o in cpFact.ListDocumentWasteFact)
                        {
                            IDocFact doc = calc.GetCalculatedData().GetDocFactDataWithRowNum(o.Id, cpFact.Id, (int)cpFact.LineNum);
                            // A document with no calculated row is collected and dropped after the
                            // loop, because the list cannot change while it is being enumerated.
                            if (doc == null)
                            {
                                RemoveList.Add(o.Id);
                                continue;
                            }

                            o.Dpd = doc.DPD;
                            o.Epd = Convert.ToDecimal(doc.EPD);
                            o.Dpl = Convert.ToDecimal(doc.PDV_Dpl);
                            o.Dpld = doc.PDV_Dpld;
                            o.LIMp = Convert.ToDecimal(doc.PDV_LIMp);
                            o.LIMpf = Convert.ToDecimal(doc.PDV_LIMpf);
                            o.LIMfk = Convert.ToDecimal(doc.PDV_LIMfk);
                            o.LIMps = Convert.ToDecimal(doc.PDV_LIMps);
                            o.PDdf = Convert.ToDecimal(doc.RSG1);
                            o.SLdf = Convert.ToDecimal(doc.SLIM);

                            if (doc.NeedTechRep)
                            {
                                List<string> RptTechWasteDocIdList = new List<string>();
                                for (int k = 0; k < doc.GetTechRepIdCount(); k++)
                                {
                                    RptTechWasteDocIdList.Add(doc.GetTechRepIdByNum(k));
                                }

                                // Loads the technical report document rows whose ids the
                                // calculation listed for this document.
                                o.ListRptTechWasteDoc = context.RptTechWasteDocs.Where(e => RptTechWasteDocIdList.Contains(e.Id)).Select(e => new RptTechWasteDoc()
                                {
                                    Id = e.Id,
                                    ExtBDate = e.ExtBDate,
                                    ExtEDate = e.ExtEDate,
                                    SignConst = (byte)e.SignConst,
                                    DocId = e.DocId,
                                    RptId = e.RptTechWasteId
                                }).ToList();
                            }

                            // A note is built only for documents that have a report list. Existing
                            // non-empty notes are kept.
                            if (o.ListRptTechWasteDoc != null)
                            {
                                if (o.ListRptTechWasteDoc.Any())
                                {
                                    if (string.IsNullOrEmpty(o.TechWasteNote))
                                    {
                                        foreach (var techWasteDoc in o.ListRptTechWasteDoc)
                                        {
                                            BaseRptEntity baseRptEntity = context.BaseRpts.Find(techWasteDoc.RptId);

                                            // Each line gives the report date, EDocId or else
                                            // RptRegNum, the entype 18 name whose code equals
                                            // SignConst, and the extension dates. Single requires
                                            // exactly one matching name.
                                            o.TechWasteNote += String.Format("Технический отчет {0} № {1} сведения {2}\nЛимит продлен {3} {4}\n"
                                                , baseRptEntity.DocDate != null ? "от " + baseRptEntity.DocDate.Value.ToShortDateString() : ""
                                                , baseRptEntity.EDocId ?? baseRptEntity.RptRegNum
                                                , TheBusinessLayer.GeneralLogic.GetEntypes(en => en.Select(a => new { a.Name, Kind = a.Code }), 18).Single(e => e.Kind == techWasteDoc.SignConst).Name
                                                , techWasteDoc.ExtBDate != null ? "с " + techWasteDoc.ExtBDate.Value.ToShortDateString() : ""
                                                , techWasteDoc.ExtEDate != null ? "по " + techWasteDoc.ExtEDate.Value.ToShortDateString() : ""
                                                );
                                        }
                                    }
                                }
                                else
                                {
                                    // An empty report list gets fixed text saying the technical
                                    // report was not provided or the production process changed.
                                    o.TechWasteNote = "Технический отчет не предоставлен\nили изменился произв. процесс.";
                                }
                            }
                        }

                        cpFact.ListDocumentWasteFact.RemoveAll(t => RemoveList.Contains(t.Id));
                    }

                    // Ids other than 32-character keys are temporary line-number Ids, so they are
                    // reset to null and the fact is saved as new.
                    if (cpFact.Id.Length != 32) cpFact.Id = null;
                }

                // Facts outside lc may also carry a line-number id; they are cleared the same way.
                foreach (ICpWasteFact other in fList)
                {
                    if (other.Id != null && other.Id.Length != 32) other.Id = null;
                }
            }
        }
    }
}
