// Stand-in for SpreadsheetGear (SpreadsheetGear Technologies' .NET spreadsheet component): the
// enumerations BelneVia uses.
namespace SpreadsheetGear
{
    public enum FileFormat { Excel8 = 0, OpenXMLWorkbook = 1 }

    public enum BordersIndex { EdgeBottom, EdgeLeft, EdgeRight, EdgeTop, InsideHorizontal, InsideVertical }

    public enum LineStyle { Continuous }

    public enum BorderWeight { Thin }

    public enum HAlign { Center }

    public enum VAlign { Bottom }

    public enum UnderlineStyle { Single }

    public enum InsertShiftDirection { Down }
}
