/*
 * Two property-only data classes: a per-line row of decimal values with one derived complement,
 * and a group of four nullable decimals.
 */
using CaltaVia;
using FenbeZa;
using DalsaZo;
using BelneVia.Model.Declaration;
using SpreadsheetGear;

namespace BelneVia.Model.Declaration
{
    public class Page3xFactRow
    {
        public int LineNum { get; set; }
        public string ApName { get; set; }
        public decimal? PDV { get; set; }
        public decimal? VSV { get; set; }
        public decimal? MOG { get; set; }
        public decimal? Rsg1 { get; set; }
        public decimal? Rsg2 { get; set; }
        public decimal? LimG { get; set; }
        public decimal? NPlata { get; set; }
        public decimal? CfNd { get; set; }
        public decimal? CfVr { get; set; }
        public decimal? CfSr { get; set; }
        /// <summary>
        /// Unlike the nullable members, non-nullable decimals such as this one read 0 when unset,
        /// so unset and zero look alike.
        /// </summary>
        public decimal CfPa { get; set; }
        public decimal CfK { get; set; }
        public decimal SumRsg1 { get; set; }
        public decimal SumRsg2 { get; set; }
        public decimal SumLimG { get; set; }
        public decimal? CcApgFactor { get; set; }
        /// <summary>
        /// Lifted subtraction gives null for a null CcApgFactor, which the coalesce turns into 0,
        /// not 1; for example, 0.25 gives 0.75.
        /// </summary>
        public decimal? Cc1ApgFactor { get { return (1 - CcApgFactor) ?? 0; } }
        public decimal CfKI { get; set; }
        public decimal SEmiss { get; set; }
    }

    public class ApgFactor
    {
        public decimal? Output { get; set; }
        public decimal? Burning { get; set; }
        public decimal? Using { get; set; }
        public decimal? TechLosses { get; set; }
    }
}
