// Stand-in for SpreadsheetGear (SpreadsheetGear Technologies' .NET spreadsheet component): copying
// of sheets, cells and cell styles between NPOI workbooks (also between .xls and .xlsx), which
// SpreadsheetGear's CopyAfter, Copy and its saving in another format do.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NSheet = NPOI.SS.UserModel.ISheet;
using NBook = NPOI.SS.UserModel.IWorkbook;

namespace SpreadsheetGear
{
    internal static class SheetCopier
    {
        /// <summary>Maps the cell styles of one workbook to equal styles of another.</summary>
        internal class StyleMap
        {
            private readonly NBook from, to;
            private readonly Dictionary<short, ICellStyle> map = new Dictionary<short, ICellStyle>();

            internal StyleMap(NBook from, NBook to)
            {
                this.from = from;
                this.to = to;
            }

            internal ICellStyle Get(ICellStyle s)
            {
                if (from == to) return s;
                ICellStyle d;
                if (map.TryGetValue(s.Index, out d)) return d;
                d = to.CreateCellStyle();
                if (from.GetType() == to.GetType())
                    d.CloneStyleFrom(s);
                else
                {
                    // Between .xls and .xlsx only these alignment, border, fill, number-format and
                    // font settings carry over. Locked, hidden and shrink-to-fit are dropped,
                    // whereas SpreadsheetGear keeps a cell's whole format when it copies or saves
                    // in the other format.
                    d.Alignment = s.Alignment;
                    d.VerticalAlignment = s.VerticalAlignment;
                    d.WrapText = s.WrapText;
                    d.Indention = s.Indention;
                    d.Rotation = s.Rotation;
                    d.BorderTop = s.BorderTop;
                    d.BorderBottom = s.BorderBottom;
                    d.BorderLeft = s.BorderLeft;
                    d.BorderRight = s.BorderRight;
                    d.TopBorderColor = s.TopBorderColor;
                    d.BottomBorderColor = s.BottomBorderColor;
                    d.LeftBorderColor = s.LeftBorderColor;
                    d.RightBorderColor = s.RightBorderColor;
                    d.FillPattern = s.FillPattern;
                    d.FillForegroundColor = s.FillForegroundColor;
                    d.FillBackgroundColor = s.FillBackgroundColor;
                    d.DataFormat = to.CreateDataFormat().GetFormat(s.GetDataFormatString());
                    var f = from.GetFontAt(s.FontIndex);
                    var nf = to.CreateFont();
                    nf.FontName = f.FontName;
                    nf.FontHeight = f.FontHeight;
                    nf.IsBold = f.IsBold;
                    nf.IsItalic = f.IsItalic;
                    nf.IsStrikeout = f.IsStrikeout;
                    nf.Underline = f.Underline;
                    nf.TypeOffset = f.TypeOffset;
                    nf.Color = f.Color;
                    d.SetFont(nf);
                }
                map[s.Index] = d;
                return d;
            }
        }

        /// <summary>Copies everything of sheet s into the empty sheet d.</summary>
        internal static void Copy(NSheet s, NSheet d)
        {
            // Only rows, cells, row heights, column widths and hidden columns, merged regions,
            // part of the print setup and the four margins are copied. Comments, hyperlinks,
            // pictures, conditional formats and data validation are left behind, unlike
            // SpreadsheetGear, whose sheet copy takes them along.
            var styles = new StyleMap(s.Workbook, d.Workbook);
            d.DefaultColumnWidth = s.DefaultColumnWidth;
            d.DefaultRowHeight = s.DefaultRowHeight;
            int maxCol = 0;
            for (int r = s.FirstRowNum; r <= s.LastRowNum; r++)
            {
                var sr = s.GetRow(r);
                if (sr == null) continue;
                var dr = d.CreateRow(r);
                dr.Height = sr.Height;
                dr.ZeroHeight = sr.ZeroHeight;
                if (sr.RowStyle != null) dr.RowStyle = styles.Get(sr.RowStyle);
                foreach (var sc in sr.Cells)
                {
                    CopyCell(sc, dr.CreateCell(sc.ColumnIndex), styles, 0, 0);
                    if (sc.ColumnIndex > maxCol) maxCol = sc.ColumnIndex;
                }
            }
            for (int c = 0; c <= maxCol; c++)
            {
                d.SetColumnWidth(c, s.GetColumnWidth(c));
                d.SetColumnHidden(c, s.IsColumnHidden(c));
            }
            foreach (var region in s.MergedRegions)
                d.AddMergedRegion(region.Copy());
            d.PrintSetup.Landscape = s.PrintSetup.Landscape;
            d.PrintSetup.PaperSize = s.PrintSetup.PaperSize;
            d.PrintSetup.Scale = s.PrintSetup.Scale;
            d.PrintSetup.FitWidth = s.PrintSetup.FitWidth;
            d.PrintSetup.FitHeight = s.PrintSetup.FitHeight;
            d.FitToPage = s.FitToPage;
            foreach (MarginType m in new[] { MarginType.TopMargin, MarginType.BottomMargin, MarginType.LeftMargin, MarginType.RightMargin })
                d.SetMargin(m, s.GetMargin(m));
        }

        /// <summary>
        /// Copies value, formula and style of a cell; relative references of a formula move by
        /// the rows and columns between the two cells.
        /// </summary>
        internal static void CopyCell(ICell sc, ICell dc, StyleMap styles, int rowOffset, int colOffset)
        {
            dc.CellStyle = styles.Get(sc.CellStyle);
            switch (sc.CellType)
            {
                case CellType.Numeric: dc.SetCellValue(sc.NumericCellValue); break;
                case CellType.Boolean: dc.SetCellValue(sc.BooleanCellValue); break;
                case CellType.Error: dc.SetCellErrorValue(sc.ErrorCellValue); break;
                case CellType.Formula: dc.SetCellFormula(MoveReferences(sc.CellFormula, rowOffset, colOffset)); break;
                case CellType.String:
                    if (sc is HSSFCell && dc is HSSFCell && sc.Sheet.Workbook == dc.Sheet.Workbook)
                        dc.SetCellValue(sc.RichStringCellValue);
                    else
                        dc.SetCellValue(sc.StringCellValue);
                    break;
                default: dc.SetBlank(); break;
            }
        }

        private static readonly Regex reference = new Regex(@"(?<![A-Za-z0-9_.""])(\$?)([A-Z]{1,3})(\$?)([0-9]+)(?![A-Za-z0-9_(])");

        internal static string MoveReferences(string formula, int rowOffset, int colOffset)
        {
            if (rowOffset == 0 && colOffset == 0) return formula;
            // Text in quotes is left as it is; A1 references outside it move unless marked with $.
            var parts = formula.Split('"');
            for (int i = 0; i < parts.Length; i += 2)
                parts[i] = reference.Replace(parts[i], m =>
                {
                    int col = CellReference.ConvertColStringToIndex(m.Groups[2].Value);
                    int row = int.Parse(m.Groups[4].Value) - 1;
                    if (m.Groups[1].Value == "") col += colOffset;
                    if (m.Groups[3].Value == "") row += rowOffset;
                    return m.Groups[1].Value + CellReference.ConvertNumToColString(col) + m.Groups[3].Value + (row + 1);
                });
            return string.Join("\"", parts);
        }
    }
}
