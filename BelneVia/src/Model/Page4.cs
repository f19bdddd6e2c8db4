/*
 * Builds the data for one page. The constructor splits a page number into two characters. GetData
 * must run before Page4Facts is read: it loads an 11-digit territory code as one digit per Okato
 * property, then fetches the page's fact rows sorted by LineNum. Okato1 to Okato11 are set only by
 * reflection using their names, so renaming them breaks GetData.
 */
using System.Collections.Generic;
using System.Linq;
using FenbeZa.BusinessLayer.ApplicationFacade;
using CaltaVia;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;

namespace BelneVia.Model
{
    public class Page4
    {
        public Page4()
        {
        }

        public Page4(int strCount)
        {
            // Formats to at least two digits, so 7 becomes "07" and splits into "0" and "7"; for
            // 123 only "1" and "2" are kept.
            string pageNum = strCount.ToString("00");
            this.PageNum1 = pageNum[0].ToString();
            this.PageNum2 = pageNum[1].ToString();
        }

        public string PageNum1 { get; set; }
        public string PageNum2 { get; set; }
        public byte Okato1 { get; set; }
        public byte Okato2 { get; set; }
        public byte Okato3 { get; set; }
        public byte Okato4 { get; set; }
        public byte Okato5 { get; set; }
        public byte Okato6 { get; set; }
        public byte Okato7 { get; set; }
        public byte Okato8 { get; set; }
        public byte Okato9 { get; set; }
        public byte Okato10 { get; set; }
        public byte Okato11 { get; set; }
        public string RegionCalc { get; set; }
        public List<Page4FactRow> Page4Facts { get; set; }

        public void GetData(string vehiclesEmissId)
        {
            var info = ApplicationFacade.TheBusinessLayer.CpVehiclesEmissLogic.GetCpVehiclesEmiss(vehiclesEmissId, a=>new {a.CpTotalOkato.CalcPayment.RptYear, a.CpTotalOkato.Okato.Code, a.CpTotalOkato.Okato.OktmoCode});
            // When RptYear is after 2013 and OktmoCode is present, OktmoCode is right-padded with
            // zeros to 11 characters, e.g. "4570" becomes "45700000000". Otherwise Code is used
            // without padding.
            string okato =  info.RptYear > 2013 && info.OktmoCode != null ? info.OktmoCode.Length < 11 ? info.OktmoCode + new string('0', 11 - info.OktmoCode.Length) : info.OktmoCode : info.Code;
            for (int i = 1; i < 12; i++)
            {
                // Each of the first 11 characters must exist and be a digit; a shorter code or a
                // non-digit character throws.
                this.GetType().GetProperty("Okato" + i.ToString()).SetValue(this, byte.Parse(okato[i - 1].ToString()), null);
            }
            this.Page4Facts = ApplicationFacade.TheBusinessLayer.CpVehiclesEmissFactLogic.GetCpVehiclesEmissFacts<Page4FactRow>(vehiclesEmissId, t => t.Select(a => new Page4FactRow
                   {
                       LineNum = a.LineNum,
                       FuelName = a.Fuel.Name,//расчетный вид топлива
                       Rasx = a.Rasx,//кол-во топлива
                       UmNote = a.UnitMeasure.Note,//ед изм
                       NPlataFu = a.NPlataFu, //ставка платы
                       CfEsEm = a.CpVehiclesEmiss.CpTotalOkato.CfEsEm,//Коэф. Увел.ПДВ в 2014-2015
                       CfPa = a.CfPa,//Апг.НЕЭ
                       CfUa = a.CfUa,//Уа.НЕЭ
                       CfFb = a.CfFb,//коэф. Изм.выб.
                       SVEmiss = a.SVEmiss//плата за выброс             
                   }).OrderBy(f => f.LineNum));
        }
    }
}
