/*
 * Describes one pollution record under an IObjTypeApg for COM clients: identifier strings, numeric
 * inputs and sums, dates, and two upward links. GetParent returns the owning IObjTypeApg and
 * GetMainCalc returns the IMainCalc root, so a client that holds only this record can reach the
 * whole calculation. The members match IStatPollution except that AGF_ID stands where that
 * interface has SEF_ID, and SUMAPG is added.
 */
using System;
using System.Runtime.InteropServices;

namespace BelteVo
{
    [Guid("101e43c0-7b85-4204-b103-2699b6d54bfc")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public interface IApgPollution
    {
        string AGF_ID { get; set; }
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
        /// <summary>
        /// Has no counterpart in IStatPollution; IObjTypeApg also carries a SUMAPG of its own.
        /// </summary>
        double SUMAPG { get; set; }             
        double S_EMISS { get; set; }
        double CF_ES_EM { get; set; }       
        double EU { get; set; }
        double CF_SR { get; set; }        
        int DP { get; set; }
        int CALC_MODE { get; set; }
        DateTime POL_NDATE { get; set; }
        DateTime START_NEGIMP { get; set; }
        DateTime END_NEGIMP { get; set; }
        string OBT_ID { get; set; }
        string MC_ID { get; set; }
        IObjTypeApg GetParent();
        IMainCalc GetMainCalc();
    }
}
