/*
 * Builds the export form for a payment calculation or declaration. The constructor loads one
 * record by id and turns it into a title and a description. It loads a certificate using the
 * serial number stored in settings. It then binds the Export command to export, which runs the
 * base export only when IsEnableExport is true.
 */
using System;
using PelveRel.Model.Shared;
using FenbeZa.BusinessLayer.ApplicationFacade;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;
using DraroRo;
using DalsaZo;
using PelveRel.Properties;

namespace PelveRel.Model
{
    public class ExportXMLModel : ExportXMLBaseModel
    {
        public ExportXMLModel(byte type, string cpId) : base(type)
        {
            ExpId = cpId;
            var tmp = ApplicationFacade.TheBusinessLayer.CalcPaymentLogic.GetCalcPayment(cpId,
                a => new CalcPaymentRowModel
                {
                    RptYear = a.RptYear,
                    RptPeriod = a.RptPeriod,
                    TypeDoc = a.TypeDoc,
                    NumbCorRpt = a.NumbCorRpt,
                    OrgName = a.Organization.Sname,
                    Inn = a.Organization.Inn,
                    RpnName = a.RPN.SName
                });
            // Report years after 2015 are titled as a declaration and earlier years as a
            // calculation, so 2016 gives "декларации о плате" and 2015 gives "расчета платы".
            Title = "Экспорт " + (tmp.RptYear > 2015 ? "декларации о плате" : "расчета платы") +
                    " за негативное воздействие";
            Inn = tmp.Inn;
            Descr = $"{(tmp.RptYear > 2015 ? "Декларация" : "Расчет")} за {tmp.RptYear} год";
            // Period 0 adds nothing, period 5 adds " прогноз", and any other period adds " N
            // квартал". For example, year 2017, period 3 and TypeDoc 2 with number 1 gives
            // "Декларация за 2017 год 3 квартал корректирующий №1".
            if (tmp.RptPeriod != 0)
                Descr += tmp.RptPeriod == 5 ? " прогноз" : $" {tmp.RptPeriod} квартал";
            if (tmp.TypeDoc == 2)
            {
                Descr += " корректирующий";
                if (tmp.NumbCorRpt != null)
                    Descr += " №" + tmp.NumbCorRpt;
            }
            Descr += Environment.NewLine + "Плательщик: " + tmp.OrgName +
                     Environment.NewLine + "Орган Росприроднадзора: " + tmp.RpnName;
            
            // The certificate is looked up once, during construction, so changing the setting
            // later does not affect an already built model.
            Cert = CryptoLogic.GetCertificate(Settings.Default.CertificateSerial);
            CertInfo = CryptoLogic.GetCertInfo(Cert);
            
            Export = new RelayCommand(export);
        }

        /// <summary>
        /// When IsEnableExport is false the command does nothing and shows no message.
        /// </summary>
        public void export(object param)
        {
            if (IsEnableExport)
                ExportBase();
        }
    }
}
