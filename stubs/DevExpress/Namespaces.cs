// Plain stand-in for DevExpress: namespaces that the code names in using directives but takes no type
// from. Each holds one internal placeholder so that the namespace exists.
namespace DevExpress.Data.Async { internal static class Placeholder { } }
namespace DevExpress.Mvvm { internal static class Placeholder { } }
namespace DevExpress.Mvvm.Native { internal static class Placeholder { } }
namespace DevExpress.Xpf.Core.Native { internal static class Placeholder { } }
namespace DevExpress.Xpf.Core.ServerMode { internal static class Placeholder { } }
namespace DevExpress.Xpf.Layout.Core { internal static class Placeholder { } }
namespace DevExpress.Xpf.Printing { internal static class Placeholder { } }
namespace DevExpress.XtraReports.UI { internal static class Placeholder { } }
