/*
 * Refreshes a calculation payment after its status changes: it reloads the payment by id in a new
 * context, then recomputes two coefficients for each OKATO total from the main calculation at the
 * start of the reporting period. When closing, it also copies organization, object, pollutant and
 * waste details onto the payment and its child rows. All edits stay tracked in one context and are
 * saved by a single SaveChanges call, and a finally block forces garbage collection whether or not
 * the work succeeds.
 */
using System;
using System.Linq;
using FenbeZa.BusinessLayer.ApplicationFacade;
using FenbeZa.BusinessLayer.BusinessEntities;
using CaltaVia;
using DalsaZo;
using EntityState=System.Data.Entity.EntityState;
using BelteVo;
using System.Data;
using BelteVo;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    public partial class CalculateLogic
    {
        public void AfterChangeStatusCalcPayment(string calcPaymentId, bool isClosing)
        {
            try
            {
            using (MainContext context = new MainContext())
            {

                    // Find returns null for an unknown id, so the next line then throws a
                    // NullReferenceException.
                    var payment = context.CalcPayments.Find(calcPaymentId);
                    // Computed once here and used only in the waste fact loop to choose between
                    // name fields.
                    bool is2002 = CommonHelper.IsFKKO2002(payment.RptYear, payment.RptPeriod);

                    //вычисление CfEsWs и CfEsEm
                    var mainCalc = Common.CLMain.GetMainCalc();
                    // Both coefficients for every OKATO are read at this one date, the start of
                    // the payment's reporting period.
                    var clbegin = new CalcPeriod(payment.RptYear, payment.RptPeriod).Begin;
                    foreach (var okato in payment.TotalOkatos)
                    {
                        // The OKATO is loaded before the two lookups for the same id.
                        TheBusinessLayer.GeneralLogic.CLLoadOkato(okato.OkatoId);
                        okato.CfEsEm = Convert.ToDecimal(mainCalc.GetCfEsEm(clbegin, okato.OkatoId));
                        okato.CfEsWs = Convert.ToDecimal(mainCalc.GetCfEsWs(clbegin, okato.OkatoId));
                    }
                    //запоминаем значения для поиска
                    if (isClosing)
                    {
                        // These assignments copy the organization's values as they are at closing
                        // time, so the payment keeps them even if the organization changes later.
                        payment.OrgScale = payment.Organization.OrgScale;
                        payment.Rosprir = payment.RPN.FName;
                        payment.FName = payment.Organization.Fname;
                        payment.AcSubDoc = payment.Organization.AcsubDoc;
                        payment.Acntg = payment.Organization.Acntg;
                        payment.Phone = payment.Organization.Phone;
                        payment.Chief = payment.Organization.Chief;
                        payment.ChSubDoc = payment.Organization.ChsubDoc;

                        // Each query filters by payment id through navigation properties, and the
                        // rows stay tracked by the context, so edits made here are written by the
                        // final save.
                        foreach (var statObj in context.CpStatObjEmisses.Where(cp => cp.CpTotalOkato.CalcPaymentId == calcPaymentId))
                        {
                            // If the object is missing, the organization's full address is used
                            // instead.
                            statObj.LocAddr = statObj.CObject == null ? TheBusinessLayer.OrganizationLogic.GetFullAddress(payment.OrganizationId, true) : statObj.CObject.Location;
                            TheBusinessLayer.CObjectLogic.GetInfo(statObj.CObjectId, statObj);
                        }

                        foreach (var fact in context.CpStatObjEmissFacts.Where(cp => cp.CpStatObjEmiss.CpTotalOkato.CalcPaymentId == calcPaymentId))
                            fact.NoneSPBName = fact.OrgPollutant.NoneFKKOName ?? fact.OrgPollutant.AeroPollution.Name;

                        foreach (var waterObj in context.CpWaterPayments.Where(cp => cp.CpTotalOkato.CalcPaymentId == calcPaymentId))
                        {
                            waterObj.LocAddr = waterObj.CObject.Location;
                            TheBusinessLayer.CObjectLogic.GetInfo(waterObj.CObjectId, waterObj);
                        }

                        foreach (var fact in context.CpWaterFacts.Where(cp => cp.CpWaterPayment.CpTotalOkato.CalcPaymentId == calcPaymentId))
                            fact.NoneRFIName = fact.OrgPollutant.NoneFKKOName ?? fact.OrgPollutant.AquaPollution.Name;

                        foreach (var waste in context.CpWastePayments.Where(cp => cp.CpTotalOkato.CalcPaymentId == calcPaymentId))
                        {
                            // A waste object is looked up only when the linked object is of the
                            // Waste type; otherwise wso is null and the registration number is
                            // cleared.
                            var wso = waste.CObjectId != null && waste.CObject.Type == CObjectEntity.CObjectType.Waste ? context.WasteObjects.Find(waste.CObjectId): null;
                            waste.RegnumWso = wso != null ? wso.RegNumWSO : null;
                            
                            // For Unknown object types, IndSpec, IndZone and LocAddr are left
                            // unchanged.
                            if (waste.FRof != (int)WasteManagementObjectType.Unknown)
                            {
                                waste.IndSpec = wso != null && wso.IndSpec;
                                // A missing waste object gives false for both flags.
                                waste.IndZone = wso != null && (waste.FRof != (int)WasteManagementObjectType.WasteField && wso.IndZone);//Поле для обезвреживания не имеет СЗЗ's
                                waste.LocAddr = TheBusinessLayer.CpWastePaymentLogic.GetLocAddress(waste.Id);
                            }
                            // Uses the waste row's own organization if one is set, otherwise the
                            // paying organization.
                            waste.OrgSname = waste.Organization != null ? waste.Organization.Sname : waste.CpTotalOkato.CalcPayment.Organization.Sname; //Производим отходы может быть не занесен в ТЗР
                            waste.ObjName = waste.CObject != null ? waste.CObject.Name : null;
                            
                            //Предприятие без ТЗР производит отходы не на своей территории
                            if (waste.CObjectTerrId == null)
                            {
                                // Without a territory object, the organization's address is used
                                // and the other territory fields are cleared.
                                waste.ObjTerrLocAddr = TheBusinessLayer.OrganizationLogic.GetFullAddress(waste.CpTotalOkato.CalcPayment.OrganizationId, true);
                                waste.ObjTerrName = null;
                                waste.ObjCategory = null;
                                waste.ObjCode = null;
                            }
                            else
                            {
                                waste.ObjTerrLocAddr = waste.CObjectTerr.Location;
                                waste.ObjTerrName = waste.CObjectTerr.Name;
                                // Category and code are read from the CObjects set by the same
                                // territory id.
                                var cTerr = context.CObjects.Find(waste.CObjectTerrId);
                                waste.ObjCategory = cTerr.DeclCategory;
                                waste.ObjCode = cTerr.Code;
                            }

                        }

                        foreach (var fact in context.CpWasteFacts.Where(cp => cp.CpWastePayment.CpTotalOkato.CalcPaymentId == calcPaymentId))
                        {
                            // For 2002 periods, FKKO2002Name is used, falling back to NoneFKKOName
                            // when it is null; other periods always use NoneFKKOName.
                            fact.NoneFKKOName = is2002 ? fact.OrgPollutant.FKKO2002Name ?? fact.OrgPollutant.NoneFKKOName : fact.OrgPollutant.NoneFKKOName;
                            fact.WSType = fact.OrgPollutant.WSType;
                        }

                    }

                    // One save covers the coefficient and snapshot edits; an exception earlier
                    // means nothing is saved.
                    context.SaveChanges();
                }
            }
            finally
            {
                // Runs after success and after an exception alike.
                GC.Collect();

            }
        }
    }
}
