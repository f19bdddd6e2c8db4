/*
 * Reads and writes report records through Entity Framework's MainContext, and looks up the
 * utilisation norms, rates and OKVED links tied to them. Each public method opens its own
 * MainContext and disposes it before returning, so no state is kept between calls and nothing
 * returned stays tracked. Read methods turn off automatic change detection and pass the found
 * entity or query to a caller-supplied projection while the context is still open. Write methods
 * load the tracked entity, change it and call SaveChanges in that same context. Utilisation norm
 * lookup climbs a classifier hierarchy through ParentId until a norm matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data.Entity;
using System.Data.Entity.Infrastructure;

using FenbeZa.BusinessLayer.ApplicationFacade;

using CaltaVia;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    public class RptBaseLogic : IRptBaseLogic
    {
        /// <summary>
        /// The projection runs inside the using block, so it can still reach navigation properties
        /// of the entity. Find returns null when no report has that key, and the projection then
        /// receives null.
        /// </summary>
        public T GetRpt<T>(string rptId, Func<BaseRptEntity, T> projectionMethod)
        {
            using (MainContext ctx = new MainContext())
            {
                // Nothing is saved through this context, so change detection is switched off to
                // avoid its cost on each query.
                ctx.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(ctx.BaseRpts.Find(rptId));
            }
        }
        public void Delete(string id)
        {
            using (MainContext ctx = new MainContext())
            {
                try
                {
                    ctx.BaseRpts.Remove(ctx.BaseRpts.Find(id));
                    ctx.SaveChanges();
                }
                catch (DbUpdateException ex)
                {
                    // The database's own message usually sits two exceptions deep, so that message
                    // is used when both levels exist and the outer message otherwise. The original
                    // exception and the context are passed along with it.
                    throw new PelveRelDbException(ex.InnerException != null && ex.InnerException.InnerException != null ?
                        ex.InnerException.InnerException.Message : ex.Message, ex, ctx);
                }
            }
        }
        /// <summary>
        /// Copies the shared report fields from the interface onto an entity that the caller has
        /// created or loaded. Id is not copied, so the entity keeps its own key, and RpnId maps to
        /// RPNId.
        /// </summary>
        public void FillBaseFields(IRptBase rpt, ref BaseRptEntity entity)
        {
            entity.Type = rpt.Type;
            entity.DocYear = rpt.DocYear;
            entity.FName = rpt.FName;
            entity.SName = rpt.SName;
            entity.Rosprir = rpt.Rosprir;
            entity.AddrStr = rpt.AddrStr;
            entity.PostAddr = rpt.PostAddr;
            entity.AppStr = rpt.AppStr;
            entity.Inn = rpt.Inn;
            entity.Ogrn = rpt.Ogrn;
            entity.Kpp = rpt.Kpp;
            entity.Okpo = rpt.Okpo;
            entity.Phone = rpt.Phone;
            entity.Fax = rpt.Fax;
            entity.Email = rpt.Email;
            entity.DocDate = rpt.DocDate;
            entity.Chief = rpt.Chief;
            entity.Official = rpt.Official;
            entity.FioOfficial = rpt.FioOfficial;
            entity.CreateDate = rpt.CreateDate;
            entity.RPNId = rpt.RpnId;
            entity.RptClose = rpt.RptClose;
            entity.EDocId = rpt.EDocId;
            entity.RptPages = rpt.RptPages;
            entity.RptRegNum = rpt.RptRegNum;
            entity.OrganizationId = rpt.OrganizationId;
            entity.OkatoId = rpt.OkatoId;
            entity.RptOkatoId = rpt.RptOkatoId;
            entity.CObjectId = rpt.CObjectId;
        }
        /// <summary>
        /// Any exception from the lookup propagates before the projection is called.
        /// </summary>
        public T GetUtil<T>(byte Type, string Id, short Year, Func<UtilEntity, T> projectionMethod)
        {
            return projectionMethod(GetUtil(Type, Id, Year));
        }
        /// <summary>
        /// Type 1 searches the OKPD classifier and any other value searches TNVD. Each pass loads
        /// the node for Id and moves Id to that node's parent. It then looks for a norm with that
        /// node's Id, the given Year and the node's GroupId. Example: node X has no norm and its
        /// parent Y has one, so the second pass returns Y's norm.
        /// </summary>
        public UtilEntity GetUtil(byte Type, string Id, short Year)
        {
            OkpdEntity okpd = null;
            TnvdEntity tnvd = null;
            UtilEntity el = null;
            using (MainContext ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                // The loop stops once a norm is found or once the top node, whose ParentId is
                // null, has been tried. A null Id on entry skips the loop and goes straight to the
                // exception.
                while (Id != null && el == null)
                {
                    if (Type == 1)
                    {
                        okpd = ctx.Okpds.Find(Id);
                        // Id moves to the parent before the query runs, but the query reads from
                        // okpd and so still checks the current node.
                        Id = okpd.ParentId;
                        el =  ctx.Utils.FirstOrDefault(t => t.OkpdId == okpd.Id &&
                            t.Year == Year && t.GroupId == okpd.GroupId);
                    }
                    else
                    {
                        tnvd = ctx.Tnvds.Find(Id);
                        Id = tnvd.ParentId;
                        el = ctx.Utils.FirstOrDefault(t => t.TnvdId == tnvd.Id &&
                            t.Year == Year && t.GroupId == tnvd.GroupId);
                    }
                }
                // Running out of ancestors without a match is an error here, not a null result.
                if (el == null)
                {
                    throw new Exception("Не найден норматив утилизации.");
                }
                return el;
            }
        }
        /// <summary>
        /// Matches group and year directly with no classifier walk, and takes the first row if
        /// several match.
        /// </summary>
        public T GetUtil<T>(short GroupId, short Year, Func<UtilEntity, T> projectionMethod)
        {
            using (MainContext ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                UtilEntity el = ctx.Utils.FirstOrDefault(t => t.GroupId == GroupId && t.Year == Year);
                if (el == null)
                {
                    throw new Exception("Не найден норматив утилизации.");
                }
                return projectionMethod(el);
            }
        }
        /// <summary>
        /// Unlike the GetUtil lookups this does not throw, and the projection receives null when no
        /// rate exists for that year and group.
        /// </summary>
        public T GetRateEnvCharge<T>(short year, short group, Func<RateEnvChargeEntity, T> projectionMethod)
        {
            using (MainContext ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(ctx.RateEnvCharges.FirstOrDefault(t => t.Year == year && t.GroupId == group));
            }
        }
        public List<T> GetOkveds<T>(string id, Func<IQueryable<OkvedEntity>, IQueryable<T>> projectionMethod)
        {
            using (MainContext ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                // AsQueryable wraps the report's loaded collection, so the projection runs in
                // memory rather than as SQL. ToList evaluates it before the context is disposed.
                return projectionMethod(ctx.BaseRpts.Find(id).Okveds.AsQueryable()).ToList();
            }
        }
        /// <summary>
        /// With okvedOldId set, the old link is removed before the new one is added, which replaces
        /// one code with another. With okvedOldId null it is a plain add. The Any check keeps the
        /// same code from being linked twice.
        /// </summary>
        public void AddOkved(string rptId, string okvedId, string okvedOldId)
        {
            using (MainContext ctx = new MainContext())
            {
                // Change tracking stays on in this context, so SaveChanges detects the edits made
                // to this collection.
                ICollection<OkvedEntity> col = ctx.BaseRpts.Find(rptId).Okveds;
                if (okvedOldId != null)
                {
                    col.Remove(ctx.Okveds.Find(okvedOldId));
                }
                if (!col.Any(t => t.Id == okvedId))
                {
                    col.Add(ctx.Okveds.Find(okvedId));
                }
                ctx.SaveChanges();
            }
        }
        public void DeleteOkved(string rptId, string okvedId)
        {
            try
            {
                using (MainContext ctx = new MainContext())
                {
                    ctx.BaseRpts.Find(rptId).Okveds.Remove(ctx.Okveds.Find(okvedId));
                    ctx.SaveChanges();
                }
            }
            catch (DbUpdateException ex)
            {
                // Rethrows with the deepest available database message so the caller sees the
                // database's own message text.
                throw new DbUpdateException(ex.InnerException != null && ex.InnerException.InnerException != null ?
                    ex.InnerException.InnerException.Message : ex.Message, ex.InnerException);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }
        }
        /// <summary>
        /// Replaces the report's OKVED links with the organization's. Clear drops the existing
        /// links first, then a new list is built from each organization entry's Okved.
        /// </summary>
        public void CopyOkveds(string rptId, string orgId)
        {
            using (MainContext ctx = new MainContext())
            {
                BaseRptEntity entity = ctx.BaseRpts.Find(rptId);
                entity.Okveds.Clear();
                entity.Okveds = ctx.Organizations.Find(orgId).
                    Okveds.Select(t => t.Okved).ToList();
                ctx.SaveChanges();
            }
        }
        public void ChangeState(string id, bool state)
        {
            using (MainContext ctx = new MainContext())
            {
                ctx.BaseRpts.Find(id).RptClose = state;
                ctx.SaveChanges();
            }
        }
        /// <summary>
        /// Returns the Id of another report that matches rpt's key fields, or null when none does.
        /// Type 1 reports are never checked. Example: an existing type 4 report with the same
        /// object, OkatoId, year, period, RPN and organization returns that report's Id.
        /// </summary>
        public string IsSameRptExists(IRptBase rpt)
        {
            if (rpt.Type == 1)
            {
                return null;
            }
            using (MainContext ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                // A null or empty CObjectId matches only reports without a CObject.
                IQueryable<BaseRptEntity> col = (!string.IsNullOrEmpty(rpt.CObjectId) ?
                    ctx.BaseRpts.Where(t => t.CObjectId == rpt.CObjectId) : ctx.BaseRpts.Where(t => t.CObject == null));
                // Type 4 narrows the search by OkatoId, and types 3, 14, 15, 16 and 25 narrow it
                // by RptOkatoId. Other types are compared only on the fields below.
                switch (rpt.Type)
                {
                    case 4:
                        col = (!string.IsNullOrEmpty(rpt.OkatoId) ? col.Where(t => t.OkatoId == rpt.OkatoId) :
                            col.Where(t => t.Okato == null));
                        break;
                    case 3:
                    case 14:
                    case 15:
                    case 16:
                    case 25:
                        col = (!string.IsNullOrEmpty(rpt.RptOkatoId) ? col.Where(t => t.RptOkatoId == rpt.RptOkatoId) :
                            col.Where(t => t.RptOkato == null));
                        break;
                }
                // When rpt already has an Id, that report is excluded so it is not found as its
                // own duplicate.
                if (rpt.Id != null)
                {
                    col = col.Where(t => t.Id != rpt.Id);
                }
                BaseRptEntity res = col.FirstOrDefault(t => t.DocYear == rpt.DocYear &&
                    t.DocPeriod == rpt.DocPeriod && t.Type == rpt.Type && t.RPNId == rpt.RpnId &&
                    t.OrganizationId == rpt.OrganizationId);
                return res == null ? null : res.Id;
            }
        }
    }
}
