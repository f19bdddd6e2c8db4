/*
 * Holds one WsNormy value for the year given in WsnYear, tied to an object, a pollution and a
 * WSTYPE; IDocument.AddNewWasteNormy creates it.
 */
using System;
using System.Runtime.InteropServices;

namespace BelteVo
{
    [Guid("30ff2cb7-7076-43db-840d-774247811800")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public interface IDocWasteNormy
    {
        int WsnYear { get; set; }

        double WsNormy { get; set; }

        string OBJ_ID { get; set; }

        string POL_ID { get; set; }

        string NONE_FKKO_NAME { get; set; }

        byte WSTYPE { get; set; }
    }
}
