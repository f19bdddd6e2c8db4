/*
 * Stores the fact rows of a utilisation calculation and computes their amounts, each database
 * method using its own MainContext. CreateOrUpdate sends records with an empty Id to Create and
 * all others to Update. Create writes the new key back into the data object, so a later call
 * updates that same row. FillFields is the field mapping that Create and Update share. The two
 * Calc methods are plain arithmetic and use no database.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FenbeZa.BusinessLayer.ApplicationFacade;

using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;

using CaltaVia;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    public class RptCalcUtilFactLogic : IRptCalcUtilFactLogic
    {
        public List<T> GetRptCalcUtilFacts<T>(string rptCalcUtilId,
            Func<IQueryable<RptCalcUtilFactEntity>, IQueryable<T>> projectionMethod)
        {
            using (MainContext ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                // The filter and projection stay one composed query that runs when ToList is
                // called.
                return projectionMethod(ctx.RptCalcUtilFacts.Where(
                    a => a.RptCalcUtil.Id == rptCalcUtilId)).ToList();
            }
        }
        public T GetRptCalcUtilFact<T>(string rptCalcUtilFactId, Func<RptCalcUtilFactEntity, T> projectionMethod)
        {
            using (MainContext ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(ctx.RptCalcUtilFacts.Find(rptCalcUtilFactId));
            }
        }
        /// <summary>
        /// Matches on OkpdId and Year only, with no GroupId condition, and tries the starting code
        /// before its parents. Example: code X has no norm and parent Y has one, so Y's norm is
        /// used. When no ancestor matches, the Utils row with key "0" is used instead of throwing.
        /// </summary>
        public T GetUtil<T>(string OkpdId, short Year, Func<UtilEntity, T> projectionMethod)
        {
            UtilEntity el = null;
            using (MainContext ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                while (OkpdId != null)
                {
                    el = ctx.Utils.FirstOrDefault(t => t.OkpdId == OkpdId && t.Year == Year);
                    if (el != null)
                    {
                        break;
                    }
                    OkpdId = ctx.Okpds.Find(OkpdId).ParentId;
                }
                return projectionMethod(el ?? ctx.Utils.Find("0")); // 0 - не найдено.
            }
        }
        public void CreateOrUpdate(IRptCalcUtilFactData data)
        {
            try
            {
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
                // Rewraps with the first validation message of the first failing entity, so the
                // caller's Message names the broken rule rather than the generic text.
                throw new DbEntityValidationException(ex.EntityValidationErrors.First() != null &&
                    ex.EntityValidationErrors.First().ValidationErrors.First() != null ?
                    ex.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : ex.Message, ex.InnerException);
            }
            catch (DbUpdateException ex)
            {
                throw new DbUpdateException(ex.Message, ex.InnerException);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }
        }
        public void Create(IRptCalcUtilFactData data)
        {
            using (MainContext ctx = new MainContext())
            {
                // A new key comes from Common.NewGuid, and data.RptId becomes the parent
                // calculation's Id.
                RptCalcUtilFactEntity entity = new RptCalcUtilFactEntity()
                {
                    Id = Common.NewGuid(),
                    RptCalcUtilId = data.RptId
                };
                FillFields(data, ref entity);
                ctx.RptCalcUtilFacts.Add(entity);
                ctx.SaveChanges();
                // Copied back only after SaveChanges succeeds, so a failed insert leaves data.Id
                // empty.
                data.Id = entity.Id;
            }
        }
        public void Update(IRptCalcUtilFactData data)
        {
            using (MainContext ctx = new MainContext())
            {
                // The entity is tracked, so SaveChanges writes only the columns FillFields
                // changed. RptCalcUtilId stays as it was created.
                RptCalcUtilFactEntity entity = ctx.RptCalcUtilFacts.Find(data.Id);
                FillFields(data, ref entity);
                ctx.SaveChanges();
            }
        }

        public void Delete(string factId)
        {
            using (MainContext ctx = new MainContext())
            {
                ctx.RptCalcUtilFacts.Remove(ctx.RptCalcUtilFacts.Find(factId));
                ctx.SaveChanges();
            }
        }

        /// <summary>
        /// Id and RptCalcUtilId are not touched here and are set only in Create.
        /// </summary>
        private void FillFields(IRptCalcUtilFactData factData, ref RptCalcUtilFactEntity factEntity)
        {
            factEntity.GroupId = factData.GroupId;
            factEntity.PackMaterialId = factData.PackMaterialId;
            factEntity.OkpdId = factData.OkpdId;
            factEntity.TnvdId = factData.TnvdId;
            factEntity.ProductType = factData.ProductType;
            factEntity.UnitMeasureId = factData.UnitMeasureId;
            factEntity.UtilId = factData.UtilId;
            factEntity.RecId = factData.RecId;
            factEntity.GoodsValue = factData.GoodsValue;
            factEntity.GoodsUtilValue = factData.GoodsUtilValue;
            factEntity.WasteUtilValue = factData.WasteUtilValue;
            factEntity.WasteNNUtilValue = factData.WasteNNUtilValue;
            factEntity.SumEco = factData.SumEco;
        }
        /// <summary>
        /// A null quantity counts as zero. Example: 250 × 0.3 gives 75.
        /// </summary>
        public decimal CalcGoodsUtilValue(decimal? GoodsValue, decimal Ratio)
        {
            return ((GoodsValue ?? 0M) * Ratio);
        }
        /// <summary>
        /// A null amount counts as zero, and the product is divided by 1000 when the unit id is
        /// "53". Example: rate 2 and amount 1500 give 3000, or 3 with unit "53".
        /// </summary>
        public decimal CalcSumEco(decimal Rate, decimal? WasteNNUtilValue, string UnitMeasureId)
        {
                decimal res = Rate * (WasteNNUtilValue ?? 0M);
                if (UnitMeasureId == "53")
                {
                    res = res / 1000M;
                }
                return res;
        }
    }
}
