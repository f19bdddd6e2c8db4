// Stand-in for SpreadsheetGear (SpreadsheetGear Technologies' .NET spreadsheet component): IRange
// and the border, font and characters objects it hands out, over the cells of an NPOI sheet.
// Row and column numbers are zero-based, addresses are A1 strings, as in SpreadsheetGear.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NSheet = NPOI.SS.UserModel.ISheet;

namespace SpreadsheetGear
{
    public interface IRange
    {
        IRange this[string address] { get; }
        IRange this[int row, int column] { get; }
        IRange this[int row1, int column1, int row2, int column2] { get; }
        object Value { get; set; }
        string Formula { set; }
        IRange EntireRow { get; }
        IRange Rows { get; }
        IWorksheet Worksheet { get; }
        int Row { get; }
        int ColumnCount { get; }
        IBorders Borders { get; }
        IFont Font { get; }
        string NumberFormat { set; }
        bool WrapText { set; }
        HAlign HorizontalAlignment { set; }
        VAlign VerticalAlignment { set; }
        double RowHeight { set; }
        void Insert();
        void Insert(InsertShiftDirection shift);
        void Delete();
        void Merge();
        void AutoFit();
        void Copy(IRange destination);
        ICharacters GetCharacters(int start, int length);
    }

    public interface IBorders
    {
        IBorder this[BordersIndex index] { get; }
    }

    public interface IBorder
    {
        LineStyle LineStyle { set; }
        BorderWeight Weight { set; }
    }

    public interface IFont
    {
        string Name { set; }
        double Size { set; }
        bool Bold { set; }
        UnderlineStyle Underline { set; }
    }

    public interface ICharacters
    {
        IFont Font { get; }
    }

    internal class Range : IRange, IBorders
    {
        internal readonly Worksheet Ws;
        internal readonly int R1, C1, R2, C2;
        // Whole rows ("5:7", EntireRow): formatting touches only the cells the rows hold.
        private readonly bool wholeRows;

        internal Range(Worksheet ws, int r1, int c1, int r2, int c2, bool wholeRows = false)
        {
            Ws = ws;
            R1 = r1; C1 = c1; R2 = r2; C2 = c2;
            this.wholeRows = wholeRows;
        }

        private NSheet Sheet { get { return Ws.Sheet; } }
        private NPOI.SS.UserModel.IWorkbook Book { get { return Ws.Workbook.Book; } }
        // Columns past the last one of the file kind (256 in .xls) are left out.
        private int LastCol { get { return Math.Min(C2, Ws.MaxColumn); } }

        public IRange this[string address]
        {
            get
            {
                var rows = Regex.Match(address, @"^\$?(\d+):\$?(\d+)$");
                if (rows.Success)
                    return new Range(Ws, R1 + int.Parse(rows.Groups[1].Value) - 1, 0, R1 + int.Parse(rows.Groups[2].Value) - 1, Ws.MaxColumn, true);
                var ends = address.Split(':');
                var a = new CellReference(ends[0]);
                var b = new CellReference(ends[ends.Length - 1]);
                return new Range(Ws, R1 + a.Row, C1 + a.Col, R1 + b.Row, C1 + b.Col);
            }
        }

        public IRange this[int row, int column]
        {
            get { return new Range(Ws, R1 + row, C1 + column, R1 + row, C1 + column); }
        }

        public IRange this[int row1, int column1, int row2, int column2]
        {
            get { return new Range(Ws, R1 + row1, C1 + column1, R1 + row2, C1 + column2); }
        }

        public IRange EntireRow { get { return new Range(Ws, R1, 0, R2, Ws.MaxColumn, true); } }
        public IRange Rows { get { return this; } }
        public IWorksheet Worksheet { get { return Ws; } }
        public int Row { get { return R1; } }
        public int ColumnCount { get { return C2 - C1 + 1; } }
        public IBorders Borders { get { return this; } }
        public IBorder this[BordersIndex index] { get { return new Border(this, index); } }
        public IFont Font { get { return new Font(this, -1, 0); } }

        internal ICell Cell(int r, int c)
        {
            var row = Sheet.GetRow(r) ?? Sheet.CreateRow(r);
            return row.GetCell(c) ?? row.CreateCell(c);
        }

        private ICell FindCell(int r, int c)
        {
            var row = Sheet.GetRow(r);
            return row == null ? null : row.GetCell(c);
        }

        /// <summary>The cells that formatting applies to.</summary>
        internal IEnumerable<ICell> FormatCells()
        {
            for (int r = R1; r <= R2; r++)
            {
                // Only cells that already exist in the row are formatted, so blank cells and cells
                // filled later show none of it. SpreadsheetGear instead gives the format to the
                // whole row.
                if (wholeRows)
                {
                    var row = Sheet.GetRow(r);
                    if (row == null) continue;
                    foreach (var cell in row.Cells.ToList()) yield return cell;
                }
                else
                    for (int c = C1; c <= LastCol; c++) yield return Cell(r, c);
            }
        }

        private void SetStyle(string property, object value)
        {
            foreach (var cell in FormatCells()) CellUtil.SetCellStyleProperty(cell, property, value);
        }

        #region values and formulas

        public object Value
        {
            get
            {
                if (R1 == R2 && C1 == C2) return GetValue(FindCell(R1, C1));
                var a = new object[R2 - R1 + 1, LastCol - C1 + 1];
                for (int i = 0; i < a.GetLength(0); i++)
                    for (int j = 0; j < a.GetLength(1); j++)
                        a[i, j] = GetValue(FindCell(R1 + i, C1 + j));
                return a;
            }
            set
            {
                var a = value as object[,];
                if (a != null)
                {
                    // An array fills the range from its top-left cell, as far as both reach.
                    for (int i = 0; i < Math.Min(a.GetLength(0), R2 - R1 + 1); i++)
                        for (int j = 0; j < Math.Min(a.GetLength(1), LastCol - C1 + 1); j++)
                            SetValue(Cell(R1 + i, C1 + j), a[i, j]);
                }
                else
                    foreach (var cell in FormatCells()) SetValue(cell, value);
            }
        }

        internal static object GetValue(ICell cell)
        {
            if (cell == null) return null;
            var type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (type)
            {
                case CellType.String: return cell.StringCellValue;
                case CellType.Numeric: return cell.NumericCellValue;
                case CellType.Boolean: return cell.BooleanCellValue;
                // An error cell gives its Excel text, such as "#DIV/0!", in this stub, where
                // SpreadsheetGear gives a ValueError value.
                case CellType.Error: return FormulaError.ForInt(cell.ErrorCellValue).String;
                default: return null;
            }
        }

        private void SetValue(ICell cell, object value)
        {
            if (cell.CellType == CellType.Formula) cell.SetCellType(CellType.Blank);
            if (value == null) cell.SetBlank();
            else if (value is string) cell.SetCellValue((string)value);
            else if (value is bool) cell.SetCellValue((bool)value);
            else if (value is DateTime)
            {
                cell.SetCellValue((DateTime)value);
                // A date in a cell of general format is shown as a date.
                if (cell.CellStyle.DataFormat == 0)
                    CellUtil.SetCellStyleProperty(cell, CellUtil.DATA_FORMAT, Book.CreateDataFormat().GetFormat("dd.mm.yyyy"));
            }
            else if (value is byte || value is sbyte || value is short || value is ushort || value is int || value is uint
                || value is long || value is ulong || value is float || value is double || value is decimal)
                cell.SetCellValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            else cell.SetCellValue(value.ToString());
        }

        public string Formula
        {
            // The code gives only formulas, "=..."; NPOI takes them without the "=".
            set { foreach (var cell in FormatCells()) cell.SetCellFormula(value.Substring(1)); }
        }

        #endregion

        #region rows

        public void Insert()
        {
            Insert(InsertShiftDirection.Down);
        }

        public void Insert(InsertShiftDirection shift)
        {
            // A range of single cells is refused in this stub, while SpreadsheetGear shifts just
            // those cells. The shift argument is never read, so rows always move down.
            if (!wholeRows)
                throw new NotSupportedException("The stand-in inserts whole rows only.");
            int at = R1, n = R2 - R1 + 1;
            var regions = TakeMergedRegions();
            if (at <= Sheet.LastRowNum) Sheet.ShiftRows(at, Sheet.LastRowNum, n, true, false);
            // Merged areas below move down; those the new rows cut through grow, as in Excel.
            foreach (var g in regions)
            {
                if (g.FirstRow >= at) { g.FirstRow += n; g.LastRow += n; }
                else if (g.LastRow >= at) g.LastRow += n;
                Sheet.AddMergedRegionUnsafe(g);
            }
            // New rows take height and cell formats of the row above.
            var above = at > 0 ? Sheet.GetRow(at - 1) : null;
            for (int i = 0; i < n; i++)
            {
                var row = Sheet.GetRow(at + i) ?? Sheet.CreateRow(at + i);
                if (above == null) continue;
                row.Height = above.Height;
                if (above.RowStyle != null) row.RowStyle = above.RowStyle;
                foreach (var c in above.Cells)
                    (row.GetCell(c.ColumnIndex) ?? row.CreateCell(c.ColumnIndex)).CellStyle = c.CellStyle;
            }
        }

        public void Delete()
        {
            // As with Insert, only whole rows are handled here, where SpreadsheetGear also deletes
            // plain cell ranges and shifts the cells after them.
            if (!wholeRows) throw new NotSupportedException("The stand-in deletes whole rows only.");
            int n = R2 - R1 + 1;
            var regions = TakeMergedRegions();
            for (int r = R1; r <= R2; r++)
            {
                var row = Sheet.GetRow(r);
                if (row != null) Sheet.RemoveRow(row);
            }
            if (R2 < Sheet.LastRowNum) Sheet.ShiftRows(R2 + 1, Sheet.LastRowNum, -n, true, false);
            // Merged areas lose the deleted rows; those wholly inside them are gone.
            foreach (var g in regions)
            {
                int f = g.FirstRow, l = g.LastRow;
                if (f > R2) { f -= n; l -= n; }
                else if (f >= R1) { if (l <= R2) continue; f = R1; l -= n; }
                else if (l >= R1) l = l > R2 ? l - n : R1 - 1;
                if (f == l && g.FirstColumn == g.LastColumn) continue;
                Sheet.AddMergedRegionUnsafe(new CellRangeAddress(f, l, g.FirstColumn, g.LastColumn));
            }
        }

        private List<CellRangeAddress> TakeMergedRegions()
        {
            var regions = Sheet.MergedRegions.ToList();
            for (int i = Sheet.NumMergedRegions - 1; i >= 0; i--) Sheet.RemoveMergedRegion(i);
            return regions;
        }

        public double RowHeight
        {
            set
            {
                for (int r = R1; r <= R2; r++)
                    (Sheet.GetRow(r) ?? Sheet.CreateRow(r)).HeightInPoints = (float)value;
            }
        }

        public void AutoFit()
        {
            // Row heights are fitted to the text: the lines a text takes in the width of its cell
            // (or merged cells), when it wraps, or its line breaks.
            for (int r = R1; r <= R2; r++)
            {
                var row = Sheet.GetRow(r);
                if (row == null) continue;
                double height = Sheet.DefaultRowHeightInPoints;
                foreach (var cell in row.Cells)
                {
                    var text = cell.CellType == CellType.String ? cell.StringCellValue : null;
                    var font = Book.GetFontAt(cell.CellStyle.FontIndex);
                    double points = font.FontHeightInPoints;
                    int lines = 1;
                    if (!string.IsNullOrEmpty(text))
                    {
                        var merged = Sheet.MergedRegions.FirstOrDefault(g => g.IsInRange(r, cell.ColumnIndex));
                        if (merged != null && (merged.FirstRow != r || merged.FirstColumn != cell.ColumnIndex || merged.LastRow != r)) continue;
                        int last = merged == null ? cell.ColumnIndex : merged.LastColumn;
                        double width = 0;
                        for (int c = cell.ColumnIndex; c <= last; c++) width += Sheet.GetColumnWidth(c) / 256.0;
                        // The height is estimated, not measured as SpreadsheetGear does, so it can
                        // differ. Characters per line are the width in character units times ten
                        // over the font size: width 20 at 10 points gives 20. A wrapped
                        // 45-character text then takes (45+19)/20 = 3 lines, and 3 × 10 × 1.3
                        // gives 39 points.
                        int perLine = Math.Max(1, (int)(width * 10 / points));
                        var paragraphs = text.Split('\n');
                        lines = cell.CellStyle.WrapText
                            ? paragraphs.Sum(p => Math.Max(1, (p.Length + perLine - 1) / perLine))
                            : paragraphs.Length;
                    }
                    height = Math.Max(height, lines * points * 1.3);
                }
                row.HeightInPoints = (float)height;
            }
        }

        #endregion

        #region formats

        public void Merge()
        {
            if (R1 == R2 && C1 == C2) return;
            // Merged areas that overlap this one are taken into it, as Excel does.
            var box = new CellRangeAddress(R1, R2, C1, LastCol);
            bool grown = true;
            while (grown)
            {
                grown = false;
                for (int i = Sheet.NumMergedRegions - 1; i >= 0; i--)
                {
                    var g = Sheet.GetMergedRegion(i);
                    if (!g.Intersects(box)) continue;
                    box = new CellRangeAddress(Math.Min(g.FirstRow, box.FirstRow), Math.Max(g.LastRow, box.LastRow),
                        Math.Min(g.FirstColumn, box.FirstColumn), Math.Max(g.LastColumn, box.LastColumn));
                    Sheet.RemoveMergedRegion(i);
                    grown = true;
                }
            }
            Sheet.AddMergedRegion(box);
        }

        public string NumberFormat
        {
            set { SetStyle(CellUtil.DATA_FORMAT, Book.CreateDataFormat().GetFormat(value)); }
        }

        public bool WrapText
        {
            set { SetStyle(CellUtil.WRAP_TEXT, value); }
        }

        // HAlign and VAlign name NPOI's alignments of the same name.
        public HAlign HorizontalAlignment
        {
            set { SetStyle(CellUtil.ALIGNMENT, Enum.Parse(typeof(NPOI.SS.UserModel.HorizontalAlignment), value.ToString())); }
        }

        public VAlign VerticalAlignment
        {
            set { SetStyle(CellUtil.VERTICAL_ALIGNMENT, Enum.Parse(typeof(NPOI.SS.UserModel.VerticalAlignment), value.ToString())); }
        }

        internal void SetBorder(BordersIndex index, BorderStyle style)
        {
            foreach (var cell in FormatCells())
            {
                int r = cell.RowIndex, c = cell.ColumnIndex;
                switch (index)
                {
                    case BordersIndex.EdgeTop: if (r == R1) CellUtil.SetCellStyleProperty(cell, CellUtil.BORDER_TOP, style); break;
                    case BordersIndex.EdgeBottom: if (r == R2) CellUtil.SetCellStyleProperty(cell, CellUtil.BORDER_BOTTOM, style); break;
                    case BordersIndex.EdgeLeft: if (c == C1) CellUtil.SetCellStyleProperty(cell, CellUtil.BORDER_LEFT, style); break;
                    case BordersIndex.EdgeRight: if (c == C2) CellUtil.SetCellStyleProperty(cell, CellUtil.BORDER_RIGHT, style); break;
                    case BordersIndex.InsideHorizontal:
                        if (r < R2) CellUtil.SetCellStyleProperty(cell, CellUtil.BORDER_BOTTOM, style);
                        if (r > R1) CellUtil.SetCellStyleProperty(cell, CellUtil.BORDER_TOP, style);
                        break;
                    case BordersIndex.InsideVertical:
                        if (c < C2) CellUtil.SetCellStyleProperty(cell, CellUtil.BORDER_RIGHT, style);
                        if (c > C1) CellUtil.SetCellStyleProperty(cell, CellUtil.BORDER_LEFT, style);
                        break;
                }
            }
        }

        #endregion

        #region copying

        public void Copy(IRange destination)
        {
            var d = (Range)destination;
            int rows = R2 - R1 + 1, cols = LastCol - C1 + 1;
            // The source is taken into a scratch sheet first, so that overlapping areas copy right.
            var scratchBook = Book is NPOI.HSSF.UserModel.HSSFWorkbook ? (NPOI.SS.UserModel.IWorkbook)new NPOI.HSSF.UserModel.HSSFWorkbook() : new NPOI.XSSF.UserModel.XSSFWorkbook();
            var scratch = scratchBook.CreateSheet();
            var toScratch = new SheetCopier.StyleMap(Book, scratchBook);
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < cols; c++)
                {
                    var sc = FindCell(R1 + r, C1 + c);
                    if (sc != null) SheetCopier.CopyCell(sc, (scratch.GetRow(r) ?? scratch.CreateRow(r)).CreateCell(c), toScratch, 0, 0);
                }
            var back = new SheetCopier.StyleMap(scratchBook, d.Book);
            var merged = Sheet.MergedRegions.Where(g => g.FirstRow >= R1 && g.LastRow <= R2 && g.FirstColumn >= C1 && g.LastColumn <= LastCol).ToList();
            int top = d.R1, left = d.C1;
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < cols; c++)
                {
                    var row = scratch.GetRow(r);
                    var sc = row == null ? null : row.GetCell(c);
                    if (sc != null)
                        SheetCopier.CopyCell(sc, d.Cell(top + r, left + c), back, top - R1, left - C1);
                    else
                    {
                        var old = d.FindCell(top + r, left + c);
                        if (old != null) old.Row.RemoveCell(old);
                    }
                }
            foreach (var g in merged)
                new Range(d.Ws, g.FirstRow - R1 + top, g.FirstColumn - C1 + left, g.LastRow - R1 + top, g.LastColumn - C1 + left).Merge();
            scratchBook.Close();
        }

        #endregion

        public ICharacters GetCharacters(int start, int length)
        {
            return new Characters(new Font(this, start, length));
        }

        /// <summary>
        /// Gives the cells (or, with start &gt;= 0, the characters of the top-left cell) the font
        /// that change makes of their font.
        /// </summary>
        internal void ChangeFont(int start, int length, Action<IFontData> change)
        {
            if (start >= 0)
            {
                var cell = Cell(R1, C1);
                var text = cell.RichStringCellValue;
                text.ApplyFont(start, start + length, FontLike(Book.GetFontAt(cell.CellStyle.FontIndex), change));
                cell.SetCellValue(text);
                return;
            }
            foreach (var cell in FormatCells())
                CellUtil.SetFont(cell, FontLike(Book.GetFontAt(cell.CellStyle.FontIndex), change));
        }

        private NPOI.SS.UserModel.IFont FontLike(NPOI.SS.UserModel.IFont f, Action<IFontData> change)
        {
            var data = new IFontData { Name = f.FontName, Points = f.FontHeightInPoints, Bold = f.IsBold, Underline = f.Underline };
            change(data);
            var found = Book.FindFont(data.Bold, f.Color, (short)(data.Points * 20), data.Name, f.IsItalic, f.IsStrikeout, f.TypeOffset, data.Underline);
            if (found != null) return found;
            var nf = Book.CreateFont();
            nf.FontName = data.Name;
            nf.FontHeightInPoints = data.Points;
            nf.IsBold = data.Bold;
            nf.Underline = data.Underline;
            nf.Color = f.Color;
            nf.IsItalic = f.IsItalic;
            nf.IsStrikeout = f.IsStrikeout;
            nf.TypeOffset = f.TypeOffset;
            return nf;
        }

        internal class IFontData
        {
            public string Name;
            public double Points;
            public bool Bold;
            public FontUnderlineType Underline;
        }
    }

    // A continuous line is drawn thin, as SpreadsheetGear's default weight; BorderWeight names NPOI's
    // border style of the same name.
    internal class Border : IBorder
    {
        private readonly Range range;
        private readonly BordersIndex index;

        internal Border(Range range, BordersIndex index)
        {
            this.range = range;
            this.index = index;
        }

        public LineStyle LineStyle
        {
            set { range.SetBorder(index, BorderStyle.Thin); }
        }

        public BorderWeight Weight
        {
            set { range.SetBorder(index, (BorderStyle)Enum.Parse(typeof(BorderStyle), value.ToString())); }
        }
    }

    internal class Font : IFont
    {
        private readonly Range range;
        private readonly int start, length;

        internal Font(Range range, int start, int length)
        {
            this.range = range;
            this.start = start;
            this.length = length;
        }

        public string Name
        {
            set { range.ChangeFont(start, length, f => f.Name = value); }
        }

        public double Size
        {
            set { range.ChangeFont(start, length, f => f.Points = value); }
        }

        public bool Bold
        {
            set { range.ChangeFont(start, length, f => f.Bold = value); }
        }

        // UnderlineStyle names NPOI's underline of the same name.
        public UnderlineStyle Underline
        {
            set { range.ChangeFont(start, length, f => f.Underline = (FontUnderlineType)Enum.Parse(typeof(FontUnderlineType), value.ToString())); }
        }
    }

    internal class Characters : ICharacters
    {
        internal Characters(IFont font)
        {
            Font = font;
        }

        public IFont Font { get; private set; }
    }
}
