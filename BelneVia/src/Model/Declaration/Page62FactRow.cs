/*
 * Holds one row of values as settable properties, with no logic of its own.
 */
namespace BelneVia.Model.Declaration
{
    public class Page62FactRow
    {
        public string WstName { get; set; }
        public string WstCode { get; set; }
        public byte? WSType { get; set; }
        public decimal? Arrival { get; set; }
        public decimal? NPlataLimit { get; set; }
        public decimal? CfPa { get; set; }
        /// <summary>
        /// Unlike the other numbers, SWaste is non-nullable and starts at zero.
        /// </summary>
        public decimal SWaste { get; set; }
    }
}
