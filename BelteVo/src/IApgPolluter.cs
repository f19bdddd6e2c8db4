/*
 * Declares the COM-visible contract for one record of ids, flags and quantities, which ApgPolluter
 * implements. InterfaceIsDual serves both vtable and IDispatch callers.
 * SuppressUnmanagedCodeSecurity skips the security stack walk on calls into unmanaged code.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace BelteVo
{
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [SuppressUnmanagedCodeSecurity]
    [Guid("16d60288-d188-40f6-896a-bdd624fb9e00")]
    public interface IApgPolluter
    {
        string APG_ID { get; set; }
        string ORG_ID { get; set; }
        string OBJ_ID { get; set; }
        int APG_TYPE { get; set; }
        int APG_PLAN_STOP { get; set; }
        bool APG_INITIAL_DEV { get; set; }
        bool APG_REG_SYS { get; set; }
        double APG_OUTPUT { get; set; }
        double APG_BURNING { get; set; }
        double APG_SCOPE_SUPP { get; set; }
        double APG_VC_NONHC { get; set; }
        double FACT_APG_FACTOR { get; set; }
        double APG_STOTAL { get; set; }
        double APG_STK { get; set; }
        double APG_STOTAL_I { get; set; }
        double APG_STK_I { get; set; }
        double APG_BURNING_ZLE { get; set; }
        double APG_BURNING_ZM { get; set; }
        double APG_DEPL_LEV { get; set; }
        double APG_SUM_EXPENSES { get; set; }
        double APG_YEAR_OUTPUT { get; set; }
        double APG_STOTAL_WOREG_SYS { get; set; }
    }
}
