/*
 * Builds the data for one declaration page about a water-use object: its category, name, code and
 * address, the metering documents tied to it, the water payment records shown on the page and
 * summary correction rows. The int constructor splits the page number into two single-character
 * cells, and GetData fills everything else from the business layer in one call. When ObjId is
 * given, the header comes from that object, and payments of its child objects in the same
 * calculation period are gathered too. Otherwise the header comes from the water payment
 * WaterObjId itself. Summary rows are built last by adding up, per pollutant, the Page5Facts of
 * every Page5ObjData collected earlier, so they depend on Page5Objects being filled first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;
using FenbeZa.BusinessLayer;
using DalsaZo;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;

namespace BelneVia.Model.Declaration
{
   /// <summary>
   /// Holds the filled fields of one declaration page; GetData always sets Page5Docs, Page5Objects
   /// and Page5SumCorrects, but leaves Page5SumCorrects empty when it gets no ObjId.
   /// </summary>
   public class Page5
   {
      /// <summary>
      /// Номер страницы
      /// </summary>
      public String PageNum1 { get; set; }
      /// <summary>
      /// Номер страницы
      /// </summary>
      public String PageNum2 { get; set; }
      /// <summary>
      /// категория объекта
      /// </summary>
      public string ObjCategory { get; set; }
      /// <summary>
      /// наименование объекта
      /// </summary>
      public string ObjName { get; set; }
      /// <summary>
      /// ИНН/КПП объекта
      /// </summary>
      public string ObjCode { get; set; }
      /// <summary>
      ///  адрес объекта 
      /// </summary>
      public string LocAddr { get; set; }
      /// <summary>
      /// Счетчики объектов
      /// </summary>
      public List<DocRow> Page5Docs { get; set; }
      /// <summary>
      /// поверхности для обекта водопользования
      /// </summary>
      public List<Page5ObjData> Page5Objects { get; set; }
      /// <summary>
      /// строка з показателями ввода сброса производимой  промежуточной корректировки за каждый  отчетный (расчетный) период 
      /// </summary>
      public List<Page5FactRow> Page5SumCorrects { get; set; }

      /// <summary>
      /// Leaves every property null, including the page number cells and the lists, until they are
      /// set by hand or by GetData.
      /// </summary>
      public Page5()
      {

      }
      /// <summary>
      /// Конструктор
      /// </summary>
      /// <param name="strCount">Номер страницы</param>
      public Page5(int strCount)
      {
         //разбитие номера страницы на 2 позиции через \
         var strPage = strCount.ToString("00");
         // The number is formatted with at least two digits, so 7 becomes "07" and gives PageNum1
         // "0" and PageNum2 "7"; only the first two characters of the formatted text are read.
         PageNum1 = strPage[0].ToString();
         PageNum2 = strPage[1].ToString();
      }
      /// <summary>
      /// получение данных
      /// </summary>
      /// <param name="WaterObjId">объекты (списанный) для которого производится декларация</param>
      /// <param name="ObjId">объект (списывающий) из которого пришел расчет</param>
      /// <param name="CpId">расчетный период</param>
      public void GetData(string WaterObjId, string ObjId, string CpId)
      {
         // Reset on every call so repeated calls do not pile up entries; any object added in the
         // branch below comes before WaterObjId's entry.
         Page5Objects = new List<Page5ObjData>();
         if (ObjId != null)
         {
            //выборка объекта 
            var ObjInfo = ApplicationFacade.TheBusinessLayer.CObjectLogic.GetCObject(ObjId, a => new { ObjCategory = a.DeclCategory, ObjName = a.Name, ObjCode = a.Code, ObjLocAddr = a.Location, ObjId = a.Id });
            // Header fields are copied only when the lookup returned an object id; otherwise they
            // keep whatever values they had before.
            if (ObjInfo.ObjId != null)
            {
               if (ObjInfo.ObjCategory != null)
               {
                  // The stored category code is turned into a display name through the type list
                  // with key 23; First throws if no entry has that code.
                  ObjCategory = ApplicationFacade.TheBusinessLayer.GeneralLogic.GetEntypes<EnTypeEntity>(t => t.Where(a => a.Code == ObjInfo.ObjCategory), 23).First().Name;
               }
               ObjName = ObjInfo.ObjName;
               ObjCode = ObjInfo.ObjCode;
               LocAddr = ObjInfo.ObjLocAddr;
            }
            // Finds the first water payment of the same calculation period that belongs to ObjId,
            // whether or not it is WaterObjId itself.
            var wo =
             ApplicationFacade.TheBusinessLayer.CpWaterPaymentLogic.GetCpWaterPayments(a => a.Select(b => new { WaterObjId = b.Id, ObjId = b.CObjectId, CpId = b.CpTotalOkato.CalcPaymentId }))
                                  .FirstOrDefault(s => s.CpId == CpId && s.ObjId == ObjId);
            // The payment is added only when it is a different record from WaterObjId, because
            // WaterObjId is added later in any case; this keeps one payment from being listed
            // twice.
            if (wo !=null && wo.WaterObjId != WaterObjId)
            {
               Page5Objects.Add(new Page5ObjData(wo.WaterObjId));
            }
         }
         else
         {

            // Without ObjId the header is read from the water payment: for a closed calculation
            // (CpmClose) the values saved on the payment row are used, otherwise they come from
            // the payment's object, or from that object's parent when it has one.
            if (WaterObjId != null)
            {
               //выборка объекта 
               var ObjInfo = ApplicationFacade.TheBusinessLayer.CpWaterPaymentLogic.GetCpWaterPayment(WaterObjId, a => new { ObjCategory = a.CpTotalOkato.CalcPayment.CpmClose ? a.ObjCategory : (a.CObject.Parent == null ? a.CObject.DeclCategory : a.CObject.Parent.DeclCategory), ObjName = a.CpTotalOkato.CalcPayment.CpmClose ? a.EoObjName : (a.CObject.Parent == null ? a.CObject.Name : a.CObject.Parent.Name), ObjCode = a.CpTotalOkato.CalcPayment.CpmClose ? a.ObjCode : (a.CObject.Parent == null ? a.CObject.Code : a.CObject.Parent.Code), ObjLocAddr = a.CpTotalOkato.CalcPayment.CpmClose ? a.ObjLocAddr : (a.CObject.Parent == null ? a.CObject.Location : a.CObject.Parent.Location), ObjId=a.CObjectId });
               if (ObjInfo.ObjId != null)
               {
                  if (ObjInfo.ObjCategory != null)
                  {
                     ObjCategory = ApplicationFacade.TheBusinessLayer.GeneralLogic.GetEntypes<EnTypeEntity>(t => t.Where(a => a.Code == ObjInfo.ObjCategory), 23).First().Name;
                  }
                  ObjName = ObjInfo.ObjName;
                  ObjCode = ObjInfo.ObjCode;
                  LocAddr = ObjInfo.ObjLocAddr;
               }
               else
               {//для суммированного расчета
                  // A payment with no object is treated as a summed calculation; only the address
                  // is filled, from the full address of the organization that owns calculation
                  // period CpId.
                  LocAddr = ApplicationFacade.TheBusinessLayer.OrganizationLogic.GetFullAddress(ApplicationFacade.TheBusinessLayer.CalcPaymentLogic.GetCalcPayment(CpId, a => a.OrganizationId), true);
               }
            }
         }


      

         // The object id of WaterObjId's payment selects, for each document, the DocObjs entry
         // whose begin, end and extension dates are shown on the page.
         var woId = ApplicationFacade.TheBusinessLayer.CpWaterPaymentLogic.GetCpWaterPayment(WaterObjId,a=>a.CObjectId);

         //выборка счетчиков

         Page5Docs = ApplicationFacade.TheBusinessLayer.DocumentCtrlLogic.GetDocumentsByWater(WaterObjId, t =>
                                                                                          t.Select(a =>
                                                                                                   new DocRow
                                                                                                   {
                                                                                                      Number =
                                                                                                    a.Number,
                                                                                                      DocDate =
                                                                                                         a.Date,
                                                                                                      DocBeginDate =
                                                                                                         a.DocObjs.
                                                                                                         FirstOrDefault
                                                                                                      (e =>
                                                                                                       e.CObjectId ==
                                                                                                       woId)
                                                                                                         .DateBeginWO,
                                                                                                      DocEndDate =
                                                                                                         a.DocObjs.
                                                                                                         FirstOrDefault
                                                                                                      (e =>
                                                                                                       e.CObjectId ==
                                                                                                       woId)
                                                                                                         .DateEndWO,
                                                                                                      DocExtEDate =
                                                                                                         a.DocObjs.
                                                                                                         FirstOrDefault
                                                                                                      (e =>
                                                                                                       e.CObjectId ==
                                                                                                       woId)
                                                                                                         .
                                                                                                         ExtEDate,
                                                                                                      DocStopDate =
                                                                                                         a.StopDate
                                                                                                   })
                                                                                                .OrderBy(f => f.DocDate)
                                                                                                .ToList()
);
         //далее выборка смежных объектов
         Page5Objects.Add(new Page5ObjData(WaterObjId));

         Page5SumCorrects = new List<Page5FactRow>();
         // Summary rows need ObjId, so without it the page keeps an empty Page5SumCorrects and
         // Page5Objects holds only WaterObjId's entry.
         if (ObjId == null)
         {
            return;
         }
         // Every other payment of the same period whose object's parent is ObjId is collected,
         // ordered by the object's OrdNum and then its name; payments with no object get a null
         // parent, so they never match the non-null ObjId.
         foreach (var wot in ApplicationFacade.TheBusinessLayer.CpWaterPaymentLogic.GetCpWaterPayments(t => t.Select(a => new { CpId = a.CpTotalOkato.CalcPayment.Id, WaterPaymentId = a.Id, ObjId = a.CObjectId, ParentObjId = a.CObjectId == null ? null : a.CObject.ParentId, OrdNum = a.CObjectId == null ? 0 : a.CObject.OrdNum, ObjName = a.CObjectId == null ? null : a.CObject.Name })).Where(t=>t.CpId==CpId && t.ParentObjId==ObjId && t.WaterPaymentId!=WaterObjId).ToList().OrderBy(t => t.OrdNum).ThenBy(t => t.ObjName))
         {
            // Child documents use the document's own begin, end and extension dates instead of the
            // per-object dates from DocObjs used for WaterObjId.
            foreach (var tmpDoc in ApplicationFacade.TheBusinessLayer.DocumentCtrlLogic.GetDocumentsByWater(wot.WaterPaymentId, t =>
                                                                                          t.Select(a =>
                                                                                                   new DocRow
                                                                                                   {
                                                                                                      Number =
                                                                                                    a.Number,
                                                                                                      DocDate =
                                                                                                         a.Date,
                                                                                                      DocBeginDate =
                                                                                                         a.BeginDate,
                                                                                                      DocEndDate =
                                                                                                         a.EndDate,
                                                                                                      DocExtEDate =
                                                                                                         a.ExtEDate,
                                                                                                      DocStopDate =
                                                                                                         a.StopDate
                                                                                                   })
                                                                                                .OrderBy(f => f.DocDate)
                                                                                                .ToList()
))
            {
               // A child document is skipped when Page5Docs already has one with the same Number
               // and Period, so a document shared by several objects is listed once, in the
               // version found first.
               if (!Page5Docs.Any(t => t.Number == tmpDoc.Number && t.Period == tmpDoc.Period))
               {
                  Page5Docs.Add(tmpDoc);
               }
            }

            
            // Children are appended in the sorted order above, after the entries added earlier in
            // this method.
            Page5Objects.Add(new Page5ObjData(wot.WaterPaymentId));
         }

         // Only corrections of kind 2 recorded for ObjId in period CpId are used; each one yields
         // at most one summary row.
         var subCorrects =
            ApplicationFacade.TheBusinessLayer.CalcPaymentLogic.GetCpSumCorrects(CpId,
                                                                        a =>
                                                                        a.Select(
                                                                           b =>
                                                                           new
                                                                              {
                                                                                 OrgPolId = b.OrgPollutantId,
                                                                                 ObjId = b.CObject.Id,
                                                                                 PolKind = b.Kind
                                                                              })
                  ).Where(t => t.ObjId == ObjId && t.PolKind == 2).ToList();


//суммарная по всем объектам
         short lnNum = 1;
         // Each correction's OrgPolId is matched against the facts of every collected object, and
         // the values of all matching facts are added into one row.
         foreach (var tmpCor in subCorrects)
         {
            var cor = new Page5FactRow();
            // Records whether any fact matched; a correction with no matching fact produces no
            // row.
            bool summ = false;
            foreach (var Obj in Page5Objects)
            {
               foreach (var f in Obj.Page5Facts.Where(t => t.OrgPolId == tmpCor.OrgPolId).ToList())
               {
                  summ = true;
                  cor.CorSumm = 1;
                  // ApName and LineNum are overwritten on each match, so the row keeps the ApName
                  // of the last matching fact.
                  cor.ApName = f.ApName;
                  cor.LineNum = lnNum;
                  // Null sums count as 0, so facts with SumRsg1 of 5 and null give 5 rather than
                  // null.
                  cor.SumRsg1 = (cor.SumRsg1 ?? 0) + (f.SumRsg1 ?? 0);
                  cor.SumRsg2 = (cor.SumRsg2 ?? 0) + (f.SumRsg2 ?? 0);
                  cor.SumLimG = (cor.SumLimG ?? 0) + (f.SumLimG ?? 0);
                  cor.SEmiss += f.SEmiss;
               }
            }
            if (summ)
            {
               Page5SumCorrects.Add(cor);
               lnNum++;
            }
         }

      }
   }
}
