/*
 * Holds one fuel fact line and flattens it with GetRow into a 25-slot object array for positional
 * output, leaving null slots blank.
 */
using FenbeZa.BusinessLayer.ApplicationFacade;
using CaltaVia;


namespace BelneVia.Model
{
    public class Page4FactRow
    {
        public short LineNum { get; set; }
        public string FuelName { get; set; }
        public decimal Rasx { get; set; }
        public string UmNote { get; set; }
        public decimal NPlataFu { get; set; }
        public decimal CfEsEm { get; set; }
        public decimal? CfPa { get; set; }
        public decimal? CfUa { get; set; }
        public decimal CfFb { get; set; }
        public decimal SVEmiss { get; set; }

        public object[] GetRow()
        {
            // The first slot stays null, so LineNum is used only to order rows in Page4.GetData.
            // Slots are positional: the nullable CfPa and CfUa land at 22 and 23, and SVEmiss
            // lands at 25.
            return new object[] { 
                null,//номПП
                FuelName,//вид топлива
                null,//колСтзВроте
                Rasx,//колИзРасхКарт
                null,
                null,//колВыбрИзТС
                null,
                null,
                UmNote,//едИзм
                null,
                null,
                null,
                NPlataFu,//ставка платы
                null,
                null,
                null,
                null,
                CfEsEm,//коэф. Увел.ПДВ в 2014-2015
                null,
                null,
                null,
                CfPa,//число. 40-70
                CfUa,//др.возр.группы
                CfFb,//кор.коэф.
                SVEmiss//плата за выбросы
            };
        }
    }
}
