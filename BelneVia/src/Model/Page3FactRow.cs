using FenbeZa.BusinessLayer.ApplicationFacade;
using CaltaVia;

namespace BelneVia.Model
{
    /// <summary>
    /// One row of page 3; LineNum is not written by GetRow, so ordering of rows is up to the
    /// caller.
    /// </summary>
    public class Page3FactRow
    {
        public short LineNum { get; set; }
        public string ApName { get; set; }
        public string UmNote { get; set; }
        public decimal? PDV { get; set; }
        public decimal? VSV { get; set; }
        public decimal? MOG { get; set; } 
        public decimal? Rsg1 { get; set; }
        public decimal? Rsg2 { get; set; }
        public decimal? LimG { get; set; }
        public decimal? NPlataPDV { get; set; }
        public decimal? NplataVSV { get; set; }
        public decimal? CfSp { get; set; }
        public decimal CfEsEm { get; set; }
        public decimal CfPa { get; set; }
        public decimal CfUa { get; set; }
        public decimal CfFb { get; set; }
        public decimal? SumRsg1 { get; set; }
        public decimal? SumRsg2 { get; set; }
        public decimal? SumLimG { get; set; }
        public decimal SEmiss { get; set; }


        /// <summary>
        /// Each entry maps to one sheet column by position; the nulls hold places for columns this
        /// row leaves blank.
        /// </summary>
        public object[] GetRow()
        {
            // Rsg2 sits after two blank columns and LimG after three more, so adding an entry
            // before them moves every value after it.
            return new object[] { 
                ApName,
                UmNote,
                PDV,//колНагрПДВ - из расчета
                VSV,//колНагрВСВ - из расчета
                MOG,//колМОГ
                Rsg1,//нормПДВ - из расчета

                null,//уд. выброс ТЧ ОГ
                null,//общ. выбросы ТЧ ОГ
                Rsg2,//нормВсв - из расчета

                null, 
                null,
                null, 

                LimG,//колКОГ - из расчета 
                null,
                null,
                null,
                NPlataPDV,//начПДВ - из расчета
                NplataVSV,//начВСВ - из расчета
                CfSp,//коэфГРП - из расчета
                CfEsEm,//коэфГрНов - не расчитыавется

                CfPa,//Апг - не расчитывается
                null,//А тнп
                CfUa,//Уа - не расчитыавается
                CfFb,//коэфМеняющ - не расчитывается
                SumRsg1,//предельноДопPDV
                SumRsg2,//предельноДопВСВ
                SumLimG,//предельноДопКОГ
                SEmiss //итогоПДВ
            };     
        }
    }
}
