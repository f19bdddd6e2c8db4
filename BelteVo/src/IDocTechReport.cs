/*
 * Declares one tech report record with string ids, a byte and two dates;
 * IMainCalc.AddNewTechReport creates it, and IDocFact lists such ids by index.
 */
using System;
using System.Runtime.InteropServices;

namespace BelteVo
{
    [Guid("07fc788e-ef78-4a5a-abae-264f651f2af1")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public interface IDocTechReport
    {
        string Id { get; set; }

        byte SignConst { get; set; }

        DateTime ExtBDate { get; set; }

        DateTime ExtEDate { get; set; }

        string DocId { get; set; }

        string RptId { get; set; }
    }
}
