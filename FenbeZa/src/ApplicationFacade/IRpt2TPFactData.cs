/*
 * Declares one fact row of a report as a set of read-write properties: five string properties (Id,
 * Rpt2TPWasteId, OrgPolId, NoneFKKOName, Code), a byte WSType and fifteen nullable decimal
 * quantities, so any of those amounts can be absent rather than zero. Implementations supply the
 * storage.
 */
namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    #region IRpt2TPFactData
    public interface IRpt2TPFactData
    {
        string Id { get; set; }
        string Rpt2TPWasteId { get; set; }
        string OrgPolId { get; set; }
        string NoneFKKOName { get; set; }
        string Code { get; set; }
        byte WSType { get; set; }
        decimal? BpAccumWaste { get; set; }
        decimal? Forming { get; set; }
        decimal? Arrival { get; set; }
        decimal? ImpArrival { get; set; }
        decimal? ISPOTX { get; set; }
        decimal? SOTX { get; set; }
        decimal? Transf { get; set; }
        decimal? TrISPOTX { get; set; }
        decimal? TrSOTX { get; set; }
        decimal? TrStor { get; set; }
        decimal? TrDisp { get; set; }
        decimal? Razm { get; set; }
        decimal? RazmStor { get; set; }
        decimal? RazmDisp { get; set; }
        decimal? AccumWaste { get; set; }
    }
    #endregion
}
