/*
 * Reads, saves and auto-fills calculated utilization report records through Entity Framework,
 * opening a new MainContext for every call so no tracked state is shared between methods. The read
 * methods turn off change detection and pass the set, or one row found by id, to a projection
 * supplied by the caller. CreateOrUpdate routes to Create or Update, and both copy the base fields
 * through the shared report logic. AutoCreateFacts builds or refreshes one report's fact rows from
 * the matching goods and goods-utilization reports, then fills in lookups and derived values
 * before a single save.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Validation;
using System.Linq;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    public class RptCalcUtilLogic : IRptCalcUtilLogic
    {
        /// <summary>
        /// Find returns null for an unknown id, and that null is passed to the projection as is,
        /// which must then cope with it.
        /// </summary>
        public T GetRptCalcUtil<T>(string id, Func<RptCalcUtilEntity, T> projectionMethod)
        {
            using (var context = new MainContext())
            {
                context.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(context.RptCalcUtils.Find(id));
            }
        }

        public List<T> GetRptCalcUtils<T>(Func<IQueryable<RptCalcUtilEntity>, IQueryable<T>> projectionMethod)
        {
            using (var context = new MainContext())
            {
                context.Configuration.AutoDetectChangesEnabled = false;
                // ToList runs the query while the context is still open; returning the bare
                // IQueryable would leave it bound to a disposed context.
                return projectionMethod(context.RptCalcUtils).ToList();
            }
        }

        public List<T> GetRptCalcUtilsByOrg<T>(string orgId, Func<IQueryable<RptCalcUtilEntity>, IQueryable<T>> projectionMethod)
        {
            using (var context = new MainContext())
            {
                context.Configuration.AutoDetectChangesEnabled = false;
                // The organization filter is applied before the projection, so the caller only
                // ever sees that organization's rows.
                return projectionMethod(context.RptCalcUtils.Where(t => t.Organization.Id == orgId)).ToList();
            }
        }

        public void CreateOrUpdate(IRptCalcUtil data)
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
            catch (DbEntityValidationException exc)
            {
                // Only the first message of the first failing entity is kept, falling back to the
                // exception's own message.
                throw new DbEntityValidationException(exc.EntityValidationErrors.First() != null && exc.EntityValidationErrors.First().ValidationErrors.First() != null ? exc.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : exc.Message);
            }
            catch (Exception exc)
            {
                // Any other failure is rethrown as a plain Exception that carries only the
                // message.
                throw new Exception(exc.Message);
            }
        }

        public void Create(IRptCalcUtil data)
        {
            using (var context = new MainContext())
            {
                // The new Guid is set before the base fields are filled, and the typed local is
                // upcast because the ref parameter needs a BaseRptEntity variable.
                var entity = new RptCalcUtilEntity { Id = Common.NewGuid() };
                BaseRptEntity baseEntity = entity;
                TheBusinessLayer.RptBaseLogic.FillBaseFields(data, ref baseEntity);
                context.RptCalcUtils.Add(entity);
                context.SaveChanges();
                // The generated id is written back so the caller's object now refers to the saved
                // row.
                data.Id = entity.Id;
            }
        }

        public void Update(IRptCalcUtil data)
        {
            using (var context = new MainContext())
            {
                // The entity is tracked by this context, so whatever FillBaseFields changes is
                // persisted by SaveChanges.
                var entity = context.RptCalcUtils.Find(data.Id);
                BaseRptEntity baseEntity = entity;
                TheBusinessLayer.RptBaseLogic.FillBaseFields(data, ref baseEntity);
                context.SaveChanges();
            }
        }

        public void AutoCreateFacts(string rptId)
        {
            // Holds the ids of facts whose goods value came from the goods report and is positive,
            // so the goods-utilization pass leaves those values alone.
            var idsToAutoCheck = new List<string>();
            using (var context = new MainContext())
            {
                var Rpt = context.RptCalcUtils.Find(rptId);

                // The goods report is matched on organization, year, Okato and RPN, and only the
                // first match is used.
                var Goods = context.RptGoods
                    .FirstOrDefault(t => t.OrganizationId == Rpt.OrganizationId &&
                                         t.DocYear == Rpt.DocYear && t.RptOkatoId == Rpt.RptOkatoId && t.RPNId == Rpt.RPNId);

                if (Goods != null)
                {
                    // Goods facts are grouped by six classification fields, and each group maps to
                    // the one report fact with the same six values, which is created if missing.
                    var groupedGoodsFacts = Goods.RptGoodsFacts.GroupBy(t => new
                    {
                        t.OkpdId, t.TnvdId, t.GroupId, t.PackMaterialId, t.ProductType, t.UnitMeasureId
                    });

                    foreach (var fg in groupedGoodsFacts)
                    {
                        var existsFact = Rpt.RptCalcUtilFacts.FirstOrDefault(t => t.OkpdId == fg.Key.OkpdId && t.TnvdId == fg.Key.TnvdId &&
                           (int?)t.GroupId == (int?)fg.Key.GroupId && t.PackMaterialId == fg.Key.PackMaterialId && t.ProductType == fg.Key.ProductType
                            && t.UnitMeasureId == fg.Key.UnitMeasureId);

                        if (existsFact == null)
                        {
                            existsFact = new RptCalcUtilFactEntity
                            {
                                Id = Common.NewGuid(),
                                RptCalcUtilId = Rpt.Id,
                                OkpdId = fg.Key.OkpdId,
                                TnvdId = fg.Key.TnvdId,
                                GroupId = fg.Key.GroupId,
                                PackMaterialId = fg.Key.PackMaterialId,
                                ProductType = fg.Key.ProductType,
                                UnitMeasureId = fg.Key.UnitMeasureId,
                            };

                            Rpt.RptCalcUtilFacts.Add(existsFact);
                        }

                        // Nulls count as zero, so a group holding 5 and null gives 5.
                        existsFact.GoodsValue = fg.Sum(t => t.GoodsValue ?? 0);

                        if (existsFact.GoodsValue > 0)
                            idsToAutoCheck.Add(existsFact.Id);
                    }
                }

                // The goods-utilization report is found with the same four matching fields as the
                // goods report.
                var GoodsUtil = context.RptGoodsUtils
                   .FirstOrDefault(t => t.OrganizationId == Rpt.OrganizationId &&
                                        t.DocYear == Rpt.DocYear && t.RptOkatoId == Rpt.RptOkatoId && t.RPNId == Rpt.RPNId);

                if (GoodsUtil != null)
                {
                    var groupedGoodsUtilFacts = GoodsUtil.RptGoodsUtilFacts.GroupBy(t => new
                    {
                        t.OkpdId, t.TnvdId, t.GroupId, t.PackMaterialId, t.ProductType, t.UnitMeasureId
                    });

                    // Groups are matched or created exactly as in the goods pass, so both sources
                    // can feed the same fact.
                    foreach (var fg in groupedGoodsUtilFacts)
                    {
                        var existsFact = Rpt.RptCalcUtilFacts.FirstOrDefault(t => t.OkpdId == fg.Key.OkpdId && t.TnvdId == fg.Key.TnvdId &&
                            (int?)t.GroupId == (int?)fg.Key.GroupId && t.PackMaterialId == fg.Key.PackMaterialId && t.ProductType == fg.Key.ProductType
                            && t.UnitMeasureId == fg.Key.UnitMeasureId);

                        if (existsFact == null)
                        {
                            existsFact = new RptCalcUtilFactEntity
                            {
                                Id = Common.NewGuid(),
                                RptCalcUtilId = Rpt.Id,
                                OkpdId = fg.Key.OkpdId,
                                TnvdId = fg.Key.TnvdId,
                                GroupId = fg.Key.GroupId,
                                PackMaterialId = fg.Key.PackMaterialId,
                                ProductType = fg.Key.ProductType,
                                UnitMeasureId = fg.Key.UnitMeasureId,
                            };

                            Rpt.RptCalcUtilFacts.Add(existsFact);
                        }

                        // The goods value from this report only fills in when the goods pass gave
                        // nothing positive; if the goods report summed to 0, this report's sum
                        // replaces it.
                        if (!idsToAutoCheck.Contains(existsFact.Id))
                        {
                            existsFact.GoodsValue = fg.Sum(t => t.GoodsValue ?? 0);
                        }

                        // Waste values always come from this report and overwrite any earlier
                        // values.
                        existsFact.WasteUtilValue = fg.Sum(t => t.WasteUtilValue ?? 0);
                        existsFact.WasteNNUtilValue = fg.Sum(t => t.WasteNNUtilValue ?? 0);
                    }
                }

                foreach (var fact in Rpt.RptCalcUtilFacts)
                {
                    // Type 1 means the fact has no TnvdId and is looked up by OkpdId; type 2 uses
                    // TnvdId.
                    var utilType = (byte)(fact.TnvdId == null ? 1 : 2);

                    // From 2018 on, the util is found by GroupId alone, with null treated as 0;
                    // earlier years look it up by type and code.
                    fact.Util = context.Utils.Find(
                        Rpt.DocYear >= 2018 ? TheBusinessLayer.RptBaseLogic.GetUtil(fact.GroupId ?? (short)0, Rpt.DocYear, t => t.Id) :
                        TheBusinessLayer.RptBaseLogic.GetUtil(utilType, utilType == 1 ? fact.OkpdId : fact.TnvdId, Rpt.DocYear, t => t.Id));

                    // Before 2018 the rate group comes from the util found above; from 2018 on,
                    // the fact's own GroupId is used.
                    fact.Rec = context.RateEnvCharges.FirstOrDefault(t => t.Year == Rpt.DocYear && (int?)t.GroupId == (Rpt.DocYear < 2018 ? (short?)fact.Util.GroupId : fact.GroupId));

                    fact.GoodsUtilValue = TheBusinessLayer.RptCalcUtilFactLogic.CalcGoodsUtilValue(fact.GoodsValue, fact.Util.Ratio);

                    // With no rate row for the year and group, SumEco is not recomputed and keeps
                    // its previous value.
                    if (fact.Rec != null)
                        fact.SumEco = TheBusinessLayer.RptCalcUtilFactLogic.CalcSumEco(fact.Rec.Rate, fact.WasteNNUtilValue, fact.UnitMeasureId);
                }

                // One save stores the new facts and all updated values together.
                context.SaveChanges();
            }
        }
    }
}
