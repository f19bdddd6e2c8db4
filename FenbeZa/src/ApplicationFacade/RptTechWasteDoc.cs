/*
 * Holds plain values for one document linked to a report by DocId and RptId. The Calc date pairs
 * are separate properties from ExtBDate and ExtEDate, and nothing here derives them.
 */
using System;
using CaltaVia;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    public class RptTechWasteDoc
    {
        #region Реализации свойств по шаблону
        public String Id { get; set; }

        public Byte? SignConst { get; set; }

        public DateTime? ExtBDate { get; set; }

        public DateTime? ExtEDate { get; set; }

        public DateTime? CalcExtBDateByYear { get; set; }

        public DateTime? CalcExtEDateByYear { get; set; }

        public DateTime? CalcExtBDate { get; set; }

        public DateTime? CalcExtEDate { get; set; }

        public String DocId { get; set; }

        public String RptId { get; set; }
        #endregion
    }
}
