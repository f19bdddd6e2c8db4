/*
 * Creates, updates, deletes and reads organization rows attached to a report waste record, each
 * call opening and disposing its own MainContext. CreateOrUpdate decides by Id whether to insert
 * or update, then turns Entity Framework validation and update exceptions into exceptions with a
 * shorter message. Create and Update both copy the caller's fields through FillFields before
 * SaveChanges. Create writes the generated key back into the caller's data object.
 */
using FenbeZa.BusinessLayer.ApplicationFacade;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using CaltaVia;
using System.Data.Entity.Validation;
using System.Data.Entity.Infrastructure;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    internal class RptMSPTrOrgLogic : IRptMSPTrOrgLogic
    {
        public List<T> GetRptMSPTrOrgs<T>(string rptMSPId, Func<IQueryable<RptMspTrOrgEntity>, IQueryable<T>> projectionMethod)
        {
            // The projection runs and ToList materializes inside the using block, because the
            // query can no longer run once the context is disposed.
            using (MainContext mainContext = new MainContext())
            {
                // Change detection is turned off because these entities are only read and never
                // saved through this context.
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(mainContext.RptMspTrOrgs.Where(t => t.RptMspWasteId == rptMSPId)).ToList();
            }
        }
        public void CreateOrUpdate(IRptMSPTrOrgData trOrgData)
        {
            try
            {
                // A null or empty Id marks a record not yet stored, so it is inserted; any other
                // value is treated as the key of an existing row.
                if (string.IsNullOrEmpty(trOrgData.Id))
                {
                    Create(trOrgData);
                }
                else
                {
                    Update(trOrgData);
                }
            }
            catch (DbEntityValidationException e)
            {
                // Only the first error of the first failing entity is kept as the new message, and
                // the original inner exception is passed on.
                throw new DbEntityValidationException((e.EntityValidationErrors.First() != null &&
                    e.EntityValidationErrors.First().ValidationErrors.First() != null) ? e.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : e.Message, e.InnerException);
            }
            catch (DbUpdateException e)
            {
                // When the database error two levels down names the UK_RPT_MSP_TR_ORG constraint,
                // a fixed message replaces it; otherwise the original message is kept.
                throw new DbUpdateException((e.InnerException != null && e.InnerException.InnerException != null &&
                    e.InnerException.InnerException.Message.Contains("UK_RPT_MSP_TR_ORG")) ? "Нарушение уникальности: Организация. Изменение будет отменено." : e.Message, e.InnerException);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }
        }
        public void Create(IRptMSPTrOrgData trOrgData)
        {
            using (MainContext mainContext = new MainContext())
            {
                RptMspTrOrgEntity trOrgEntity = new RptMspTrOrgEntity()
                { Id = Common.NewGuid(), RptMspWasteId = trOrgData.RptMSPWasteId };
                FillFields(trOrgData, ref trOrgEntity);

                mainContext.RptMspTrOrgs.Add(trOrgEntity);
                mainContext.SaveChanges();
                // The key is copied back after SaveChanges succeeds, so a later CreateOrUpdate
                // with the same object updates the row instead of inserting again.
                trOrgData.Id = trOrgEntity.Id;
            }
        }
        public void Update(IRptMSPTrOrgData trOrgData)
        {
            using (MainContext mainContext = new MainContext())
            {
                RptMspTrOrgEntity trOrgEntity = mainContext.RptMspTrOrgs.Find(trOrgData.Id);
                FillFields(trOrgData, ref trOrgEntity);

                mainContext.SaveChanges();
            }
        }
        public void Delete(string TrOrgId)
        {
            using (MainContext mainContext = new MainContext())
            {
                mainContext.RptMspTrOrgs.Remove(mainContext.RptMspTrOrgs.Find(TrOrgId));
                mainContext.SaveChanges();
            }
        }
        /// <summary>
        /// Copies six user-editable fields, with the caller's OrgId going to OrganizationId; the
        /// parent link is left as it was.
        /// </summary>
        private void FillFields(IRptMSPTrOrgData trOrgData, ref RptMspTrOrgEntity trOrgEntity)
        {
            trOrgEntity.FName = trOrgData.FName;
            trOrgEntity.Location = trOrgData.Location;
            trOrgEntity.Inn = trOrgData.Inn;
            trOrgEntity.OkatoId = trOrgData.OkatoId;
            trOrgEntity.OrganizationId = trOrgData.OrgId;
            trOrgEntity.DocId = trOrgData.DocId;
        }

        
    }
}
