/*
 * Prepares the XML export of one report. The constructor loads the report's year, payer name, INN
 * and regulator name through the business layer, builds a readable description from them in the
 * base model's properties, and wires the Export command to the base export routine.
 */
using FenbeZa.BusinessLayer.ApplicationFacade;
using PelveRel.Model.Shared;
using CaltaVia;
using DalsaZo;
using System;

namespace PelveRel.Model
{
    public class ExportXMLRptModel : ExportXMLBaseModel
    {
        public ExportXMLRptModel(byte type, string rptId) : base(type)
        {

            Title = "Экспорт отчета";
            ExpId = rptId;
            // The projection copies only the four fields that the description and Inn need into a
            // lightweight row model.
            var r = TheBusinessLayer.RptBaseLogic.GetRpt(rptId,
                    (BaseRptEntity t) => new RptRowModelBase
                    {
                        DocYear = t.DocYear,
                        OrgName = t.Organization.Sname,
                        Inn = t.Organization.Inn,
                        RpnName = t.RPN.SName
                    });


            Inn = r.Inn;
            Descr = "Отчет ";
            // Type comes from the constructor argument through the base class; a code missing from
            // this switch adds no report name, so Descr keeps only the prefix followed by the year
            // clause.
            switch (Type)
            {
                case 3:
                    Descr += "2-ТП (отходы)";
                    break;
                case 25:
                    Descr += "2-ТП (рекультивация)";
                    break;
                case 4:
                    Descr += "МСП";
                    break;
                case 15:
                    Descr += "Декларация о количестве товаров";
                    break;
                case 16:
                    Descr += "о выполнении нормативов утилизации";
                    break;
                case 14:
                    Descr += "Расчет экологического сбора";
                    break;
            }
            Descr += " за " + r.DocYear + " год";
            // Type 4 labels the agency "Принимающий орган"; every other type labels it as the
            // Rosprirodnadzor body.
            Descr += Environment.NewLine + "Плательщик: " + r.OrgName + Environment.NewLine + (Type == 4 ? "Принимающий орган: " : "Орган Росприроднадзора: ") + r.RpnName;


            Export = new RelayCommand(export);
        }
        /// <summary>
        /// The command parameter is ignored; all work is delegated to ExportBase.
        /// </summary>
        public void export(object param)
        {
            ExportBase();
        }
    }
}
