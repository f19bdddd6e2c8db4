// Stand-in for SpreadsheetGear (SpreadsheetGear Technologies' .NET spreadsheet component): the
// factory, workbook set and workbook collection. Workbooks are read and written with NPOI
// (.xls through HSSF, .xlsx through XSSF).
using System.IO;
using NPOI.SS.UserModel;

namespace SpreadsheetGear
{
    public static class Factory
    {
        public static IWorkbookSet GetWorkbookSet()
        {
            return new WorkbookSet();
        }
    }

    public interface IWorkbookSet
    {
        IWorkbooks Workbooks { get; }
    }

    public interface IWorkbooks
    {
        IWorkbook OpenFromMemory(byte[] buffer);
    }

    internal class WorkbookSet : IWorkbookSet, IWorkbooks
    {
        public IWorkbooks Workbooks { get { return this; } }

        public IWorkbook OpenFromMemory(byte[] buffer)
        {
            return new Workbook(WorkbookFactory.Create(new MemoryStream(buffer)));
        }
    }
}
