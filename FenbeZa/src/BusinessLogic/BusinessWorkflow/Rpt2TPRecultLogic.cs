using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Linq;

using CaltaVia;

using FenbeZa;
using FenbeZa.BusinessLayer.ApplicationFacade;
using static FenbeZa.BusinessLayer.ApplicationFacade.TheBusinessLayer;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    /// <summary>
    /// Реализация пользовательской бизнес-логики
    /// </summary>
    public class Rpt2TPRecultLogic : IRpt2TPRecultLogic
    {
        #region GetDataMethods
        public List<T> GetRpt2TPRecults<T>(Func<IQueryable<Rpt2TPRecultEntity>, IQueryable<T>> projectionMethod)
        {
            using(MainContext ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;

                //Select main object from base entities
                return projectionMethod.Invoke(ctx.BaseRpts
                    .OfType<Rpt2TPRecultEntity>()
                ).ToList();
            }
        }
        public List<T> GetRpt2TPRecultByOrg<T>(string orgId, Func<IQueryable<Rpt2TPRecultEntity>, IQueryable<T>> projectionMethod)
        {
            using(MainContext ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;

                // This query filters the derived set by organization, while the other getters
                // reach the same reports through BaseRpts with OfType.
                return projectionMethod.Invoke(ctx.Rpt2TPRecults
                    .Where(t => t.OrganizationId == orgId)
                ).ToList();
            }
        }
        public T GetRpt2TPRecult<T>(string id, Func<Rpt2TPRecultEntity, T> projectionMethod)
        {
            using(MainContext ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;

                //Select main object from base entities
                return projectionMethod.Invoke(ctx.BaseRpts
                    .OfType<Rpt2TPRecultEntity>()
                    .FirstOrDefault(t => t.Id == id)
                );
            }
        }
        #endregion GetDataMethods

        #region Business logic
        /// <summary>
        /// Сохраняет отчёт в базе
        /// </summary>
        /// <param name="data">DTO отчёта. Значение Id при Create() равно null и меняется на Id созданного IC_BASE_RPT. При вызове Update() должен быть заполнен Id.</param>
        public void CreateOrUpdate(IRpt2TPRecultData data)
        {
            try
            {
                // A report Id is the Id of its IC_BASE_RPT base row. A null or empty Id creates a
                // report, and anything else updates one.
                if (string.IsNullOrEmpty(data.Id)) { this.Create(data); } else { this.Update(data); }
            }
            catch(DbEntityValidationException ex)
            {
                //! Extension with root abstract exception
                throw new DbEntityValidationException((ex.EntityValidationErrors.First() != null && ex.EntityValidationErrors.First().ValidationErrors.First() != null) ?
                    ex.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : ex.Message, ex.InnerException);
            }
            catch(DbUpdateException ex)
            {
                // A hit on UK_IC_BASE_RPT means another report shares the organization, OKATO,
                // registration number, electronic Id, year and production territory.
                throw new DbUpdateException((ex.InnerException != null && ex.InnerException.InnerException != null && ex.InnerException.InnerException.Message.Contains("UK_IC_BASE_RPT")) ?
                    "Уже есть отчет с такими Организацией, ОКАТО отчета, Регистрационным № документа, Электронным идентификатором отчета, Отчетным годом и Производственной территорией." : ex.Message, ex.InnerException);
            }
            catch(Exception ex) //Other derived from Exception
            {
                //! Extension with root abstract exception
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Add IC_BASE_RPT.Id in data to saved IC_BASE_RPT.Id at SaveChanges()
        /// </summary>
        /// <param name="data">DTO отчёта</param>
        public void Create(IRpt2TPRecultData data)
        {
            using(MainContext ctx = new MainContext())
            {
                var rptEntity = new Rpt2TPRecultEntity { Id = Common.NewGuid() };
                    
                this.FillFields(data, ref rptEntity);

                ctx.Rpt2TPRecults.Add(rptEntity);
                ctx.SaveChanges();

                //put Id back after save to data instance
                data.Id = rptEntity.Id;
            }
        }
        /// <summary>
        /// Изменяет отчёт в базе
        /// </summary>
        /// <param name="data">DTO отчёта с заполненным Id</param>
        public void Update(IRpt2TPRecultData data)
        {
            using(MainContext ctx = new MainContext())
            {
                //find existing Entity for this report
                var rptEntity = ctx.Rpt2TPRecults.Find(data.Id);

                this.FillFields(data, ref rptEntity);

                ctx.SaveChanges();
            }
        }
        /// <summary>
        /// Заполняет свойства EF IC_BASE_RPT
        /// </summary>
        /// <param name="rpt">DTO отчёта</param>
        /// <param name="entity">EF IC_BASE_RPT</param>
        private void FillFields(IRpt2TPRecultData rpt, ref Rpt2TPRecultEntity entity)
        {
            // The shared report columns are filled through the base-type view first, and then the
            // reclamation-specific columns are set.
            BaseRptEntity baseRptEntity = entity;
            TheBusinessLayer.RptBaseLogic.FillBaseFields(rpt, ref baseRptEntity);

            entity.StoredBegin = rpt.StoredBegin;
            entity.RemovedS = rpt.RemovedS;
            entity.RemovedV = rpt.RemovedV;
            entity.UsedTotal = rpt.UsedTotal;
            entity.UsedRecult = rpt.UsedRecult;
            entity.UsedImprove = rpt.UsedImprove;
            entity.UsedOther = rpt.UsedOther;
            entity.Improved = rpt.Improved;
            entity.StoredEnd = rpt.StoredEnd;
        }
        /// <summary>
        /// Создаёт копию отчёта со строками за указанный год и возвращает её Id
        /// </summary>
        public string CreateFromExist(string SrcId, short Year)
        {
            string id;
            using(MainContext ctx = new MainContext())
            {
                //Retrieving existing report with its facts from database
                var entity = ctx.Rpt2TPRecults
                    .Include("Rpt2TPRecultFacts")
                    .AsNoTracking()
                    .FirstOrDefault(t => t.Id == SrcId);

                // The untracked copy keeps every column of the source, so giving it a new Id and
                // adding it inserts a new report instead of touching the source.
                entity.Id = id = Common.NewGuid();

                // The fields reset below are per-filing data, and keeping them would make the copy
                // collide with the source on UK_IC_BASE_RPT or inherit its closed state.
                entity.DocYear = Year;

                entity.RptClose = false;

                entity.EDocId = null;

                entity.RptRegNum = null;

                entity.DocDate = null;

                //Чистим ОКВЭД
                entity.Okveds.Clear();
                //Добавляем ОКВЭД исходного отчёта
                foreach (OkvedEntity org in ctx.Rpt2TPRecults.Find(SrcId).Okveds)
                {
                    // The copy's OKVED links must point to entities tracked by this context, so
                    // each one is loaded by Id from the tracked source report.
                    entity.Okveds.Add(ctx.Okveds.Find(org.Id));
                }

                // Each row gets a fresh Id and is re-pointed at the new report so that the rows
                // are inserted along with it. The loop uses the rows already loaded through
                // Include.
                foreach (var fact in entity.Rpt2TPRecultFacts)
                {
                    fact.Id = Common.NewGuid();
                    fact.Rpt2TPRecult = entity;
                }

                ctx.Rpt2TPRecults.Add(entity);
                ctx.SaveChanges();
            }
            // The Id is returned only after SaveChanges succeeds, and a missing SrcId fails
            // earlier on the null entity.
            return id;
        }
        /// <summary>
        /// UsedRecult + UsedImprove + UsedOther
        /// </summary>
        public decimal CalcUsedTotal(decimal? UsedRecult, decimal? UsedImprove, decimal? UsedOther)
        {
            // Null parts count as zero, so 1 plus null plus 2 gives 3.
            return (UsedRecult ?? decimal.Zero) + (UsedImprove ?? decimal.Zero) + (UsedOther ?? decimal.Zero);
        }
        /// <summary>
        /// StoredBegin + RemovedV - UsedTotal
        /// </summary>
        public decimal CalcStoredEnd (decimal? StoredBegin, decimal? RemovedV, decimal? UsedTotal)
        {
            // The stored balance is StoredBegin plus RemovedV minus UsedTotal, and RemovedS is not
            // part of it: 10 plus 5 minus 3 gives 12.
            return (StoredBegin ?? decimal.Zero) + (RemovedV ?? decimal.Zero) - (UsedTotal ?? decimal.Zero);
        }


        #endregion Business logic
    }
}
