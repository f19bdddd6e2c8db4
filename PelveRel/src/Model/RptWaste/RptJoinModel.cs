/*
 * Loads, on first read, the reports of one organization for one report kind and turns each into a
 * shared row shape. The constructor fixes the kind and organization. The RptList getter calls
 * GetRpts only while the cached list is still null. GetRpts picks one business-layer query by kind
 * and passes it a projection that copies id, type, year, Rosprir, date, OKATO code, INN and close
 * flag into a RptJoinRowModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.RptWaste
{
    public class RptJoinModel : ModelBase
    {
        /// <summary>
        /// Only the constructor sets type and orgId, and GetRpts reads them on first access, so the
        /// query made depends on these two values alone.
        /// </summary>
        public RptJoinModel(byte? type, string orgId)
        {
            Type = type;
            OrgId = orgId;
        }

        [StopNotify]
        [Cancel]
        string OrgId { get; set; }

        [Cancel]
        [StopNotify]
        byte? Type { get; set; }

        /// <summary>
        /// Holds the cached rows. It stays null until GetRpts assigns it, and null is the getter's
        /// signal to load.
        /// </summary>
        List<RptJoinRowModel> _RptList { get; set; }
        public IEnumerable<RptJoinRowModel> RptList
        {
            get
            {
                // The list is loaded once and then reused. If GetRpts assigned nothing, for
                // example for an unmatched type, the list stays null, the getter returns null, and
                // each later read runs the switch again.
                if (_RptList == null)
                    GetRpts();

                return _RptList;
            }
        }

        /// <summary>
        /// Each branch passes OrgId and a projection delegate to a different query. The query's
        /// result is assigned to the List field, so every branch yields rows of the same shape
        /// whatever report entity it reads.
        /// </summary>
        void GetRpts()
        {
            // A null Type or a value that matches no case falls through without assigning, which
            // leaves _RptList null.
            switch (Type)
            {
                case (byte)RptJoinTypeEnum.RptTechWaste:
                    // Tech-waste and MSP reports take their code from an Okato navigation. The
                    // later kinds use RptOkato instead, so check that member when adding a case.
                    _RptList = TheBusinessLayer.RptTechWasteLogic.GetRptTechWasteByOrg(
                        OrgId,
                        t => t.Select(a => new RptJoinRowModel()
                        {
                            Id = a.Id,
                            Type = a.Type,
                            Year = a.DocYear,
                            Rosprir = a.Rosprir,
                            Date = a.DocDate,
                            OkatoCode = a.Okato.Code,
                            Inn = a.Inn,
                            RptClose = a.RptClose
                        }));
                    break;

                case (byte)RptJoinTypeEnum.RptMSP:
                    _RptList = TheBusinessLayer.RptMSPLogic.GetRptMSPByOrg(
                        OrgId,
                        t => t.Select(a => new RptJoinRowModel()
                        {
                            Id = a.Id,
                            Type = a.Type,
                            Year = a.DocYear,
                            Rosprir = a.Rosprir,
                            Date = a.DocDate,
                            OkatoCode = a.Okato.Code,
                            Inn = a.Inn,
                            RptClose = a.RptClose
                        }));
                    break;

                case (byte)RptJoinTypeEnum.Rpt2TP:
                    // From here on each projection reads OkatoCode from a.RptOkato.Code. The other
                    // fields are mapped exactly as in the two cases above.
                    _RptList = TheBusinessLayer.Rpt2TPLogic.GetRpt2TPByOrg(
                        OrgId,
                        t => t.Select(a => new RptJoinRowModel()
                        {
                            Id = a.Id,
                            Type = a.Type,
                            Year = a.DocYear,
                            Rosprir = a.Rosprir,
                            Date = a.DocDate,
                            OkatoCode = a.RptOkato.Code,
                            Inn = a.Inn,
                            RptClose = a.RptClose
                        }));
                    break;
                case (byte)RptJoinTypeEnum.Rpt2TPRecult:
                    _RptList = TheBusinessLayer.Rpt2TPRecultLogic.GetRpt2TPRecultByOrg(
                        OrgId,
                        t => t.Select(a => new RptJoinRowModel()
                        {
                            Id = a.Id,
                            Type = a.Type,
                            Year = a.DocYear,
                            Rosprir = a.Rosprir,
                            Date = a.DocDate,
                            OkatoCode = a.RptOkato.Code,
                            Inn = a.Inn,
                            RptClose = a.RptClose
                        }));
                    break;
                case (byte)RptJoinTypeEnum.RptGoods:
                    _RptList = TheBusinessLayer.RptGoodsLogic.GetRptGoodsByOrg(
                        OrgId,
                        t => t.Select(a => new RptJoinRowModel()
                        {
                            Id = a.Id,
                            Type = a.Type,
                            Year = a.DocYear,
                            Rosprir = a.Rosprir,
                            Date = a.DocDate,
                            OkatoCode = a.RptOkato.Code,
                            Inn = a.Inn,
                            RptClose = a.RptClose
                        }));
                    break;
                case (byte)RptJoinTypeEnum.RptGoodsUtil:
                    _RptList = TheBusinessLayer.RptGoodsUtilLogic.GetRptGoodsUtilsByOrg(
                        OrgId,
                        t => t.Select(a => new RptJoinRowModel()
                        {
                            Id = a.Id,
                            Type = a.Type,
                            Year = a.DocYear,
                            Rosprir = a.Rosprir,
                            Date = a.DocDate,
                            OkatoCode = a.RptOkato.Code,
                            Inn = a.Inn,
                            RptClose = a.RptClose
                        }));
                    break;

                case (byte)RptJoinTypeEnum.RptCalcUtil:
                    // This is the last supported kind. A new enum value needs its own case here,
                    // otherwise RptList returns null for it.
                    _RptList = TheBusinessLayer.RptCalcUtilLogic.GetRptCalcUtilsByOrg(
                        OrgId,
                        t => t.Select(a => new RptJoinRowModel()
                        {
                            Id = a.Id,
                            Type = a.Type,
                            Year = a.DocYear,
                            Rosprir = a.Rosprir,
                            Date = a.DocDate,
                            OkatoCode = a.RptOkato.Code,
                            Inn = a.Inn,
                            RptClose = a.RptClose
                        }));
                    break;
            }
        }
    }
}
