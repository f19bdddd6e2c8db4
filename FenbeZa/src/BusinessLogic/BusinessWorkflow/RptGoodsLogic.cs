/*
 * Loads and saves goods report headers. The fields common to all reports are filled through
 * TheBusinessLayer.RptBaseLogic.FillBaseFields. Each method uses its own short-lived MainContext.
 * The read methods hand the query or entity to a caller-supplied projection, while CreateOrUpdate
 * routes to Create or Update by whether the Id is empty.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Validation;
using System.Linq;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    using static BusinessLayer.ApplicationFacade.TheBusinessLayer;
    using CaltaVia;
    using BusinessLayer.ApplicationFacade;

    public class RptGoodsLogic : IRptGoodsLogic
    {
        public T GetRptGoods<T>(string id, Func<RptGoodsEntity, T> projectionMethod)
        {
            using (MainContext ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(ctx.RptGoods.Find(id));
            }
        }

        /// <summary>
        /// Returns every report with no filter, shaped by the caller's projection before the list
        /// is built.
        /// </summary>
        public List<T> GetRptGoods<T>(Func<IQueryable<RptGoodsEntity>, IQueryable<T>> projectionMethod)
        {
            using (MainContext ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(ctx.RptGoods).ToList();
            }
        }

        /// <summary>
        /// Keeps only reports whose Organization has the given Id. The projection is applied inside
        /// the same query.
        /// </summary>
        public List<T> GetRptGoodsByOrg<T>(string orgId, Func<IQueryable<RptGoodsEntity>, IQueryable<T>> projectionMethod)
        {
            using (MainContext ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(ctx.RptGoods.Where(t => t.Organization.Id == orgId)).ToList();
            }
        }

        /// <summary>
        /// создание или обновление
        /// </summary>
        /// <param name="data"></param>
        public void CreateOrUpdate(IRptBase data)
        {
            try
            {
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
                // Unlike the fact classes, this rethrow passes no inner exception, so only the
                // first validation message survives.
                throw new DbEntityValidationException(((exVal.EntityValidationErrors.First() != null) && (exVal.EntityValidationErrors.First().ValidationErrors.First() != null)) ? exVal.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : exVal.Message);
            }
            catch (Exception ex)
            {
                // Rewrapping changes the type; the original exception, with its stack trace and
                // the database cause, is kept as the inner exception.
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// создание
        /// </summary>
        /// <param name="data"></param>
        public void Create(IRptBase data)
        {
            using (MainContext ctx = new MainContext())
            {
                RptGoodsEntity rpt = new RptGoodsEntity
                {
                    Id = Common.NewGuid(),
                };
                // FillBaseFields takes a ref BaseRptEntity, and a ref argument must match that
                // type exactly. The derived entity is therefore passed through a base-typed
                // variable that points to the same object.
                BaseRptEntity brpt = rpt;
                TheBusinessLayer.RptBaseLogic.FillBaseFields(data, ref brpt);
                ctx.RptGoods.Add(rpt);
                ctx.SaveChanges();
                // The key is written back after a successful save, so a repeat CreateOrUpdate with
                // this object updates the report instead of inserting it again.
                data.Id = rpt.Id;
            }
        }

        /// <summary>
        /// обновление
        /// </summary>
        /// <param name="data"></param>
        public void Update(IRptBase data)
        {
            using (MainContext ctx = new MainContext())
            {
                // The tracked RptGoodsEntity found here is held in a base-typed variable for the
                // ref call. SaveChanges then writes whatever FillBaseFields changed.
                BaseRptEntity brpt = ctx.RptGoods.Find(data.Id);
                TheBusinessLayer.RptBaseLogic.FillBaseFields(data, ref brpt);
                ctx.SaveChanges();
            }
        }
    }
}
