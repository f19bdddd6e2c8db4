/*
 * Data-only report rows with no behaviour, just settable properties. RptGoodsRow carries
 * classification codes and names with nullable value columns. Two subclasses each extend it
 * separately with their own value columns.
 */
using System;

namespace BelneVia.Model
{
    public class RptGoodsRow
    {
        /// <summary>
        /// Byte limits Type to 0 through 255, and it defaults to zero when unset.
        /// </summary>
        public  Byte Type { get; set; }
        public  string PackMaterial { get; set; }
        public  string PMLCode { get; set; }
        public  Int16? PMCCode { get; set; }
        public string OkpdName { get; set; }
        public string OkpdCode { get; set; }
        public string TnvdName { get; set; }
        public string TnvdCode { get; set; }
        public  Int16? GroupNum { get; set; }
        public  string Group { get; set; }
        /// <summary>
        /// The value columns are nullable, so an unset amount stays null rather than reading as
        /// zero.
        /// </summary>
        public  decimal? GoodsValue { get; set; }
        public decimal? PackValue { get; set; }
        public decimal? RePackValue { get; set; }
        public decimal? TotalValue { get; set; }
        public  decimal? InclExpValue { get; set; }
        public  string Note { get; set; }
    }

    /// <summary>
    /// Adds an identifier, ratios, waste and utilisation values; Docs is a single string, not a
    /// collection of Doc objects.
    /// </summary>
    public class RptGoodsUtilRow : RptGoodsRow
    {
        public  string Id { get; set; }
        public  decimal? UtilGoods { get; set; }
        /// <summary>
        /// Ratio is non-nullable, so it reads as zero when never assigned.
        /// </summary>
        public  decimal Ratio { get; set; }
        public  decimal? RePackRatio { get; set; }
        public decimal? LowerCoeff { get; set; }
        public  decimal ? RePackLCValue { get; set; }
        public  decimal? TotalPackValue { get; set; }
        public decimal? WasteValue { get; set; }
        public  decimal ? WasteOverValue { get; set; }
        public  decimal? GoodsUtilValue { get; set; }
        public decimal? WasteUtilValue { get; set; }
        public  decimal? WasteNNUtilValue { get; set; }
        public  string Docs { get; set; }
    }

    /// <summary>
    /// Repeats Id, UtilGoods, Ratio and the three utilisation columns of RptGoodsUtilRow rather
    /// than sharing them, so changes must be made in both classes.
    /// </summary>
    public class RptCalcUtilRow : RptGoodsRow
    {
        public string Id { get; set; }
        public decimal? UtilGoods { get; set; }
        public decimal Ratio { get; set; }
        public short GroupId { get; set; }
        public decimal? GoodsUtilValue { get; set; }
        public  decimal? WasteUtilValue { get; set; }
        public  decimal? WasteNNUtilValue { get; set; }
        public  decimal Rate { get; set; }
        public  decimal? SumEco { get; set; }
    }
}
