/*
 * Builds the print data for one report identified by RptId. GetData fills the header object first,
 * appends the parent organization's name for a subdivision, sets the OKVED code, and then loads
 * the fact rows. The header must be loaded before the rows, because the row projection reads
 * RptClose and DocYear from Page2TPDocData. The object holds nothing until GetData runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenbeZa.BusinessLayer.ApplicationFacade;
using CaltaVia;

namespace BelneVia.Model
{
    /// <summary>
    /// Представление данных для печати
    /// </summary>
    public class Page2TP
    {
        /// <summary>
        /// Признак, что в соглашении ТП отчитывается обособленное подразделение
        /// </summary>
        public String Org
        {
            get;
            set;
        }

        /// <summary>
        /// Адрес юридического лица или организации
        /// </summary>
        public String LocAddr
        {
            get;
            set;
        }

        /// <summary>
        /// Строки отчета "Расчет нормативов образования отходов и лимитов на их размещение", Раздел 2
        /// </summary>
        public List<Page2TPFactRow> Page2TPRows
        {
            get;
            set;
        }

        /// <summary>
        /// Данные шапки отчета "Расчет нормативов образования отходов и лимитов на их размещение", Раздел 2
        /// </summary>
        public Page2TPDocRow Page2TPDocData
        {
            get;
            set;
        }

        /// <summary>
        /// Leaves every property null; Page2TPDocData and Page2TPRows are set only by GetData.
        /// </summary>
        public Page2TP()
        {
        }

        public void GetData(string RptId)
        {
            // When RptClose is true, the name and code fields come from values stored on the
            // report itself; otherwise they come from the linked organization. For Okato, a
            // DocYear above 2013 prefers the OKTMO code and falls back to Code when it is null.
            // For example, 2014 with no OKTMO gives Code, and 2013 always gives Code.
            this.Page2TPDocData =
                 TheBusinessLayer.Rpt2TPLogic.GetRpt2TP<Page2TPDocRow>(RptId,
                 rpt => new Page2TPDocRow
                 {
                     FName = rpt.RptClose ? rpt.FName : rpt.Organization.Fname,
                     RptClose = rpt.RptClose,
                     ParentId = rpt.Organization.ParentId,
                     SName = rpt.RptClose ? rpt.SName : rpt.Organization.Sname,
                     PostAddr = rpt.AddrStr,
                     Ogrn = rpt.RptClose ? rpt.Ogrn : rpt.Organization.Ogrn,
                     Inn = rpt.RptClose ? rpt.Inn : rpt.Organization.Inn,
                     Okpo = rpt.RptClose ? rpt.Okpo : rpt.Organization.Okpo,
                     Okato = rpt.DocYear > 2013 ? rpt.RptOkato.OktmoCode ?? rpt.RptOkato.Code : rpt.RptOkato.Code,
                     Phone = rpt.Phone,
                     DocYear = rpt.DocYear,
                     Official = rpt.Official,
                     FioOfficial = rpt.FioOfficial,
                     CreateDate = rpt.CreateDate,
                     NExpDispFasil = rpt.NExpDispFasil,
                     NExpBadDispFasil = rpt.NExpBadDispFasil,
                     SExpDispFasil = rpt.SExpDispFasil
                 });

            // Если это обособленное подразделение, подставляем полное название юридического лица
            if (this.Page2TPDocData.ParentId != null)
            {
                // Only the parent's full name (Fname) is fetched from the organization record.
                var org = TheBusinessLayer.OrganizationLogic.GetOrganization(this.Page2TPDocData.ParentId,
                                                                          a => new { PName = a.Fname });
                // The parent name is appended after a comma, so a subdivision "Filial" under
                // "Parent" prints as "Filial, Parent".
                this.Page2TPDocData.FName += ", " + org.PName;
            }

            // Основной ОКВЭД предприятия
            var oaCodes = TheBusinessLayer.RptBaseLogic.GetOkveds<Page2TPOkved>(RptId, 
                t => t.Select(a => new Page2TPOkved { Id = a.Id, Code = a.Code}).OrderBy(f => f.Code));
            // Codes are sorted as strings in ascending order, so the first element holds the
            // lowest code. With no codes, Okved stays null.
            if (oaCodes.Count > 0)
            {
                this.Page2TPDocData.Okved = oaCodes[0].Code;
            }

            // The same RptClose switch as the header picks between values stored on the row and
            // values from the linked pollutant. Missing names and codes become "-" before sorting,
            // so those rows sort by "-" within their WSTYPE. Rows are ordered by WSTYPE, then
            // code, then name.
            this.Page2TPRows =
                TheBusinessLayer.Rpt2TPFactLogic.GetRpt2TPFacts<Page2TPFactRow>(RptId,
                t => (from a in t
                     select new Page2TPFactRow
                     {
                         // Every row gets 0 here; this method does not number the rows. Form2017
                         // is true for DocYear 2017 or later. A null DocYear compares as false.
                         LineNum = 0,
                         TPF_ID = a.Id,
                         NONE_FKKO_NAME = (this.Page2TPDocData.RptClose ? a.NoneFKKOName : a.OrgPollutant.NoneFKKOName) ?? "-",
                         WST_CODE = (this.Page2TPDocData.RptClose ? a.Code : a.OrgPollutant.Waste.Code) ?? "-",
                         WSTYPE = this.Page2TPDocData.RptClose ? a.WSType : (byte)a.OrgPollutant.WSType,
                         TP2_BP_ACCUM_WASTE = a.BpAccumWaste,
                         TP2_FORMING = a.Forming,
                         TP2_ARRIVAL = a.Arrival, //Приход из др.организаций
                         TP2_IMP_ARRIVAL = a.ImpArrival, //Ввоз отходов
                         TP2_ISPOTX = a.ISPOTX, //Использовано
                         TP2_SOTX = a.SOTX, //Передано
                         TP2_TRANSF = a.Transf, //Перемещено в др подразделения
                         TP2_TR_ISPOTX = a.TrISPOTX, //Поступило: Использовано
                         TP2_TR_SOTX = a.TrSOTX, //Поступило: Передано
                         TP2_TR_STOR = a.TrStor, //Поступило: Хранение
                         TP2_TR_DISP = a.TrDisp, //Поступило: Обезвреживание
                         TP2_RAZM = a.Razm, //Размещение
                         TP2_RAZM_STOR = a.RazmStor, //Хранение
                         TP2_RAZM_DISP = a.RazmDisp, //Обезвреживание
                         TP2_ACCUM_WASTE = a.AccumWaste,
                         Form2017 = this.Page2TPDocData.DocYear >= 2017,
                         // 2017 год
                         TP2_PROC = a.Proc,
                         TP2_ISPOTX_RECICL = a.ISPOTXRecicl,
                         TP2_ISPOTX_PROC = a.ISPOTXProc,
                         TP2_SOTX_PROC = a.SOTXProc,
                         TP2_TR_PROC = a.TrProc
                     })
                     .OrderBy(f => f.WSTYPE)
                     .ThenBy(f => f.WST_CODE)
                     .ThenBy(f => f.NONE_FKKO_NAME));
        }
    }
}
