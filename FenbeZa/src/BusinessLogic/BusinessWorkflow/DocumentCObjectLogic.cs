/*
 * Stores and edits the rows that link a document to an object (DocObjEntity), plus the fields that
 * go with each link. Each public method opens its own MainContext, saves, and disposes it, so no
 * state is shared between calls. CreateOrUpdate and its two pollutant variants choose Create or
 * Update by whether the caller's Id is empty. Create writes the generated Id back into the
 * caller's data object, and the pollutant variants then use that Id to move the document's
 * pollutant rows onto the new link. Database exceptions are rethrown with a message taken from the
 * most telling nested exception.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Data.Entity.Validation;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    public class DocumentCObjectLogic : IDocumentCObjectLogic
    {
       /// <summary>
       /// The projection is applied and enumerated with ToList while the context is still open, so
       /// the query runs before disposal. Returning the IQueryable itself would leave it bound to a
       /// disposed context.
       /// </summary>
       public List<T> GetDocObjs<T>(Func<IQueryable<DocObjEntity>, IQueryable<T>> projectionMethod)
        {
            using (var context = new MainContext())
            {
                IQueryable<DocObjEntity> separationsObjs = from docObj in context.DocObjs select docObj;
                return projectionMethod(separationsObjs).ToList();
            }
        }

        /// <summary>
        /// Returns a two-item list: index 0 is CObjectId and index 1 is the link Id, or two nulls
        /// when the document has no link. SingleOrDefault throws if more than one link row has the
        /// same DocId.
        /// </summary>
        public List<string> GetDocObj(string docId)
        {
            using (var context = new MainContext())
            {
                var entity = context.DocObjs.SingleOrDefault(d => d.DocId == docId);
                if (entity != null)
                    return new List<string> { entity.CObjectId, entity.Id };
                else
                    return new List<string> {null,null};
            }
        }
        /// <summary>
        /// The Id is generated in code before filling, because FillFields never sets Id.
        /// </summary>
        public void Create(IDocumentCObjectData docCObjData)
        {
            using (var context = new MainContext())
            {
                var docCObjEntity = new DocObjEntity { Id = Common.NewGuid() };
                FillFields(docCObjData, ref docCObjEntity);
                context.DocObjs.Add(docCObjEntity);
                context.SaveChanges();
                // Copying the Id back lets callers such as CreateOrUpdateWithEmissPollutant refer
                // to the new row after this method returns.
                docCObjData.Id = docCObjEntity.Id;
            }
        }
        public void Update(IDocumentCObjectData docCObjData)
        {
            using (var context = new MainContext())
            {
                // Find returns a tracked entity, so overwriting its fields is enough for
                // SaveChanges to issue the update.
                var docCObjEntity = context.DocObjs.Find(docCObjData.Id);
                FillFields(docCObjData, ref docCObjEntity);
                context.SaveChanges();
            }
        }
        /// <summary>
        /// A DbUpdateException is rethrown with the message found two levels down, usually the
        /// database's own text, when that nesting exists. Any other exception is rethrown as a
        /// plain Exception that keeps only the message.
        /// </summary>
        public void Delete(string docObjId)
        {
            try
            {
                using (var context = new MainContext())
                {
                    context.DocObjs.Remove(context.DocObjs.Find(docObjId));
                    context.SaveChanges();
                }
            }
            catch (DbUpdateException dbEx)
            {
                throw new DbUpdateException(dbEx.InnerException != null && dbEx.InnerException.InnerException != null ? dbEx.InnerException.InnerException.Message : dbEx.Message, dbEx.InnerException);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// A null or empty Id means a new link; any other value is treated as an existing row to
        /// update.
        /// </summary>
        public void CreateOrUpdate(IDocumentCObjectData docCObjData)
        {
            try
            {
                if (string.IsNullOrEmpty(docCObjData.Id))
                    Create(docCObjData);
                else
                    Update(docCObjData);
            }
            catch (DbEntityValidationException dbEx)
            {
                // Only the first validation error of the first failing entity is reported.
                throw new DbEntityValidationException(dbEx.EntityValidationErrors.First() != null && dbEx.EntityValidationErrors.First().ValidationErrors.First() != null ? dbEx.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : dbEx.Message, dbEx.InnerException);
            }
            catch (DbUpdateException dbEx)
            {
                // The duplicate-site message depends on the database constraint name
                // UK_DOC_COBJECT. It is read from two levels of inner exception; without that
                // nesting the outer message is used.
                throw new DbUpdateException(dbEx.InnerException != null && dbEx.InnerException.InnerException != null && dbEx.InnerException.InnerException.Message.Contains("UK_DOC_COBJECT") ? "Выбираемый объект уже указан в документе." : dbEx.Message, dbEx.InnerException);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Copies the nine editable fields; the caller's ObjId maps to CObjectId. Id is left
        /// untouched, so Update cannot change a row's key.
        /// </summary>
        private void FillFields(IDocumentCObjectData docCObjectData, ref DocObjEntity docCObjEntity) {
            docCObjEntity.DocId = docCObjectData.DocId;
            docCObjEntity.DateBeginWO = docCObjectData.DateBeginWO;
            docCObjEntity.DateEndWO = docCObjectData.DateEndWO;
            docCObjEntity.CObjectId = docCObjectData.ObjId;
            docCObjEntity.ApprWWM3H = docCObjectData.ApprWWM3H;
            docCObjEntity.ApprWWM3Y = docCObjectData.ApprWWM3Y;
            docCObjEntity.NameWB = docCObjectData.NameWB;
            docCObjEntity.ExtBDate = docCObjectData.ExtBDate;
            docCObjEntity.ExtEDate = docCObjectData.ExtEDate;
        }
        /// <summary>
        /// On create, pollutant rows still attached directly to the document are moved onto the new
        /// link. Update leaves pollutants as they are.
        /// </summary>
        public void CreateOrUpdateWithEmissPollutant(IDocumentCObjectData docCObjData)
        {
            try
            {
                if (string.IsNullOrEmpty(docCObjData.Id))
                {
                    Create(docCObjData);

                    // This runs in a second context after Create has already saved, so if this
                    // save fails the new link row stays in the database.
                    using (var context = new MainContext())
                    {
                        // A row must have both a loaded Doc reference and a matching DocId to be
                        // moved.
                        var emissPolls = context.EmissPollutants.Where(emiss => emiss.Doc != null && emiss.DocId == docCObjData.DocId);

                        if (emissPolls.Count() != 0)
                        {
                            foreach (var emissPoll in emissPolls)
                            {
                                emissPoll.DocObjId = docCObjData.Id;
                                // Clearing DocId after setting DocObjId re-parents the row, so it
                                // belongs to the link rather than to the document.
                                emissPoll.DocId = null;
                            }
                            context.SaveChanges();
                        }
                    }
                }
                else
                    Update(docCObjData);
            }
            catch (DbEntityValidationException dbEx)
            {
                 throw new DbEntityValidationException(dbEx.EntityValidationErrors.First() != null && dbEx.EntityValidationErrors.First().ValidationErrors.First() != null ? dbEx.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : dbEx.Message, dbEx.InnerException); 
            }
            catch (DbUpdateException dbEx)
            {
                // Uses the same UK_DOC_COBJECT check as CreateOrUpdate, so a duplicate object in a
                // document gives the same message here.
                throw new DbUpdateException(dbEx.InnerException != null && dbEx.InnerException.InnerException != null && dbEx.InnerException.InnerException.Message.Contains("UK_DOC_COBJECT") ? "Выбираемый объект уже указан в документе." : dbEx.Message, dbEx.InnerException);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Follows the same steps as CreateOrUpdateWithEmissPollutant, but for WastePollutants. Any
        /// is used to skip the save when the document has no waste rows.
        /// </summary>
        public void CreateOrUpdateWithWastePollutant(IDocumentCObjectData docCObjData)
        {
            try
            {
                if (string.IsNullOrEmpty(docCObjData.Id))
                {
                    Create(docCObjData);

                    using (var context = new MainContext())
                    {
                        var entityPolls = context.WastePollutants.Where(emiss => emiss.Doc != null && emiss.DocId == docCObjData.DocId);

                        if (entityPolls.Any())
                        {
                            foreach (var entityPoll in entityPolls)
                            {
                                entityPoll.DocObjId = docCObjData.Id;
                                // As in the emission variant, DocId is cleared so the waste row
                                // belongs only to the new link.
                                entityPoll.DocId = null;
                            }
                            context.SaveChanges();
                        }
                    }
                }
                else
                    Update(docCObjData);
            }
            catch (DbEntityValidationException dbEx)
            {
                throw new DbEntityValidationException(dbEx.EntityValidationErrors.First() != null && dbEx.EntityValidationErrors.First().ValidationErrors.First() != null ? dbEx.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : dbEx.Message, dbEx.InnerException);
            }
            catch (DbUpdateException dbEx)
            {
                throw new DbUpdateException(dbEx.InnerException != null && dbEx.InnerException.InnerException != null && dbEx.InnerException.InnerException.Message.Contains("UK_DOC_COBJECT") ? "Выбираемый объект уже указан в документе." : dbEx.Message, dbEx.InnerException);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
    }
}
