/*
 * Shares its keys with IDocWasteLimitYear (year, POL_ID, OBJ_ID, OBJ_TERID, NONE_FKKO_NAME and
 * WSTYPE) but carries the single limit LimitTR. IDocument.AddNewWasteTrLimitYear creates it.
 */
using System;
using System.Runtime.InteropServices;

namespace BelteVo
{
    [Guid("43de189b-366f-44b1-8491-a010d6383ef4")]        
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public interface IDocWasteTrLimitYear
    {        
        int LimYear { get; set; }

        double LimitTR { get; set; }

        string POL_ID { get; set; }

        string OBJ_ID { get; set; }

        string OBJ_TERID { get; set; }

        string NONE_FKKO_NAME { get; set; }

        byte WSTYPE { get; set; }
    }
}
