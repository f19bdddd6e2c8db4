namespace BelneVia.Model.Declaration
{
    /// <summary>
    /// Holds one row of values as public settable properties with no logic or validation, so any
    /// field can be assigned freely after construction.
    /// </summary>
    public class Page6FactRow
    {
        #region Properties

        public string WstName { get; set; }
        public string WstCode { get; set; }
        public string UmNote { get; set; }
        /// <summary>
        /// Being a nullable byte, an absent value stays null and is kept apart from a stored 0.
        /// </summary>
        public byte? WSType { get; set; }
        public decimal? Limit { get; set; }
        public decimal? FRazmLimit { get; set; }
        public decimal? FRazmSVLimit { get; set; }
        public decimal? Forming { get; set; }
        public decimal? ISPOTX { get; set; }
        public decimal? SOTX { get; set; }
        public decimal? DrpredTko { get; set; }
        public decimal? Razm { get; set; }
        public decimal? RazmLimit { get; set; }
        public decimal? RazmSVLimit { get; set; }
        public decimal? AccumWaste { get; set; }
        public decimal? AccumWaste11 { get; set; }
        public decimal? NPlataLimit { get; set; }
        public decimal? CfSp { get; set; }
        /// <summary>
        /// Unlike the nullable amounts around it, this property and CfPa, CfWf and SWaste are plain
        /// decimals, so an unset value reads as 0 and cannot mark absence.
        /// </summary>
        public decimal CfEsWs { get; set; }
        public decimal CfPa { get; set; }
        public decimal CfWf { get; set; }
        public decimal? CfWs2016 { get; set; }
        public decimal? CfSl { get; set; }
        public decimal? CfL { get; set; }
        public decimal? TotalLCostLim { get; set; }
        public decimal? TotalLCostSVLim { get; set; }
        public decimal SWaste { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves every nullable property null and every non-nullable decimal at 0 until assigned.
        /// </summary>
        public Page6FactRow()
        {
        }

        #endregion
    }
}
