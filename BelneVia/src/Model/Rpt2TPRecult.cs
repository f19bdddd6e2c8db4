/*
 * Builds an annual land-reclamation report for one report id from two business-layer queries. The
 * first query projects the report header and soil totals into a new Rpt2TPRecult. The second
 * projects each fact row into a Rpt2TPRecultFact, with its disturbance type shifted to a
 * zero-based column. GetData then copies every fact's measures into the Facts grid of the header
 * object, so the header must be fetched before the grid is filled.
 */
using System;
using System.Linq;
using CaltaVia;
using FenbeZa.BusinessLayer;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;

namespace BelneVia.Model
{
    /// <summary>
    /// Annual land-reclamation report with header details, soil totals and the per-disturbance-type
    /// fact grid.
    /// </summary>
    public class Rpt2TPRecult
    {
        /// <summary>
        /// Reporting year, copied unchanged from the report's DocYear.
        /// </summary>
        public short Year { get; set; }
        /// <summary>
        /// Printed organization name; GetData picks its source according to the report's RptClose
        /// flag.
        /// </summary>
        public string SName { get; set; }
        public string Address { get; set; }
        public string Okpo { get; set; }
        public string Phone { get; set; }
        public string Official { get; set; }
        public string FioOfficial { get; set; }
        public DateTime? CreateDate { get; set; }

        /// <summary>
        /// Soil totals, copied one-to-one from the report's fields of the same names; a null stays
        /// null rather than becoming zero.
        /// </summary>
        public decimal? StoredBegin { get; set; }
        public decimal? RemovedS { get; set; }
        public decimal? RemovedV { get; set; }
        public decimal? UsedTotal { get; set; }
        public decimal? UsedRecult { get; set; }
        public decimal? UsedImprove { get; set; }
        public decimal? UsedOther { get; set; }
        public decimal? Improved { get; set; }
        public decimal? StoredEnd { get; set; }

        /// <summary>
        /// Runs the two queries in order, header first and facts second, then fills the grid. The
        /// same rptId selects both the header and its facts.
        /// </summary>
        public static Rpt2TPRecult GetData(string rptId)
        {
            // When RptClose is true, the name and OKPO come from the report row's own fields.
            // Otherwise they come from the linked Organization, so an open report shows the
            // organization's current values.
            var ret =
                ApplicationFacade.TheBusinessLayer.Rpt2TPRecultLogic.GetRpt2TPRecult(
                    rptId,
                    rpt => new Rpt2TPRecult
                    {
                        Year = rpt.DocYear,
                        SName = rpt.RptClose ? rpt.SName : rpt.Organization.Sname,
                        Address = rpt.AddrStr,
                        Okpo = rpt.RptClose ? rpt.Okpo : rpt.Organization.Okpo,
                        Phone = rpt.Phone,
                        Official = rpt.Official,
                        FioOfficial = rpt.FioOfficial,
                        CreateDate = rpt.CreateDate,
                        StoredBegin = rpt.StoredBegin,
                        RemovedS = rpt.RemovedS,
                        RemovedV = rpt.RemovedV,
                        UsedTotal = rpt.UsedTotal,
                        UsedRecult = rpt.UsedRecult,
                        UsedImprove = rpt.UsedImprove,
                        UsedOther = rpt.UsedOther,
                        Improved = rpt.Improved,
                        StoredEnd = rpt.StoredEnd
                    });

            // Stored types are shifted down by one to become column indexes. For example, stored
            // type 1 becomes column 0 and stored type 8 becomes column 7, the last column of the
            // grid.
            var facts = ApplicationFacade.TheBusinessLayer.Rpt2TPRecultFactLogic.GetRpt2TPRecultFacts(
                    rptId,
                    t => t.Select(f => new Rpt2TPRecultFact
                    {
                        DisturbType = (byte)(f.DisturbType - 1),
                        DisturbBeginAll = f.DisturbBeginAll,
                        ProcessingBegin = f.ProcessingBegin,
                        DisturbAll = f.DisturbAll,
                        WorkedDisturb = f.WorkedDisturb,
                        All = f.All,
                        Arable = f.Arable,
                        Agricult = f.Agricult,
                        Forest = f.Forest,
                        Waters = f.Waters,
                        DisturbEndAll = f.DisturbEndAll,
                        ProcessingEnd = f.ProcessingEnd,
                    }));

            // The loop only writes the cells whose disturbance type has a fact. Every other cell
            // stays null, so an export sees an empty cell, not a zero.
            if (facts.Count > 0)
                foreach (var f in facts)
                {
                    // Row indexes 0 to 10 follow the fact fields in declaration order, and the
                    // column is the shifted disturbance type. When two facts share a type, the
                    // later one overwrites the earlier.
                    ret.Facts[0, f.DisturbType] = f.DisturbBeginAll;
                    // Row 1 holds the processing value at the start of the year, beside row 0's
                    // starting disturbed total.
                    ret.Facts[1, f.DisturbType] = f.ProcessingBegin;
                    ret.Facts[2, f.DisturbType] = f.DisturbAll;
                    ret.Facts[3, f.DisturbType] = f.WorkedDisturb;
                    ret.Facts[4, f.DisturbType] = f.All;
                    ret.Facts[5, f.DisturbType] = f.Arable;
                    ret.Facts[6, f.DisturbType] = f.Agricult;
                    ret.Facts[7, f.DisturbType] = f.Forest;
                    ret.Facts[8, f.DisturbType] = f.Waters;
                    // Rows 9 and 10 mirror rows 0 and 1 with the end-of-year values.
                    ret.Facts[9, f.DisturbType] = f.DisturbEndAll;
                    ret.Facts[10, f.DisturbType] = f.ProcessingEnd;

                }

            // The returned object carries both the header fields and the filled grid. Grid cells
            // hold decimal? values boxed as object.
            return ret;
        }

        /// <summary>
        /// Grid of 11 measure rows by 8 disturbance-type columns, read by the spreadsheet export. A
        /// shifted type above 7 throws when it is indexed.
        /// </summary>
        public object[,] Facts = new object[11, 8];
    }

    /// <summary>
    /// One row of measures for a single disturbance type, used only as an intermediate between the
    /// fact query and the Facts grid.
    /// </summary>
    public class Rpt2TPRecultFact
    {
        /// <summary>
        /// Zero-based column index into Facts, already shifted down by one from the stored type.
        /// </summary>
        public byte DisturbType { get; set; }
        public decimal? DisturbBeginAll { get; set; }
        public decimal? ProcessingBegin { get; set; }
        public decimal? DisturbAll { get; set; }
        public decimal? WorkedDisturb { get; set; }
        public decimal? All { get; set; }
        public decimal? Arable { get; set; }
        public decimal? Agricult { get; set; }
        public decimal? Forest { get; set; }
        public decimal? Waters { get; set; }
        public decimal? DisturbEndAll { get; set; }
        public decimal? ProcessingEnd { get; set; }
    }
}
