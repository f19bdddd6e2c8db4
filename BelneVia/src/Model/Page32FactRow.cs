/*
 * Holds one fact line and flattens it with GetRow into a 27-slot object array. Each value's
 * position fixes its column, and null slots stay blank. LineNum is carried but never placed in the
 * row.
 */
using FenbeZa.BusinessLayer.ApplicationFacade;
using CaltaVia;
using SpreadsheetGear;

namespace BelneVia.Model
{
    public class Page32FactRow
    {
        public short LineNum { get; set; }
        public string ApName { get; set; }
        public decimal? MOG { get; set; }
        public decimal? NplataVSV { get; set; }        
        public decimal? CfSp { get; set; }
        public decimal CfEsEm { get; set; }
        public decimal CfPa { get; set; }
        public decimal CfUa { get; set; }
        public decimal CfK { get; set; }
        public decimal CfFb { get; set; }
        public decimal? SumLimG { get; set; }
        public decimal? CcApgFactor { get; set; }
        public decimal CfKI { get; set; }
        public decimal SEmiss { get; set; }


        public object[] GetRow()
        {
            // Typed as decimal so that one - CcApgFactor uses lifted nullable arithmetic: a null
            // CcApgFactor gives a null slot, while 0.25 gives 0.75.
            decimal one = 1;            
            // Slot order must match the target layout, because adding or removing an element
            // shifts every later column. For example, the complement of CcApgFactor is slot 24 and
            // SEmiss is slot 27.
            return new object[] {
                        ApName,
                        null,
                        MOG,
                        null,
                        NplataVSV,//колНагрВр - из расчета
                        CfSp,//коэфГРП - из расчета
                        null,
                        null,
                        CfEsEm,
                        null,
                        null,
                        CfPa,//Апг.40-70

                        null,
                        null,
                        CfUa,//др.возрастные группы Апг
                        null,

                        CfK,//коэф. соответсв. технол. Апг

                        CfFb,//коэф. измен. выбросов Апг

                        SumLimG,//колHCхдля Апг

                        CcApgFactor,//коэф.снижения Апг
                        null,
                        null,
                        null,
                        one - CcApgFactor,
                        null,
                         
                        CfKI,//кор. коэф. И -   по остальным ТС       

                        SEmiss
               };
        }
    }
}
