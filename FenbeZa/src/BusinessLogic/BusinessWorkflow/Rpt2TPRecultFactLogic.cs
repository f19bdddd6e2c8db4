using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Linq;

using CaltaVia;

using FenbeZa;
using FenbeZa.BusinessLayer.ApplicationFacade;
using static FenbeZa.BusinessLayer.ApplicationFacade.TheBusinessLayer;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    /// <summary>
    /// Реализация пользовательской бизнес-логики
    /// </summary>
    public class Rpt2TPRecultFactLogic : IRpt2TPRecultFactLogic
    {
        #region GetDataMethods
        public List<T> GetRpt2TPRecultFacts<T>(string rpt2TPRecultId, Func<IQueryable<Rpt2TPRecultFactEntity>, IQueryable<T>> projectionMethod)
        {
            using(MainContext ctx = new MainContext())
            {
                // These are read-only queries, so change tracking is switched off, and the
                // projection runs before the context is disposed.
                ctx.Configuration.AutoDetectChangesEnabled = false;
                //Select main object from base entities
                return projectionMethod.Invoke(
			    	ctx.Rpt2TPRecultFacts
                    .Where(f => f.Rpt2TPRecultId == rpt2TPRecultId)
                ).ToList();
            }
        }
        public T GetRpt2TPRecultFact<T>(string rpt2TPRecultFactId, Func<Rpt2TPRecultFactEntity, T> projectionMethod)
        {
            using(MainContext ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                // Find returns null for an unknown Id, and that null is passed straight to the
                // projection, which must therefore accept null.
                return projectionMethod.Invoke(ctx.Rpt2TPRecultFacts.Find(rpt2TPRecultFactId));
            }
        }
        #endregion GetDataMethods

        #region Business logic
        /// <summary>
        /// Сохраняет строку отчёта в базе
        /// </summary>
        /// <param name="factData">DTO строки отчёта. Значение Id при Create() равно null и меняется на Id созданной записи. При вызове Update() должен быть заполнен Id.</param>
        public void CreateOrUpdate(IRpt2TPRecultFactData factData)
        {
            try
            {
                // An empty or null Id means a new row and anything else means an edit, so callers
                // must leave Id unset when creating.
                if (string.IsNullOrEmpty(factData.Id)) { this.Create(factData); } else { this.Update(factData); }
            }
            catch(DbEntityValidationException ex)
            {
                //! Extension with root abstract exception
                throw new DbEntityValidationException((ex.EntityValidationErrors.First() != null && ex.EntityValidationErrors.First().ValidationErrors.First() != null) ?
                    ex.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : ex.Message, ex.InnerException);
            }
            catch(DbUpdateException ex)
            {
                // A violation of the unique key named UK_RPT_2TP_RECULT_FACT surfaces two inner
                // levels down and becomes a readable duplicate message. Any other update failure
                // keeps its own message, and the inner exception is preserved either way.
                throw new DbUpdateException((ex.InnerException != null && ex.InnerException.InnerException != null && ex.InnerException.InnerException.Message.Contains("UK_RPT_2TP_RECULT_FACT")) ?
                    "Уже есть строка с такой причиной нарушения. Изменение будет отменено." : ex.Message, ex.InnerException);
            }
            catch(Exception ex) //Other derived from Exception
            {
                //! Extension with root abstract exception
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Создаёт строку отчёта и возвращает её Id в factData
        /// </summary>
        /// <param name="factData">DTO строки отчёта</param>
        public void Create(IRpt2TPRecultFactData factData)
        {
            using(MainContext ctx = new MainContext())
            {
                // The parent report Id is set only here, because FillFields never copies it and an
                // update can't move a row to another report.
                var factEntity = new Rpt2TPRecultFactEntity { Id = Common.NewGuid(), Rpt2TPRecultId = factData.Rpt2TPRecultId };

                this.FillFields(factData, ref factEntity);

                ctx.Rpt2TPRecultFacts.Add(factEntity);
                // factData.Id is written back only after a successful save, so a failed create
                // leaves the DTO still marked as new.
                ctx.SaveChanges();

                //put Id back after save to factData instance
                factData.Id = factEntity.Id;
            }
        }
        /// <summary>
        /// Изменяет строку отчёта в базе
        /// </summary>
        /// <param name="factData">DTO строки отчёта с заполненным Id</param>
        public void Update(IRpt2TPRecultFactData factData)
        {
            using(MainContext ctx = new MainContext())
            {
                //find existing Entity for this fact
                var factEntity = ctx.Rpt2TPRecultFacts.Find(factData.Id);

                this.FillFields(factData, ref factEntity);

                ctx.SaveChanges();
            }
        }
        /// <summary>
        /// Удаляет строку отчёта по её Id
        /// </summary>
        /// <param name="factId">Id строки отчёта</param>
        public void Delete(string factId)
        {
            using(MainContext ctx = new MainContext())
            {
                var factEntity = ctx.Rpt2TPRecultFacts.Find(factId);
                ctx.Rpt2TPRecultFacts.Remove(factEntity);
                ctx.SaveChanges();
            }
        }
        /// <summary>
        /// Заполняет свойства EF строки отчёта
        /// </summary>
        /// <param name="factData">DTO строки отчёта</param>
        /// <param name="factEntity">EF строка отчёта</param>
        private void FillFields(IRpt2TPRecultFactData factData, ref Rpt2TPRecultFactEntity factEntity)
        {
            // Create and Update share this copy, so a field added here is saved by both paths.
            factEntity.DisturbType = factData.DisturbType;
            factEntity.DisturbBeginAll = factData.DisturbBeginAll;
            factEntity.ProcessingBegin = factData.ProcessingBegin;
            factEntity.DisturbAll = factData.DisturbAll;
            factEntity.WorkedDisturb = factData.WorkedDisturb;
            factEntity.All = factData.All;
            factEntity.Arable = factData.Arable;
            factEntity.Agricult = factData.Agricult;
            factEntity.Forest = factData.Forest;
            factEntity.Waters = factData.Waters;
            factEntity.DisturbEndAll = factData.DisturbEndAll;
            factEntity.ProcessingEnd = factData.ProcessingEnd;
        }
        /// <summary>
        /// Сумма Arable + Agricult + Forest + Waters
        /// </summary>
        public Decimal CalcAll(Decimal? Arable, Decimal? Agricult, Decimal? Forest, Decimal? Waters)
        {
            // A missing part counts as zero, so with Arable 2.5, Forest 1 and the rest null the
            // result is 3.5.
            return (Arable ?? Decimal.Zero) + (Agricult ?? Decimal.Zero) + (Forest ?? Decimal.Zero) + (Waters ?? Decimal.Zero);
        }
        /// <summary>
        /// DisturbBeginAll + DisturbAll - All
        /// </summary>
        public Decimal CalcDisturbEndAll(Decimal? DisturbBeginAll, Decimal? DisturbAll, Decimal? All)
        {
            // This is the disturbed area left at period end: 10 at start plus 4 newly disturbed
            // minus 6 reclaimed gives 8. The result can go negative, and nothing here clamps it.
            return (DisturbBeginAll ?? Decimal.Zero) + (DisturbAll ?? Decimal.Zero) - (All ?? Decimal.Zero);
        }
        /// <summary>
        /// ProcessingBegin + WorkedDisturb - All
        /// </summary>
        public Decimal CalcProcessingEnd(Decimal? ProcessingBegin, Decimal? WorkedDisturb, Decimal? All)
        {
            // The same balance is taken for processed land: 5 plus 3 worked minus 6 reclaimed
            // gives 2, and nulls count as zero.
            return (ProcessingBegin ?? Decimal.Zero) + (WorkedDisturb ?? Decimal.Zero) - (All ?? Decimal.Zero);
        }

        #endregion Business logic

    }

}
