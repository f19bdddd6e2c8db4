/*
 * Creates a payment calculation by deep-copying an existing one, saves the stationary-source
 * emission facts of a calculation, and loads a stored calculation or one of its OKATO blocks into
 * the shared calculation core returned by Common.CLMain.GetMainCalc(). The copy walks the tree
 * calculation → OKATO totals → four payment sections (stationary emissions, vehicles, waste,
 * water) → facts → fact documents. Each copied record gets a fresh Guid and is linked to its new
 * parent by both the navigation property and the foreign key, so the whole graph is saved with a
 * single SaveChanges. CLLoadTotalOkato calls CLLoadMainCalc first, so the core holds the
 * calculation fields before the OKATO entry is added.
 */
using System.Linq;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    using System;
    using System.Collections.Generic;
    using CaltaVia;
    using BelteVo;
    using FenbeZa.BusinessLayer.ApplicationFacade;

    /// <summary>
    /// Класс, реализующий методы для раб. места расчета платежей
    /// </summary>
    public partial class CalculateLogic
    {
        /// <summary>
        /// создание нового расчета или создание на основе выбранного расчета
        /// </summary>
        /// <param name="calcPaymentId">
        /// id выбранного расчета платежей
        /// </param>
        /// <param name="calcPaymentType">
        /// тип расчета, 1 - корректирующий, 2 - новый расчет
        /// </param>
        /// <param name="id">
        /// id созданного расчета платежей
        /// </param>
        /// <returns>
        ///  true - успешное создание расчета платежей
        ///  false - неудачное создание расчета платежей
        /// </returns>
        public bool CreateCorrectedOrFromExistCalculatePayment(string calcPaymentId, int calcPaymentType, byte? rptPeriod, short? rptYear, out string id)
        {
            // Every failure is rethrown as a new exception with a shorter message, and the finally
            // block runs whether the copy succeeded or threw.
            try
            {
                using (var ctx = new MainContext())
                {
                    // The shared core is fetched before the switch because the year-change branch
                    // and the waste coefficient lookup both call methods on it.
                    var calc = Common.CLMain.GetMainCalc();
                    var newCalcPayment = new CalcPaymentEntity();
                    // The source calculation is read through this context, so its child
                    // collections are read through the same context while the copy is built.
                    var calcPaymentOld =
                        ctx.CalcPayments.Where(t => t.Id == calcPaymentId).FirstOrDefault();

                    // CopyTo fills the new entity from the old one, including its period, year,
                    // document type and coefficients. Each branch of the switch below then
                    // overrides only the fields that differ.
                    Common.CopyTo(calcPaymentOld, newCalcPayment);
                    // A copy of a closed calculation starts open.
                    if(calcPaymentOld.CpmClose)
                    {
                        newCalcPayment.CpmClose = false;
                    }

                    // Only the values 1 and 2 change anything. With any other value the copy keeps
                    // the source's period, year, document type and correction number, and no CfFb
                    // coefficient is recomputed further down.
                    switch (calcPaymentType)
                    {
                        // The correction number is one more than the highest correction number
                        // among type-2 documents with the same year, period, RPN and organization.
                        // For example, existing numbers 0, 1 and 2 give 3. If no such row exists,
                        // Max over int? yields null, which becomes 0, so the first correction gets
                        // 1. The source row itself is counted when its TypeDoc is 2.
                        case 1:
                            //корректирующий расчет
                            newCalcPayment.NumbCorRpt =
                                (byte?)(((ctx.CalcPayments.Where(t => t.RptYear == calcPaymentOld.RptYear
                                                                      && t.RptPeriod == calcPaymentOld.RptPeriod
                                                                      && t.RPN.Id == calcPaymentOld.RPN.Id
                                                                      && t.Organization.Id == calcPaymentOld.Organization.Id
                                                                      && t.TypeDoc == 2)
                                         .Max(t1 => (int?)t1.NumbCorRpt)) ?? 0) + 1);
                            // A corrective calculation is always stored as document type 2. That
                            // is also the type the correction-number query above filters on.
                            newCalcPayment.TypeDoc = 2;

                            break;
                        case 2:
                            //новый расчет
                            newCalcPayment.RptPeriod = rptPeriod ?? 0;
                            newCalcPayment.RptYear = (short)(rptYear ?? DateTime.Now.Year);

                            // The CfNd, CfVr and CfL coefficients are recomputed only when the
                            // copy moves from a year before 2016 to 2016 or later. For example,
                            // 2015 → 2016 recomputes them, but 2016 → 2017 keeps the copied
                            // values. The core's year is set first, and each coefficient is then
                            // read by code as of 1 January of the new year.
                            if (calcPaymentOld.RptYear < 2016 && newCalcPayment.RptYear > 2015)
                            {
                                calc.RPT_YEAR = (Int32)newCalcPayment.RptYear;
                                DateTime yearBeginDate = new DateTime((Int32)newCalcPayment.RptYear, 1, 1);
                                newCalcPayment.CfNd = Convert.ToDecimal(calc.GetCfCalc2016(yearBeginDate, "CF_ND"));
                                newCalcPayment.CfVr = Convert.ToDecimal(calc.GetCfCalc2016(yearBeginDate, "CF_VR"));
                                newCalcPayment.CfL =  Convert.ToDecimal(calc.GetCfCalc2016(yearBeginDate, "CF_L"));
                            }
                            break;
                    }

                    // The new Id is generated after CopyTo, so the copy never reuses the source's
                    // key. The out parameter receives it before any child is built.
                    newCalcPayment.Id = Common.NewGuid();
                    id = newCalcPayment.Id;

                    // Child lists are replaced with new lists only when the source has children,
                    // so the copied graph never shares collection objects with the source.
                    if (calcPaymentOld.TotalOkatos.Any())
                    {
                        newCalcPayment.TotalOkatos = new List<CpTotalOkatoEntity>();
                        foreach (var totalOkatoOld in calcPaymentOld.TotalOkatos)
                        {
                            var totalOkatoNew = new CpTotalOkatoEntity();
                            Common.CopyTo(totalOkatoOld, totalOkatoNew);
                            totalOkatoNew.Id = Common.NewGuid();
                            // Both the navigation property and the foreign key point at the new
                            // parent, which is not yet saved. Setting the key this way keeps both
                            // sides consistent before SaveChanges.
                            totalOkatoNew.CalcPayment = newCalcPayment;
                            totalOkatoNew.CalcPaymentId = newCalcPayment.Id;

                            // The reporting period start is taken from the new calculation's year
                            // and period. For a corrective copy these are the copied values, so
                            // the date is the same in every iteration. It is the reference date
                            // for every CfFb lookup below.
                            var reportBeginDate = new CalcPeriod((int)newCalcPayment.RptYear, newCalcPayment.RptPeriod).Begin;

                            if (totalOkatoOld.CpStatObjEmisses.Any())
                            {
                                totalOkatoNew.CpStatObjEmisses = new List<CpStatObjEmissEntity>();
                                foreach (var statObjEmissOld in totalOkatoOld.CpStatObjEmisses)
                                {
                                    CpStatObjEmissEntity statObjEmissNew = new CpStatObjEmissEntity();
                                    Common.CopyTo(statObjEmissOld, statObjEmissNew);
                                    statObjEmissNew.Id = Common.NewGuid();
                                    statObjEmissNew.CpTotalOkato = totalOkatoNew;
                                    statObjEmissNew.CpTotalOkatoId = totalOkatoNew.Id;
                                    if (statObjEmissOld.CpStatObjEmissFacts.Any())
                                    {
                                        statObjEmissNew.CpStatObjEmissFacts = new List<CpStatObjEmissFactEntity>();
                                        foreach (var statObjEmissFactOld in statObjEmissOld.CpStatObjEmissFacts)
                                        {
                                            var factNew = new CpStatObjEmissFactEntity();
                                            Common.CopyTo(statObjEmissFactOld, factNew);
                                            factNew.Id = Common.NewGuid();

                                            factNew.CpStatObjEmiss = statObjEmissNew;
                                            factNew.CpStatObjEmissId = statObjEmissNew.Id;

                                            // For a new calculation the federal coefficient CfFb
                                            // is recomputed. The date is the pollutant's own NDate
                                            // or, if that is null, the date of the air pay record
                                            // found by GetAeroPayForFact. With no date CfFb is 1.
                                            // A date equal to ApDate344 selects code CFFB1, and
                                            // any other date selects CFFB2. Either code is valued
                                            // as of the period start.
                                            if (calcPaymentType == 2)
                                            {
                                                var aeroPay = GetAeroPayForFact(ctx, factNew.OrgPollutant.Id, reportBeginDate);
                                                var date = factNew.OrgPollutant.NDate ?? (aeroPay == null ? (DateTime?)null : aeroPay .Date);
                                                factNew.CfFb = date == null
                                                    ? 1
                                                    : GetPayCoeffValueByCode(reportBeginDate,
                                                        ((DateTime)date) == ApDate344 ? CFFB1 : CFFB2);
                                            }

                                            // The fact documents are copied field by field and
                                            // attached to the new fact through the navigation
                                            // property only. No new Id is assigned to them here.
                                            if (statObjEmissFactOld.CpStatObjEmissFactDocs.Any())
                                            {
                                                factNew.CpStatObjEmissFactDocs = new List<CpStatObjEmissFactDocEntity>();
                                                foreach (var _doc in statObjEmissFactOld.CpStatObjEmissFactDocs)
                                                {
                                                    var docOld = new CpStatObjEmissFactDocEntity();
                                                    Common.CopyTo(_doc, docOld);
                                                    docOld.CpStatObjEmissFact = factNew;
                                                    factNew.CpStatObjEmissFactDocs.Add(docOld);
                                                }
                                            }
                                            statObjEmissNew.CpStatObjEmissFacts.Add(factNew);
                                        }
                                    }
                                    totalOkatoNew.CpStatObjEmisses.Add(statObjEmissNew);
                                }
                            }

                            if (totalOkatoOld.CpVehiclesEmisses.Any())
                            {
                                totalOkatoNew.CpVehiclesEmisses = new List<CpVehiclesEmissEntity>();
                                foreach (var vehiclesEmissOld in totalOkatoOld.CpVehiclesEmisses)
                                {
                                    var vehiclesEmissNew = new CpVehiclesEmissEntity();
                                    Common.CopyTo(vehiclesEmissOld, vehiclesEmissNew);
                                    vehiclesEmissNew.Id = Common.NewGuid();

                                    vehiclesEmissNew.CpTotalOkato = totalOkatoNew;
                                    vehiclesEmissNew.CpTotalOkatoId = totalOkatoNew.Id;

                                    if (vehiclesEmissOld.CpVehiclesEmissFacts.Any())
                                    {
                                        vehiclesEmissNew.CpVehiclesEmissFacts = new List<CpVehiclesEmissFactEntity>();
                                        foreach (var cpEmissFactOld in vehiclesEmissOld.CpVehiclesEmissFacts)
                                        {
                                            var cpVehiclesEmissFactNew = new CpVehiclesEmissFactEntity();
                                            Common.CopyTo(cpEmissFactOld, cpVehiclesEmissFactNew);
                                            cpVehiclesEmissFactNew.Id = Common.NewGuid();

                                            cpVehiclesEmissFactNew.CpVehiclesEmiss = vehiclesEmissNew;
                                            cpVehiclesEmissFactNew.CpVehiclesEmissId = vehiclesEmissNew.Id;

                                            if (calcPaymentType == 2)
                                            {
                                                // For a new calculation the rate is the latest
                                                // FuelPays row for the fact's fuel dated on or
                                                // before the period start. If no row exists CfFb is
                                                // 1. Otherwise the rate date picks CFFB1 when it
                                                // equals ApDate344 and CFFB2 in every other case.
                                                var fuelPay =
                                                    ctx.FuelPays
                                                        .Where(t => t.FuelId == cpVehiclesEmissFactNew.Fuel.Id && t.Date <= reportBeginDate)
                                                        .OrderByDescending(t => t.Date)
                                                        .FirstOrDefault();
                                                cpVehiclesEmissFactNew.CfFb = fuelPay == null ? 1 : GetPayCoeffValueByCode(reportBeginDate,
                                                    fuelPay.Date == ApDate344 ? CFFB1 : CFFB2);
                                            }

                                            vehiclesEmissNew.CpVehiclesEmissFacts.Add(cpVehiclesEmissFactNew);
                                        }
                                    }
                                    totalOkatoNew.CpVehiclesEmisses.Add(vehiclesEmissNew);
                                }
                            }

                            if (totalOkatoOld.CpWastePayments.Any())
                            {
                                totalOkatoNew.CpWastePayments = new List<CpWastePaymentEntity>();
                                foreach (var wasteOld in totalOkatoOld.CpWastePayments)
                                {
                                    var wasteNew = new CpWastePaymentEntity();
                                    Common.CopyTo(wasteOld, wasteNew);
                                    wasteNew.Id = Common.NewGuid();

                                    wasteNew.CpTotalOkato = totalOkatoNew;
                                    wasteNew.CpTotalOkatoId = totalOkatoNew.Id;

                                    if (wasteOld.CpWasteFacts.Any())
                                    {
                                        wasteNew.CpWasteFacts = new List<CpWasteFactEntity>();
                                        foreach (var wasteFactOld in wasteOld.CpWasteFacts)
                                        {
                                            var cpWasteFactNew = new CpWasteFactEntity();
                                            Common.CopyTo(wasteFactOld, cpWasteFactNew);
                                            cpWasteFactNew.Id = Common.NewGuid();

                                            cpWasteFactNew.CpWastePayment = wasteNew;
                                            cpWasteFactNew.CpWastePaymentId = wasteNew.Id;

                                            // The waste coefficient comes from the core. The
                                            // inputs are the period start, the waste type and
                                            // industry type (0 when null) and the parent payment's
                                            // WspTko flag.
                                            if (calcPaymentType == 2)
                                            {
                                                cpWasteFactNew.CfFb = Convert.ToDecimal(calc.GetWasteFactCfFb(reportBeginDate, null,
                                                    cpWasteFactNew.WSType ?? 0, cpWasteFactNew.WSindType ?? 0,
                                                    wasteNew.WspTko));
                                            }

                                            // As with emission facts, the copied documents are
                                            // linked to the new waste fact only through the
                                            // navigation property.
                                            if (wasteFactOld.CpWasteFactDocs.Any())
                                            {
                                                cpWasteFactNew.CpWasteFactDocs = new List<CpWasteFactDocEntity>();
                                                foreach (var _doc in wasteFactOld.CpWasteFactDocs)
                                                {
                                                    var docNew = new CpWasteFactDocEntity();
                                                    Common.CopyTo(_doc, docNew);

                                                    docNew.CpWasteFact = cpWasteFactNew;
                                                    cpWasteFactNew.CpWasteFactDocs.Add(docNew);
                                                }
                                            }
                                            wasteNew.CpWasteFacts.Add(cpWasteFactNew);
                                        }
                                    }
                                    totalOkatoNew.CpWastePayments.Add(wasteNew);
                                }
                            }

                            if (totalOkatoOld.CpWaterPayments.Any())
                            {
                                totalOkatoNew.CpWaterPayments = new List<CpWaterPaymentEntity>();
                                foreach (var waterOld in totalOkatoOld.CpWaterPayments)
                                {
                                    var cpWaterNew = new CpWaterPaymentEntity();
                                    Common.CopyTo(waterOld, cpWaterNew);
                                    cpWaterNew.Id = Common.NewGuid();

                                    cpWaterNew.CpTotalOkato = totalOkatoNew;
                                    cpWaterNew.CpTotalOkatoId = totalOkatoNew.Id;

                                    if (waterOld.CpWaterFacts.Any())
                                    {
                                        cpWaterNew.CpWaterFacts = new List<CpWaterFactEntity>();
                                        foreach (var waterFactOld in waterOld.CpWaterFacts)
                                        {
                                            var cpWaterFactNew = new CpWaterFactEntity();
                                            Common.CopyTo(waterFactOld, cpWaterFactNew);
                                            cpWaterFactNew.Id = Common.NewGuid();

                                            cpWaterFactNew.CpWaterPayment = cpWaterNew;
                                            cpWaterFactNew.CpWaterPaymentId = cpWaterNew.Id;

                                            // The water coefficient follows the same rule as the
                                            // air one, with GetAquaPayForFact supplying the
                                            // fallback date when the pollutant has no NDate.
                                            if (calcPaymentType == 2)
                                            {
                                                     var aquaPay = GetAquaPayForFact(ctx, cpWaterFactNew.OrgPollutant.Id, reportBeginDate);
                                                var date = cpWaterFactNew.OrgPollutant.NDate ?? (aquaPay == null ? (DateTime?)null : aquaPay.Date);
                                                cpWaterFactNew.CfFb = date == null
                                                    ? 1
                                                    : GetPayCoeffValueByCode(reportBeginDate,
                                                        ((DateTime)date) == ApDate344 ? CFFB1 : CFFB2);
                                            }

                                            // The copied documents are linked to the new water
                                            // fact only through the navigation property.
                                            if (waterFactOld.CpWaterFactDocs.Any())
                                            {
                                                cpWaterFactNew.CpWaterFactDocs = new List<CpWaterFactDocEntity>();
                                                foreach (var _doc in waterFactOld.CpWaterFactDocs)
                                                {
                                                    var docNew = new CpWaterFactDocEntity();
                                                    Common.CopyTo(_doc, docNew);

                                                    docNew.CpWaterFact = cpWaterFactNew;
                                                    cpWaterFactNew.CpWaterFactDocs.Add(docNew);
                                                }
                                            }

                                            cpWaterNew.CpWaterFacts.Add(cpWaterFactNew);
                                        }
                                    }
                                    totalOkatoNew.CpWaterPayments.Add(cpWaterNew);
                                }
                            }
                            // Each OKATO total is added only after its four sections are fully
                            // built.
                            newCalcPayment.TotalOkatos.Add(totalOkatoNew);
                        }
                    }
                    // Adding the root is enough to insert the whole graph, because every child is
                    // reachable through the navigation properties set above.
                    ctx.CalcPayments.Add(newCalcPayment);
                    ctx.SaveChanges();
                    return true;
                }
            }
             catch (System.Data.Entity.Validation.DbEntityValidationException ex)
            {
                // The validation exception is replaced by one whose message is the first error of
                // the first failing entity, or the original message if that error is null.
                throw new System.Data.Entity.Validation.DbEntityValidationException(
                    ex.EntityValidationErrors.First() != null
                    && ex.EntityValidationErrors.First().ValidationErrors.First() != null
                        ? ex.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage
                        : ex.Message,
                    ex.InnerException);
            }
            catch (System.Data.Entity.Infrastructure.DbUpdateException ex)
            {
                // A failure whose innermost message mentions UK_CALC_PAYMENT is reported as a
                // uniqueness conflict on organization, year, period, RPN, document type and
                // correction number. For a corrective copy this can occur when the computed
                // correction number is already taken.
                throw new System.Data.Entity.Infrastructure.DbUpdateException(
                    ex.InnerException != null
                    && ex.InnerException.InnerException != null
                    && ex.InnerException.InnerException.Message.Contains("UK_CALC_PAYMENT")
                        ? "Нарушение уникальности в Отчетном периоде: Организация, Год, Период, Орган Росприроднадзора, Вид документа, Номер корректирующего расчета."
                        : ex.Message
                    ,
                    ex.InnerException);
            }
            catch (Exception ex)
            {
                // Other exceptions are rethrown with the same message and inner exception. The
                // original stack trace is not carried over.
                throw new Exception(ex.Message, ex.InnerException);
            }
            finally
            {
                // A full garbage collection is forced after every call, whether it returned or
                // threw.
                GC.Collect();
            }
        }

        /// <summary>
        /// Создание или изменения сведений о выбросе
        /// </summary>
        /// <param name="fact">
        /// Список сведений о выбросе
        /// </param>
        public string CreateOrUpdateStatFacts(List<ICpStatObjEmissFactData> fact, bool isGetDocs)
        {
            // Holds the Id of the most recently created fact in the list. It stays empty when
            // every item already had an Id.
            string factId = String.Empty;
            fact.ForEach(data =>
            {
                // A null Id marks a new fact. CreateStatFact is expected to assign data.Id, which
                // is read right after the call. This branch does no document handling in this
                // method.
                if (data.Id == null)
                {
                    CreateStatFact(data);
                    factId = data.Id;
                }
                else
                {
                    // An existing fact is first refreshed by GetStatFactAfterChange, with a
                    // recalculation flag for CalcMode 1 and the isGetDocs flag, and then saved.
                    GetStatFactAfterChange(data, data.CalcMode == 1, isGetDocs);
                    TheBusinessLayer.CpStatObjEmissFactLogic.CreateOrUpdate(data);
                    // In CalcMode 1 only documents not yet linked to the fact are added, and
                    // existing links keep their stored PDdf and VSdf values. In any other mode
                    // every document is created or updated with the values from the list.
                    if (data.CalcMode == 1)
                    {
                        data.ListDocumentEmissFact.ForEach(doc =>
                        {
                            if (!TheBusinessLayer.CpStatObjEmissFactLogic.ExistsDoc(data.Id, doc.Id))
                            {
                                TheBusinessLayer.CpStatObjEmissFactLogic.AddDoc(data.Id, doc.Id, doc.PDdf, doc.VSdf);
                            }
                        });
                    }
                    else
                    {
                        data.ListDocumentEmissFact.ForEach(
                           doc => TheBusinessLayer.CpStatObjEmissFactLogic.CreateOrUpdateDoc(data.Id, doc.Id,
                               doc.PDdf, doc.VSdf));
                    }
                    // After the add or update pass, the Ids of the documents now in the list are
                    // handed to DeleteInvalidDocs for this fact.
                    TheBusinessLayer.CpStatObjEmissFactLogic.DeleteInvalidDocs(data.Id,
                        data.ListDocumentEmissFact.Select(t => t.Id).ToList());
                }
            });
            return factId;
        }
        /// <summary>
        /// Инициализация ядра данными выбранной фактической части расчета платежей
        /// </summary>
        /// <param name="id">Id - рассчёта по организации</param>
        /// <param name="loadFactors">Признак загрузки факторов</param>
        public void CLLoadMainCalc(string id, bool loadFactors)
        {
            {
                // All values below are written into the shared core object, so they overwrite
                // whatever calculation was loaded before.
                var calc = Common.CLMain.GetMainCalc();

                using (var ctx = new MainContext())
                {
                    // Find returns the tracked or stored calculation by key.
                    var calcPayment = ctx.CalcPayments.Find(id);

                    calc.RPT_YEAR = (int)calcPayment.RptYear;
                    calc.RPT_PERIOD = calcPayment.RptPeriod;

                    calc.ORG_WS_INDTYPE = calcPayment.Organization.WsIndType ?? 0;

                    calc.CM_APG_FACTOR = calcPayment.CmApgFactor ?? 0;
                    calc.GRP_APG_NAME = calcPayment.GrpApgName;
                    calc.CF_Z = Convert.ToDouble(calcPayment.IntegrApgFactor ?? 0);
                    calc.CF_I = Convert.ToDouble(calcPayment.CcApgFactor);
                    calc.APG_SCOPE_SUPP = Convert.ToDouble(calcPayment.ApgScopeSupp);

                    calc.APG_PLAN_STOP = calcPayment.ApgPlanStop ?? 0;
                    calc.APG_SUM_EXPENSES = Convert.ToDouble(calcPayment.ApgSumExpenses ?? 0);
                    calc.APG_YEAR_OUTPUT = Convert.ToDouble(calcPayment.ApgYearOutput ?? 0);

                    // When factors are requested, the core's polluter objects are cleared first,
                    // so the list holds only this calculation's factors.
                    if (loadFactors)
                    {
                        calc.ClearApgPolluterObjects();

                        foreach (var apgFactor in calcPayment.ApgFactors)
                        {
                            // Factors without a CObjectId are skipped. Each remaining factor
                            // becomes one polluter object tagged with the calcCorrR report type.
                            if (apgFactor.CObjectId != null)
                            {

                                var apgPolluter = calc.AddNewApgPolluterObject();
                                apgPolluter.APG_ID = apgFactor.Id;
                                apgPolluter.OBJ_ID =  apgFactor.CObjectId;
                                apgPolluter.APG_TYPE = (int)ApgRepTypeEnum.calcCorrR; //"Корректирующий отчет по справочнику АПГ";
                                apgPolluter.APG_REG_SYS = apgFactor.RegSys;
                                apgPolluter.APG_VC_NONHC = Convert.ToDouble(apgFactor.VcNonHc);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Инициализация ядра данными выбранной расчета ОКАТО в Расчете платежей
        /// </summary>
        /// <param name="id">Id - расчета по ОКАТО</param>
        /// <param name="loadFactors">Признак загрузки факторов</param>
        public void CLLoadTotalOkato(string id, bool loadFactors)
        {
            {
                // The core's OKATO totals are cleared before loading, so after this call the core
                // holds exactly the one entry added below.
                var calc = Common.CLMain.GetMainCalc();
                calc.ClearTotalOkato();

                using (var ctx = new MainContext())
                {
                    var totalOkato = ctx.CpTotalOkatos.Find(id);

                    // The parent calculation is loaded into the core first, including its APG
                    // factors when loadFactors is true. CLLoadMainCalc opens its own context for
                    // this.
                    CLLoadMainCalc(totalOkato.CalcPaymentId, loadFactors);

                    // The OKATO reference data is loaded into the core through the general logic
                    // before the total entry is created.
                    TheBusinessLayer.GeneralLogic.CLLoadOkato(totalOkato.Okato.Id);

                    // The core entry takes the stored total's Id together with the OKATO Id and
                    // code, which ties later calculations in the core to this database row.
                    var newTotalOkato = calc.AddNewTotalOkato();
                    newTotalOkato.TOK_ID = totalOkato.Id;
                    newTotalOkato.OkatoId   =   totalOkato.Okato.Id;
                    newTotalOkato.CPM_OKATO_CODE   =   totalOkato.Okato.Code;
                }
            }
        }
    }
}
