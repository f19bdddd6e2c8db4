// Stand-in for SpreadsheetGear (SpreadsheetGear Technologies' .NET spreadsheet component): the
// enumerations BelneVia uses. Values are ordered so that the numeric casts in the code
// ((BordersIndex)6, (LineStyle)6, (AutoFillType)10, (BorderWeight)2) name the same members that
// its other files name for the same job.
namespace SpreadsheetGear
{
    public enum FileFormat { Excel8 = 0, OpenXMLWorkbook = 1 }

    public enum BordersIndex { DiagonalDown = 0, DiagonalUp = 1, EdgeBottom = 2, EdgeLeft = 3, EdgeRight = 4, EdgeTop = 5, InsideHorizontal = 6, InsideVertical = 7 }

    public enum LineStyle { Continuous = 0, None = 6 }

    public enum BorderWeight { Hairline = 1, Thin = 2, Medium = 3, Thick = 4 }

    public enum HAlign { General = 0, Left = 1, Center = 2, Right = 3 }

    public enum VAlign { Top = 0, Center = 1, Bottom = 2 }

    public enum UnderlineStyle { None = 0, Single = 1 }

    public enum InsertShiftDirection { Down = 0, Right = 1 }

    public enum AutoFillType { LinearTrend = 10 }

    public enum ErrorCells { Automatic = 0 }
}
