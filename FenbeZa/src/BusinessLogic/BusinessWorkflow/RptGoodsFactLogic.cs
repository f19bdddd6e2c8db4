/*
 * Reads and writes the goods fact rows that belong to one goods report. Each method opens and
 * disposes its own MainContext, so no entity or state is shared between calls. CreateOrUpdate
 * picks Create or Update from whether the incoming Id is empty, then rethrows Entity Framework
 * errors with a shorter message. Both Create and Update copy values through FillFields.
 * CalcGoodsPackValue is plain arithmetic and does not touch the database.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Validation;
using System.Data.Entity.Infrastructure;
using System.Linq;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    using BusinessLayer.ApplicationFacade;
    using CaltaVia;

    public class RptGoodsFactLogic : IRptGoodsFactLogic
    {

        /// <summary>
        /// Filters the facts by the owning report's Id, then lets the caller shape them with the
        /// projection. The projection is composed into the same query, so filtering and selection
        /// run in the database.
        /// </summary>
        public List<T> GetRptGoodsFacts<T>(string rptGoodsId, Func<IQueryable<RptGoodsFactEntity>, IQueryable<T>> projectionMethod)
        {
            using (MainContext ctx = new MainContext())
            {
                // These reads never save, so the change tracker's scans are switched off for this
                // context.
                ctx.Configuration.AutoDetectChangesEnabled = false;
                // ToList runs the query while the context is still open; returning the bare
                // IQueryable would fail once the using block disposes the context.
                return projectionMethod(ctx.RptGoodsFacts.Where(t => t.RptGoods.Id == rptGoodsId)).ToList();
            }
        }

        public T GetRptGoodsFact<T>(string rptGoodsFactId, Func<RptGoodsFactEntity, T> projectionMethod)
        {
            using (MainContext ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                // Find returns null when no row has this Id, so the projection must accept a null
                // entity.
                return projectionMethod(ctx.RptGoodsFacts.Find(rptGoodsFactId));
            }
        }

        /// <summary>
        /// создание или обновление
        /// </summary>
        /// <param name="data"></param>
        public void CreateOrUpdate(IRptGoodsFactData data)
        {
            try
            {
                // An empty Id means the fact has not been saved yet. Create writes the new Id back
                // into data, so calling this again with the same object goes to Update.
                if (String.IsNullOrEmpty(data.Id))
                {
                    Create(data);
                }
                else
                {
                    Update(data);
                }
            }
            catch (DbEntityValidationException exVal)
            {
                // Rethrows with only the first validation message of the first failing entity,
                // falling back to the exception's own message, and keeps the original inner
                // exception.
                throw new DbEntityValidationException(((exVal.EntityValidationErrors.First() != null) && (exVal.EntityValidationErrors.First().ValidationErrors.First() != null)) ? exVal.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : exVal.Message, exVal.InnerException);
            }
            catch (DbUpdateException exUpd)
            {
                // When the innermost database message names the UK_RPT_GOODS_FACT constraint, the
                // message is replaced with a fixed user-facing text about a duplicate code in this
                // report. Any other update failure keeps its own message.
                throw new DbUpdateException((exUpd.InnerException != null && exUpd.InnerException.InnerException != null && exUpd.InnerException.InnerException.Message.Contains("UK_RPT_GOODS_FACT")) ? "В этом отчете уже есть такой код ОКПД. Изменение будет отменено." : exUpd.Message, exUpd.InnerException);
            }
            catch (Exception ex)
            {
                // Other errors are rewrapped as a plain Exception carrying the original message
                // and inner exception.
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// создание
        /// </summary>
        /// <param name="data"></param>
        public void Create(IRptGoodsFactData data)
        {
            using (MainContext ctx = new MainContext())
            {
                // The new key comes from Common.NewGuid, and the parent link comes from
                // data.RptId. FillFields does not touch either value.
                RptGoodsFactEntity factEntity = new RptGoodsFactEntity
                {
                    Id = Common.NewGuid(),
                    RptGoodsId = data.RptId,
                };
                FillFields(data, ref factEntity);
                ctx.RptGoodsFacts.Add(factEntity);
                ctx.SaveChanges();
                // The generated key is copied back only after SaveChanges succeeds, so a failed
                // insert leaves data.Id empty.
                data.Id = factEntity.Id;
            }
        }

        /// <summary>
        /// обновление
        /// </summary>
        /// <param name="data"></param>
        public void Update(IRptGoodsFactData data)
        {
            using (MainContext ctx = new MainContext())
            {
                // Find returns an entity tracked by this context. Change detection is left on
                // here, so SaveChanges picks up the values FillFields assigns.
                RptGoodsFactEntity factEntity = ctx.RptGoodsFacts.Find(data.Id);
                FillFields(data, ref factEntity);
                ctx.SaveChanges();
            }
        }

        /// <summary>
        /// удаление
        /// </summary>
        /// <param name="factId"></param>
        public void Delete(string factId)
        {
            using (MainContext ctx = new MainContext())
            {
                ctx.RptGoodsFacts.Remove(ctx.RptGoodsFacts.Find(factId));
                ctx.SaveChanges();
            }
        }

        /// <summary>
        /// перенос полей в клас для записи
        /// </summary>
        /// <param name="factData"></param>
        /// <param name="factEntity"></param>
        private void FillFields(IRptGoodsFactData factData, ref RptGoodsFactEntity factEntity)
        {
            // Copies every editable value but leaves Id and RptGoodsId alone, so an update never
            // moves a fact to another report.
            factEntity.OkpdId = factData.OkpdId;
            factEntity.TnvdId = factData.TnvdId;
            factEntity.PackMaterialId = factData.PackMaterialId;
            factEntity.GroupId = factData.GroupId;
            factEntity.ProductType = factData.ProductType;
            factEntity.UnitMeasureId = factData.UnitMeasureId;
            factEntity.GoodsValue = factData.GoodsValue;
            factEntity.PackValue = factData.PackValue;
            factEntity.RePackValue = factData.RePackValue;
            factEntity.TotalValue = factData.TotalValue;
            factEntity.InclExpValue = factData.InclExpValue;
            factEntity.Note = factData.Note;
        }

        /// <summary>
        /// вычесления отходов, образовавшихся при упаковывании
        /// </summary>
        /// <param name="TotalValue"></param>
        /// <param name="InclExpValue"></param>
        /// <returns></returns>
        public decimal CalcGoodsPackValue(decimal? TotalValue, decimal? InclExpValue)
        {
            // A null argument counts as zero. For example, 100 and 30 give 70, and null and 30
            // give -30. A negative result is not clamped.
            return (TotalValue ?? 0) - (InclExpValue ?? 0);
        }
    }
}
