/*
 * Handles the utilization fact rows of a goods report and the documents linked to each fact. It
 * reads facts by report, by Id, or as the list of a fact's documents, and saves facts through
 * Create or Update using FillFields. It also adds, swaps or removes document links in a fact's
 * Docs collection. The Calc methods are pure arithmetic that treat a null argument as zero and do
 * not use the database. Each database method opens and disposes its own MainContext, so callers
 * share no context between calls.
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

    public class RptGoodsUtilFactLogic : IRptGoodsUtilFactLogic
    {
        public List<T> GetRptGoodsUtilFacts<T>(string rptGoodsUtilId, Func<IQueryable<RptGoodsUtilFactEntity>, IQueryable<T>> projectionMethod)
        {
            using (MainContext ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                // Filters by the owning utilization report's Id and materializes the list before
                // the context is disposed.
                return projectionMethod(ctx.RptGoodsUtilFacts.Where(t => t.RptGoodsUtil.Id == rptGoodsUtilId)).ToList();
            }
        }

        public T GetRptGoodsUtilFact<T>(string rptGoodsUtilFactId, Func<RptGoodsUtilFactEntity, T> projectionMethod)
        {
            using (MainContext ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(ctx.RptGoodsUtilFacts.Find(rptGoodsUtilFactId));
            }
        }

        public List<T> GetRptGoodsUtilFactDocs<T>(string rptGoodsUtilFactId, Func<IQueryable<DocEntity>, IQueryable<T>> projectionMethod)
        {
            using (MainContext ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                // The projection runs in memory over the fact's Docs collection through
                // AsQueryable, not as a database query.
                return projectionMethod(ctx.RptGoodsUtilFacts.Find(rptGoodsUtilFactId).Docs.AsQueryable()).ToList();
            }
        }

        /// <summary>
        /// создание или обновление
        /// </summary>
        /// <param name="data"></param>
        public void CreateOrUpdate(IRptGoodsUtilFactData data)
        {
            try
            {
                // An empty Id selects Create, which writes the new key back into data, so a later
                // call with the same object updates it.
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
                // Keeps only the first validation message of the first failing entity, or the
                // exception's own message, along with the original inner exception.
                throw new DbEntityValidationException(((exVal.EntityValidationErrors.First() != null) && (exVal.EntityValidationErrors.First().ValidationErrors.First() != null)) ? exVal.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : exVal.Message, exVal.InnerException);
            }
            catch (DbUpdateException exUpd)
            {
                // A failure whose innermost message contains UK_RPT_GOODS_FACT gets the same fixed
                // duplicate-code text used for goods facts. Other update failures keep their
                // message.
                throw new DbUpdateException((exUpd.InnerException != null && exUpd.InnerException.InnerException != null && exUpd.InnerException.InnerException.Message.Contains("UK_RPT_GOODS_FACT")) ? "В этом отчете уже есть такой код ОКПД. Изменение будет отменено." : exUpd.Message, exUpd.InnerException);
            }
            catch (Exception ex)
            {
                // Any other error is rewrapped as a plain Exception with the same message and
                // inner exception.
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// создание
        /// </summary>
        /// <param name="data"></param>
        public void Create(IRptGoodsUtilFactData data)
        {
            using (MainContext ctx = new MainContext())
            {
                // The key comes from Common.NewGuid and the parent link from data.RptId.
                // FillFields changes neither.
                RptGoodsUtilFactEntity factEntity = new RptGoodsUtilFactEntity
                {
                    Id = Common.NewGuid(),
                    RptGoodsUtilId = data.RptId,
                };
                FillFields(data, ref factEntity);
                ctx.RptGoodsUtilFacts.Add(factEntity);
                ctx.SaveChanges();
                // The key is copied back only after a successful save.
                data.Id = factEntity.Id;
            }
        }

        /// <summary>
        /// обновление
        /// </summary>
        /// <param name="data"></param>
        public void Update(IRptGoodsUtilFactData data)
        {
            using (MainContext ctx = new MainContext())
            {
                // The entity is tracked with change detection on, so SaveChanges stores the values
                // FillFields assigns.
                RptGoodsUtilFactEntity factEntity = ctx.RptGoodsUtilFacts.Find(data.Id);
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
                ctx.RptGoodsUtilFacts.Remove(ctx.RptGoodsUtilFacts.Find(factId));
                ctx.SaveChanges();
            }
        }

        /// <summary>
        /// перенос полей в клас для записи
        /// </summary>
        /// <param name="factData"></param>
        /// <param name="factEntity"></param>
        private void FillFields(IRptGoodsUtilFactData factData, ref RptGoodsUtilFactEntity factEntity)
        {
            // Copies the stored results of the Calc methods as given; nothing is recalculated
            // here. The Id and report link are left unchanged.
            factEntity.OkpdId = factData.OkpdId;
            factEntity.TnvdId = factData.TnvdId;
            factEntity.PackMaterialId = factData.PackMaterialId;
            factEntity.GroupId = factData.GroupId;
            factEntity.ProductType = factData.ProductType;
            factEntity.UnitMeasureId = factData.UnitMeasureId;
            factEntity.GoodsValue = factData.GoodsValue;
            factEntity.UtilGoods = factData.UtilGoods;
            factEntity.UtilId = factData.UtilId;
            factEntity.RePackValue = factData.RePackValue;
            factEntity.RePackRatio = factData.RePackRatio;
            factEntity.LowerCoeff = factData.LowerCoeff;
            factEntity.RePackLCValue = factData.RePackLCValue;
            factEntity.PackValue = factData.PackValue;
            factEntity.TotalPackValue = factData.TotalPackValue;
            factEntity.WasteValue = factData.WasteValue;
            factEntity.WasteOverValue = factData.WasteOverValue;
            factEntity.GoodsUtilValue = factData.GoodsUtilValue;
            factEntity.WasteUtilValue = factData.WasteUtilValue;
            factEntity.WasteNNUtilValue = factData.WasteNNUtilValue;
            factEntity.SelfUtil = factData.SelfUtil;
            factEntity.Note = factData.Note;
        }

        /// <summary>
        /// расчет объема продукции, поступившую на утилизацию
        /// </summary>
        /// <param name="GoodsValue"></param>
        /// <param name="Ratio"></param>
        /// <param name="UnitMeasureId"></param>
        /// <returns></returns>
        public decimal CalcUtilGoods(decimal? GoodsValue, decimal Ratio, string UnitMeasureId)
        {
            var value = (GoodsValue ?? 0) * Ratio;
            // Only the unit Id "58" is rounded, to a whole number with halves going away from
            // zero. For example, 10 × 0.25 = 2.5 becomes 3 for "58", but stays 2.5 for any other
            // unit.
            return UnitMeasureId == "58" ? decimal.Round(value, MidpointRounding.AwayFromZero) : value;
        }

        /// <summary>
        /// вычисление утилизированного объема товарного вида и объема отходов от утилизации
        /// </summary>
        /// <param name="WasteValue"></param>
        /// <param name="WasteOverValue"></param>
        /// <returns></returns>
        public decimal CalcGoodsUtil(decimal? WasteValue, decimal? WasteOverValue)
        {
            // Adds the two amounts, with nulls counted as zero. For example, 4 and null give 4.
            return (WasteValue ?? 0) + (WasteOverValue ?? 0);
        }

        /// <summary>
        /// расчет понижающего коэффициента фактического использования в упаковке
        /// </summary>
        /// <param name="RePackRatio"></param>
        /// <returns></returns>
        public decimal CalcLowerCoeff(decimal? RePackRatio)
        {
            // A null ratio gives 1, and a ratio of 0.3 gives 0.7. A ratio above 1 gives a negative
            // result.
            return 1M - (RePackRatio ?? 0);
        }
        
        /// <summary>
        /// расчет объема использованной повторно упаковки (с учетом понижающего коэффициента)
        /// </summary>
        /// <param name="RePackValue"></param>
        /// <param name="Ratio"></param>
        /// <param name="LowerCoeff"></param>
        /// <returns></returns>
        public decimal CalcRePackLC(decimal? RePackValue, decimal Ratio, decimal? LowerCoeff)
        {
            // Multiplies the repack amount by the ratio and by the lowering coefficient. A null
            // coefficient counts as zero here, so the result becomes 0. For example, 10 × 2 × 0.7
            // = 14.
            return ((RePackValue ?? 0) * Ratio) * (LowerCoeff ?? 0);
        }

        /// <summary>
        /// Объем образования упаковки
        /// </summary>
        /// <param name="GoodsValue"></param>
        /// <param name="RePackValue"></param>
        /// <param name="Ratio"></param>
        /// <returns></returns>
        public decimal CalcPack(decimal? GoodsValue, decimal? RePackValue, decimal Ratio)
        {
            // Subtracts the repack amount from the goods amount before scaling by the ratio. For
            // example, (50 − 10) × 2 = 80; if repack exceeds goods, the result is negative.
            return ((GoodsValue ?? 0) - (RePackValue ?? 0)) * Ratio;
        }

        /// <summary>
        /// вычисление интегрального показателя объема образования упаковки
        /// </summary>
        /// <param name="RePackLCValue"></param>
        /// <param name="PackValue"></param>
        /// <returns></returns>
        public decimal CalcTotalPack(decimal? RePackLCValue, decimal? PackValue)
        {
            // Sums the two packaging amounts, with nulls as zero.
            return (RePackLCValue ?? 0) + (PackValue ?? 0);
        }

        /// <summary>
        /// вычисление отходов и их потерь
        /// </summary>
        /// <param name="UtilValue"></param>
        /// <param name="GoodsUtilValue"></param>
        /// <returns></returns>
        public decimal[] CalcWaste(decimal? UtilValue, decimal? GoodsUtilValue)
        {
            // The array always has two slots: a shortfall in slot 0 and an excess in slot 1, and
            // at most one is nonzero. For example, 10 and 7 give [0, 3], 7 and 10 give [3, 0], and
            // equal values go to the else branch and give [0, 0].
            decimal var = (UtilValue ?? 0) - (GoodsUtilValue ?? 0);
            decimal[] res = new decimal[2];
            if (var > 0)
            {
                res[0] = 0;
                res[1] = var;
            }
            else
            {
                res[0] = var * -1;
                res[1] = 0;
            }
            return res;
        }

        /// <summary>
        /// добавление или обновление документа
        /// </summary>
        /// <param name="factId"></param>
        /// <param name="docId"></param>
        /// <param name="oldId"></param>
        public void CreateOrUpdateDoc(string factId, string docId, string oldId)
        {
            try
            {
                using (MainContext ctx = new MainContext())
                {
                    RptGoodsUtilFactEntity fact = ctx.RptGoodsUtilFacts.Find(factId);
                    // A non-null oldId means a replacement: the old link is removed and the new
                    // one added in a single SaveChanges. oldId must be among the fact's Docs,
                    // otherwise First throws and nothing is saved.
                    if (oldId != null)
                    {
                        fact.Docs.Remove(fact.Docs.First(t => t.Id == oldId));
                    }
                    // The new document is looked up by Id in the same context, so it is linked as
                    // a tracked entity.
                    fact.Docs.Add(ctx.Docs.Find(docId));
                    ctx.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                // Rewraps any failure as a plain Exception with the original message and inner
                // exception.
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// удаление документа
        /// </summary>
        /// <param name="factId"></param>
        /// <param name="docId"></param>
        public void DeleteDoc(string factId, string docId)
        {
            using (MainContext ctx = new MainContext())
            {
                RptGoodsUtilFactEntity fact = ctx.RptGoodsUtilFacts.Find(factId);
                // docId must be linked to this fact, otherwise First throws before anything is
                // saved.
                fact.Docs.Remove(fact.Docs.First(t => t.Id == docId));
                ctx.SaveChanges();
            }
        }

        /// <summary>
        /// удаление всех документов, привязанных к факту
        /// </summary>
        /// <param name="factId"></param>
        public void DeleteDocs(string factId)
        {
            using (MainContext ctx = new MainContext())
            {
                // Removes every document from this fact's Docs collection in one save.
                ctx.RptGoodsUtilFacts.Find(factId).Docs.Clear();
                ctx.SaveChanges();
            }
        }
    }
}
