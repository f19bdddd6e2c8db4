/*
 * Declares an interface made only of get/set properties: string keys, one byte code and a run of
 * nullable decimal amounts. Implementers supply the storage and any rules that tie the values
 * together.
 */
namespace CaltaVia.ApplicationFacade
{
    public interface IRpt2TPFactData
    {
        string Id { get; set; }
        string Rpt2TPWasteId { get; set; }
        string OrgPollutantId { get; set; }
        string NoneFKKOName { get; set; }
        string Code { get; set; }
        /// <summary>
        /// Unlike the amounts below, this byte is not nullable, so every implementer must always
        /// return some value.
        /// </summary>
        byte WSType { get; set; }

        /// <summary>
        /// Each amount is decimal?, so null can stay distinct from an explicit zero.
        /// </summary>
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
        decimal? Proc { get; set; }
        decimal? ISPOTXRecicl { get; set; }
        decimal? ISPOTXProc { get; set; }
        decimal? SOTXProc { get; set; }
        decimal? TrProc { get; set; }
    }
}
