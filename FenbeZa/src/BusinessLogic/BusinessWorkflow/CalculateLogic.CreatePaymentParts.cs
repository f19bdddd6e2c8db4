/*
 * Builds the database records of a calculated pollution payment and fills a water discharge fact
 * with its documents. CreateCalcPaymentTitle makes the title row and returns its id.
 * CreateCpTotalOkato takes that id and finds or creates one row per OKATO under it. The air, water
 * and waste methods then hang object rows under that OKATO row's id. These methods write through
 * the caller's MainContext and save at once, so the returned id can serve as the parent id for the
 * next level; CreateOrUpdateWaterFact opens its own context instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenbeZa;
using FenbeZa.BusinessLayer.ApplicationFacade;
using CaltaVia;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    /// <summary>
    ///  Класс - сущность бизнес-логики. Операции расчета платежей
    /// </summary>
    public partial class CalculateLogic
    {
        /// <summary>
        /// Добавление данных о факте выбросов/сбросов или обновление существующих
        /// </summary>
        /// <param name="factId">id изменяемого факта выбросов</param>
        /// <param name="cobjectId">id объекта выбросов или сбросов</param>
        /// <param name="cpTotalOkatoId">id ОКАТО объекта загрязнения</param>
        /// <param name="factData">данные о факте выбросов/сбросов</param>
        /// <param name="SWoLim">признак превышения водопотребления</param>
        public void CreateOrUpdateWaterFact(String factId, String cobjectId, String cpTotalOkatoId, ICpWaterFact factData, byte SWoLim)
        {
            try
            {
                using (MainContext context = new MainContext())
                {
                    List<ICpFactDocumentData> docs;
                    // An empty factId means a new fact, so the documents are gathered by the water
                    // payment, organization pollution id and object; otherwise the documents
                    // already linked to the fact are loaded.
                    if (String.IsNullOrEmpty(factId))
                    {
                        docs = new List<ICpFactDocumentData>(TheBusinessLayer.DocumentCtrlLogic.GetDocumentsByWaterFactByOrgPollutionId(factData.CpWaterPaymentId, factData.OrgPolId, cobjectId));
                    }
                    else
                    {
                        docs = new List<ICpFactDocumentData>(TheBusinessLayer.DocumentCtrlLogic.GetDocumentsByCpWaterFact<ReportDocumentData>(factId, cobjectId, t => t));
                        // In calculation mode 1 the stored per-document values win over the loaded
                        // ones: PDSG becomes PDdf and LimG becomes VSdf, each read from the link
                        // row keyed by (factId, doc.Id). A null stored value becomes 0.
                        if (factData.CalcMode == 1)
                        {
                            docs.ForEach(doc => 
                            {
                                doc.PDdf = context.CpWaterFactDocs.Find(factId, doc.Id).PDSG ?? 0;
                                doc.VSdf = context.CpWaterFactDocs.Find(factId, doc.Id).LimG ?? 0;
                            });
                        }
                    }
                    // The list is passed by reference, so the call may swap it for another list;
                    // every later step works on whatever it holds afterwards.
                    GetDocumentsInCalcPayment(cpTotalOkatoId, ref docs);
                    docs.ForEach(d => d.CobjectTerrId = cobjectId);
                    // The documents are attached and loaded before RecalcFact, so the
                    // recalculation sees them; the fact is saved only after it has been
                    // recalculated.
                    factData.ListDocumentWaterFact = docs;
                    TheBusinessLayer.CpWaterPaymentLogic.CLLoadDocs(docs);
                    TheBusinessLayer.CpWaterFactLogic.RecalcFact(factData);
                    TheBusinessLayer.CpWaterFactLogic.CreateOrUpdate(factData);

                    // The link rows are written after CreateOrUpdate and use factData.Id as it
                    // stands then. A new fact gets fresh links through AddDoc, while an existing
                    // one has its links updated with the same PDdf and VSdf values.
                    if (String.IsNullOrEmpty(factId))
                    {
                        docs.ForEach(d => TheBusinessLayer.CpWaterFactLogic.AddDoc(factData.Id, d.Id, d.PDdf, d.VSdf));
                    }
                    else
                    {
                        docs.ForEach(d => TheBusinessLayer.CpWaterFactLogic.UpdateDoc(factData.Id, d.Id, d.PDdf, d.VSdf));
                    }
                }
            }
            finally
            {
                // Runs whether or not the body throws.
                GC.Collect();
            }
        }
        /// <summary>
        /// Создает объект и записывает в БД сведения о расчетном платеже
        /// </summary>
        /// <param name="year">год расчетного платежа</param>
        /// <param name="period">период расчетного платежа</param>
        /// <param name="rpn">организация, сформирвавшая расчетный платеж</param>
        /// <param name="org">организация, платящая за загрязнения</param>
        /// <param name="mainContext">контекст базы данных</param>
        /// <returns>идентификатор записи</returns>
        public String CreateCalcPaymentTitle(short year, byte period, RPNAgencyEntity rpn, OrganizationEntity org, MainContext mainContext)
        {
            // The id is made here rather than by the database, so it can be returned as soon as
            // the row is saved.
            String id = Common.NewGuid();
            CalcPaymentEntity calcPaymentEntity = new CalcPaymentEntity()
            {
                Id = id,
                OrganizationId = org.Id,
                Organization = org,
                OrgScale = org.OrgScale,
                CpmClose = false,
                CpmState = true,
                RptYear = year,
                RptPeriod = period,
                RPNId = rpn.Id,
                RPN = rpn,
                TypeDoc = 1,
                Rosprir = rpn.FName,
                FName = org.Fname,
                AddrStr = DalsaZo.CommonHelper.Concat(", ", org.AddjIndex, org.AddrJur, org.AddjStreet),
                Phone = org.Phone,
                Chief = org.Chief,
                ChSubDoc = org.ChsubDoc,
                Acntg = org.Acntg,
                AcSubDoc = org.AcsubDoc
            };
            // Only report years from 2016 on get the three coefficients, each read for January 1
            // of the year. For 2015 or earlier, CfNd, CfVr and CfL keep their default values.
            if (year > 2015)
            {
                var mc = Common.CLMain.GetMainCalc();
                // The report year is set on the calculator before the coefficients are read from
                // it.
                mc.RPT_YEAR = year;
                var dtPeriod = new DateTime(year, 1, 1);
                calcPaymentEntity.CfNd = Convert.ToDecimal(mc.GetCfCalc2016(dtPeriod, "CF_ND"));
                calcPaymentEntity.CfVr = Convert.ToDecimal(mc.GetCfCalc2016(dtPeriod, "CF_VR"));
                calcPaymentEntity.CfL = Convert.ToDecimal(mc.GetCfCalc2016(dtPeriod, "CF_L"));
            }
            mainContext.CalcPayments.Add(calcPaymentEntity);
            // Saving here commits the title at once, so the returned id already exists for the
            // OKATO rows that reference it.
            mainContext.SaveChanges();
            return id;
        }

        /// <summary>
        /// Создает объект и записывает в БД сведения о расчетном платеже по ОКАТО
        /// </summary>
        public String CreateCpTotalOkato(String calcPaymentId, OkatoEntity cobjectOkato, BudgetClassCodeEntity bccPlata, Decimal CfEsEm, Decimal CfEsWs, MainContext mainContext)
        {
            String id;
            // A get-or-create keyed on the pair (calcPaymentId, OKATO id). A new row is made only
            // when no row has that pair.
            if (mainContext.CpTotalOkatos.Count() == 0 || mainContext.CpTotalOkatos.Where(o => o.CalcPayment.Id == calcPaymentId && o.Okato.Id == cobjectOkato.Id).Count() == 0)
            {
                id = Common.NewGuid();
                CpTotalOkatoEntity cpTotalOkato = new CpTotalOkatoEntity()
                {
                    Id = id,
                    CalcPayment = mainContext.CalcPayments.Find(calcPaymentId),
                    CalcPaymentId = calcPaymentId,
                    Okato = cobjectOkato,
                    OkatoId = cobjectOkato.Id,
                    BudgetClassCode = bccPlata,
                    BudgetClassCodeId = bccPlata.Id,
                    CfEsEm = CfEsEm,
                    CfEsWs = CfEsWs,
                    LineNum = TheBusinessLayer.CpTotalOkatoLogic.GetNextLineNumber(calcPaymentId)
                };
                mainContext.CpTotalOkatos.Add(cpTotalOkato);
                mainContext.SaveChanges();
            }
            else
            {
                // When the pair already exists, its id is returned and nothing is changed. The
                // bccPlata, CfEsEm and CfEsWs passed in this call are ignored, so a second call
                // for the same pair with other coefficients keeps the first call's values.
                id = mainContext.CpTotalOkatos.Where(o => o.CalcPayment.Id == calcPaymentId && o.Okato.Id == cobjectOkato.Id).FirstOrDefault().Id;
            }
            return id;
        }

        /// <summary>
        /// Создает объект и записывает в БД сведения о загрязнении атмосферного воздуха
        /// </summary>
        /// <param name="cpTotalOkatoId">id ОКАТО объекта загрязнения</param>
        /// <param name="cObject">Объект загрязнения</param>
        /// <param name="mainContext">контекст базы данных</param>
        /// <returns>id</returns>
        public String CreateCpStatObjEmiss(String cpTotalOkatoId, CObjectEntity cObject, Decimal CfPa, Decimal CfUa, MainContext mainContext)
        {
            String id = Common.NewGuid();
            CpStatObjEmissEntity cpStatObjEmissEntity = new CpStatObjEmissEntity
            {
                Id = id,
                CObject = cObject,
                CObjectId = cObject == null ? null : cObject.Id,
                CpTotalOkato = mainContext.CpTotalOkatos.Find(cpTotalOkatoId),
                CpTotalOkatoId = cpTotalOkatoId,
                LineNum = TheBusinessLayer.CpStatObjEmissLogic.GetNextLineNumberInCpStatObjEmiss(cpTotalOkatoId),
                LocAddr = cObject == null ? null : cObject.Location,
                CfPa = CfPa,
                CfUa = CfUa
            };
            mainContext.CpStatObjEmisses.Add(cpStatObjEmissEntity);
            mainContext.SaveChanges();
            return id;
        }
        /// <summary>
        /// Создает объект и записывает в БД сведения о загрязнении водных объектов
        /// </summary>
        /// <param name="cpTotalOkatoId">id ОКАТО объекта загрязнения</param>
        /// <param name="cObject">Объект загрязнения</param>
        /// <param name="mainContext">контекст базы данных</param>
        /// <returns>id</returns>
        public String CreateCpWaterPayment(String cpTotalOkatoId, CObjectEntity cObject, Decimal CfPa, Decimal CfEsWt, Decimal CfPi, MainContext mainContext)
        {
            String id = Common.NewGuid();
            CpWaterPaymentEntity cpWaterPayment = new CpWaterPaymentEntity 
            {
                Id = id,
                CObject = cObject,
                CObjectId = cObject.Id,
                CpTotalOkato = mainContext.CpTotalOkatos.Find(cpTotalOkatoId),
                CpTotalOkatoId = cpTotalOkatoId,
                LineNum = TheBusinessLayer.CpWaterPaymentLogic.GetNextLineNumberInCpWaterPayment(cpTotalOkatoId),
                LocAddr = cObject.Location,
                CfPa = CfPa,
                CfEsWt = CfEsWt,
                CfPi = CfPi,
                MgFon = cObject.MGFon
            };
            mainContext.CpWaterPayments.Add(cpWaterPayment);
            mainContext.SaveChanges();
            return id;
        }
        /// <summary>
        /// Создает объект и записывает в БД сведения о загрязнении водных объектов сточными водами
        /// </summary>
        /// <param name="cpTotalOkatoId">id ОКАТО объекта загрязнения</param>
        /// <param name="cObject">Объект загрязнения</param>
        /// <param name="cObjectTerr">Объект территории</param>
        /// <param name="org">Платящая организация</param>
        /// <param name="mainContext">контекст базы данных</param>
        /// <returns>id</returns>
        public String CreateCpWastePayment(String cpTotalOkatoId, CObjectEntity cObject, CObjectEntity cObjectTerr, OrganizationEntity org, Decimal CfPa, Decimal CfWf, MainContext mainContext, Byte FRof)
        {
            String id = Common.NewGuid();
            CpWastePaymentEntity cpWastePayment = new CpWastePaymentEntity
            {
                Id = id,
                CObject = cObject,
                CObjectId = cObject == null ? null : cObject.Id,
                CpTotalOkato = mainContext.CpTotalOkatos.Find(cpTotalOkatoId),
                CpTotalOkatoId = cpTotalOkatoId,
                LineNum = TheBusinessLayer.CpWastePaymentLogic.GetNextLineNumberInCpWastePayment(cpTotalOkatoId),
                LocAddr = cObject == null ? null : cObject.Location,
                CfPa = CfPa,
                CfWf = CfWf,
                ObjName = cObject == null ? null : cObject.Name,
                Organization = cObject == null || FRof != 2 ? null : cObject.Organization,
                OrganizationId = cObject == null || FRof != 2 ? null : cObject.Organization.Id,
                OrgSname = org.Sname,
                FRof = FRof,
                CObjectTerr = cObjectTerr,
                CObjectTerrId = cObjectTerr == null ? null : cObjectTerr.Id,
                ObjTerrLocAddr = cObjectTerr == null ? null : cObjectTerr.Location,
                ObjTerrName = cObjectTerr == null ? null : cObjectTerr.Name
            };
            // The waste object record is looked up by the same id only when the object's type is
            // Waste. Any other type, or no object at all, leaves wastObj null.
            var wastObj = cpWastePayment.CObjectId != null && cpWastePayment.CObject.Type == CObjectEntity.CObjectType.Waste
                ? mainContext.WasteObjects.Find(cpWastePayment.CObjectId) : null;
            // The flags are nullable on the waste object, so only a stored true counts. A null or
            // false value, or no waste object, gives false, and RegnumWso stays null.
            cpWastePayment.IndSpec = wastObj != null && wastObj.IndSpec == true;
            cpWastePayment.IndZone = wastObj != null && wastObj.IndZone == true;
            cpWastePayment.RegnumWso = wastObj == null ? null : wastObj.RegNumWSO;
            mainContext.CpWastePayments.Add(cpWastePayment);
            mainContext.SaveChanges();
            return id;
        }
    }
}
