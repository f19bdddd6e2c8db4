/*
 * Holds one year's limits for a waste entry: LimYear selects the year, and three doubles hold the
 * limit values. String ids and a WSTYPE byte tie the record to a pollution and an object.
 * IDocument.AddNewWasteLimitYear creates it.
 */
using System;
using System.Runtime.InteropServices;

namespace BelteVo
{
    [Guid("845c60fc-c641-488a-962c-67e5efcf0394")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public interface IDocWasteLimitYear
    {
        int LimYear { get; set; }

        double LimitSY { get; set; }

        double LimitSE { get; set; }

        double LimitTP { get; set; }

        string POL_ID { get; set; }

        string OBJ_ID { get; set; }

        string OBJ_TERID { get; set; }

        string NONE_FKKO_NAME { get; set; }

        byte WSTYPE { get; set; }
    }
}
