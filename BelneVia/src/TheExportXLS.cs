/*
 * Static holder whose ExportXLSLogic starts as a new ExportXLSLogic and can be replaced.
 */
using DalsaZo;

namespace BelneVia
{
    public static class TheExportXLS
    {
        public static IExportXLSLogic ExportXLSLogic { get; set; }

        static TheExportXLS()
        {
            ExportXLSLogic = new ExportXLSLogic();
        }
    }
}
