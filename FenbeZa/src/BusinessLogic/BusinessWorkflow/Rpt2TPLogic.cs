/*
 * Reads, saves, copies and auto-fills 2-TP waste reports through Entity Framework, opening a new
 * MainContext in each method so no tracked entities are shared between calls. The read methods
 * apply a caller-supplied projection and run it before the context is disposed. CreateOrUpdate
 * chooses Create or Update by whether the Id is empty, both copy fields through FillFields, and
 * database errors come back with shorter messages. The remaining methods copy pollutant data into
 * existing facts, clone a report into a new year, and build facts by summing waste facts from
 * selected payment calculations.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;
using DalsaZo;
using System.Data.Entity.Validation;
using System.Data.Entity;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    public class Rpt2TPLogic : IRpt2TPLogic
    {
        #region Получение списка отчетов/отчета

        /// <summary>
        /// The projection receives an IQueryable, so its filters and selects become part of the SQL
        /// query. ToList runs the query inside the using block, because a deferred query would fail
        /// once the context is disposed.
        /// </summary>
        public List<T> GetRpt2TPs<T>(Func<IQueryable<Rpt2TPWasteEntity>, IQueryable<T>> projectionMethod)
        {
            using (MainContext ctx = new MainContext())
            {
                // Entities read here are never saved, so automatic change detection is switched
                // off to avoid its overhead.
                ctx.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(ctx.BaseRpts.OfType<Rpt2TPWasteEntity>()).ToList();
            }
        }

        public List<T> GetRpt2TPByOrg<T>(string orgId, Func<IQueryable<Rpt2TPWasteEntity>, IQueryable<T>> projectionMethod)
        {
            using (MainContext ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(ctx.Rpt2TPWastes.Where(t => t.OrganizationId == orgId)).ToList();
            }
        }

        public T GetRpt2TP<T>(string id, Func<Rpt2TPWasteEntity, T> projectionMethod)
        {
            using (MainContext ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                // The projection runs on an entity that is already in memory, and it receives null
                // when no report has this id, so it must handle null. Any related data it reads is
                // loaded while the context is still open.
                return projectionMethod(ctx.BaseRpts.OfType<Rpt2TPWasteEntity>().FirstOrDefault(t => t.Id == id));
            }
        }
        #endregion Получение списка отчетов/отчета

        #region Добавление/обновление отчета
        /// <summary>
        /// Добавление/обновление отчета
        /// </summary>
        /// <param name="data"></param>
        public void CreateOrUpdate (IRpt2TP data)
        {
            try
            {
                // A null or empty Id means a new report. Create writes the generated Id back into
                // data.
                if (String.IsNullOrEmpty(data.Id))
                    Create(data);
                else
                    Update(data);
            }
            catch (DbEntityValidationException EntityValidExc)
            {
                // The exception is rethrown with the first validation error's message, or with the
                // original message as a fallback. Only the message and the inner exception are
                // carried over.
                throw new DbEntityValidationException(
                    EntityValidExc.EntityValidationErrors.First() != null && EntityValidExc.EntityValidationErrors.First().ValidationErrors.First() != null
                    ? EntityValidExc.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage
                    : EntityValidExc.Message, EntityValidExc.InnerException);
            }
            catch (System.Data.Entity.Infrastructure.DbUpdateException DBUpdExc)
            {
                // A duplicate is detected by the unique key name UK_IC_BASE_RPT in the innermost
                // message. The fixed text tells the user that a report with the same organization,
                // OKATO, registration number, electronic id, year and territory already exists.
                throw new System.Data.Entity.Infrastructure.DbUpdateException(
                    DBUpdExc.InnerException != null && DBUpdExc.InnerException.InnerException != null && DBUpdExc.InnerException.InnerException.Message.Contains("UK_IC_BASE_RPT")
                    ? "Уже есть отчет с такими Организацией, ОКАТО отчета, Регистрационным № документа, Электронным идентификатором отчета, Отчетным годом и Производственной территорией."
                    : DBUpdExc.Message, DBUpdExc.InnerException);
            }
            catch (Exception exc)
            {
                // Any other exception is rethrown as a plain Exception that keeps the same message
                // and inner exception.
                throw new Exception(exc.Message, exc.InnerException);
            }
        }

        #region добавление отчета
        /// <summary>
        /// добавление отчета
        /// </summary>
        /// <param name="data"></param>
        public void Create(IRpt2TP data)
        {
            using (MainContext ctx = new MainContext())
            {
                // The Guid id is assigned before the fields are filled, so the entity is complete
                // when Add is called.
                var rpt = new Rpt2TPWasteEntity() { Id = Common.NewGuid() };
                FillFields(data, ref rpt);
                ctx.Rpt2TPWastes.Add(rpt);
                ctx.SaveChanges();
                // The id is copied back only after SaveChanges succeeds, so the caller sees the
                // new key.
                data.Id = rpt.Id;
            }
        }
        #endregion добавление отчета

        #region обновление отчета
        /// <summary>
        /// обновление отчета
        /// </summary>
        /// <param name="data"></param>
        public void Update(IRpt2TP data)
        {
            using (MainContext ctx = new MainContext())
            {
                // Find returns a tracked entity, so SaveChanges picks up the changes FillFields
                // makes without an explicit Attach.
                var rpt = ctx.Rpt2TPWastes.Find(data.Id);
                FillFields(data, ref rpt);
                ctx.SaveChanges();
            }
        }
        #endregion обновление отчета

        /// <summary>
        /// Заполнение полей
        /// </summary>
        /// <param name="rpt"></param>
        /// <param name="entity"></param>
        private void FillFields(IRpt2TP rpt, ref Rpt2TPWasteEntity entity)
        {
            // A ref argument must have exactly the parameter's type, so a BaseRptEntity local
            // holds the same object for FillBaseFields. The shared base fields are filled first,
            // then the fields specific to this report type.
            BaseRptEntity baseRpt = entity;
            TheBusinessLayer.RptBaseLogic.FillBaseFields(rpt, ref baseRpt);
            entity.NExpDispFasil = rpt.NExpDispFasil;
            entity.NExpBadDispFasil = rpt.NExpBadDispFasil;
            entity.SExpDispFasil = rpt.SExpDispFasil;
            entity.MergeRpt = rpt.MergeRpt;
        }
        #endregion Добавление/обновление отчета

        #region Обновление фактов по отходам
        public void UpdateOrgPol(string rptId)
        {
            using (MainContext ctx = new MainContext())
            {
                var rpt = ctx.Rpt2TPWastes.Find(rptId);
                // The flag is 1 when the report year is before the FKKO 2014 start year; the loop
                // then takes the 2002 catalogue code instead of the current one.
                Byte isOld = (byte)(rpt.DocYear < CommonHelper.FKKO2014StartDate.Year ? 1 : 0);
                foreach (var f in rpt.Rpt2TPWasteFacts)
                {
                    var orgPol = ctx.OrgPollutants.Find(f.OrgPollutantId);
                    // Name, type and code are written only when they differ from the pollutant
                    // record.
                    if (f.NoneFKKOName != orgPol.NoneFKKOName) f.NoneFKKOName = orgPol.NoneFKKOName;
                    if (f.WSType != orgPol.WSType) f.WSType = orgPol.WSType.Value;
                    // The code is null when the pollutant has no waste linked in the catalogue
                    // that was chosen.
                    string fkkoCode = isOld == 0 ? (orgPol.WasteId == null ? null : orgPol.Waste.Code) : (orgPol.WasteId2002 == null ? null : orgPol.Waste2002.Code);
                    if (f.Code != fkkoCode) f.Code = fkkoCode;
                }
                ctx.SaveChanges();
            }
        }
        #endregion Обновление фактов по отходам

        #region создание отчета на основе существующего
        /// <summary>
        /// создание отчета на основе существующего
        /// </summary>
        /// <param name="SrcId"></param>
        /// <param name="Year">Новый год документа</param>
        /// <returns></returns>
        public String CreateFromExist(string SrcId, short Year)
        {
            var newId = String.Empty;
            using (MainContext ctx = new MainContext())
            {
                // AsNoTracking loads the source and its facts detached from the context, so giving
                // them new ids and calling Add inserts a copy and leaves the source unchanged.
                var NewRpt = ctx.Rpt2TPWastes.Include("Rpt2TPWasteFacts").AsNoTracking().FirstOrDefault(t => t.Id == SrcId);
                NewRpt.Id = newId = Common.NewGuid();
                NewRpt.DocYear = Year;
                // The new year and the cleared state, registration and document fields make the
                // copy start as an open, unregistered report.
                NewRpt.RptClose = false;
                NewRpt.EDocId = null;
                NewRpt.RptRegNum = null;
                NewRpt.DocDate = null;
                NewRpt.Okveds.Clear();
                // The source is loaded again with tracking to read its Okveds, and each one is
                // fetched with Find. The copy therefore links to existing Okved rows instead of
                // inserting new ones.
                foreach (var o in ctx.Rpt2TPWastes.Find(SrcId).Okveds)//необходимо отдельно из-за Lazy Load'a
                    NewRpt.Okveds.Add(ctx.Okveds.Find(o.Id));

                foreach (var f in NewRpt.Rpt2TPWasteFacts)
                {
                    // Each copied fact gets a new id and points at the new report, so the facts
                    // are inserted as new rows.
                    f.Id = Common.NewGuid();
                    f.Rpt2TPWaste = NewRpt;
                }
                // Add marks the detached report and facts as Added. The Okveds found earlier are
                // already tracked and are only linked.
                ctx.Rpt2TPWastes.Add(NewRpt);
                ctx.SaveChanges();
            }
            return newId;
        }
        #endregion создание отчета на основе существующего

        #region автоматическое заполнение фактов
        /// <summary>
        /// автоматическое заполнение фактов
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool AutoCreateFacts(string id)
        {
            using (MainContext ctx = new MainContext())
            {
                var rpt = ctx.Rpt2TPWastes.Find(id);
                //проверка наличия факторных расчетов
                var calcs =
                    ctx.CalcPayments.Where(
                        t =>
                        t.Organization.Id == rpt.Organization.Id && t.RptYear == rpt.DocYear && t.RptPeriod != 5 &&
                        t.CpmState).ToList();
                // Returns false without changing anything when the organization has no active
                // calculation for the report year, excluding period 5.
                if (!calcs.Any())
                    return false;
                //Список факторных расчетов для заполнения отчета
                List<string> CalcIds = new List<string>();
                //По реестрам
                foreach (var rpn in calcs.GroupBy(t => t.RPN.Id))
                {
                    //Ищем последний расчет фактической
                    var factslist = rpn.Where(t => t.RptPeriod == 0).OrderBy(t => t.NumbCorRpt).ToList();
                    //если есть, то расчет берем его
                    if (factslist.Any())
                        CalcIds.Add(factslist.Last().Id);
                    else
                    {
                        //если нет, значит исчем последний расчет периода начиная с первого квартала а в нем и берем №корректировки
                        byte period = 1;
                        while (period < 5)
                        {
                            factslist = rpn.Where(t => t.RptPeriod == period).OrderBy(t => t.NumbCorRpt).ToList();
                            if (factslist.Any()) CalcIds.Add(factslist.Last().Id);
                            period++;
                        }
                    }
                }

                List<CpWasteFactEntity> data = new List<CpWasteFactEntity>();
                foreach (var pay in ctx.CpWastePayments.Where(t => CalcIds.Contains(t.CpTotalOkato.CalcPayment.Id)))
                {
                    bool Organization = true;  //если счет начисления взят по организации то данные для формы считаются по месту исполнения
                    string okato;
                    // For an organization report, the payment's OKATO comes from its object
                    // territory, or else from the organization's physical OKATO, or its legal one
                    // if that is missing. For an object report, only payments for that same object
                    // match.
                    if (rpt.CObject == null)//если в отчете организация, то сравниваем по месту исполнения организации
                        if (pay.CObjectTerr == null)
                        {
                            var o = pay.CpTotalOkato.CalcPayment.Organization;
                            okato = o.OkatoPhis != null ? o.OkatoPhis.Id : o.OkatoJur.Id;
                        }
                        else
                            okato = pay.CObjectTerr.Okato.Id;
                    else
                    {//если в отчете ОРО
                        Organization = pay.CObjectTerr != null && pay.CObjectTerr.Id == rpt.CObject.Id;// а в начислении организация - то совпадения точно не будет
                        okato = Organization ? pay.CObjectTerr.Okato.Id : null;
                    }
                    // A payment counts only when the report's OKATO is among the roots returned
                    // for the payment's OKATO.
                    if (Organization && TheBusinessLayer.GeneralLogic.GetOkatoRoots(okato).Contains(rpt.RptOkato.Id))
                        data.AddRange(pay.CpWasteFacts);
                }
                if (!data.Any()) return false;
                // Facts are grouped per pollutant. An existing fact is reused and overwritten; a
                // missing one is created. Facts for pollutants with no data are left as they are.
                foreach (var wf in data.GroupBy(t => t.OrgPollutant.Id))
                {
                    var fact = rpt.Rpt2TPWasteFacts.FirstOrDefault(t => t.OrgPollutantId == wf.Key);
                    if (fact == null)
                    {
                        fact = new Rpt2TPWasteFactEntity() { Id = Common.NewGuid() };
                        fact.OrgPollutant = ctx.OrgPollutants.Find(wf.Key);
                        fact.NoneFKKOName = fact.OrgPollutant.NoneFKKOName;
                        fact.WSType = fact.OrgPollutant.WSType.Value;
                        rpt.Rpt2TPWasteFacts.Add(fact);
                    }

                    // The storage part sums Razm from payments with FRof 0 or 2. The disposal part
                    // uses FRof 1 and counts only annual or fourth-quarter calculations.
                    var bpStorFact = wf.Where(t => t.CpWastePayment.FRof == 0 || t.CpWastePayment.FRof == 2).Sum(t => t.Razm ?? 0);
                    var bpDispFact = wf.Where(t => (t.CpWastePayment.CpTotalOkato.CalcPayment.RptPeriod == 0 || t.CpWastePayment
                        .CpTotalOkato.CalcPayment.RptPeriod == 4) && t.CpWastePayment.FRof == 1).Sum(t => t.Razm ?? 0);

                    // The opening balance uses only periods 0 and 1, so later quarters don't add
                    // to it again.
                    fact.BpAccumWaste =
                        wf.Where(t => t.CpWastePayment.CpTotalOkato.CalcPayment.RptPeriod < 2).Sum(t => t.BpAccumWaste ?? 0);
                    fact.Forming = wf.Sum(t => t.Forming ?? 0);
                    fact.Arrival = wf.Sum(t => t.Arrival ?? 0);
                    // These fields are set to null on every run, so repeating the fill gives the
                    // same values.
                    fact.ImpArrival = fact.ISPOTX = fact.SOTX = null;
                    fact.TrISPOTX = wf.Sum(t => t.ISPOTX ?? 0);
                    fact.TrSOTX = wf.Sum(t => t.SOTX ?? 0);
                    fact.TrStor = null;
                    // Example: one fact with DrpredRaz 2 and Drpred 3, plus a storage part of 5,
                    // gives TrDisp 10.
                    fact.TrDisp = wf.Sum(t => (t.DrpredRaz ?? 0) + (t.Drpred ?? 0)) + bpStorFact;
                    fact.RazmStor = bpDispFact + wf.Where(t => t.CpWastePayment.CpTotalOkato.CalcPayment.RptPeriod == 0
                        || t.CpWastePayment.CpTotalOkato.CalcPayment.RptPeriod == 4).Sum(t => t.AccumWaste ?? 0);
                    fact.RazmDisp = null; fact.Proc = null; fact.ISPOTXRecicl = null; fact.ISPOTXProc = fact.SOTXProc = fact.TrProc = null;
                    //перерасчет итоговых полей
                    fact.Transf = TheBusinessLayer.Rpt2TPFactLogic.CalcTransf(fact.TrProc, fact.TrISPOTX, fact.TrSOTX, fact.TrStor ?? 0, fact.TrDisp ?? 0);
                    fact.Razm = TheBusinessLayer.Rpt2TPFactLogic.CalcRazm(fact.RazmStor, fact.RazmDisp);
                    fact.AccumWaste = TheBusinessLayer.Rpt2TPFactLogic.CalcAccumWaste(fact);
                }
                // The report was loaded with Find and is tracked, so new facts added to its
                // collection are inserted here along with the updated ones.
                ctx.SaveChanges();
            }
            return true;
        }
        #endregion автоматическое заполнение фактов
    }
}
