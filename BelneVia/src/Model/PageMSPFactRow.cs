/*
 * Plain data holders with no logic of their own. Each PageMSPFactRow is one row keyed by Id and
 * Code, holding nullable decimal quantities. Its PageMSPTrOrgs list nests PageMSPTrFactRow
 * entries, each pairing an organisation and document with its own Total, Apr and WApr amounts.
 */
using System;
using System.Collections.Generic;
using CaltaVia;
using DalsaZo;
namespace BelneVia.Model
{
    public class PageMSPTrFactRow
    {
        public string RptMspId { get; set; }
        public string OrgName { get; set; }
        public string DocNumber { get; set; }
        /// <summary>
        /// Nullable, so an entry may carry no document date at all.
        /// </summary>
        public DateTime? DocDate { get; set; }
        public string DocNote { get; set; }
        public byte Type { get; set; }
        /// <summary>
        /// These amounts are nullable, so a missing figure (null) stays distinct from zero.
        /// </summary>
        public decimal? Total { get; set; }
        public decimal? Apr { get; set; }
        public decimal? WApr { get; set; }
    }

    public class PageMSPFactRow
    {
        public string Id { get; set; }
        public string NoneFKKOName { get; set; }
        public string Code { get; set; }
        public byte WSType { get; set; }

        public decimal? Waste { get; set; }
        public decimal? WRec { get; set; }
        public decimal? WRecUse { get; set; }
        public decimal? WRecRh { get; set; }
        public decimal? WRecSt { get; set; }
        public decimal? WRecBu { get; set; }

        public decimal? WUse { get; set; }
        public decimal? Wrh { get; set; }

        public decimal? Oobu { get; set; }
        public decimal? OobuOw { get; set; }
        public decimal? OobuTw { get; set; }

        public decimal? Oost { get; set; }
        public decimal? OostOw { get; set; }
        public decimal? OostTw { get; set; }

        public decimal? AccumWaste { get; set; }

        public decimal? TrTotal { get; set; }
        public decimal? TrUse { get; set; }
        public decimal? TrRh { get; set; }
        public decimal? TrSt { get; set; }
        public decimal? TrBu { get; set; }

        /// <summary>
        /// Not initialised here, so the list is null until a caller assigns it.
        /// </summary>
        public List<PageMSPTrFactRow> PageMSPTrOrgs { get; set; }
    }
}
