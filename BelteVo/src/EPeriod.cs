namespace BelteVo
{
    /// <summary>
    /// Reporting period of a calculation, as stored in RptPeriod: 0 the year, 1-4 the quarters,
    /// 5 the forecast for the year.
    /// </summary>
    public enum EPeriod : byte
    {
        ENone = 0,
        EQuarter1 = 1,
        EQuarter2 = 2,
        EQuarter3 = 3,
        EQuarter4 = 4,
        EYear = 5
    }
}
