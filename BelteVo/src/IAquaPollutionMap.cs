/*
 * Declares a COM-visible dual interface with two identifier strings and a flag, the same three
 * values that IMain.ImportAquaPollutionMap takes as arguments.
 */
using System;
using System.Runtime.InteropServices;

namespace BelteVo
{
    [Guid("3dce301a-da7c-4885-bc6a-b4947285d26d")]    
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public interface IAquaPollutionMap
    {        
        string AQUA_ID { get; set; }
        string AQUA344_ID { get; set; }
        bool IS_AQP2016 { get; set; }
    }
}
