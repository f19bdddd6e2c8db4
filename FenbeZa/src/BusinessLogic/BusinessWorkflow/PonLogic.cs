/*
 * Reads, creates, updates and deletes Pon rows through MainContext, opening a new context on every
 * call so that no tracked state survives between calls. Reads take a projection from the caller
 * that runs while the context is still open. Writes go through CreateOrUpdate, which picks Create
 * or Update from the id. Both copy the incoming IPonData onto the entity with FillFields before
 * SaveChanges. Validation and database failures are rethrown with a message taken from the
 * original exception.
 */
using FenbeZa.BusinessLayer.ApplicationFacade;
using CaltaVia;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Migrations;
using System;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    public class PonLogic : IPonLogic
    {
        public T GetPon<T>(string id, Func<PonEntity, T> projectionMethod)
        {
            using (MainContext ctx = new MainContext())
            {
                // Change tracking is switched off because these reads never modify the entities,
                // so EF can skip scanning tracked objects.
                ctx.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(ctx.Pons.Find(id));
            }
        }        

        public List<T> GetPons<T>(Func<IQueryable<PonEntity>, IQueryable<T>> projectionMethod)
        {
            using (MainContext ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                // ToList runs the query here, before the context is disposed; a bare IQueryable
                // returned from this method could no longer execute.
                return projectionMethod(ctx.Pons).ToList<T>();
            }
        }
        public List<T> GetPonsByOrg<T>(string orgId, Func<IQueryable<PonEntity>, IQueryable<T>> projectionMethod)
        {
            using (MainContext ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(ctx.Pons.Where(t => t.Organization.Id == orgId)).ToList<T>();
            }
        }

        public void Create(IPonData PonData)
        {
            using (MainContext ctx = new MainContext())
            {
                PonEntity ponEntity = new PonEntity();
                FillFields(PonData, ref ponEntity, ctx);
                ctx.Pons.Add(ponEntity);
                ctx.SaveChanges();
            }
        }
        
	    public void Update(string id, IPonData PonData)
        {
            using (MainContext ctx = new MainContext())
            {
                PonEntity ponEntity = ctx.Pons.Find(id);
                FillFields(PonData, ref ponEntity, ctx);
                ctx.SaveChanges();
            }
        }

        public string CreateOrUpdate(string id, IPonData PonData)
        {
            try
            {
                if (String.IsNullOrEmpty(id))
                {
                    // The new key goes into PonData itself because FillFields copies PonData.Id
                    // onto the entity, and the same value is then returned.
                    PonData.Id = Common.NewGuid();
                    Create(PonData);
                }
                else
                {
                    Update(id, PonData);
                }
                return PonData.Id;
            }
            catch (DbEntityValidationException e)
            {
                // Only the first message of the first failing entity is kept. For one rejected
                // field, that field's message becomes the whole text. The catch below does not
                // catch this new exception.
                throw new DbEntityValidationException(e.EntityValidationErrors.First() != null && e.EntityValidationErrors.First().ValidationErrors.First()!=null ? e.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : e.Message);
            }
            catch (Exception e)
            {
                // Other failures come back as a plain Exception carrying only the message, so the
                // original type and inner exception are lost.
                throw new Exception(e.Message);
            }
        }
        
        public void Delete(string id)
        {
            try
            {
                using (MainContext ctx = new MainContext())
                {
                    ctx.Pons.Remove(ctx.Pons.Find(id));
                    ctx.SaveChanges();
                }
            }
            catch (DbUpdateException e)
            {
                // Uses the message two levels down the inner chain when both levels exist, and the
                // outer message otherwise. The first inner exception is kept as the cause.
                throw new DbUpdateException(e.InnerException != null && e.InnerException.InnerException != null ? e.InnerException.InnerException.Message : e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// Заполнить поля PonEntity из шаблона
        /// </summary>
        /// <param name="PonData"></param>
        /// <param name="PonEntity"></param>
        private void FillFields(IPonData PonData, ref PonEntity PonEntity, MainContext mainContext)
        {
            PonEntity.Id = PonData.Id;
            PonEntity.OrganizationId = PonData.OrgId;
            PonEntity.CObjectId = PonData.CObjectId;
            PonEntity.Process = PonData.Process;
            PonEntity.Note = PonData.Note;
            PonEntity.Value = PonData.Value;
        }
    }
}
