/*
 * Builds a new payment calculation for one organization, reporting year and period under one
 * agency, and refuses to run if one with the same four keys already exists. It creates a title
 * record first. It then adds a per-OKATO total for each distinct OKATO of the organization's
 * objects that lies under the agency's root OKATOs, and under each total adds emission and water
 * payment records, whose facts are loaded by GetStatFact and GetWaterFact. A further total is
 * built for the organization's own OKATO when it has documents, and waste payments come from its
 * type 20107 documents that are valid in the period. Totals left without any child payment are
 * deleted, changes are saved and the title's id is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenbeZa.BusinessLayer.ApplicationFacade;
using CaltaVia;
using System.Data;
using BelteVo;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    public partial class CalculateLogic
    {
        public string CreateCalculatePayment(string organizationId, string rpnId, short rptYear, byte rptPeriod)
        {
            try
            {
                using (MainContext dataContext = new MainContext())
                {
                    // With automatic change detection off, Entity Framework skips scanning tracked
                    // entities on Find, Add, Remove and SaveChanges, so only state changes made
                    // through those calls or set explicitly are persisted.
                    dataContext.Configuration.AutoDetectChangesEnabled = false;
                    // The check reads saved rows; a match on agency, year, period and organization
                    // aborts before anything is created.
                    if (dataContext.CalcPayments.Any(c => c.RPN.Id == rpnId && c.RptPeriod == rptPeriod && c.RptYear == rptYear && c.Organization.Id == organizationId))
                        throw new Exception("Уже есть расчет/декларация с такими годом, периодом и органом Росприроднадзора.");

                    // RPN Agency
                    RPNAgencyEntity rpnEntity = dataContext.RPNAgencys.Find(rpnId);

                    // Organization
                    OrganizationEntity org = dataContext.Organizations.Find(organizationId);
                    // OkatoPhis is used when set, otherwise OkatoJur; this OKATO drives the
                    // organization-level block further down.
                    OkatoEntity entityOkato = org.OkatoPhis ?? org.OkatoJur;

                    // Only top-level OKATOs of the agency count, those with no parent and an Id
                    // other than "0"; object and organization OKATOs are matched against them by
                    // root id, and an empty list aborts the run.
                    List<OkatoEntity> listCfEsRootOkato = rpnEntity.Okatos.Where(o => o.ParentId == null && o.Id != "0").ToList();
                    if (listCfEsRootOkato.Count == 0)
                        throw new Exception("По введенному Органу Росприроднадзора не найдено субъектов РФ.");

                    string cpEmiss = String.Empty;

                    // CalcPayment
                    string calcPaymentId = CreateCalcPaymentTitle(rptYear, rptPeriod, rpnEntity, org, dataContext);

                    // ствольные/загрязняющие вещества
                    List<CObjectEntity> listCobject = new List<CObjectEntity>();
                    foreach (CObjectEntity obj in dataContext.CObjects.Where(obj => obj.Organization.Id == organizationId).ToList())
                    {
                        // An object is kept when the root of its OKATO is one of the agency's
                        // roots; objects under other roots get no payment in this calculation.
                        if (listCfEsRootOkato.Count(o => o.Id == TheBusinessLayer.GeneralLogic.GetOkatoRootId(obj.Okato.Id)) != 0)
                        {
                            listCobject.Add(obj);
                        }
                    }

                    // Distinct compares entity references; within one context each OKATO key maps
                    // to one tracked instance, so each OKATO gets one total, and the per-OKATO
                    // object filter below relies on the same reference equality.
                    List<OkatoEntity> objectOkatos = listCobject.Select(t => t.Okato).Distinct().ToList();

                    // SingleOrDefault yields null when this code is missing and throws if it
                    // occurs more than once; the result is passed to every total.
                    BudgetClassCodeEntity bccPlata = dataContext.BudgetClassCodes.Where(b => b.Code == "04811201000010000120").SingleOrDefault();

                    CalcPeriod calcPeriod = new CalcPeriod(rptYear, rptPeriod);

                    // One calculator instance supplies every rate, and each rate is taken at the
                    // period's Begin date.
                    IMainCalc MainCalcData = Common.CLMain.GetMainCalc();
                    objectOkatos.ForEach(delegate(OkatoEntity cobjectOkato)
                    {
                        // ставки от ресурсов
                        TheBusinessLayer.GeneralLogic.CLLoadOkato(cobjectOkato.Id);
                        decimal CfEsEm = Convert.ToDecimal(MainCalcData.GetCfEsEm(calcPeriod.Begin, cobjectOkato.Id));
                        decimal CfEsWs = Convert.ToDecimal(MainCalcData.GetCfEsWs(calcPeriod.Begin, cobjectOkato.Id));

                        // The total is created before its objects are processed, and its id links
                        // the emission and water records made below.
                        string cpTotalOkatoId = CreateCpTotalOkato(calcPaymentId, cobjectOkato, bccPlata, CfEsEm, CfEsWs, dataContext);
                        CLLoadTotalOkato(cpTotalOkatoId, true);

                        foreach (CObjectEntity obj in listCobject.Where(o => o.Okato == cobjectOkato))
                        {
                            // emissIdTerr stays null unless a type 1 or 4 object has no 20074
                            // documents; it then takes the empty string just reset into cpEmiss
                            // and serves only as a flag for the water branch.
                            string emissIdTerr = null;
                            bool emissCreate = false;
                            cpEmiss = String.Empty;

                            TheBusinessLayer.CalculateLogic.CLLoadCObject(obj.Id);

                            // ставки за загрязнение
                            decimal CfPa = Convert.ToDecimal(MainCalcData.GetCfPa(calcPeriod.Begin, obj.Id));
                            decimal CfPi = Convert.ToDecimal(MainCalcData.GetCfPi(obj.Id, calcPeriod.Begin));

                            // Types 1 and 4 take the emission branch and types 1 and 2 the water
                            // branch, so a type 1 object passes through both.
                            if (obj.Type == 1 || obj.Type == 4) // АКС/отдельный
                            {
                                List<ICpFactDocumentData> listDocument = GetDocuments20074ByCobject(obj.Id, calcPeriod.Begin, calcPeriod.End);

                                decimal CfUa = Convert.ToDecimal(MainCalcData.GetCfUa(calcPeriod.Begin, obj.Id, cobjectOkato.Code));

                                if (listDocument.Any())
                                {
                                    // An emission record is created only when the object has 20074
                                    // documents in the period, and its facts are then loaded into
                                    // it.
                                    cpEmiss = CreateCpStatObjEmiss(cpTotalOkatoId, obj, CfPa, CfUa, dataContext);
                                    TheBusinessLayer.CpStatObjEmissLogic.CLLoadCalc(cpEmiss, false);
                                    GetStatFact(obj.Id, cpTotalOkatoId, cpEmiss, null, null, null);
                                }
                                else
                                {
                                    emissIdTerr = cpEmiss;
                                }
                            }

                            if (obj.Type == 1 || obj.Type == 2) // АКС/водопользование
                            {
                                List<ICpFactDocumentData> listDocument = GetDocuments20075ByCobject(obj.Id, calcPeriod.Begin, calcPeriod.End);

                                decimal CfEsWt = Convert.ToDecimal(MainCalcData.GetCfEsWt(obj.Id, cpTotalOkatoId, calcPeriod.Begin));
                                // Example: a type 1 object with no 20074 documents has emissIdTerr
                                // "" and gets a water record when 20075 documents exist; the same
                                // object with 20074 documents keeps emissIdTerr null and gets
                                // none. A type 2 object gets one whenever Exploitation is 1, even
                                // without documents.
                                if ((obj.Type == 1 && listDocument.Any() && emissIdTerr != null) ||
                                    (obj.Type == 2 && obj.Exploitation == 1))
                                {
                                    cpEmiss = CreateCpWaterPayment(cpTotalOkatoId, obj, CfPa, CfEsWt, CfPi, dataContext);
                                    emissCreate = true;
                                }

                                // Facts are loaded only when a water record was created in this
                                // pass and 20075 documents exist; otherwise cpEmiss may still hold
                                // the emission record id.
                                if (listDocument.Any() & emissCreate)
                                {
                                    TheBusinessLayer.CpWaterPaymentLogic.CLLoadCalc(cpEmiss, false);
                                    GetWaterFact(obj.Id, cpTotalOkatoId, cpEmiss, null, null);
                                }
                            }

                            // A full garbage collection is forced after each object.
                            GC.Collect();
                        }
                    });

                    // без ствола, по организации
                    OkatoEntity rootCpEsOkato = dataContext.Okatos.Find(TheBusinessLayer.GeneralLogic.GetOkatoRootId(entityOkato.Id));
                    // The organization-level total is built only when the organization has at
                    // least one document and the root of its own OKATO is one of the agency's
                    // roots.
                    if (dataContext.Docs.Where(d => d.OrganizationId == org.Id).Any() && listCfEsRootOkato.Contains(rootCpEsOkato))
                    {
                        TheBusinessLayer.GeneralLogic.CLLoadOkato(entityOkato.Id);
                        decimal CfEsEm = Convert.ToDecimal(MainCalcData.GetCfEsEm(calcPeriod.Begin, entityOkato.Id));
                        decimal CfEsWs = Convert.ToDecimal(MainCalcData.GetCfEsWs(calcPeriod.Begin, entityOkato.Id));

                        string cpTotalOkatoId = CreateCpTotalOkato(calcPaymentId, entityOkato, bccPlata, CfEsEm, CfEsWs, dataContext);
                        CLLoadTotalOkato(cpTotalOkatoId, true);

                        List<ICpFactDocumentData> listDoc = GetDocuments20074ByOrganization(org.Id, calcPeriod.Begin, calcPeriod.End);
                        // Here the rates are requested without an object, and the emission record
                        // gets a null object and is fed the organization's document list directly.
                        decimal CfPa = Convert.ToDecimal(MainCalcData.GetCfPa(calcPeriod.Begin));
                        if (listDoc.Any())
                        {
                            decimal CfUa = Convert.ToDecimal(MainCalcData.GetCfUa(calcPeriod.Begin, null, entityOkato.Code));
                            cpEmiss = CreateCpStatObjEmiss(cpTotalOkatoId, null, CfPa, CfUa, dataContext);
                            TheBusinessLayer.CpStatObjEmissLogic.CLLoadCalc(cpEmiss, true);
                            GetStatFact(null, cpTotalOkatoId, cpEmiss, organizationId, listDoc, null);
                        }
                        GC.Collect();
                    }

                    // ПВВ без ИЗА
                    foreach (DocEntity d in dataContext.Docs.Where(d => d.IcType == "20107" && d.Organization.Id == org.Id).ToList().Where(
                        t => TheBusinessLayer.DocumentCtrlLogic.IsWrkInCalculatePeriod(t.BeginDate, t.EndDate, t.ExtBDate, t.ExtEDate, t.StopDate, calcPeriod.Begin, calcPeriod.End)))
                    {
                        // Only documents that IsWrkInCalculatePeriod finds valid in the period,
                        // with their extension and stop dates, reach here. A document without
                        // objects is charged with its own pollutants and a null object; otherwise
                        // each linked object is charged with that object's pollutants.
                        if (d.DocObjs.Count == 0) // Если нет объектов
                        {
                            CreateCpWastePayments(org, calcPaymentId, listCfEsRootOkato, calcPeriod, d.WastePollutants.ToList(), null, dataContext);
                        }
                        else
                        {
                            foreach (DocObjEntity docObj in d.DocObjs)
                            {
                                CreateCpWastePayments(org, calcPaymentId, listCfEsRootOkato, calcPeriod, docObj.WastePollutants.ToList(), docObj.CObject, dataContext);
                            }
                        }
                    }

                    // обрезка лишних
                    foreach (CpTotalOkatoEntity e in dataContext.CpTotalOkatos.Where(t => t.CalcPayment.Id == calcPaymentId && t.CpStatObjEmisses.Count == 0 && t.CpVehiclesEmisses.Count == 0 && t.CpWaterPayments.Count == 0 && t.CpWastePayments.Count == 0).ToList())
                    {
                        // Totals with no emission, vehicle, water or waste child are removed; the
                        // query reads the database, so only totals already saved there are
                        // considered.
                        dataContext.CpTotalOkatos.Remove(e);
                    }
                    dataContext.SaveChanges();

                    return calcPaymentId;
                }
            }
            finally
            {
                // Runs both on success and on any exception, including the duplicate and
                // empty-root checks.
                GC.Collect();
            }
        }
    }
}
