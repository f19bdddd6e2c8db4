/*
 * Describes limit values for one object and waste entry and is created by IDocument.AddNewLim. It
 * has two groups of five doubles, PermPDS and PermVSS, and each group holds a value suffixed Y
 * plus four values suffixed 1Q to 4Q.
 */
using System;
using System.Runtime.InteropServices;

namespace BelteVo
{
    [Guid("7d8fccbf-7b1e-4097-b572-0a8e88162478")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public interface IDocLim
    {
        string OBJ_ID { get; set; }

        string WASTE_ID { get; set; }

        string NONE_FKKO_NAME { get; set; }

        double PermPDSY { get; set; }

        double PermPDS1Q { get; set; }

        double PermPDS2Q { get; set; }

        double PermPDS3Q { get; set; }

        double PermPDS4Q { get; set; }

        double PermVSSY { get; set; }

        double PermVSS1Q { get; set; }

        double PermVSS2Q { get; set; }

        double PermVSS3Q { get; set; }

        double PermVSS4Q { get; set; }
    }
}
