/*
 * Builds an .xls report for one calculation-payment record. It fills page 1 of an embedded
 * template from a Page1 object, then groups the record's per-OKATO totals and appends copies of an
 * embedded page-2 template to the same workbook: one copy per group for report years before 2012,
 * or one per report section with data from 2012 on. Each page-2 sheet receives a block of values
 * read by reflection from a Page2 object. Per-record sums are then written into fixed rows of each
 * group's last appended sheet, and the workbook is saved. The locals ws, d, pageCount, remainder,
 * s and buf are shared and reused across all these stages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using SpreadsheetGear;

using AppFacade = FenbeZa.BusinessLayer.ApplicationFacade;
using CaltaVia;
using DalsaZo;
using BelneVia.Model;

namespace BelneVia
{
    /// <summary>
    /// Class: Логика Экспорта XLS.
    /// </summary>
    public partial class ExportXLSLogic : IExportXLSLogic
    {

        #region Методы

        /// <summary>
        /// Формирование ф.2-вод по Cp
        /// </summary>
        /// <param name="cpId">Id записи</param>
        /// <param name="fileName">Имя файла</param>
        private void ExportCP(string cpId, string fileName)
        {
            // Passed to each Page2 constructor and incremented after every appended page-2 sheet,
            // so the first appended sheet gets 2, the next 3, and so on across all groups.
            Int32 pageCount = 2;
            Int32 strCount = 1;
            // Reused in two roles: first as the column offset for the INN/KPP digit cells, later
            // as the exclusive upper bound of the column count for each row of page-2 data.
            Int32 d = 0;
            // Holds the last IsExist answer for the section being checked; every switch case
            // assigns it, so it is refreshed for each record checked.
            Boolean chkRes = false;

            // Starts as a group's SAction + SSocial + SSewage total and, from 2012 on, is carried
            // from one section page to the next through Page2.Remainder.
            Decimal remainder;

            // Property-name prefixes paired by index with rowList: entry i is read as prefix +
            // column number (for example "Okato1".."Okato11") and written to row rowList[i] of the
            // data block; both lists hold 16 entries.
            List<String> ppt = new List<String>
            {
                "Bcc",
                "Okato",
                "SNoPriv",
                "SAirPDV",
                "SAirVSV",
                "SAirLim",
                "STransp",
                "SWtPDS",
                "SWtVSS",
                "SWtLim",
                "SWsInLim",
                "SWsNoLim",
                "SAction",
                "SSocial",
                "SSewage",
                "SPay"
            };

            // Индексы строк
            List<Int32> rowList = new List<Int32> { 0, 2, 4, 8, 11, 14, 17, 19, 22, 25, 28, 31, 33, 36, 41, 45 };
            // Sheet-name suffixes for sections 0–4 in the 2012+ branch; section 4 gets "7".
            var pageNums = new string[] { "1", "2", "3", "4", "7" };
            String[] epn = new String[] { "3", "31", "32" };
            String[] wsn = new String[] { "атм.с. ", "пнг. ", "пнг.п. " };

            // The assembly is loaded by name to read the embedded .xls templates.
            Assembly assembly = Assembly.Load("BelneVia");

            // The whole page-1 template is read into memory and opened from the byte buffer rather
            // than from a file.
            Stream s = assembly.GetManifestResourceStream("BelneVia.Resources.page1.xls");
            byte[] buf = new byte[s.Length];
            s.Read(buf, 0, (int)s.Length);

            // Заполнение первой страницы

            IWorkbookSet workbookSet = SpreadsheetGear.Factory.GetWorkbookSet();
            // Page-2 template copies are later opened in this same workbook set and copied into
            // this workbook.
            IWorkbook workbook = workbookSet.Workbooks.OpenFromMemory(buf);

            var pg1 = new Page1();
            pg1.GetData(cpId);

            // Получение ссылки на лист из книги.
            IWorksheet ws = workbook.Worksheets[0];

            // Заполнение данными
            ws.Range["BD9"].Value = pg1.RptPeriod;
            ws.Range["AP12"].Value = pg1.TypeFirst;
            ws.Range["BP12"].Value = pg1.TypeCorr;
            ws.Range["BZ12"].Value = pg1.NumbCorRpt;

            ws.Range["L15"].Value = pg1.Rosprir;

            ws.Range["AQ17"].Value = pg1.OrgName;
            ws.Range["BZ18"].Value = pg1.PhisName;

            ws.Range["BR20"].Value = pg1.AddrStr;
            ws.Range["BW22"].Value = pg1.Phone;

            // Twelve INN cells go into zero-based row 23, stepping four columns: i = 1 writes
            // column 81, i = 12 writes column 81 + 44 = 125. Values come from properties
            // Inn1..Inn12.
            for (Int32 i = 1; i < 13; i++)
            {
                ws.Range[23, 81 + d].Value = pg1.GetType().GetProperty("Inn" + i).GetValue(pg1, null);
                d += 4;
            }

            // d must be reset here, or the KPP cells would continue from column 129. Nine KPP
            // cells go into row 25 at columns 93, 97, …, 125, reading Kpp1..Kpp9.
            d = 0;
            for (Int32 i = 1; i < 10; i++)
            {
                ws.Range[25, 93 + d].Value = pg1.GetType().GetProperty("Kpp" + i).GetValue(pg1, null);
                d += 4;
            }

            ws.Range["AQ29"].Value = pg1.PageCount1;
            ws.Range["AU29"].Value = pg1.PageCount2;
            ws.Range["AY29"].Value = pg1.PageCount3;

            ws.Range["DE29"].Value = pg1.AppStr1;
            ws.Range["DI29"].Value = pg1.AppStr2;
            ws.Range["DM29"].Value = pg1.AppStr3;

            ws.Range["AN35"].Value = pg1.Chief;
            // Each signature date is spread over six cells in the same row, read from six separate
            // properties.
            ws.Range["CO37"].Value = pg1.ChiefDateD1;
            ws.Range["CS37"].Value = pg1.ChiefDateD2;
            ws.Range["CY37"].Value = pg1.ChiefDateM1;
            ws.Range["DC37"].Value = pg1.ChiefDateM2;
            ws.Range["DQ37"].Value = pg1.ChiefDateY1;
            ws.Range["DU37"].Value = pg1.ChiefDateY2;

            ws.Range["BF40"].Value = pg1.ChiefDiv;
            ws.Range["CO42"].Value = pg1.ChiefDivDateD1;
            ws.Range["CS42"].Value = pg1.ChiefDivDateD2;
            ws.Range["CY42"].Value = pg1.ChiefDivDateM1;
            ws.Range["DC42"].Value = pg1.ChiefDivDateM2;
            ws.Range["DQ42"].Value = pg1.ChiefDivDateY1;
            ws.Range["DU42"].Value = pg1.ChiefDivDateY2;

            ws.Range["I42"].Value = pg1.ChSubDoc;

            ws.Range["AF44"].Value = pg1.Acntg;
            ws.Range["CO46"].Value = pg1.AcntgDateD1;
            ws.Range["CS46"].Value = pg1.AcntgDateD2;
            ws.Range["CY46"].Value = pg1.AcntgDateM1;
            ws.Range["DC46"].Value = pg1.AcntgDateM2;
            ws.Range["DQ46"].Value = pg1.AcntgDateY1;
            ws.Range["DU46"].Value = pg1.AcntgDateY2;
    
            ws.Range["BF49"].Value = pg1.AcntgDiv;
            ws.Range["CO51"].Value = pg1.AcntgDivDateD1;
            ws.Range["CS51"].Value = pg1.AcntgDivDateD2;
            ws.Range["CY51"].Value = pg1.AcntgDivDateM1;
            ws.Range["DC51"].Value = pg1.AcntgDivDateM2;
            ws.Range["DQ51"].Value = pg1.AcntgDivDateY1;
            ws.Range["DU51"].Value = pg1.AcntgDivDateY2;
    
            ws.Range["I51"].Value = pg1.AcSubDoc;

            ws.Range["AR53"].Value = pg1.FNAME;
            ws.Range["CO55"].Value = pg1.FNAMEDateD1;
            ws.Range["CS55"].Value = pg1.FNAMEDateD2;
            ws.Range["CY55"].Value = pg1.FNAMEDateM1;
            ws.Range["DC55"].Value = pg1.FNAMEDateM2;
            ws.Range["DQ55"].Value = pg1.FNAMEDateY1;
            ws.Range["DU55"].Value = pg1.FNAMEDateY2;

            //Получение года отчета
            Int32 rptYear = AppFacade.TheBusinessLayer.CalcPaymentLogic.GetCalcPayment(cpId, x => x.RptYear);
            // Code and OKTMO of the common OKATO entry; they replace the code of the first "45"
            // record when CommonHelper.UseCommonOkatoMsk is set.
            var commonOkatoMsk = AppFacade.TheBusinessLayer.GeneralLogic.GetOkato(CommonHelper.CommonOkatoMskId, x => x.Select(t => new { t.Code, t.OktmoCode }));

            // Null section sums are mapped to 0 so the group totals below stay defined. Ordering
            // by LineNum fixes both the group order and the order of records inside each group.
            var cpOkatoTotalList = AppFacade.TheBusinessLayer.CpTotalOkatoLogic.GetCpTotalOkatosByCp(cpId, q => q.Select(t => new CpTotalOkato
            {
                Id = t.Id,
                LineNum = t.LineNum,
                Code = t.Okato.Code,
                OktmoCode = t.Okato.OktmoCode,
                OrgName = t.CalcPayment.Organization.Sname,
                Bcc = t.BudgetClassCode.Code,
                SAction = t.SAction ?? 0,
                SSocial = t.SSocial ?? 0,
                SSewage = t.SSewage ?? 0
            })).OrderBy(t => t.LineNum).ToList();

            // Each record normally forms its own group. With the common-OKATO flag set, a record
            // whose code starts with "45" joins the first group whose first entry's code starts
            // with "45". If no such group exists yet, the record takes the common code and OKTMO
            // and starts one. Later "45" records can join that group only if the common code
            // itself begins with "45".
            List<List<CpTotalOkato>> okatoGroupList = new List<List<CpTotalOkato>>();
            foreach (CpTotalOkato cp in cpOkatoTotalList)
            {
                List<CpTotalOkato> okatoGroup = null;
                if (CommonHelper.UseCommonOkatoMsk && cp.Code.Substring(0, 2) == "45")
                {
                    okatoGroup = okatoGroupList.FirstOrDefault(t => t[0].Code.Substring(0, 2) == "45");

                    if (okatoGroup == null)
                    {
                        cp.Code = commonOkatoMsk.Code;
                        cp.OktmoCode = commonOkatoMsk.OktmoCode;
                    }
                }

                if (okatoGroup == null)
                {
                    okatoGroupList.Add(new List<CpTotalOkato> { cp });
                }
                else
                {
                    okatoGroup.Add(cp);
                }
            }

            object[,] objData;
            // Keyed by list reference. Each appended sheet overwrites the entry, so it ends up
            // holding the group's last sheet.
            var groupSheets = new Dictionary<List<CpTotalOkato>, IWorksheet>();

            foreach (var okatoList in okatoGroupList)
            {
                // For example, records with SAction 100, SSocial 20 and SSewage 5 plus another
                // with 0, 0, 10 give a remainder of 135.
                remainder = okatoList.Sum(t => t.SAction + t.SSocial + t.SSewage);

                // Before 2012, one sheet per group is built with all five section flags set.
                if (rptYear < 2012)
                {
                    var pg2 = new Page2(pageCount);

                    pg2.Remainder = remainder;
                    pg2.GetData(okatoList, new Boolean[] { true, true, true, true, true });

                    // 46 × 20 matches the target range of zero-based rows 5–50 and columns 11–30.
                    // Unfilled cells stay null.
                    objData = new object[46, 20];

                    for (Int32 i = 0; i < rowList.Count; i++)
                    {
                        var j = rowList[i];

                        // d is an exclusive bound: row 0 reads Bcc1..Bcc20 (20 columns), row 2
                        // reads Okato1..Okato11, and every other row reads prefix1..prefix12.
                        if (j == 0)
                            d = 21;
                        else if (j == 2) // Пропускаем пустую строку
                            d = 12;
                        else
                            d = 13;

                        for (Int32 k = 1; k < d; k++)
                        {
                            // If a property name is missing on Page2, GetProperty returns null and
                            // the GetValue call throws.
                            objData[rowList[i], k - 1] = pg2.GetType().GetProperty(ppt[i] + k).GetValue(pg2, null);
                        }
                    }

                    // The template is reread for every sheet so each copy starts from an unfilled
                    // page.
                    s = assembly.GetManifestResourceStream("BelneVia.Resources.page2.xls");
                    buf = new byte[s.Length];
                    s.Read(buf, 0, (int)s.Length);

                    var wb = workbookSet.Workbooks.OpenFromMemory(buf);

                    var sh2 = wb.Worksheets[0];

                    // The copy goes after the current last sheet, which is why the next line can
                    // take the last sheet as the new page.
                    sh2.CopyAfter(workbook.Worksheets[workbook.Worksheets.Count - 1]);

                    ws = workbook.Worksheets[workbook.Worksheets.Count - 1];
                    // In this branch a "45" group's first entry already carries the common code
                    // when the flag is set, so the name uses it.
                    ws.Name = "стр.2 " + okatoList[0].Code;
                    groupSheets[okatoList] = ws;

                    ws.Range["AE1"].Value = pg2.PageNum1;
                    ws.Range["AF1"].Value = pg2.PageNum2;
                    // The whole block is written in one assignment from the 2-D array.
                    ws.Range[5, 11, 50, 30].Value = objData;

                    pageCount++;
                }
                else
                {
                    // перебираем страницы отчета
                    for (Int32 i = 0; i < 5; i++)
                    {
                        // проверка странич отчета на основе страниц АИ
                        foreach (var record in okatoList)
                        {
                            // Sections 0 and 4 both query stationary-object emissions, differing
                            // only in the boolean argument. Sections 1–3 use the vehicle, water
                            // and waste logic.
                            switch(i)
                            {
                                case 0:
                                    chkRes = AppFacade.TheBusinessLayer.CpStatObjEmissLogic.IsExist(record.Id, false);
                                    break;
                                case 1:
                                    chkRes = AppFacade.TheBusinessLayer.CpVehiclesEmissLogic.IsExist(record.Id);
                                    break;
                                case 2:
                                    chkRes = AppFacade.TheBusinessLayer.CpWaterPaymentLogic.IsExist(record.Id);
                                    break;
                                case 3:
                                    chkRes = AppFacade.TheBusinessLayer.CpWastePaymentLogic.IsExist(record.Id);
                                    break;
                                case 4:
                                    chkRes = AppFacade.TheBusinessLayer.CpStatObjEmissLogic.IsExist(record.Id, true);
                                    break;
                            }

                            // прерываем цикл, если есть хоть одна загряза по странице
                            if (chkRes)
                                break;
                        }

                        // если есть загрузки данных
                        if (chkRes)
                        {
                            // A sheet is added only for sections where at least one record in the
                            // group has data.
                            var pg2 = new Page2(pageCount);

                            pg2.Remainder = remainder;

                            // Only the current section's flag is set, so this page's data is
                            // limited to section i.
                            Boolean[] chkParams = new Boolean[5];
                            chkParams[i] = true;

                            // получаем данные
                            pg2.GetData(okatoList, chkParams);
                            // The remainder left after this section's page becomes the starting
                            // remainder of the next section's page in the same group.
                            remainder = pg2.Remainder;

                            objData = new object[46, 20];

                            for (Int32 j = 0; j < rowList.Count; j++)
                            {
                                var k = rowList[j];

                                if (k == 0)
                                    d = 21;
                                else if (k == 2) // Пропускаем пустую строку
                                    d = 12;
                                else
                                    d = 13;

                                for (Int32 l = 1; l < d; l++)
                                {
                                    objData[rowList[j], l - 1] = pg2.GetType().GetProperty(ppt[j] + l).GetValue(pg2, null);
                                }
                            }

                            s = assembly.GetManifestResourceStream("BelneVia.Resources.page2.xls");
                            buf = new byte[s.Length];
                            s.Read(buf, 0, (int)s.Length);

                            var wb = workbookSet.Workbooks.OpenFromMemory(buf);

                            var sh2 = wb.Worksheets[0];

                            sh2.CopyAfter(workbook.Worksheets[workbook.Worksheets.Count - 1]);

                            ws = workbook.Worksheets[workbook.Worksheets.Count - 1];
                            // For example, group code X with data in section 2 gives "стр.2 X-3",
                            // and section 4 gives "стр.2 X-7".
                            ws.Name = "стр.2 " + (CommonHelper.UseCommonOkatoMsk && okatoList[0].Code.Substring(0, 2) == "45" ? commonOkatoMsk.Code : okatoList[0].Code) + "-" + pageNums[i];
                            groupSheets[okatoList] = ws;

                            ws.Range["AE1"].Value = pg2.PageNum1;
                            ws.Range["AF1"].Value = pg2.PageNum2;
                            ws.Range[5, 11, 50, 30].Value = objData;

                            pageCount++;
                        }
                    }
                }
            }

            // These totals are written to the last sheet added for the group, or to ws when the
            // group added no page.
            foreach (var OkatoList in okatoGroupList)
            {
                List<string> okatoIds = OkatoList.Select(t => t.Id).ToList();
                IWorksheet groupSheet;
                // When the group has no sheet, ws still points to the last sheet written by any
                // earlier group, or to page 1 if no page-2 sheet was added.
                if (groupSheets.TryGetValue(OkatoList, out groupSheet))
                    ws = groupSheet;
                // The nth record of the group (1-based) writes its emission sum to C(72+n) and its
                // organisation name to D(72+n), so the first record goes to row 73.
                strCount = 1;
                OkatoList.ForEach(x =>
                {
                    decimal sum = AppFacade.TheBusinessLayer.CpAddEmissLogic.GetEmissSumByCpOkato(x.Id);
                    ws.Range["C" + (strCount + 72)].Value = sum;
                    ws.Range["D" + (strCount + 72)].Value = x.OrgName;
                    strCount += 1;
                });

                // Volume records start at row 84. The counter advances even when a record has no
                // entry, so each row stays tied to the record's position.
                strCount = 1;
                OkatoList.ForEach(x =>
                {
                    VolumeMeasureRecord volumeMeasureRecord = AppFacade.TheBusinessLayer.VolumeMeasureRecordLogic.GetByCpOkatoId(x.Id, t => t);
                    if (volumeMeasureRecord != null)
                    {
                        ws.Range["C" + (strCount + 83)].Value = volumeMeasureRecord.SumEmiss;
                        ws.Range["D" + (strCount + 83)].Value = x.OrgName;
                    }
                    strCount += 1;
                });

                // Transmitted volumes start at row 87, one row per record position.
                strCount = 1;
                OkatoList.ForEach(x =>
                {
                    VolumeTransmitRecord volumeTransmitRecord = AppFacade.TheBusinessLayer.VolumeTransmitRecordLogic.GetByCpOkatoId(x.Id, t => t);
                    if (volumeTransmitRecord != null)
                    {
                        ws.Range["C" + (strCount + 86)].Value = volumeTransmitRecord.SumVolume;
                        ws.Range["D" + (strCount + 86)].Value = x.OrgName;
                    }
                    strCount += 1;
                });

                // Water pay-out summaries start at row 90, one row per record position.
                strCount = 1;
                OkatoList.ForEach(x =>
                {
                    RateWaterPayOut rateWaterPayOut = AppFacade.TheBusinessLayer.RateWaterPayOutLogic.GetByCpOkatoId(x.Id, t => t);
                    if (rateWaterPayOut != null)
                    {
                        ws.Range["C" + (strCount + 89)].Value = rateWaterPayOut.Summary;
                        ws.Range["D" + (strCount + 89)].Value = x.OrgName;
                    }
                    strCount += 1;
                });
            }

            // Page 1 is made the selected sheet before saving, since the page-2 copies were added
            // after it.
            workbook.Worksheets[0].Select();
            // Excel8 writes the binary .xls format to the given path.
            workbook.SaveAs(fileName, FileFormat.Excel8);
        }

        #endregion
    }
}
