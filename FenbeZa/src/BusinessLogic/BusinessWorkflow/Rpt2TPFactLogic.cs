/*
 * Reads, writes and derives the fact rows of a 2TP waste report through the Entity Framework
 * context MainContext, opening a fresh context in each public method. Readers hand in a
 * projection, so callers choose the shape of the returned data. CreateOrUpdate picks Create or
 * Update by whether the fact already has an Id. Both share FillFields to copy the editable values,
 * and CreateOrUpdate rewraps database errors into shorter messages. The Calc methods are pure sums
 * over nullable amounts that treat null as zero.
 */
using CaltaVia;
using CaltaVia.ApplicationFacade;
using FenbeZa.BusinessLayer.ApplicationFacade;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    public class Rpt2TPFactLogic : IRpt2TPFactLogic
    {
        public List<T> GetRpt2TPFacts<T>(string rpt2TPId, Func<IQueryable<Rpt2TPWasteFactEntity>, IQueryable<T>> projectionMethod)
        {
            using (MainContext context = new MainContext())
            {
                // Change tracking is off because these rows are only read.
                context.Configuration.AutoDetectChangesEnabled = false;
                // ToList runs the projected query while the context is still open; returning the
                // bare IQueryable would fail once the using block disposes the context.
                return projectionMethod(context.Rpt2TPWasteFacts.Where(f => f.Rpt2TPWasteId == rpt2TPId)).ToList();
            }
        }

        public T GetRpt2TPFact<T>(string rpt2TPFactId, Func<Rpt2TPWasteFactEntity, T> projectionMethod)
        {
            using (MainContext context = new MainContext())
            {
                context.Configuration.AutoDetectChangesEnabled = false;
                // Find returns null when no row has this id, so the projection must accept null.
                return projectionMethod(context.Rpt2TPWasteFacts.Find(rpt2TPFactId));
            }
        }

        public void CreateOrUpdate(IRpt2TPFactData factData)
        {
            try
            {
                // A null or empty Id means the fact is new; any other value is looked up and
                // overwritten.
                if (String.IsNullOrEmpty(factData.Id))
                    Create(factData);
                else
                    Update(factData);
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException e)
            {
                // Replaces the generic validation text with the message of the first validation
                // error, keeping the original inner exception.
                throw new System.Data.Entity.Validation.DbEntityValidationException(e.EntityValidationErrors.First() != null && e.EntityValidationErrors.First().ValidationErrors.First() != null ? e.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : e.Message, e.InnerException);
            }
            catch (System.Data.Entity.Infrastructure.DbUpdateException e)
            {
                // A unique-key violation shows up two inner exceptions deep; when its message
                // names UK_RPT_2TP_WASTE_FACT, the caller gets a readable duplicate-pollutant
                // message instead of the provider text.
                throw new System.Data.Entity.Infrastructure.DbUpdateException(e.InnerException != null && e.InnerException.InnerException != null && e.InnerException.InnerException.Message.Contains("UK_RPT_2TP_WASTE_FACT") ?
                    "Нарушение уникальности в показателях отчета 2ТП-отходы: Загрязняющее вщество. Изменение будет отменено."
                    : e.Message, e.InnerException);
            }
            catch (Exception e)
            {
                // Other failures are rethrown as a plain Exception with the same message and inner
                // exception.
                throw new Exception(e.Message, e.InnerException);
            }
        }

        public void Create(IRpt2TPFactData factData)
        {
            using (MainContext context = new MainContext())
            {
                Rpt2TPWasteFactEntity factEntity = new Rpt2TPWasteFactEntity()
                {
                    Id = Common.NewGuid(),
                    Rpt2TPWasteId = factData.Rpt2TPWasteId
                };
                // The new entity gets its Id and report link here, and FillFields copies the
                // remaining values.
                FillFields(factData, ref factEntity);
                context.Rpt2TPWasteFacts.Add(factEntity);
                context.SaveChanges();
                // The Id is written back only after SaveChanges succeeds, so the caller can see
                // the stored key, and a later CreateOrUpdate on the same object takes the Update
                // path.
                factData.Id = factEntity.Id;
            }
        }

        public void Update(IRpt2TPFactData factData)
        {
            using (MainContext context = new MainContext())
            {
                Rpt2TPWasteFactEntity factEntity = context.Rpt2TPWasteFacts.Find(factData.Id);
                // The context tracks the entity returned by Find, so SaveChanges writes only the
                // properties that FillFields actually changed.
                FillFields(factData, ref factEntity);
                context.SaveChanges();
            }
        }

        public void Delete(string factId)
        {
            using (MainContext context = new MainContext())
            {
                Rpt2TPWasteFactEntity factEntity = context.Rpt2TPWasteFacts.Find(factId);
                context.Rpt2TPWasteFacts.Remove(factEntity);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Copies all 24 value fields but never Id or Rpt2TPWasteId, so an update cannot move a
        /// fact to another report.
        /// </summary>
        private void FillFields(IRpt2TPFactData factData, ref Rpt2TPWasteFactEntity factEntity)
        {
            factEntity.OrgPollutantId = factData.OrgPollutantId;
            factEntity.NoneFKKOName = factData.NoneFKKOName;
            factEntity.Code = factData.Code;
            factEntity.WSType = factData.WSType;
            factEntity.BpAccumWaste = factData.BpAccumWaste;
            factEntity.Forming = factData.Forming;
            factEntity.Arrival = factData.Arrival;
            factEntity.ImpArrival = factData.ImpArrival;
            factEntity.ISPOTX = factData.ISPOTX;
            factEntity.SOTX = factData.SOTX;
            factEntity.Transf = factData.Transf;
            factEntity.TrISPOTX = factData.TrISPOTX;
            factEntity.TrSOTX = factData.TrSOTX;
            factEntity.TrStor = factData.TrStor;
            factEntity.TrDisp = factData.TrDisp;
            factEntity.Razm = factData.Razm;
            factEntity.RazmStor = factData.RazmStor;
            factEntity.RazmDisp = factData.RazmDisp;
            factEntity.AccumWaste = factData.AccumWaste;
            factEntity.Proc = factData.Proc;
            factEntity.ISPOTXRecicl = factData.ISPOTXRecicl;
            factEntity.ISPOTXProc = factData.ISPOTXProc;
            factEntity.SOTXProc = factData.SOTXProc;
            factEntity.TrProc = factData.TrProc;
        }

        public void Clear2017Fields(string rptId)
        {
            using (MainContext context = new MainContext())
            {
                Rpt2TPWasteEntity reportEntity = context.Rpt2TPWastes.Find(rptId);
                // Sets ISPOTXRecicl, ISPOTXProc, SOTXProc, TrProc and Proc to null on every fact
                // of the report, then saves them all with one SaveChanges call.
                foreach (Rpt2TPWasteFactEntity f in reportEntity.Rpt2TPWasteFacts)
                {
                    decimal? ISPOTXRecicl = f.ISPOTXRecicl = null;
                    decimal? ISPOTXProc = f.ISPOTXProc = null;
                    decimal? SOTXProc = f.SOTXProc = null;
                    decimal? TrProc = f.TrProc = null;
                    decimal? Proc = f.Proc = null;
                }
                context.SaveChanges();
            }
        }

        public decimal CalcISPOTX(
            decimal? ISPOTXRecicl,
            decimal? ISPOTXProc)
        {
            return (ISPOTXRecicl ?? 0) +
                   (ISPOTXProc ?? 0);
        }

        public decimal CalcTransf(
            decimal? TrProc,
            decimal? TrISPOTX,
            decimal? TrSOTX,
            decimal? TrStor,
            decimal? TrDisp)
        {
            // Sums the five transfer parts, with null counting as zero; for example, (5, null, 2,
            // null, 1) gives 8.
            return (TrProc ?? 0) +
                   (TrISPOTX ?? 0) +
                   (TrSOTX ?? 0) +
                   (TrStor ?? 0) +
                   (TrDisp ?? 0);
        }

        public decimal CalcRazm(
            decimal? RazmStor,
            decimal? RazmDisp)
        {
            return (RazmStor ?? 0) +
                   (RazmDisp ?? 0);
        }

        public decimal CalcAccumWaste(IRpt2TPFactData f)
        {
            // Starts from BpAccumWaste plus Forming and Arrival, then subtracts the listed
            // outflows. ImpArrival, RazmStor, Transf and Razm are not used. For example,
            // BpAccumWaste 10, Forming 4, Arrival 1, ISPOTX 3 and TrStor 2 with all others null
            // gives 10 + 4 + 1 − 3 − 2 = 10.
            return (f.BpAccumWaste ?? 0) +
                (f.Forming ?? 0) +
                (f.Arrival ?? 0) -
                (f.ISPOTX ?? 0) -
                (f.SOTX ?? 0) -
                (f.TrProc ?? 0) -
                (f.TrISPOTX ?? 0) -
                (f.TrSOTX ?? 0) -
                (f.TrStor ?? 0) -
                (f.TrDisp ?? 0) -
                (f.RazmDisp ?? 0)
                ;
        }
    }
}
