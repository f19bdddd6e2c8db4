/*
 * Stores and reads technical waste reports and the documents attached to them, each method opening
 * and disposing its own MainContext. Report fields are filled by the shared base report logic, and
 * a new report also takes a copy of its organization's Okved list. The report and document save
 * paths each pick insert or update from an empty or present id. They then rewrite database
 * failures into shorter messages, using a fixed text when a named unique constraint is broken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenbeZa.BusinessLayer.ApplicationFacade;
using static FenbeZa.BusinessLayer.ApplicationFacade.TheBusinessLayer;
using System.Linq.Expressions;
using CaltaVia;
using System.Data.Entity.Validation;
using System.Data.Entity.Infrastructure;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    public class RptTechWasteLogic : IRptTechWasteLogic
    {
        public List<T> GetRptTechWastes<T>(Func<IQueryable<RptTechWasteEntity>, IQueryable<T>> projectionMethod)
        {
            using (MainContext mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                // All reports are read through BaseRpts filtered to this subtype, while the other
                // queries use the RptTechWastes set directly.
                return projectionMethod(mainContext.BaseRpts.OfType<RptTechWasteEntity>()).ToList();
            }
        }
        public List<T> GetRptTechWasteByOrg<T>(string orgId, Func<IQueryable<RptTechWasteEntity>, IQueryable<T>> projectionMethod)
        {
            using (MainContext mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(mainContext.RptTechWastes.Where(t => t.OrganizationId == orgId)).ToList();
            }
        }
        public T GetRptTechWaste<T>(string id, Func<IQueryable<RptTechWasteEntity>, IQueryable<T>> projectionMethod)
        {
            using (MainContext mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                // FirstOrDefault returns default(T) when no report has this id.
                return projectionMethod(mainContext.RptTechWastes.Where(a => a.Id == id)).FirstOrDefault();
            }
        }

        public void CreateOrUpdate(IRptTechWaste data)
        {
            try
            {
                // A null or empty Id means the report is new and gets a generated key in Create.
                if (string.IsNullOrEmpty(data.Id))
                {
                    Create(data);
                }
                else
                {
                    Update(data);
                }
            }
            catch (DbEntityValidationException e)
            {
                throw new DbEntityValidationException((e.EntityValidationErrors.First() != null &&
                    e.EntityValidationErrors.First().ValidationErrors.First() != null) ? e.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : e.Message, e.InnerException);
            }
            catch (DbUpdateException e)
            {
                // A break of the UK_IC_BASE_RPT constraint, found in the exception two levels
                // down, is replaced by a fixed message listing the fields that must be unique
                // together; other update errors keep their own message.
                throw new DbUpdateException((e.InnerException != null && e.InnerException.InnerException != null &&
                    e.InnerException.InnerException.Message.Contains("UK_IC_BASE_RPT")) ? "Нарушение уникальности в отчете: Организация, Регистрационный № документа, Электронный идентификатор отчета, Отчетный год." : e.Message, e.InnerException);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }
        }
        public void Create(IRptTechWaste data)
        {
            using (MainContext mainContext = new MainContext())
            {
                RptTechWasteEntity rptEntity = new RptTechWasteEntity() { Id = Common.NewGuid() };
                FillFields(data, ref rptEntity);

                // The organization is looked up by the OrganizationId the entity holds after
                // FillFields, so the fields must be filled before this line.
                var t = mainContext.Organizations.Find(rptEntity.OrganizationId);
                // Okveds are copied from the organization only when the report is created; Update
                // does not refresh them.
                rptEntity.Okveds = t.Okveds.Select(a => a.Okved).ToList();

                mainContext.RptTechWastes.Add(rptEntity);

                mainContext.SaveChanges();
                // The new key is copied back to the caller after a successful save.
                data.Id = rptEntity.Id;
            }
        }
        public void Update(IRptTechWaste data)
        {
            using (MainContext mainContext = new MainContext())
            {
                RptTechWasteEntity rptEntity = mainContext.RptTechWastes.Find(data.Id);
                FillFields(data, ref rptEntity);

                mainContext.SaveChanges();
            }
        }

        #region FillFields
        private void FillFields(IRptTechWaste rpt, ref RptTechWasteEntity entity)
        {
            // A ref parameter of type BaseRptEntity cannot take a RptTechWasteEntity variable, so
            // a base-typed local that points to the same object is passed instead. Field changes
            // made through it reach the entity, but a reassignment of baseRpt would not.
            BaseRptEntity baseRpt = entity;
            TheBusinessLayer.RptBaseLogic.FillBaseFields(rpt, ref baseRpt);
        }
        #endregion


        public List<T> GetRptTechWasteDocs<T>(string rptId, Func<IQueryable<RptTechWasteDocEntity>, IQueryable<T>> projectionMethod)
        {
            using (MainContext mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;

                // The report is found first, and its document collection is wrapped with
                // AsQueryable, so the projection runs in memory over that collection rather than
                // as a database query.
                return projectionMethod(mainContext.RptTechWastes.Find(rptId).RptTechWasteDocs.AsQueryable()).ToList();
            }
        }
        public T GetRptTechDocWaste<T>(string id, Func<RptTechWasteDocEntity, T> projectionMethod)
        {
            using (MainContext mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;

                // The projection gets the entity straight from Find, which is null when no
                // document has this id, and it runs while the context is still open.
                return projectionMethod(mainContext.RptTechWasteDocs.Find(id));
            }
        }
        /// <summary>
        /// Returns the document id in both branches, so a caller gets the generated key after an
        /// insert.
        /// </summary>
        public string CreateOrUpdateTechWasteDoc(string id, string rptId, string docId, byte signConst, DateTime? extBDate, DateTime? extEDate)
        {
            try
            {
                if (string.IsNullOrEmpty(id))//create
                {
                    // The key is generated here rather than in CreateTechDoc so this method can
                    // return it.
                    id = Common.NewGuid();
                    CreateTechDoc(id, rptId, docId, signConst, extBDate, extEDate);
                    return id;
                }
                else//update
                {
                    UpdateTechDoc(id, rptId, docId, signConst, extBDate, extEDate);
                    return id;
                }
            }
            catch (DbEntityValidationException e)
            {
                throw new DbEntityValidationException((e.EntityValidationErrors.First() != null &&
                    e.EntityValidationErrors.First().ValidationErrors.First() != null) ? e.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : e.Message, e.InnerException);
            }
            catch (DbUpdateException e)
            {
                // A break of UK_RPT_TECH_WASTE_DOCS gets a fixed message naming the report and
                // limit pair; other update errors keep their own message.
                throw new DbUpdateException((e.InnerException != null && e.InnerException.InnerException != null && e.InnerException.InnerException.Message.Contains("UK_RPT_TECH_WASTE_DOCS")) ? "Нарушение уникальности в отчете: Отчет, Лимит." : e.Message, e.InnerException);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }
        }
        public void CreateTechDoc(string id, string rptId, string docId, byte signConst, DateTime? extBDate, DateTime? extEDate)
        {
            using (MainContext mainContext = new MainContext())
            {
                RptTechWasteDocEntity techDocEntity = new RptTechWasteDocEntity();
                techDocEntity.Id = id;
                FillFieldsTechDoc(rptId, docId, signConst, extBDate, extEDate, ref techDocEntity);

                mainContext.RptTechWasteDocs.Add(techDocEntity);
                mainContext.SaveChanges();
            }
        }
        public void UpdateTechDoc(string id, string rptId, string docId, byte signConst, DateTime? extBDate, DateTime? extEDate)
        {
            using (MainContext mainContext = new MainContext())
            {
                RptTechWasteDocEntity techDocEntity = mainContext.RptTechWasteDocs.Find(id);
                FillFieldsTechDoc(rptId, docId, signConst, extBDate, extEDate, ref techDocEntity);

                mainContext.SaveChanges();
            }
        }
        public void DeleteTechWasteDoc(string id)
        {
            try
            {
                using (MainContext mainContext = new MainContext())
                {
                    mainContext.RptTechWasteDocs.Remove(mainContext.RptTechWasteDocs.Find(id));
                    mainContext.SaveChanges();
                }
            }
            catch (DbUpdateException e)
            {
                // Unlike the save paths, any update failure here is surfaced with the database's
                // own message from two levels down, when that exception exists.
                throw new DbUpdateException(

                    (e.InnerException != null && e.InnerException.InnerException != null) ? e.InnerException.InnerException.Message : e.Message, e.InnerException);
            }
            catch (Exception e)
            {
                // Other failures are rethrown with their message only, without the inner
                // exception.
                throw new Exception(e.Message);
            }
        }
        private void FillFieldsTechDoc(string rptId, string docId, byte signConst, DateTime? extBDate, DateTime? extEDate, ref RptTechWasteDocEntity docEntity)
        {
            docEntity.DocId = docId;
            docEntity.SignConst = signConst;
            docEntity.ExtBDate = extBDate;
            docEntity.ExtEDate = extEDate;
            // The report link is written on update too, so UpdateTechDoc can move a document to
            // another report.
            docEntity.RptTechWasteId = rptId;
        }
    }
}
