/*
 * Holds one row of mostly nullable decimal figures keyed by a name. GetRow flattens it into a
 * fixed-position object array, with empty slots placed between groups of values.
 */
namespace BelneVia.Model
{
    public class Page5FactRow
    {
        /// <summary>
        /// GetRow does not emit this value, so it only orders or identifies rows outside the array.
        /// </summary>
        public short LineNum { get; set; }
        public string AqpName { get; set; }
        public decimal? PDS { get; set; }
        public decimal? VSS { get; set; }
        public decimal? SBG { get; set; }
        public decimal? PDSG { get; set; }
        public decimal? LimG { get; set; }
        public decimal? SVLimG { get; set; }
        public decimal NPlataPDS { get; set; }
        public decimal NPlataVSS { get; set; }
        public decimal? CfSp { get; set; }
        public decimal CfEsWt { get; set; }
        public decimal CfPa { get; set; }
        public decimal? CfSs { get; set; }
        public decimal CfFb { get; set; }
        public decimal? SPDS { get; set; }
        public decimal? SLim { get; set; }
        public decimal? SSvLim { get; set; }
        public decimal SWater { get; set; }
        

        /// <summary>
        /// Builds 27 cells, using zero-based indexes, with AqpName at 0. Nulls sit at 5–7, 9–11,
        /// 13–14 and 21, so each value keeps its own position. A nullable property without a value
        /// boxes to a null cell, while the non-nullable ones always box to a decimal.
        /// </summary>
        public object[] GetRow()
        {
            return new object[] {
                  AqpName 
                , PDS
                , VSS
                , SBG
                , PDSG
                , null
                , null
                , null
                , LimG
                , null
                , null
                , null
                , SVLimG
                , null
                , null
                , NPlataPDS
                , NPlataVSS
                , CfSp
                , CfEsWt
                , CfPa
                , CfSs
                , null
                , CfFb
                , SPDS
                , SLim
                , SSvLim
                , SWater
            };
        }
    }
}
