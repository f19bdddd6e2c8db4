// Stand-in for SpreadsheetGear (SpreadsheetGear Technologies' .NET spreadsheet component): the
// workbook, its worksheet collection and the worksheet, over an NPOI workbook.
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace SpreadsheetGear
{
    public interface IWorkbook
    {
        IWorksheets Worksheets { get; }
        void SaveAs(string fileName, FileFormat fileFormat);
    }

    public interface IWorksheets
    {
        IWorksheet this[int index] { get; }
        int Count { get; }
    }

    public interface ISheet
    {
        string Name { set; }
        void Select();
        void CopyAfter(ISheet sheet);
    }

    public interface IWorksheet : ISheet
    {
        IRange Range { get; }
        IRange Cells { get; }
    }

    internal class Workbook : IWorkbook, IWorksheets
    {
        internal readonly NPOI.SS.UserModel.IWorkbook Book;

        internal Workbook(NPOI.SS.UserModel.IWorkbook book)
        {
            Book = book;
        }

        public IWorksheets Worksheets { get { return this; } }
        public int Count { get { return Book.NumberOfSheets; } }
        public IWorksheet this[int index] { get { return new Worksheet(this, Book.GetSheetAt(index)); } }

        public void SaveAs(string fileName, FileFormat fileFormat)
        {
            NPOI.SS.UserModel.IWorkbook book = Book;
            // The format asked for decides the file kind; a workbook of the other kind is copied
            // sheet by sheet into a new one of that kind.
            if ((fileFormat == FileFormat.Excel8) != (book is HSSFWorkbook))
            {
                book = fileFormat == FileFormat.Excel8 ? (NPOI.SS.UserModel.IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
                for (int i = 0; i < Book.NumberOfSheets; i++)
                    SheetCopier.Copy(Book.GetSheetAt(i), book.CreateSheet(Book.GetSheetName(i)));
                book.SetActiveSheet(Book.ActiveSheetIndex);
                book.SetSelectedTab(Book.ActiveSheetIndex);
            }
            // Cached results are stored for every formula, as Excel does, and Excel is told to
            // calculate again on open.
            book.GetCreationHelper().CreateFormulaEvaluator().EvaluateAll();
            for (int i = 0; i < book.NumberOfSheets; i++) book.GetSheetAt(i).ForceFormulaRecalculation = true;
            using (var ms = new MemoryStream())
            {
                book.Write(ms, true);
                File.WriteAllBytes(fileName, ms.ToArray());
            }
        }
    }

    internal class Worksheet : IWorksheet
    {
        internal readonly Workbook Workbook;
        internal readonly NPOI.SS.UserModel.ISheet Sheet;

        internal Worksheet(Workbook workbook, NPOI.SS.UserModel.ISheet sheet)
        {
            Workbook = workbook;
            Sheet = sheet;
        }

        internal int Index { get { return Workbook.Book.GetSheetIndex(Sheet); } }
        internal int MaxColumn { get { return Workbook.Book.SpreadsheetVersion.LastColumnIndex; } }
        internal int MaxRow { get { return Workbook.Book.SpreadsheetVersion.LastRowIndex; } }

        public IRange Range { get { return new Range(this, 0, 0, MaxRow, MaxColumn); } }
        public IRange Cells { get { return Range; } }

        public string Name
        {
            set { Workbook.Book.SetSheetName(Index, value); }
        }

        public void Select()
        {
            Workbook.Book.SetActiveSheet(Index);
            Workbook.Book.SetSelectedTab(Index);
        }

        public void CopyAfter(ISheet sheet)
        {
            var after = (Worksheet)sheet;
            var book = after.Workbook.Book;
            // The copy keeps this sheet's name while it is free, else "Name (2)", "Name (3)"...
            string name = Sheet.SheetName;
            for (int n = 2; book.GetSheet(name) != null; n++)
                name = Sheet.SheetName + " (" + n + ")";
            var copy = book.CreateSheet(name);
            SheetCopier.Copy(Sheet, copy);
            book.SetSheetOrder(name, after.Index + 1);
        }
    }
}
