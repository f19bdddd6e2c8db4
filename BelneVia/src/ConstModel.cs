namespace BelneVia
{
    /// <summary>
    /// Cells of the declaration's territory pages (water on page5.xls, waste on page32.xls, the
    /// technological-connection page on page31.xls): A1 addresses of the header fields, zero-based
    /// row and column numbers of the permit and fact tables.
    /// </summary>
    public static class ConstModel
    {
        public const string DeclPage3ObjCategoryWater = "E5", DeclPage3ObjNameWater = "C7", DeclPage3ObjCodeWater = "C9", DeclPage3ObjAddrWater = "C11",
            DeclPage3ChargedCoefWater = "C16", DeclPage3OutputWater = "C18", DeclPage3BurningWater = "O18", DeclPage3UsingWater = "U18",
            DeclPage3TechLossesWater = "C20", DeclPage3ApgFactorWater = "B9", DeclPage3SumLimGWater = "Q26", DeclPage3SEmissWater = "U26";

        public const string DeclPage3ObjCategoryWaste = "E5", DeclPage3ObjNameWaste = "C7", DeclPage3ObjCodeWaste = "C9", DeclPage3ObjAddrWaste = "C11",
            DeclPage3ChargedCoefWaste = "C16", DeclPage3OutputWaste = "C18", DeclPage3BurningWaste = "O18", DeclPage3UsingWaste = "U18",
            DeclPage3TechLossesWaste = "C20", DeclPage3ApgFactorWaste = "B9", DeclPage3SumTrGrWaste = "Q26";

        public const string DeclPage3ObjCategoryMun = "O5", DeclPage3ObjNameMun = "C7", DeclPage3ObjCodeMun = "C9", DeclPage3ObjAddrMun = "E11",
            DeclPage3ChargedCoefMun = "F16", DeclPage3OutputMun = "E18", DeclPage3BurningMun = "S18", DeclPage3UsingMun = "Y18",
            DeclPage3TechLossesMun = "C20", DeclPage3UseLevelMun = "S20", DeclPage3ApgFactorMun = "B9", DeclPage3SumLimGMun = "X27", DeclPage3SEmissMun = "Y27";

        /// <summary>First permit row (zero-based) and the last permit column of the narrow and wide pages.</summary>
        public const int DeclPage3NPP = 12, DeclPage3NDAtm = 17, DeclPage3NDMasl = 19;

        /// <summary>Columns of the fact rows of the technological-connection page.</summary>
        public const string DeclPage3PFactCodeCell = "B", DeclPage3PFactDate = "C", DeclPage3PFactKOGU = "D", DeclPage3PFactKT = "E", DeclPage3PFactKZ = "F",
            DeclPage3PFactKU = "G", DeclPage3PFactNPriz = "H", DeclPage3PFactVPriz = "I", DeclPage3PFactNRb = "J", DeclPage3PFactVRb = "K",
            DeclPage3PFactNTr = "L", DeclPage3PFactVTr = "M", DeclPage3PFactSumTr = "N", DeclPage3PFactLimTr = "O", DeclPage3PFactSumLimIT = "P";

        /// <summary>
        /// Added to a fact's zero-based row it gives the row whose bottom edge is the line under the
        /// fact; FEnd is the last column (Y) that line runs to.
        /// </summary>
        public const int DeclPage3PFactLine = 0, DeclPage3FEnd = 24;
    }

    /// <summary>Kinds of territory page for Page3x.GetData.</summary>
    public static class ConstModelLib
    {
        /// <summary>Technological connection: the gas-flaring emission lines of the territory.</summary>
        public const byte ConvOkato = 1;
    }
}
