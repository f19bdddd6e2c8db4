/*
 * Describes one pollution record under an IObjTypeStat for COM clients, with identifier strings,
 * PDV, VSV and other doubles, sums, three dates and ints. GetParent returns the owning
 * IObjTypeStat, and GetMainCalc returns the IMainCalc root. IApgPollution repeats this member list
 * with AGF_ID in place of SEF_ID and an extra SUMAPG.
 */
using System;
using System.Runtime.InteropServices;

namespace BelteVo
{
  [Guid("fcef0886-7009-4003-81d5-6f841911a695")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [System.Security.SuppressUnmanagedCodeSecurity]
  public interface IStatPollution
  {
    string SEF_ID { get; set; }
    string AP_ID { get; set; }
    string NONE_FKKO_NAME { get; set; }
    string AERO_ID { get; set; }
    string AERO344_ID { get; set; }
    int KL_OP { get; set; }
    double PDV { get; set; }
    double VSV { get; set; }
    double MOG { get; set; }
    double RSG1 { get; set; }
    double RSG2 { get; set; }
    double LIMG { get; set; }
    double NPLATA_PDV { get; set; }
    double NPLATA_VSV { get; set; }
    double NPLATA_SL { get; set; }
    double CF_SP { get; set; }
    double CF_FB { get; set; }
    double SUMRSG1 { get; set; }
    double SUMRSG2 { get; set; }
    double SUMLIMG { get; set; }
    double SUMSL { get; set; }
    double S_EMISS { get; set; }
    double CF_ES_EM { get; set; }
    double EU { get; set; }
    double CF_SR { get; set; }
    int DP { get; set; }
    int CALC_MODE { get; set; }
    /// <summary>
    /// The three DateTime properties cross COM as OLE Automation DATE values, which carry no time
    /// zone.
    /// </summary>
    DateTime POL_NDATE { get; set; }
    DateTime START_NEGIMP { get; set; }
    DateTime END_NEGIMP { get; set; }
    string OBT_ID { get; set; }
    string MC_ID { get; set; }
    IObjTypeStat GetParent();
    IMainCalc GetMainCalc();
  }
}
