/*
 * Reads and writes one waste report type through a new MainContext per call, so no state is kept
 * between calls. Read methods pass a filtered query to a caller-supplied projection and
 * materialize it before the context is disposed. CreateOrUpdate sends an empty Id to Create and
 * any other to Update; both fill fields through FillFields, which hands the base report fields to
 * RptBaseLogic. CreateFromExist copies a report with its counterparties, facts and transfer facts
 * into a new report for another year. AutoCreateFacts builds facts and transfer facts from the
 * organization's payment calculations for the report year.
 */
using FenbeZa.BusinessLayer.ApplicationFacade;
using static FenbeZa.BusinessLayer.ApplicationFacade.TheBusinessLayer;
using DalsaZo;
using CaltaVia;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Linq;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
  public class RptMSPLogic : IRptMSPLogic
  {
    /// <summary>
    /// The projection runs on an IQueryable, so it is translated into the database query. Change
    /// detection is turned off because nothing is saved.
    /// </summary>
    public List<T> GetRptMSPs<T>(Func<IQueryable<RptMspWasteEntity>, IQueryable<T>> projectionMethod)
    {
      using (MainContext context = new MainContext())
      {
        context.Configuration.AutoDetectChangesEnabled = false;
        // ToList has to run inside the using block, because a deferred query would otherwise
        // execute against a disposed context.
        return projectionMethod(context.BaseRpts.OfType<RptMspWasteEntity>()).ToList();
      }
    }

    public List<T> GetRptMSPByOrg<T>(string orgId, Func<IQueryable<RptMspWasteEntity>, IQueryable<T>> projectionMethod)
    {
      using (MainContext context = new MainContext())
      {
        context.Configuration.AutoDetectChangesEnabled = false;
        return projectionMethod(context.RptMspWastes.Where(t => t.OrganizationId == orgId)).ToList();
      }
    }

    public List<T> GetRptMSPByOrgYear<T>(string orgId, short year, Func<IQueryable<RptMspWasteEntity>, IQueryable<T>> projectionMethod)
    {
      using (MainContext context = new MainContext())
      {
        context.Configuration.AutoDetectChangesEnabled = false;
        return projectionMethod(context.RptMspWastes.Where(t => t.OrganizationId == orgId && t.DocYear == year)).ToList();
      }
    }

    /// <summary>
    /// The projection here is an in-memory Func applied to one entity. FirstOrDefault yields null
    /// when no report matches, so the projection must accept null.
    /// </summary>
    public T GetRptMSP<T>(string id, Func<RptMspWasteEntity, T> projectionMethod)
    {
      using (MainContext context = new MainContext())
      {
        context.Configuration.AutoDetectChangesEnabled = false;
        return projectionMethod(context.BaseRpts.OfType<RptMspWasteEntity>().FirstOrDefault(t => t.Id == id));
      }
    }

    #region Methods

    /// <summary>
    /// Создать или обновить данные
    /// </summary>
    /// <param name="data"></param>
    public void CreateOrUpdate(IRptMSP data)
    {
      try
      {
        // A null or empty Id marks new data.
        if (String.IsNullOrEmpty(data.Id))
          Create(data);
        else
          Update(data);
      }
      catch (DbEntityValidationException Exc)
      {
        // Rethrows with the message of the first validation error, or the original message
        // otherwise. The original inner exception is kept, not the caught exception itself.
        throw new DbEntityValidationException(Exc.EntityValidationErrors.First() != null && Exc.EntityValidationErrors.First().ValidationErrors.First() != null ? Exc.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : Exc.Message, Exc.InnerException);
      }
      catch (DbUpdateException Exc)
      {
        // If the second-level inner exception names the unique key UK_IC_BASE_RPT, the user gets a
        // duplicate-report message listing organization, registration number, electronic id, year
        // and territory. Otherwise the original message is kept.
        throw new DbUpdateException(Exc.InnerException != null && Exc.InnerException.InnerException != null && Exc.InnerException.InnerException.Message.Contains("UK_IC_BASE_RPT")
          ? "Уже есть отчет с такими Организацией, Регистрационным № документа, Электронным идентификатором отчета, Отчетным годом и Производственной территорией"
          : Exc.Message, Exc.InnerException);
      }
      catch (Exception Exc)
      {
        throw new Exception(Exc.Message, Exc.InnerException);
      }
    }

    /// <summary>
    /// Создать данные
    /// </summary>
    /// <param name="data"></param>
    public void Create(IRptMSP data)
    {
      using (MainContext CurrContext = new MainContext())
      {
        // The key is generated here. data.Id is written back only after SaveChanges succeeds, so a
        // failed insert leaves the caller's Id empty.
        var entity = new RptMspWasteEntity() { Id = Common.NewGuid() };
        FillFields(data, ref entity);
        // This depends on OrganizationId being set by FillFields, so it must follow that call. It
        // copies the organization's current OKVED links onto the new report.
        entity.Okveds = CurrContext.Organizations.Find(entity.OrganizationId).Okveds.Select(t => t.Okved).ToList();
        CurrContext.RptMspWastes.Add(entity);
        CurrContext.SaveChanges();
        data.Id = entity.Id;
      }
    }

    /// <summary>
    /// Обновить данные
    /// </summary>
    /// <param name="data"></param>
    public void Update(IRptMSP data)
    {
      using (MainContext CurrContext = new MainContext())
      {
        // Find returns a tracked entity, so the changes made by FillFields are written by
        // SaveChanges.
        var entity = CurrContext.RptMspWastes.Find(data.Id);
        FillFields(data, ref entity);
        CurrContext.SaveChanges();
      }
    }

    private void FillFields(IRptMSP rpt, ref RptMspWasteEntity entity)
    {
      // A ref argument must be the exact parameter type, so the entity is upcast into a local of
      // the base type. Both references point to the same object.
      BaseRptEntity _entity = entity;
      TheBusinessLayer.RptBaseLogic.FillBaseFields(rpt, ref _entity);
      
      entity.FirmName = rpt.FirmName;
      entity.DocId = rpt.DocId;
    }

    /// <summary>
    /// Удалить 2-тп от
    /// </summary>
    /// <param name="id"></param>
    public void DeleteTrFacts(string id)
    {
      using (MainContext CurrContext = new MainContext())
      {
        try
        {
          // Removes only the transfer facts under this report's facts. The facts themselves stay.
          CurrContext.RptMspTrFacts.RemoveRange(CurrContext.RptMspTrFacts.Where(t => t.RptMspWasteFact.RptMspWasteId == id));
          CurrContext.SaveChanges();
        }
        catch (DbUpdateException Exc)
        {
          throw new PelveRelDbException(Exc.InnerException != null && Exc.InnerException.InnerException != null ? Exc.InnerException.InnerException.Message : Exc.Message, Exc, CurrContext);
        }
      }
    }

    /// <summary>
    /// Обновить виды отходов и наименование собственных видов отходов в факте
    /// </summary>
    /// <param name="rptId"></param>
    public void UpdateOrgPol(string rptId)
    {
      using (MainContext context = new MainContext())
      {
        var rpt = context.RptMspWastes.Find(rptId);

        // 1 when the report year is before the FKKO 2014 start year, which selects the 2002
        // catalogue codes below.
        byte lessYear = (byte)(rpt.DocYear < CommonHelper.FKKO2014StartDate.Year ? 1 : 0);
        foreach (var fact in rpt.RptMspWasteFacts)
        {
          var pol = context.OrgPollutants.Find(fact.OrgPollutantId);
          // Copies name, type and code from the organization's pollutant record, assigning only
          // when a value differs.
          if (fact.NoneFKKOName != pol.NoneFKKOName)
            fact.NoneFKKOName = pol.NoneFKKOName;
          if (fact.WSType != pol.WSType)
            fact.WSType = pol.WSType.Value;
          // The code is null when the pollutant has no linked waste in the chosen catalogue.
          string code = lessYear == 0 ?
            (pol.WasteId == null ? null : pol.Waste.Code)
            : (pol.WasteId2002 == null ? null : pol.Waste2002.Code);
          if (fact.Code != code)
            fact.Code = code;
        }

        context.SaveChanges();
      }
    }

    /// <summary>
    /// Создать отчет из предыдущего с корректировкой всех данных за другой год
    /// </summary>
    /// <param name="SrcId"></param>
    /// <param name="Year"></param>
    /// <returns></returns>
    public string CreateFromExist(string SrcId, short Year)
    {
      var OldTrOrgIds = new List<string>();
      var NewTrOrgIds = new List<string>();
      string id;
      using (var context = new MainContext())
      {
        // AsNoTracking loads the graph detached. After its keys are replaced, Add inserts it as
        // new rows instead of changing the source report.
        var rpt = context.RptMspWastes
          .Include(t => t.RptMspTrOrgs)
          .Include(t => t.RptMspWasteFacts.Select(s => s.RptMspTrFacts))
          .AsNoTracking()
          .FirstOrDefault(t => t.Id == SrcId);
        // The copy gets a new key, the target year, an open state, and no electronic id,
        // registration number or document date.
        rpt.Id = id = Common.NewGuid();
        rpt.DocYear = Year;
        rpt.RptClose = false;
        rpt.EDocId = null;
        rpt.RptRegNum = null;
        rpt.DocDate = default(DateTime?);
        
        // OKVED links are rebuilt from the tracked source report with entities found in this
        // context, so they are linked to existing rows rather than inserted.
        rpt.Okveds.Clear();
        foreach (var okved in context.RptMspWastes.Find(SrcId).Okveds)
          rpt.Okveds.Add(context.Okveds.Find(okved.Id));

        //2-тп (отх)
        foreach (var trOrg in rpt.RptMspTrOrgs)
        {
          // The two lists are parallel: the old counterparty id and its new id share an index.
          OldTrOrgIds.Add(trOrg.Id);
          trOrg.Id = Common.NewGuid();
          NewTrOrgIds.Add(trOrg.Id);
          trOrg.RptMspWaste = rpt;
        }
        //Данные
        foreach (var fact in rpt.RptMspWasteFacts)
        {
          fact.Id = Common.NewGuid();
          fact.RptMspWaste = rpt;
          foreach (var trFact in fact.RptMspTrFacts)
          {
            trFact.Id = Common.NewGuid();
            trFact.RptMspWasteFact = fact;
            // Maps the old counterparty to the new one. Example: if RptMspTrOrgId equals
            // OldTrOrgIds[1], the navigation is set to the counterparty whose id is
            // NewTrOrgIds[1].
            trFact.RptMspTrOrg = rpt.RptMspTrOrgs.FirstOrDefault(o => o.Id == NewTrOrgIds[OldTrOrgIds.IndexOf(trFact.RptMspTrOrgId)]);
          }
        }

        context.RptMspWastes.Add(rpt);
        context.SaveChanges();
      }
      // Returns the new report's key.
      return id;
    }

    /// <summary>
    /// Автозаполнение данных на основе расчетов платы за текущий год
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool AutoCreateFacts(string id)
    {
      using (MainContext context = new MainContext())
      {
        var rpt = context.RptMspWastes.Find(id);

        #region Расчеты

        #region CalcIds

        //Расчеты по организации за весь год на регионы
        //Расчеты за отчетный год
        var calcList = context.CalcPayments.Where(t => t.OrganizationId == rpt.OrganizationId && t.RptYear == rpt.DocYear && t.RptPeriod != 5 && t.CpmState == true).ToList();
        // Uses only active calculations for the report year, excluding period 5. The method
        // returns false when none exist.
        if (!calcList.Any())
          return false;

        //Дата начала и конца отчета
        DateTime RptBegin = new DateTime(rpt.DocYear, 1, 1);
        DateTime RptEnd = new DateTime(rpt.DocYear, 12, 31);

        //Идентификаторы расчетов с учетом корректировок
        List<string> CalcIds = new List<string>();
        // For each RPN, the annual calculation (period 0) with the highest correction number wins.
        // Without one, the latest correction of each quarter 1–4 is taken. Example: corrections 0
        // and 1 for period 1 plus correction 0 for period 2 give two ids, period 1/correction 1
        // and period 2/correction 0.
        foreach (var calcGR in calcList.GroupBy(t => t.RPN.Id))
        {
          var calcs = calcGR.Where(t => t.RptPeriod == 0).OrderBy(t => t.NumbCorRpt).ToList();
          if (calcs.Any())
            CalcIds.Add(calcs.Last().Id);
          else
            for (byte period = 1; period < 5; period++)
            {
              calcs = calcGR.Where(t => t.RptPeriod == period).OrderBy(t => t.NumbCorRpt).ToList();
              if (calcs.Any())
                CalcIds.Add(calcs.Last().Id);
            }
        }

        #endregion

        #region Wastes

        //Суммируем все расчеты
        var wastes = new List<CpWasteFactEntity>();
        // When the report has a production object, only payments on that object's territory count.
        foreach (var wp in context.CpWastePayments.Where(t => CalcIds.Contains(t.CpTotalOkato.CalcPaymentId)))
          if (rpt.CObject == null || (wp.CObjectTerr != null && wp.CObjectTerrId == rpt.CObjectId))
          {
            //Добавляем контрагента, принимающего все отходы
            if (wp.FRof == 2 && wp.Organization != null &&
              !rpt.RptMspTrOrgs.Any(t => t.OrganizationId == wp.OrganizationId))
            {
              var trOrg = new RptMspTrOrgEntity()
              {
                Id = Common.NewGuid(),
                RptMspWaste = rpt,
                OrganizationId = wp.OrganizationId,
                FName = wp.Organization.Fname,
                Location = TheBusinessLayer.OrganizationLogic.GetFullAddress(wp.OrganizationId, true),
                Inn = wp.Organization.Inn,
                Okato = wp.Organization.OkatoPhis == null ? wp.Organization.OkatoJur : wp.Organization.OkatoPhis,
                //Ищем возможное уведомление
                Doc = context.Docs.Where(t => t.IcType == "20170" && t.OrganizationId == wp.OrganizationId && (
                  (t.BeginDate <= RptEnd && t.EndDate >= RptBegin) || t.Permanent == true)).OrderByDescending(t => t.BeginDate).FirstOrDefault()
              };
              rpt.RptMspTrOrgs.Add(trOrg);
            }
            wastes.AddRange(wp.CpWasteFacts);
          }

        // Returning here skips SaveChanges, so counterparties added above are not stored.
        if (!wastes.Any())
          return false;

        #endregion

        #region Создаем отходы

        //Группируем по ОВОС
        foreach (var fg in wastes.GroupBy(t => t.OrgPollutantId))
        {
          //Если есть такой отход, то вносим данные
          var fact = rpt.RptMspWasteFacts.Where(t => t.OrgPollutantId == fg.Key).FirstOrDefault();
          if (fact == null)
          {
            //Если нет такого отхода, создаем его
            fact = new RptMspWasteFactEntity()
            {
              Id = Common.NewGuid(),
              OrgPollutant = context.OrgPollutants.Find(fg.Key),
            };
            fact.NoneFKKOName = fact.OrgPollutant.NoneFKKOName;
            if (rpt.DocYear < CommonHelper.FKKO2014StartDate.Year)
              fact.Code = fact.OrgPollutant.Waste2002 == null ? null : fact.OrgPollutant.Waste2002.Code;
            else if (fact.OrgPollutant.Waste != null)
              fact.Code = fact.OrgPollutant.Waste.Code;
            fact.WSType = fact.OrgPollutant.WSType.Value;
            fact.RptMspWaste = rpt;
            fact.RptMspTrFacts = new List<RptMspTrFactEntity>();
            rpt.RptMspWasteFacts.Add(fact);
          }

          //Группируем по контрагентам, принимающим все отходы
          foreach (var fgo in fg.Where(t => t.CpWastePayment.Organization != null && rpt.RptMspTrOrgs.Any(t1 => t1.OrganizationId == t.CpWastePayment.OrganizationId)).GroupBy(t => t.CpWastePayment.OrganizationId))
          {
            //Находим контрагента, принимающего отходы
            var TrOrg = rpt.RptMspTrOrgs.FirstOrDefault(t => t.OrganizationId == fgo.Key);

            //Находим подходящее уведомление в данный период
            var Doc = context.Docs.Where(t => t.IcType == "20084" && t.OrganizationId == rpt.OrganizationId && t.RecOrgId == fgo.Key && t.BeginDate <= RptEnd && (t.EndDate == null || t.EndDate >= RptBegin)).OrderByDescending(t => t.BeginDate).FirstOrDefault();

            //Если есть такая форма передачи, то вносим данные
            var trfact = fact.RptMspTrFacts.FirstOrDefault(t => t.RptMspTrOrgId == TrOrg.Id && t.Type == 9 && t.Doc == Doc);
            if (trfact == null)
            {
              //Если нет такой формы, создаем ее
              trfact = new RptMspTrFactEntity()
              {
                Id = Common.NewGuid(),
                RptMspWasteFactId = fact.Id,
                Type = 9,
                RptMspTrOrg = TrOrg,
                RptMspTrOrgId = TrOrg.Id,
                Doc = Doc,
              };
            }
            //На каждом направлении складываем все расчеты
            trfact.Apr = fgo.Where(t => t.CpWastePayment.FRof == 2).Sum(t => t.Drpred ?? 0);
            trfact.WApr = fgo.Where(t => t.CpWastePayment.FRof == 2).Sum(t => ((t.Razm ?? 0) + t.DrpredRaz) ?? 0);

            trfact.Total = TheBusinessLayer.RptMSPTrFactLogic.CalcTotal(trfact.Apr, trfact.WApr);
            fact.RptMspTrFacts.Add(trfact);
          }

          //На каждом направлении складываем все расчеты, штрафы убираем
          decimal wsfr = fg.Where(t => (t.CpWastePayment.CpTotalOkato.CalcPayment.RptPeriod == 0 || t.CpWastePayment.CpTotalOkato.CalcPayment.RptPeriod == 4) && t.CpWastePayment.FRof == 1).Sum(t => t.Razm ?? 0);
          // Only period 0 and period 1 calculations supply the amount at the start of the period.
          fact.BpAccumWaste = fg.Where(t => t.CpWastePayment.CpTotalOkato.CalcPayment.RptPeriod < 2).Sum(t => t.BpAccumWaste ?? 0);
          fact.Waste = fg.Sum(t => t.Forming ?? 0);
          fact.WRec = fg.Sum(t => t.Arrival ?? 0);
          // These fields have no source in the calculations and are cleared.
          fact.WRecUse = null;
          fact.WRecRh = null;
          fact.WRecSt = null;
          fact.WRecBu = null;
          fact.WUse = null;
          fact.Wrh = null;
          fact.Oobu = null;
          fact.OobuOw = null;
          fact.OobuTw = null;
          // Example: a wsfr of 10 plus an AccumWaste of 5 from period 0/4 rows gives 15.
          fact.OostOw = wsfr + fg.Where(t => t.CpWastePayment.CpTotalOkato.CalcPayment.RptPeriod == 0 || t.CpWastePayment.CpTotalOkato.CalcPayment.RptPeriod == 4).Sum(t => t.AccumWaste ?? 0);
          fact.OostTw = null;
          fact.Oost = TheBusinessLayer.RptMSPFactLogic.CalcOost(fact.OostOw, fact.OostTw);
          // The accumulated amount also subtracts or adds, per CalcAccumWaste, the sum of this
          // fact's transfer totals, with nulls counted as zero.
          fact.AccumWaste = TheBusinessLayer.RptMSPFactLogic.CalcAccumWaste(fact.Id, fact.Waste, fact.WRec, fact.WUse, fact.Wrh, fact.Oobu, fact.BpAccumWaste, fact.RptMspTrFacts.Sum(t => t.Total ?? 0));
        }
        context.SaveChanges();
        // Detaches the saved transfer facts from the local cache after saving.
        context.RptMspTrFacts.Local.Clear();

        #endregion

        #endregion
      }
      return true;
    }

    #endregion
  }
}
