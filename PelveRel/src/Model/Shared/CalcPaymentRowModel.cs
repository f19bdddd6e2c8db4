/*
 * Holds one row of report, organization and factor values as plain settable properties with no
 * validation or logic, so every value, null strings included, is kept as assigned.
 */
using System;

namespace PelveRel.Model.Shared
{
    public class CalcPaymentRowModel
    {
        public string Id { get; set; }

        public string OrgId { get; set; }

        public short RptYear { get; set; }

        public byte RptPeriod { get; set; }

        public byte TypeDoc { get; set; }

        /// <summary>
        /// Nullable, unlike TypeDoc, so a row may carry no value here.
        /// </summary>
        public byte? NumbCorRpt { get; set; }

        public string Note { get; set; }

        public string OrgName { get; set; }

        public string Inn { get; set; }

        public string RpnId { get; set; }

        public string RpnName { get; set; }

        public string RptPeriodName { get; set; }

        public byte? CmApgFactor { get; set; }

        public Decimal? IntegrApgFactor { get; set; }

        public Decimal? CcApgFactor { get; set; }

        /// <summary>
        /// Defaults to false when never assigned.
        /// </summary>
        public bool CpmClose { get; set; }
    }
}
