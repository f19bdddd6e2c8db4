namespace BelneVia.Model.Declaration
{
    /// <summary>
    /// Holds one line of values and flattens them into a fixed 26-slot row through GetRow.
    /// </summary>
    public class Page3FactRow
    {
        public short LineNum { get; set; }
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
        /// Unlike most amounts here, this one and SEmiss are non-nullable, so they are 0 rather
        /// than null when unset.
        /// </summary>
        public decimal CfPa { get; set; }
        public decimal? SumRsg1 { get; set; }
        public decimal? SumRsg2 { get; set; }
        public decimal? SumLimG { get; set; }
        public decimal SEmiss { get; set; }
        public string OrgPolId { get; set; }
        /// <summary>
        /// Only the value 1 switches GetRow to the sums-only layout; any other value, including 0,
        /// gives the full layout.
        /// </summary>
        public byte CorSumm { get; set; }

        /// <summary>
        /// Both layouts return 26 slots, with LineNum and ApName at 0 and 1 and the four totals at
        /// 22 to 25.
        /// </summary>
        public object[] GetRow()
        {
            // The full layout puts Rsg1 at index 5, Rsg2 at 8, LimG at 12 and NPlata at 16, with
            // nulls in unused slots; the sums-only layout nulls indices 2 to 21.
            return CorSumm == 1 ?
                new object[]
                {
                    LineNum, ApName, null, null, null, null, null, null, null, null, null, null, null, null, null,
                    null, null, null, null, null, null, null, SumRsg1, SumRsg2, SumLimG, SEmiss
                } :
                new object[]
                {
                    LineNum, ApName, PDV, VSV, MOG, Rsg1, null, null, Rsg2, null, null, null, LimG, null, null,
                    null, NPlata, CfNd, CfVr, CfSr, CfPa, null, SumRsg1, SumRsg2, SumLimG, SEmiss
                };
        }
    }
}
