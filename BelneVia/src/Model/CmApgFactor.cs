namespace BelneVia.Model
{
    /// <summary>
    /// How the APG flaring factor of a calculation is reckoned: over the group of companies
    /// (ORG = 1) or for the organisation only (ONLY = 2, the default of Apg.GetData).
    /// </summary>
    public enum CmApgFactor
    {
        ORG = 1,
        ONLY = 2
    }
}
