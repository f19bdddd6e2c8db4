/*
 * Holds one numbered line of data in two parallel groups of nullable decimals. CPDS goes with
 * PermPDSY and PermPDS1Q to PermPDS4Q, and CVSS goes with the matching PermVSS members.
 */
namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Данные лимитов и квот
    /// </summary>
    public interface IWaterLimitData
    {
        string Id { get; set; }
        /// <summary>
        /// LineNum is a non-nullable short, so every line has a number.
        /// </summary>
        short LineNum { get; set; }
        decimal? CPDS { get; set; }
        decimal? PermPDSY { get; set; }
        decimal? PermPDS1Q { get; set; }
        decimal? PermPDS2Q { get; set; }
        decimal? PermPDS3Q { get; set; }
        decimal? PermPDS4Q { get; set; }
        decimal? CVSS { get; set; }
        decimal? PermVSSY { get; set; }
        decimal? PermVSS1Q { get; set; }
        decimal? PermVSS2Q { get; set; }
        decimal? PermVSS3Q { get; set; }
        decimal? PermVSS4Q { get; set; }
        string OrgPolId { get; set; }
        string DocId { get; set; }
        string DocObjId { get; set; }
    }
}
