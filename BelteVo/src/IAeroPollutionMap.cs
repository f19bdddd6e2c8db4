/*
 * Declares a dual COM interface under a fixed GUID that exposes AERO_ID, AERO344_ID and an
 * IS_AP2016 flag as settable properties.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace BelteVo
{
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [SuppressUnmanagedCodeSecurity]
    [Guid("a9802bf9-9034-4b00-8e2d-6a146909d076")]
    public interface IAeroPollutionMap
    {
        string AERO_ID { get; set; }
        string AERO344_ID { get; set; }
        bool IS_AP2016 { get; set; }
    }
}
