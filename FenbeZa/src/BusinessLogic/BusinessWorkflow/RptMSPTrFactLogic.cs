/*
 * Reads, creates, updates and deletes waste transfer fact rows, and each operation opens and
 * disposes its own MainContext. CreateOrUpdate picks Create or Update by whether the incoming data
 * already has an id, and both share FillFields to copy the editable values before saving. Database
 * errors are rethrown with shorter messages, including a readable text when the rows' unique key
 * is broken.
 */
using System;
using System.Linq;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Collections.Generic;
using CaltaVia;
using DalsaZo;
using System.Data.Entity.Validation;
using FenbeZa.BusinessLayer.ApplicationFacade;
namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    public class RptMSPTrFactLogic : IRptMSPTrFactLogic
    {
        /// <summary>
        /// Получить список параметров передачи размещения ТБО
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="rptMSPFactId"></param>
        /// <param name="projectionMethod">Проекция</param>
        /// <returns></returns>
        public List<T> GetRptMSPTrFacts<T>(string rptMSPFactId, Func<IQueryable<RptMspTrFactEntity>, IQueryable<T>> projectionMethod)
        {
            using (MainContext context = new MainContext())
            {
                // The rows are only read, so change detection is turned off. ToList runs the query
                // before the context is disposed, which a deferred query could not do.
                context.Configuration.AutoDetectChangesEnabled = false;

                //Вернуть список передач
                return projectionMethod(context.RptMspTrFacts.Where(t =>  t.RptMspWasteFactId == rptMSPFactId)).ToList();
            }
        }

        #region Создание / Обновление

		/// <summary>
        /// Создание / Обновление данных
        /// </summary>
        /// <param name="factData"></param>
        public void CreateOrUpdate(IRptMSPTrFactData factData)
        {
            try
            {
                // A null or empty id marks a new record.
                if (string.IsNullOrEmpty(factData.Id))
                {
                    Create(factData);
                }
                else
                {
                    Update(factData);
                }
            }
			catch (DbEntityValidationException deve)
            {
                // The new exception carries the first validation message, or else the original
                // message. It keeps the original's inner exception rather than the original
                // itself.
                throw new DbEntityValidationException(deve.EntityValidationErrors.First() != null && deve.EntityValidationErrors.First().ValidationErrors.First() != null ? deve.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : deve.Message, deve.InnerException);
            }
            catch (DbUpdateException due)
            {
                // A unique key violation is recognised by the name UK_RPT_MSP_TR_FACT in the
                // message two inner exceptions down, and is replaced by a fixed text. Any other
                // update error keeps its message.
                throw new DbUpdateException((due.InnerException != null && due.InnerException.InnerException != null && due.InnerException.InnerException.Message.Contains("UK_RPT_MSP_TR_FACT")) ? "Нарушение уникальности в переданных на размещение отходах: Передача на, Наименование организации, Документ. Изменение будет отменено." : due.Message, due.InnerException);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
		
        /// <summary>
        ///     Создание записи о передаче отходов
        /// </summary>
        public void Create(IRptMSPTrFactData factData)
        {
            using (MainContext context = new MainContext())
            {
                var record = new RptMspTrFactEntity
                {
                     Id = Common.NewGuid(),
                     RptMspWasteFactId = factData.RptMspWasteFactId
                };

                // The key and parent id are set above, and FillFields sets the rest. factData.Id
                // is written back only after SaveChanges succeeds, so a failed save leaves it
                // empty and a retry still goes through Create.
                FillFields(factData, ref record);

                context.RptMspTrFacts.Add(record);
                context.SaveChanges();
                factData.Id = record.Id;
            }
        }

        /// <summary>
        ///     Редактирование записи о передаче отходов
        /// </summary>
        public void Update(IRptMSPTrFactData factData)
        {
            using (MainContext context = new MainContext())
            {
                // Find returns null for an unknown id, and FillFields then throws a
                // NullReferenceException.
                var record = context.RptMspTrFacts.Find(factData.Id);
				
				FillFields(factData, ref record);

                context.SaveChanges();
            }
        }
        #endregion

        /// <summary>
        ///     Удаление записи о передаче отходов
        /// </summary>
        public void Delete(string factId)
        {
            using (MainContext context = new MainContext())
            {
                // Remove does not accept the null that Find returns for an unknown id, so factId
                // must exist.
                context.RptMspTrFacts.Remove(context.RptMspTrFacts.Find(factId));
                context.SaveChanges();
            }
        }

        #region Вспомогательные методы

        void FillFields(IRptMSPTrFactData factData, ref RptMspTrFactEntity factEntity)
        {
            factEntity.Type = factData.Type;
            // Total is copied as supplied; it is not recomputed from Apr and WApr here.
            factEntity.Total = factData.Total;


            factEntity.Apr = factData.Apr;
            factEntity.WApr = factData.WApr;

            factEntity.RptMspTrOrgId = factData.RptMspTrOrgId;

            factEntity.DocId = factData.DocId;
        }
		
		/// <summary>
        /// Расчет
        /// </summary>
        public decimal CalcTotal(decimal? Apr, decimal? WApr)
        {
            // Missing values count as zero. For example, Apr 2.5 and WApr null give 2.5, and both
            // null give 0.
            return (Apr ?? 0) + (WApr ?? 0);
        }
        #endregion

    }
}
