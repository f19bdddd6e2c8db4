/*
 * Builds the waste payment rows for one calculation in three passes. The first is an optional
 * organization-level row (kind 0), made when some pollutant has no limits of either type. The
 * second makes one row per control object with waste limits (kind 1), and the third one row per
 * object with Tr waste limits (kind 2). A candidate is used only if its OKATO root is in
 * listRpnOkato. For each one, coefficients come from the main calculator, a totals row id comes
 * from CreateCpTotalOkato, and a payment is created only when no matching one exists; its
 * calculation is then loaded and GetWasteFact fills its facts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;
using DalsaZo;
using FenbeZa.BusinessLayer.BusinessLogic;
using FenbeZa.BusinessLayer.ApplicationFacade;
using BelteVo;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    public partial class CalculateLogic
    {
        private void CreateCpWastePayments(OrganizationEntity org, string calcPaymentId, List<OkatoEntity> listRpnOkato, CalcPeriod calcPeriod, List<WastePollutantEntity> wpList,
            CObjectEntity cobjterr, MainContext mainContext)
        {
            // The organization's OKATO prefers OkatoPhis and falls back to OkatoJur; only the
            // organization-level branch below uses it.
            var orgOkato = org.OkatoPhis ?? org.OkatoJur;
            // SingleOrDefault yields null when no budget class has this code and throws if several
            // do; the result, possibly null, is passed to every CreateCpTotalOkato call.
            var bcc =
                mainContext.BudgetClassCodes.Where(b => b.Code == "04811201000010000120").SingleOrDefault();

            #region get CObject list with waste
            // Objects are gathered separately per limit type and deduplicated with Contains, so
            // each appears at most once per list. An object with both kinds of limit is in both
            // lists and is considered once with kind 1 and once with kind 2.
            List<CObjectEntity> listcobjWaste = new List<CObjectEntity>();
            List<CObjectEntity> listcobjWasteTr = new List<CObjectEntity>();
            foreach (WastePollutantEntity wp in wpList)
            {
                foreach (WasteLimitYearEntity wly in wp.WasteLimitYears)
                {
                    if (!listcobjWaste.Contains(wly.CObject))
                        listcobjWaste.Add(wly.CObject);
                }
                foreach (WasteTrLimitYearEntity tr in wp.WasteTrLimitYears)
                {
                    if (!listcobjWasteTr.Contains(tr.CObject))
                        listcobjWasteTr.Add(tr.CObject);
                }
            }
            #endregion

            var mainCalc = Common.CLMain.GetMainCalc();

            #region create organization data if option is set and there is waste without limits
            if (CommonHelper.CalcCreateSeparateWthoutLimits)
            {
                if (wpList.Count > 0)
                {
                    // Example: pollutant A has limits and pollutant B has none, which satisfies
                    // the first test; the row is then made only if the organization's OKATO root
                    // is among listRpnOkato.
                    if (wpList.Any(t => t.WasteLimitYears.Count == 0 && t.WasteTrLimitYears.Count == 0)
                       && listRpnOkato.Where(o => o.Id == TheBusinessLayer.GeneralLogic.GetOkatoRootId(orgOkato.Id)).Count() > 0)
                    {
                        TheBusinessLayer.GeneralLogic.CLLoadOkato(orgOkato.Id);//загрузить для иерархии

                        // All coefficients are taken as of the period start; the
                        // organization-level cfWf and cfPa use overloads that take no control
                        // object.
                        var cfEsEm = Convert.ToDecimal(mainCalc.GetCfEsEm(calcPeriod.Begin, orgOkato.Id));
                        var cfEsWs = Convert.ToDecimal(mainCalc.GetCfEsWs(calcPeriod.Begin, orgOkato.Id));
                        var cfWf = Convert.ToDecimal(mainCalc.GetCfWf(false, false, calcPeriod.Begin, 0));
                        var cfPa = Convert.ToDecimal(mainCalc.GetCfPa(calcPeriod.Begin));

                        string cpTotalOkatoId = CreateCpTotalOkato(
                            calcPaymentId, orgOkato, bcc, cfEsEm, cfEsWs, mainContext);

                        // This is the duplicate guard: it looks for a payment under the same
                        // totals row with no object and no organization, matching cobjterr. A null
                        // cobjterr matches rows without CObjectTerr; otherwise the Id must be
                        // equal. If such a payment is found, nothing is created.
                        var temp = mainContext.CpWastePayments.Where(t =>
                         t.CpTotalOkato.Id == cpTotalOkatoId && t.CObject == null && t.Organization == null);
                        if (cobjterr == null)
                            temp = temp.Where(t => t.CObjectTerr == null);
                        else
                            temp = temp.Where(t => t.CObjectTerr.Id == cobjterr.Id);

                        if (!temp.Any())
                        {
                            // The steps run in this order: the totals row is loaded, the payment
                            // is created under it, its calculation is loaded, and only then does
                            // GetWasteFact use the new Id.
                            CLLoadTotalOkato(cpTotalOkatoId, false);

                            string cpWastePaymentId =
                            CreateCpWastePayment(cpTotalOkatoId, null, cobjterr, org, cfPa, cfWf, mainContext, 0);
                            //inner loadcalc
                            TheBusinessLayer.CpWastePaymentLogic.CLLoadCalc(cpWastePaymentId, true);

                            // FRof repeats the kind passed to CreateCpWastePayment (0 here, 1 and
                            // 2 in the object loops), so facts are gathered for the same kind as
                            // the payment.
                            GetWasteFact(new CpWastePaymentData() { 
                                Id = cpWastePaymentId, 
                                OrganizationId = org.Id, 
                                CpTotalOkatoId = cpTotalOkatoId, 
                                CObjectTerrId = cobjterr == null ? null : cobjterr.Id ,
                                FRof = 0,
                            }, null);
                        }

                    }
                }
            }
            #endregion

            #region create waste data for CObject

            #region objects with waste limits
            foreach (CObjectEntity cObject in listcobjWaste)
            {
                // An object whose OKATO root is not in listRpnOkato is skipped entirely and gets
                // no totals row and no payment.
                if (listRpnOkato.Where(o => o.Id == TheBusinessLayer.GeneralLogic.GetOkatoRootId(cObject.Okato.Id)).Count() > 0)
                {
                    TheBusinessLayer.CalculateLogic.CLLoadCObject(cObject.Id);//загрузить CObject для иерархии
                    TheBusinessLayer.GeneralLogic.CLLoadOkato(cObject.Okato.Id);

                    var cfEsEm = Convert.ToDecimal(mainCalc.GetCfEsEm(calcPeriod.Begin, cObject.Okato.Id));
                    var cfEsWs = Convert.ToDecimal(mainCalc.GetCfEsWs(calcPeriod.Begin, cObject.Okato.Id));
                    // The last GetCfWf argument differs per loop: 1 for objects with waste limits,
                    // 2 for objects with Tr limits.
                    var cfWf = Convert.ToDecimal(mainCalc.GetCfWf(cObject.Id, calcPeriod.Begin, 1));
                    var cfPa = Convert.ToDecimal(mainCalc.GetCfPa(calcPeriod.Begin, cObject.Id));

                    string cpTotalOkatoId = CreateCpTotalOkato(
                            calcPaymentId, cObject.Okato, bcc, cfEsEm, cfEsWs, mainContext);

                    // In this loop the guard matches rows for this object whose organization is
                    // null.
                    var temp = mainContext.CpWastePayments.Where(t =>
                     t.CpTotalOkato.Id == cpTotalOkatoId && t.CObject.Id == cObject.Id && t.Organization == null);
                    if (cobjterr == null)
                        temp = temp.Where(t => t.CObjectTerr == null);
                    else
                        temp = temp.Where(t => t.CObjectTerr.Id == cobjterr.Id);

                    if (!temp.Any())
                    {
                        CLLoadTotalOkato(cpTotalOkatoId, false);

                        string cpWastePaymentId =
                        CreateCpWastePayment(cpTotalOkatoId, cObject, cobjterr, cObject.Organization, cfPa, cfWf, mainContext, 1);
                        //inner loadcalc
                        TheBusinessLayer.CpWastePaymentLogic.CLLoadCalc(cpWastePaymentId, true);

                        GetWasteFact(new CpWastePaymentData()
                        {
                            Id = cpWastePaymentId,
                            OrganizationId = cObject.Organization.Id,
                            CpTotalOkatoId = cpTotalOkatoId,
                            CObjectId = cObject.Id,
                            CObjectTerrId = cobjterr == null ? null : cobjterr.Id ,
                            FRof = 1,
                        }, null);
                    }
                }
            }
            #endregion

            #region objects with Tr waste limits
            foreach (CObjectEntity cObject in listcobjWasteTr)
            {
                if (listRpnOkato.Where(o => o.Id == TheBusinessLayer.GeneralLogic.GetOkatoRootId(cObject.Okato.Id)).Count() > 0)
                {
                    TheBusinessLayer.CalculateLogic.CLLoadCObject(cObject.Id);//загрузить CObject для иерархии
                    TheBusinessLayer.GeneralLogic.CLLoadOkato(cObject.Okato.Id);

                    var cfEsEm = Convert.ToDecimal(mainCalc.GetCfEsEm(calcPeriod.Begin, cObject.Okato.Id));
                    var cfEsWs = Convert.ToDecimal(mainCalc.GetCfEsWs(calcPeriod.Begin, cObject.Okato.Id));
                    var cfWf = Convert.ToDecimal(mainCalc.GetCfWf(cObject.Id, calcPeriod.Begin, 2));
                    var cfPa = Convert.ToDecimal(mainCalc.GetCfPa(calcPeriod.Begin, cObject.Id));

                    string cpTotalOkatoId = CreateCpTotalOkato(
                            calcPaymentId, cObject.Okato, bcc, cfEsEm, cfEsWs, mainContext);

                    // Unlike the limits loop, this guard matches the object's own organization
                    // rather than a null one, so it reads cObject.Organization before anything is
                    // created.
                    var temp = mainContext.CpWastePayments.Where(t =>
                    t.CpTotalOkato.Id == cpTotalOkatoId && t.CObject.Id == cObject.Id && t.Organization.Id == cObject.Organization.Id);
                    if (cobjterr == null)
                        temp = temp.Where(t => t.CObjectTerr == null);
                    else
                        temp = temp.Where(t => t.CObjectTerr.Id == cobjterr.Id);

                    if (!temp.Any())
                    {
                        CLLoadTotalOkato(cpTotalOkatoId, false);

                        string cpWastePaymentId =
                            CreateCpWastePayment(cpTotalOkatoId, cObject, cobjterr, cObject.Organization, cfPa, cfWf, mainContext, 2);
                        //inner loadcalc
                        TheBusinessLayer.CpWastePaymentLogic.CLLoadCalc(cpWastePaymentId, true);

                        // Fact gathering here is the same as above, with FRof 2 so the facts
                        // follow the Tr limit kind.
                        GetWasteFact(new CpWastePaymentData()
                        {
                            Id = cpWastePaymentId,
                            OrganizationId = cObject.Organization.Id,
                            CpTotalOkatoId = cpTotalOkatoId,
                            CObjectId = cObject.Id,
                            CObjectTerrId = cobjterr == null ? null : cobjterr.Id,
                            FRof = 2,
                        }, null);
                    }
                } 
            }
            #endregion

            #endregion
        }
    }
}
