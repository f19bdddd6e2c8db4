// Stand-in for SpreadsheetGear (SpreadsheetGear Technologies' .NET spreadsheet component): the
// factory, workbook set and workbook collection. Workbooks are read and written with NPOI
// (.xls through HSSF, .xlsx through XSSF).
using System.IO;
using NPOI.HSSF.UserModel;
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
        IFormulas Formulas { get; }
    }

    public interface IFormulas
    {
        /// <summary>Argument separator of formulas given to IRange.Formula (",", or ";" as in Russian Excel).</summary>
        string ListSeparator { get; set; }
    }

    public interface IWorkbooks
    {
        IWorkbook Add();
        IWorkbook OpenFromMemory(byte[] buffer);
    }

    internal class WorkbookSet : IWorkbookSet, IWorkbooks, IFormulas
    {
        public IWorkbooks Workbooks { get { return this; } }
        public IFormulas Formulas { get { return this; } }
        public string ListSeparator { get; set; } = ",";

        public IWorkbook Add()
        {
            var wb = new HSSFWorkbook();
            wb.CreateSheet("Sheet1");
            return new Workbook(this, wb);
        }

        public IWorkbook OpenFromMemory(byte[] buffer)
        {
            return new Workbook(this, WorkbookFactory.Create(new MemoryStream(buffer)));
        }
    }
}
