/*
 * Fills the data for one declaration page about an object: its details, its documents, the
 * per-object data items and correction rows. The constructor with a number sets the two
 * page-number digits, and GetData fills everything else from the business layer. The object
 * details come from ObjId if it is given, and otherwise from the StatObjId record. When ObjId is
 * given, GetData also merges the records of child objects under the same calculation payment. It
 * then builds correction rows by summing matching facts across every collected object.
 */
using System.Collections.Generic;
using System.Linq;

using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;

namespace BelneVia.Model.Declaration
{
    public class Page3
    {
        public string PageNum1 { get; set; }
        public string PageNum2 { get; set; }

        #region Объект

        public string ObjCategory { get; set; }
        public string ObjName { get; set; }
        public string ObjCode { get; set; }
        public string LocAddr { get; set; }
        /// <summary>
        /// True only when the looked-up record is linked to an object; it stays false when GetData
        /// takes neither object branch.
        /// </summary>
        public bool ObjExists { get; set; }

        #endregion

        /// <summary>
        /// Documents sorted by date, with documents of child records appended after them;
        /// duplicates with the same Number and Period are skipped.
        /// </summary>
        public List<DocRow> Page3Docs { get; set; }
        /// <summary>
        /// Object data in a fixed order: the other record for the same object (if any), then
        /// StatObjId, then child records.
        /// </summary>
        public List<Page3ObjData> Page3Objects { get; set; }
        public List<Page3FactRow> Page3SumCorrects { get; set; }

        public Page3()
        {
            
        }

        /// <summary>
        /// The page number is padded to two digits and split into single characters; for example, 7
        /// becomes "07", giving PageNum1 "0" and PageNum2 "7".
        /// </summary>
        public Page3(int strCount)
        {
            var strPageNum = strCount.ToString("00");

            PageNum1 = strPageNum[0].ToString();
            PageNum2 = strPageNum[1].ToString();
        }

        /// <summary>
        /// Stays null-safe only after a call: Page3Docs, Page3Objects and Page3SumCorrects are all
        /// assigned here, not in the constructors.
        /// </summary>
        public void GetData(string StatObjId, string ObjId, string CpId)
        {
            Page3Objects = new List<Page3ObjData>();

            if (ObjId != null)
            {
                var ObjInfo = ApplicationFacade.TheBusinessLayer.CObjectLogic.GetCObject(ObjId, x => new { ObjCategory = x.DeclCategory, ObjName = x.Name, ObjCode = x.Code, ObjLocAddr = x.Location, ObjId = x.Id });
                if (ObjInfo.ObjId != null)
                {
                    if (ObjInfo.ObjCategory.HasValue)
                    {
                        // First() throws if no type entry has the matching code, so a category
                        // code with no lookup entry fails the whole call.
                        ObjCategory = ApplicationFacade.TheBusinessLayer.GeneralLogic.GetEntypes<EnTypeEntity>(x => x.Where(a => a.Code == ObjInfo.ObjCategory), 23).First().Name;
                    }
                    ObjName = ObjInfo.ObjName;
                    ObjCode = ObjInfo.ObjCode;
                    LocAddr = ObjInfo.ObjLocAddr;
                    ObjExists = true;
                }
                else
                {
                    ObjExists = false;
                }

                // Finds the first record of this calculation payment that is tied directly to
                // ObjId.
                var haveParent =
                    ApplicationFacade.TheBusinessLayer.CpStatObjEmissLogic.GetCpStatObjEmisses(x =>
                            x.Select(
                                c => new { StatObjId = c.Id, ObjId = c.CObjectId, CpId = c.CpTotalOkato.CalcPaymentId }))
                        .Where(a => a.CpId == CpId && a.ObjId == ObjId).FirstOrDefault();

                // That record is added only if it is a different record from StatObjId, so the
                // same data is not added twice.
                if (haveParent != null && haveParent.StatObjId != StatObjId)
                {
                    Page3Objects.Add(new Page3ObjData(haveParent.StatObjId));
                }
            }
            else
            {
                if (StatObjId != null)
                {
                    var ObjInfo = ApplicationFacade.TheBusinessLayer.CpStatObjEmissLogic.GetCpStatObjEmiss(StatObjId, x => new
                    {
                        ObjCategory = x.CpTotalOkato.CalcPayment.CpmClose ? x.ObjCategory : (byte?)(x.CObject == null ? null : x.CObject.Parent == null ? null : x.CObject.Parent.DeclCategory),
                        ObjName = x.CpTotalOkato.CalcPayment.CpmClose ? x.EoObjName : (x.CObject == null ? null : x.CObject.Parent == null ? null : x.CObject.Parent.Name),
                        ObjCode = x.CpTotalOkato.CalcPayment.CpmClose ? x.ObjCode : (x.CObject == null ? null : x.CObject.Parent == null ? null : x.CObject.Parent.Code),
                        ObjLocAddr = x.CpTotalOkato.CalcPayment.CpmClose ? x.ObjLocAddr : (x.CObject == null ? null : x.CObject.Parent == null ? null : x.CObject.Parent.Location),
                        ObjId = x.CObjectId
                    });

                    if (ObjInfo.ObjId != null)
                    {
                        if (ObjInfo.ObjCategory.HasValue)
                        {
                            ObjCategory = ApplicationFacade.TheBusinessLayer.GeneralLogic.GetEntypes<EnTypeEntity>(x => x.Where(a => a.Code == ObjInfo.ObjCategory), 23).First().Name;
                        }
                        ObjName = ObjInfo.ObjName;
                        ObjCode = ObjInfo.ObjCode;
                        LocAddr = ObjInfo.ObjLocAddr;
                        ObjExists = true;

                    }
                    else
                    {
                        // With no linked object, only the location is filled, and it comes from
                        // the full address of the organization that owns the calculation payment.
                        LocAddr = ApplicationFacade.TheBusinessLayer.OrganizationLogic.GetFullAddress(ApplicationFacade.TheBusinessLayer
                            .CalcPaymentLogic.GetCalcPayment(CpId, a => a.OrganizationId), true);

                        ObjExists = false;
                    }
                }
            }

            Page3Docs = ApplicationFacade.TheBusinessLayer.DocumentCtrlLogic.GetDocumentsByStat(StatObjId,
                a => a.Select(f => new DocRow
                {
                    Number = f.Number,
                    DocDate = f.Date,
                    DocBeginDate = f.BeginDate,
                    DocEndDate = f.EndDate,
                    DocExtEDate = f.ExtEDate,
                    DocStopDate = f.StopDate
                }).OrderBy(f => f.DocDate));

            // Added after any other record for the same object, so that record comes first in
            // Page3Objects.
            Page3Objects.Add(new Page3ObjData(StatObjId));

            //Коррективы из других статьей
            Page3SumCorrects = new List<Page3FactRow>();

            // Without an object, no child records are merged and Page3SumCorrects stays empty,
            // though not null.
            if (ObjId == null)
                return;

            // Picks the records of this payment whose object's parent is ObjId, with ApgEmiss
            // equal to 0, leaving out StatObjId itself. They are sorted by the object's OrdNum and
            // then by name; a record with no object gets OrdNum 0.
            var haveOkatoByObj = ApplicationFacade.TheBusinessLayer.CpStatObjEmissLogic.GetCpStatObjEmisses(
                a => a.Select(
                        f =>
                        new
                        {
                            CpId = f.CpTotalOkato.CalcPaymentId,
                            StatObjEmissId = f.Id,
                            ObjId = f.CObjectId,
                            ParentObjId = f.CObjectId == null ? null : f.CObject.ParentId,
                            f.ApgEmiss,
                            OrdNum = f.CObjectId == null ? (int?)0 : f.CObject.OrdNum,
                            ObjName = f.CObjectId == null ? null : f.CObject.Name
                        }))
                        .Where(
                            t =>
                            t.CpId == CpId && t.ParentObjId == ObjId && t.ApgEmiss == 0 &&
                            t.StatObjEmissId != StatObjId)
                        .OrderBy(t => t.OrdNum)
                        .ThenBy(t => t.ObjName).ToList();

            foreach (var tmpStat in haveOkatoByObj)
            {
                foreach (var tmpDoc in ApplicationFacade.TheBusinessLayer.DocumentCtrlLogic.GetDocumentsByStat(tmpStat.StatObjEmissId,
                a => a.Select(f => new DocRow
                {
                    Number = f.Number,
                    DocDate = f.Date,
                    DocBeginDate = f.BeginDate,
                    DocEndDate = f.EndDate,
                    DocExtEDate = f.ExtEDate,
                    DocStopDate = f.StopDate
                }).OrderBy(f => f.DocDate)))
                {
                    if (!Page3Docs.Any(t => t.Number == tmpDoc.Number && t.Period == tmpDoc.Period))
                    {
                        Page3Docs.Add(tmpDoc);
                    }
                }

                Page3Objects.Add(new Page3ObjData(tmpStat.StatObjEmissId));
            }

            var tmpSumCorrects = ApplicationFacade.TheBusinessLayer.CalcPaymentLogic.GetCpSumCorrects(CpId,
                x => x.Select(
                    t => new { OrgPolId = t.OrgPollutantId, ObjId = t.CObjectId, PolKind = t.Kind })).Where(t => t.ObjId == ObjId && t.PolKind == 1).ToList();

            short lineNum = 1;
            foreach (var tmpCor in tmpSumCorrects)
            {
                var newRow = new Page3FactRow();
                var IsFact = false;

                // Each correction is summed over the facts of every collected object that have the
                // same OrgPolId. For nullable sums, null counts as 0, and ApName ends up as the
                // value from the last matching fact.
                foreach (var tmpObj in Page3Objects)
                {
                    foreach (var tmpSum in tmpObj.Page3Facts.Where(t => t.OrgPolId == tmpCor.OrgPolId).ToList())
                    {
                        IsFact = true;

                        newRow.CorSumm = 1;
                        newRow.ApName = tmpSum.ApName;
                        newRow.LineNum = lineNum;
                        newRow.SumRsg1 = (newRow.SumRsg1 ?? 0) + (tmpSum.SumRsg1 ?? 0);
                        newRow.SumRsg2 = (newRow.SumRsg2 ?? 0) + (tmpSum.SumRsg2 ?? 0);
                        newRow.SumLimG = (newRow.SumLimG ?? 0) + (tmpSum.SumLimG ?? 0);
                        newRow.SEmiss = newRow.SEmiss + tmpSum.SEmiss;
                    }
                }

                if (IsFact)
                {
                    Page3SumCorrects.Add(newRow);

                    lineNum++;
                }
            }
        }
    }
}
