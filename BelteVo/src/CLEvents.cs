using System.Runtime.InteropServices;

namespace BelteVo
{
    /// <summary>
    /// COM source (events) interface of CLMain; the engine raises no events yet.
    /// </summary>
    [Guid("0f6f5e1c-3d7a-4c61-9b0e-2a7c4f1d8e35")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface CLEvents
    {
    }
}
