/*
 * Loads payment calculations from the business layer into row models and builds a short text label
 * for each one. The label is made of the report year, the period name and, for corrections, the
 * correction number. The constructor fills ListPeriodName first. Every method that resolves a
 * period name depends on it, because it looks up RptPeriod by Code there. GetData, GetDataTree and
 * GetNoteTree store their results in the instance's Data, Note and IsCloseCalcPayment properties
 * rather than returning them.
 */
using System.Collections.Generic;
using System.Linq;
using CaltaVia;
using FenbeZa.BusinessLayer;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;

// РАСЧЕТЫ = ОБЩЕЕ
namespace PelveRel.Model.Shared
{
    public class CalcPaymentShared
    {
        // Данные, список CalcPaymentRowModel
        public List<CalcPaymentRowModel> Data { get; set; }
        public string SelectedId { get; set; }
        public string Note { get; set; }
        public bool IsCloseCalcPayment { get; set; }
        public List<EntypesRowModel> ListPeriodName { get; set; }

        public CalcPaymentShared()
        {
            ListPeriodName = EntypesModel.GetData(7);
        }

        /// <summary>
        /// Lighter projection than GetDataTree: it does not fill OrgId, RpnId or CpmClose, and it
        /// leaves Note empty on each row.
        /// </summary>
        public void GetData() => Data = ApplicationFacade.TheBusinessLayer.CalcPaymentLogic.GetCalcPayments(po => po.Select(a => new CalcPaymentRowModel()
        {
            Id = a.Id,
            RptYear = a.RptYear,
            RptPeriod = a.RptPeriod,
            TypeDoc = a.TypeDoc,
            NumbCorRpt = a.NumbCorRpt,
        }));

        public CalcPaymentRowModel GetDataForFunctions(string cpId)
        {
            var calcPayment = ApplicationFacade.TheBusinessLayer.CalcPaymentLogic.GetCalcPayment(cpId, a => new CalcPaymentRowModel()
            {
                Id = a.Id,
                TypeDoc = a.TypeDoc,
                RptYear = a.RptYear,
                RptPeriod = a.RptPeriod,
                NumbCorRpt = a.NumbCorRpt,
                OrgName = a.Organization.Sname,
                RpnName = a.RPN.SName,
            });
            // First throws InvalidOperationException when RptPeriod has no matching Code in
            // ListPeriodName, so an unknown period aborts the call.
            calcPayment.RptPeriodName = ListPeriodName.First(t => t.Code == calcPayment.RptPeriod).Name;
            return calcPayment;
        }

        public void GetDataTree()
        {
            Data = ApplicationFacade.TheBusinessLayer.CalcPaymentLogic.GetCalcPayments(po => po.Select(a => new CalcPaymentRowModel()
            {
                Id = a.Id,
                RptYear = a.RptYear,
                RptPeriod = a.RptPeriod,
                TypeDoc = a.TypeDoc,
                NumbCorRpt = a.NumbCorRpt,
                OrgId = a.Organization.Id,
                RpnId = a.RPN.Id,
                CpmClose = a.CpmClose,
            }));

            // Notes are computed on the client after loading, one lookup in ListPeriodName per
            // row.
            Data.ForEach(data => 
            {
                data.Note = CreateNoteForTree(data);
            });
        }

        /// <summary>
        /// Reloads a single calculation by id and keeps only its label and closed flag on this
        /// instance, which suits refreshing one tree node.
        /// </summary>
        public void GetNoteTree(string id)
        {
            var calcPayment = ApplicationFacade.TheBusinessLayer.CalcPaymentLogic.GetCalcPayment(id, a => new CalcPaymentRowModel()
            {
                Id = a.Id,
                RptYear = a.RptYear,
                RptPeriod = a.RptPeriod,
                TypeDoc = a.TypeDoc,
                NumbCorRpt = a.NumbCorRpt,
                CpmClose = a.CpmClose,       
            });
            Note = CreateNoteForTree(calcPayment);
            IsCloseCalcPayment = calcPayment.CpmClose;
        }

        /// <summary>
        /// For example, RptYear 2017 with TypeDoc 2 and NumbCorRpt 3 gives "2017г. " followed by
        /// the period name and " корректирующий № 3". Any other TypeDoc leaves the note without the
        /// correction suffix.
        /// </summary>
        private string CreateNoteForTree(CalcPaymentRowModel data)
        {
            var note = $"{data.RptYear}г. {ListPeriodName.First(t => t.Code == data.RptPeriod).Name}";
            if (data.TypeDoc == 2)
                note += $" корректирующий № {data.NumbCorRpt}";
            return note;
        }
    }
}
