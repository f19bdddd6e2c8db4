/*
 * Reads, writes and computes waste report facts through MainContext, with each public method
 * opening and disposing its own context so no tracked entity outlives a call. Reads turn off
 * automatic change detection and pass the rows to a projection supplied by the caller.
 * CreateOrUpdate chooses Create or Update by whether the Id is empty, and both copy the input
 * through FillFields before saving. The Calc methods add up nullable parts, counting null as zero;
 * CalcAccumWaste also subtracts related row totals, and CalcBpAccumWaste reads last year's
 * matching report.
 */
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;
using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Linq;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    public class RptMSPFactLogic : IRptMSPFactLogic
    {
        /// <summary>
        /// The projection runs and ToList materializes the result while the context is still open,
        /// so the projection may navigate to related entities.
        /// </summary>
        public List<T> GetRptMSPFacts<T>(string rptMSPId, Func<IQueryable<RptMspWasteFactEntity>, IQueryable<T>> projectionMethod)
        {
            using (var db = new MainContext())
            {
                db.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(db.RptMspWasteFacts.Where(a => a.RptMspWaste.Id == rptMSPId))
                    .ToList();
            }
        }

        /// <summary>
        /// Find returns null when no fact has this key, and the projection receives that null.
        /// </summary>
        public T GetRptMSPFact<T>(string rptMSPFactId, Func<RptMspWasteFactEntity, T> projectionMethod)
        {
            using (var db = new MainContext())
            {
                db.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(db.RptMspWasteFacts.Find(rptMSPFactId));
            }
        }

        public void CreateOrUpdate(IRptMSPFactData factData)
        {
            try
            {
                // A null or empty Id marks a fact that has not been saved yet.
                if (string.IsNullOrEmpty(factData.Id))
                {
                    Create(factData);
                }
                else
                {
                    Update(factData);
                }
            }
            catch (DbEntityValidationException ex)
            {
                // Replaces the message with the first validation error of the first failing entity
                // and passes on the original inner exception.
                throw new DbEntityValidationException(ex.EntityValidationErrors.First() != null && ex.EntityValidationErrors.First().ValidationErrors.First() != null ? ex.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : ex.Message, ex.InnerException);
            }
            catch (DbUpdateException ex)
            {
                // A message from the innermost exception that names the UK_RPT_MSP_WASTE_FACT key
                // becomes a readable duplicate-pollutant message; any other failure keeps its own
                // message.
                throw new DbUpdateException(ex.InnerException != null && ex.InnerException.InnerException != null && ex.InnerException.InnerException.Message.Contains("UK_RPT_MSP_WASTE_FACT") ? "Нарушение уникальности в показателях отчета МСП-отходы: Загрязняющее вещество. Изменение будет отменено." : ex.Message, ex.InnerException);
            }
            catch (Exception ex)
            {
                // Callers receive a base Exception with the same message and inner exception.
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        public void Create(IRptMSPFactData factData)
        {
            using (var db = new MainContext())
            {
                // The parent report link is set only here; FillFields never changes it, so Update
                // cannot move a fact to another report.
                var factEntity = new RptMspWasteFactEntity
                {
                    Id = Common.NewGuid(),
                    RptMspWasteId = factData.RptMSPWasteId
                };
                FillFields(factData, ref factEntity, db);
                db.RptMspWasteFacts.Add(factEntity);
                db.SaveChanges();
                // Writing the new key back makes a later CreateOrUpdate with the same object take
                // the Update branch.
                factData.Id = factEntity.Id;
            }
        }
        public void Update(IRptMSPFactData factData)
        {
            using (var db = new MainContext())
            {
                // The found entity is tracked by this context, so SaveChanges detects the values
                // that FillFields assigns.
                var factEntity = db.RptMspWasteFacts.Find(factData.Id);
                FillFields(factData, ref factEntity, db);
                db.SaveChanges();
            }
        }
        public void Delete(string factId)
        {
            using (var db = new MainContext())
            {
                RptMspWasteFactEntity factEntity = db.RptMspWasteFacts.Find(factId);
                db.RptMspWasteFacts.Remove(factEntity);
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Copies the stored values as given; totals such as WRec, Oobu and AccumWaste are not
        /// recalculated here, so callers must fill them in first.
        /// </summary>
        private void FillFields(IRptMSPFactData factData, ref RptMspWasteFactEntity factEntity, MainContext mainContext)
        {
            factEntity.OrgPollutantId = factData.OrgPolId;
            factEntity.NoneFKKOName = factData.NoneFKKOName;
            factEntity.Code = factData.Code;
            factEntity.WSType = factData.WSType;
            factEntity.Waste = factData.Waste;
            factEntity.WRec = factData.WRec;
            factEntity.WRecUse = factData.WRecUse;
            factEntity.WRecRh = factData.WRecRh;
            factEntity.WRecSt = factData.WRecSt;
            factEntity.WRecBu = factData.WRecBu;
            factEntity.WUse = factData.WUse;
            factEntity.Wrh = factData.Wrh;
            factEntity.Oobu = factData.Oobu;
            factEntity.OobuOw = factData.OobuOw;
            factEntity.OobuTw = factData.OobuTw;
            factEntity.Oost = factData.Oost;
            factEntity.OostOw = factData.OostOw;
            factEntity.OostTw = factData.OostTw;
            factEntity.AccumWaste = factData.AccumWaste;
            factEntity.BpAccumWaste = factData.BpAccumWaste;
        }
        public decimal CalcWRec(decimal? WRecUse, decimal? WRecRh, decimal? WRecSt, decimal? WRecBu)
        {
            // Example: 1.5, null, 2 and null give 3.5.
            return (WRecUse ?? 0) + (WRecRh ?? 0) + (WRecSt ?? 0) + (WRecBu ?? 0);
        }
        public decimal CalcOobu(decimal? OobuOw, decimal? OobuTw)
        {
            return (OobuOw ?? 0) + (OobuTw ?? 0);
        }
        public decimal CalcOost(decimal? OostOw, decimal? OostTw)
        {
            return (OostOw ?? 0) + (OostTw ?? 0);
        }
        public decimal CalcAccumWaste(string factId, decimal? Waste, decimal? WRec, decimal? WUse, decimal? Wrh, decimal? Oobu, decimal? BpAccumWaste)
        {
            using (var db = new MainContext())
            {
               db.Configuration.AutoDetectChangesEnabled = false;
               // Sum over the nullable Total gives null when no rows match, and ?? 0 turns that
               // into zero.
               var TrFactTotal = db.RptMspTrFacts.Where(t => t.RptMspWasteFactId == factId)
                                                 .Sum(t => t.Total) ?? 0;
               return CalcAccumWaste(factId, Waste, WRec, WUse, Wrh, Oobu, BpAccumWaste, TrFactTotal);
            }
        }
        public decimal CalcAccumWaste(string factId, decimal? Waste, decimal? WRec, decimal? WUse, decimal? Wrh, decimal? Oobu, decimal? BpAccumWaste, decimal TrFactTotal)
        {
            // Example: Waste 10, WRec 3, WUse 2, Wrh 1, Oobu null, TrFactTotal 4 and BpAccumWaste
            // 5 give 10 + 3 − 2 − 1 − 0 − 4 + 5 = 11.
            return (Waste ?? 0) + (WRec ?? 0) - (WUse ?? 0) - (Wrh ?? 0) - (Oobu ?? 0) - TrFactTotal + (BpAccumWaste ?? 0);
        }
        /// <summary>
        /// Расчитывает Образование - накопление (начало) для отчета МСП - отходы
        /// </summary>
        /// <param name="rptId">Идентификатор отчета МСП-отходы</param>
        /// <param name="orgPolId">Идентификатор загрязняющего вещества в отчете предыдущий год</param>
        public decimal? CalcBpAccumWaste(string rptId, string orgPolId)
        {
            using (var db = new MainContext())
            {
                db.Configuration.AutoDetectChangesEnabled = false;
                var msp = db.RptMspWastes.Find(rptId);
                // Candidates are reports of the same organization and the same RPNId for the year
                // before.
                var previousMSPs = db.RptMspWastes.Where(t => t.Organization.Id == msp.OrganizationId && t.DocYear == msp.DocYear - 1 && t.RPNId == msp.RPNId);
                if(msp.CObjectId != null)
                {
                    // A report tied to an object only matches a previous report for that same
                    // object.
                    previousMSPs = previousMSPs.Where(t => t.CObjectId != null && t.CObjectId == msp.CObjectId);
                }
                // No previous report, or more than one, gives null instead of a guessed
                // carry-over.
                if (previousMSPs.Count() != 1)
                    return null;
                // Yields null when the previous report has no fact for this pollutant; the
                // navigation is read before the context is disposed.
                return previousMSPs.First().RptMspWasteFacts.FirstOrDefault(t => t.OrgPollutantId == orgPolId)?.AccumWaste;
            }
        }
    }
}
