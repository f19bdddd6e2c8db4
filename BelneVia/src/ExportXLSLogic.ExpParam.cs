/*
 * Builds an Excel workbook in memory from embedded .xls templates and returns its bytes.
 * Page01_logic fills the first sheet. Then, for each territory returned by GetCpOkatoEx, one sheet
 * is added per water payment marked as having facts (page5 template), and two sheets per waste
 * payment in the production-and-consumption waste category (page6, then page7). Each sheet is a
 * template copied after the current last sheet, so the newest sheet is found at index Count - 1;
 * it is then filled by inserting rows, writing value arrays, merging cells and adding SUM
 * formulas. The locals s, buf, ws, range and strCount are reused across all loops, and strCount
 * restarts at 1 for the waste section.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenbeZa.BusinessLayer.ApplicationFacade;
using CaltaVia;
using SpreadsheetGear;
using System.IO;
using DalsaZo;
using BelneVia.Model;

namespace BelneVia
{
    public partial class ExportXLSLogic : IExportXLSLogic
    {
        public byte[] Export(ExpParam expParam)
        {
            // Left and right columns of the page5 document block; the last row number is appended
            // when the block is written, so for two documents it becomes C6:U7, 19 columns wide to
            // match objData.
            string strC1 = "C6:U";
            // Sequence number in sheet names. It is not reset per territory, so within a section
            // the numbering runs on across territories and names stay unique even if two
            // territories share a code.
            int strCount = 1;
            int pageCount = 1;                                                          //The current page number
            System.IO.Stream s = null;
            byte[] buf = null;
            SpreadsheetGear.IWorkbookSet workbookSet = SpreadsheetGear.Factory.GetWorkbookSet();
            SpreadsheetGear.IWorkbook workbook;
            SpreadsheetGear.IRange range = null;
            SpreadsheetGear.IWorksheet ws = null;
            List<CpTotalOkato> OkatoList;
            int rowStart, rowEnd;
            object[,] objData;
            // The page templates are read from the manifest resources of the assembly loaded from
            // %windir%\temp\XLSWrk\BelneVia.dll.
            System.Reflection.Assembly ResAssembly = System.Reflection.Assembly.LoadFile(Environment.GetEnvironmentVariable("windir") + @"\temp\XLSWrk\BelneVia.dll");
            workbook = workbookSet.Workbooks.Add();     //создали общий Workbook для всех страниц
            //First sheet is page 1
            Page01_logic(expParam, ResAssembly, workbook, workbookSet, s, ref buf, ref range, ref ws);

            // The same territory list drives both the water section and the waste section.
            OkatoList = TheCpLogic.CpFsLogic.GetCpOkatoEx(expParam.Year, expParam.Period, expParam.RPNId);

            //Страница 5 вод.- сброс сточных вод на очистные сооружения (накопителя, поля фильтрации)
            foreach (var okato in OkatoList)
            {
                //получаем все водопользования в данной ОКАТО , у которых установлена отметка Есть факты 
                ICpWaterPaymentLogic iCpWaterPaymentLogic = TheBusinessLayer.CpWaterPaymentLogic;
                string okatoId = okato.Id;
                // Keeps only payments whose CdHasFact is 1 and projects each to a p<string,
                // string, bool> with only Id set; it is handed to GetCpWaterPaymentsByOkato
                // together with okatoId.
                Func<IQueryable<CpWaterPaymentEntity>, IQueryable<p<string, string, bool>>> selector = delegate(IQueryable<CpWaterPaymentEntity> w) {
                    return from e in w where (e.CdHasFact == 1) select new p<string, string, bool> { Id = e.Id };
                };
                foreach (var wp in iCpWaterPaymentLogic.GetCpWaterPaymentsByOkato<p<string, string, bool>>(okatoId, selector))
                {
                    Page5 page5 = new Page5(pageCount);
                    page5.GetData(wp.Id);

                    // Копируем в конец существующий шаблон страницы 1 формата , когда есть факты
                    s = ResAssembly.GetManifestResourceStream("BelneVia.Resources.page5.xls");
                    buf = new byte[s.Length];
                    s.Read(buf, 0, (int)s.Length);
                    // A fresh template workbook is opened from the byte array for every payment;
                    // its first sheet is copied after the current last sheet, which makes the copy
                    // the last sheet that the next line picks up.
                    workbookSet.Workbooks.OpenFromMemory(buf).Worksheets[0].CopyAfter(workbook.Worksheets[workbook.Worksheets.Count - 1]);
                    ws = workbook.Worksheets[workbook.Worksheets.Count - 1];
                    // The name takes the code of the current territory, and strCount keeps
                    // sheet names unique.
                    ws.Name = "вод. " + okato.Code + "-" + strCount;
                    // Unless SignAllCalcPages is set, rows 20 through 23 of the template are
                    // removed whole before any data is placed.
                    if (!CommonHelper.SignAllCalcPages)
                        ws.Range["A20:AD23"].EntireRow.Delete();
                    // Only one of N8 or V8 is written: ObjOut goes to V8 only when ObjTerr is
                    // null.
                    if (page5.ObjTerr != null)
                        ws.Range["N8"].Value = page5.ObjTerr;               //Использования н/з
                    else
                        ws.Range["V8"].Value = page5.ObjOut;                //Использования вне зоны ПСВ
                    ws.Range["P11"].Value = page5.LocAddr;          //Местоположение объекта
                    // First fact row, 1-based. Each document beyond the first pushes the template
                    // down one row, so one document gives 17 and two give 18; with none it starts
                    // at 16 and is raised to 17 below, since the template's single document row
                    // stays in place.
                    rowStart = 16 + page5.Page5Docs.Count;
                    if (page5.Page5Docs.Count > 0)                   //Если есть согласования с Рыбводством, Роском... заполняем
                    {
                        // The 19 columns map to C through U; only offsets 0, 1, 3, 4, 17 and 18
                        // are set, that is columns C, D, F, G, T and U, holding the labels and
                        // values for each document.
                        objData = new object[page5.Page5Docs.Count, 19];
                        for (int i = 0; i < page5.Page5Docs.Count; i++)
                        {
                            objData[i, 0] = "Разрешение на сброс от";
                            objData[i, 1] = page5.Page5Docs[i].Date;
                            objData[i, 3] = "№";
                            objData[i, 4] = page5.Page5Docs[i].Number;
                            objData[i, 17] = "Срок действия";
                            objData[i, 18] = page5.Page5Docs[i].Period;
                        }
                        // Inserting n - 1 rows at row 6 grows the template's document area from
                        // one row to n rows before the array is written.
                        for (int i = 1; i < page5.Page5Docs.Count; i++)
                            ws.Range["A6"].EntireRow.Insert();
                        // Target range is C6:U(5 + n), e.g. C6:U8 for three documents, matching
                        // objData row for row.
                        ws.Range[strC1 + (5 + page5.Page5Docs.Count).ToString()].Value = objData;
                    }
                    else
                    {
                        rowStart++;
                    }
                    // Inclusive last fact row; with three facts starting at 17 it is 19. With no
                    // facts it is rowStart - 1, but then the block below is skipped.
                    rowEnd = rowStart + page5.Page5Facts.Count - 1;
                    if (page5.Page5Facts.Count > 0)                   //Если есть факты, то добавляем их
                    {
                        // Cells[row, column] is zero-based, so this inserts above sheet row
                        // rowStart + 1, i.e. below the first fact row, pushing the rows under it
                        // down by facts - 1.
                        for (int i = 1; i < page5.Page5Facts.Count; i++)
                            ws.Cells[rowStart, 0].EntireRow.Insert();
                        // Fact values fill columns B through AB on rows rowStart to rowEnd, one
                        // row per Page5FactRow converted by List2Array.
                        range = ws.Cells["B" + rowStart.ToString() + ":AB" + rowEnd.ToString()];
                        range.Value = List2Array<Page5FactRow>(page5.Page5Facts);
                        range.Borders[(BordersIndex)6].LineStyle = (LineStyle)6;
                        ws.Cells["AB" + rowStart.ToString() + ":AD" + rowEnd.ToString()].Borders[(BordersIndex)6].LineStyle = (LineStyle)6;
                        range.EntireRow.AutoFit();
                        // Zero-based again: this writes 1 into column A of the first fact row;
                        // with more than one fact that cell is then auto-filled down to rowEnd.
                        ws.Range[rowStart - 1, 0].Value = 1;
                        if (page5.Page5Facts.Count > 1)
                            ws.Cells["A" + rowStart.ToString()].AutoFill(ws.Cells["A" + rowStart.ToString() + ":A" + rowEnd.ToString()], (AutoFillType)10);
                        // The first fact row is the template row itself and is not merged here;
                        // only the rows after it get these merges.
                        for (int i = rowStart + 1; i <= rowEnd; i++)
                        {
                            ws.Range["F" + i.ToString() + ":I" + i.ToString()].Merge();
                            ws.Range["J" + i.ToString() + ":M" + i.ToString()].Merge();
                            ws.Range["N" + i.ToString() + ":P" + i.ToString()].Merge();
                            ws.Range["V" + i.ToString() + ":W" + i.ToString()].Merge();
                            ws.Range["AB" + i.ToString() + ":AD" + i.ToString()].Merge();
                        }
                        // Totals go in the row just below the facts; with facts in rows 17 to 19,
                        // Y20 gets =SUM(Y17:Y19), and likewise for Z, AA and AB.
                        ws.Range["Y" + (rowEnd + 1).ToString()].Formula = string.Format("=SUM(Y{0}:Y{1})", rowStart.ToString(), rowEnd.ToString());
                        ws.Range["Z" + (rowEnd + 1).ToString()].Formula = string.Format("=SUM(Z{0}:Z{1})", rowStart.ToString(), rowEnd.ToString());
                        ws.Range["AA" + (rowEnd + 1).ToString()].Formula = string.Format("=SUM(AA{0}:AA{1})", rowStart.ToString(), rowEnd.ToString());
                        ws.Range["AB" + (rowEnd + 1).ToString()].Formula = string.Format("=SUM(AB{0}:AB{1})", rowStart.ToString(), rowEnd.ToString());
                    }
                    strCount++;
                    // Row 1 is deleted only after all fixed addresses have been used, so every
                    // address above refers to the template layout before the sheet shifts up one
                    // row.
                    ws.Range["A1"].EntireRow.Delete();
                }
            }
            // -------------------------------------------------------------------
            // Страница 6 отх.- сброс сточных вод на рельеф - часть 1
            strCount = 1;
            foreach (var okato in OkatoList)
            {
                //получаем все отходопользования в данной ОКАТО , которые не относятся к СВ (сточным водам)
                ICpWastePaymentLogic iCpWastePaymentLogic = TheBusinessLayer.CpWastePaymentLogic;
                string okatoId = okato.Id;
                byte wPayType = 0;  // НЕ РЫБОХОЗЯЙСТВЕННОЕ ОТХОДОПОЛЬЗОВАНИЕ  
                Func<IQueryable<CpWastePaymentEntity>, IQueryable<p<string, string, bool>>> selector = delegate(IQueryable<CpWastePaymentEntity> w)
                {
                    // Only payments whose WpCategory equals this exact text are kept; each becomes
                    // a p with only Id set.
                    return from e in w where (e.WpCategory == "Отходы производства и потребления") select new p<string, string, bool> { Id = e.Id };
                };
                // Each payment yields two sheets, named with suffix -1 (page6) and -2 (page7) and
                // sharing one strCount value.
                foreach (var wp in iCpWastePaymentLogic.GetCpWastePaymentsByOkato<p<string, string, bool>>(okatoId, wPayType, selector))
                {
                    Page6 page6 = new Page6();
                    page6.GetData(wp.Id);
                    
                    // Копируем в конец существующий шаблон страницы 1 формата , когда есть факты
                    s = ResAssembly.GetManifestResourceStream("BelneVia.Resources.page6.xls");
                    buf = new byte[s.Length];
                    s.Read(buf, 0, (int)s.Length);
                    workbookSet.Workbooks.OpenFromMemory(buf).Worksheets[0].CopyAfter(workbook.Worksheets[workbook.Worksheets.Count - 1]);
                    ws = workbook.Worksheets[workbook.Worksheets.Count - 1];
                    ws.Name = "отх. " + okato.Code + "-" + strCount + "-1";
                    // As on page5, but here rows 26 through 29 are dropped when SignAllCalcPages
                    // is false.
                    if (!CommonHelper.SignAllCalcPages)
                        ws.Range["A26:X29"].EntireRow.Delete();
                    // RegnumWso and LocAddr are written only when not null; otherwise the template
                    // cells are left as they are.
                    if (page6.RegnumWso != null)
                        ws.Range["P7"].Value = page6.RegnumWso;
                    ws.Range["P9"].Value = page6.ObjName;
                    if (page6.LocAddr != null)
                        ws.Range["P11"].Value = page6.LocAddr;
                    if (page6.IndZone != null)              //Для типа отходов
                        ws.Range["N13"].Value = page6.IndZone;          //поcеления
                    else
                        ws.Range["T13"].Value = page6.NotIndZone;       //не поселения
                    // IndSpec goes to N16; only when it is null is NotIndSpec written to T16
                    // instead.
                    if (page6.IndSpec != null)
                        ws.Range["N16"].Value = page6.IndSpec;
                    else
                        ws.Range["T16"].Value = page6.NotIndSpec;
                    // Same scheme as page5 with a base of 22: one document gives 23, two give 24,
                    // and none gives 23 after the increment below.
                    rowStart = 22 + page6.Page6Docs.Count;
                    if (page6.Page6Docs.Count > 0)                   //Если есть согласования с Рыбводством, Роском... заполняем
                    {
                        // The seven columns map to P through V; offsets 0, 2, 3 and 6 land in P,
                        // R, S and V.
                        objData = new object[page6.Page6Docs.Count, 7];
                        for (int i = 0; i < page6.Page6Docs.Count; i++)
                        {
                            objData[i, 0] = page6.Page6Docs[i].Date;
                            objData[i, 2] = "№";
                            objData[i, 3] = page6.Page6Docs[i].Number;
                            objData[i, 6] = page6.Page6Docs[i].Period;
                        }
                        for (int i = 1; i < page6.Page6Docs.Count; i++)
                            ws.Range["A6"].EntireRow.Insert();
                        // For two documents one row is inserted at row 6 and the array goes to
                        // P5:V6.
                        ws.Range["P5:V" + (4 + page6.Page6Docs.Count).ToString()].Value = objData;
                    }
                    else
                    {
                        rowStart++;                   //Перенос фактов для 5 страницы на их предыдущую строку
                    }
                    rowEnd = rowStart + page6.Page6Facts.Count - 1;
                    if (page6.Page6Facts.Count > 0)                   //Если есть факты, то добавляем их
                    {
                        // As on page5, rows are inserted below the first fact row; values then
                        // fill A through X.
                        for (int i = 1; i < page6.Page6Facts.Count; i++)
                            ws.Cells[rowStart, 0].EntireRow.Insert();
                        range = ws.Cells["A" + rowStart.ToString() + ":X" + rowEnd.ToString()];
                        range.Value = List2Array<Page6FactRow>(page6.Page6Facts);
                        range.Borders[(BordersIndex)6].LineStyle = (LineStyle)6;
                        range.Borders[(BordersIndex)7].LineStyle = (LineStyle)6;

                        range.EntireRow.AutoFit();
                        // Numbering in column A works as on page5; no total row is written for
                        // this sheet.
                        ws.Range[rowStart - 1, 0].Value = 1;
                        if (page6.Page6Facts.Count > 1)
                            ws.Cells["A" + rowStart.ToString()].AutoFill(ws.Cells["A" + rowStart.ToString() + ":A" + rowEnd.ToString()], (AutoFillType)10);
                        for (int i = rowStart + 1; i <= rowEnd; i++)
                        {
                            ws.Range["E" + i.ToString() + ":H" + i.ToString()].Merge();
                            ws.Range["I" + i.ToString() + ":L" + i.ToString()].Merge();
                            ws.Range["M" + i.ToString() + ":P" + i.ToString()].Merge();
                            ws.Range["T" + i.ToString() + ":U" + i.ToString()].Merge();
                        }
                    }
                    // Removes row 1 of the page6 sheet once it is filled; the page7 sheet follows
                    // for the same payment.
                    ws.Range["A1"].EntireRow.Delete();

                    // Копируем в конец существующий шаблон страницы 2 формата , когда есть факты
                    Page7 page7 = new Page7(pageCount);
                    page7.GetData(wp.Id);
                    s = ResAssembly.GetManifestResourceStream("BelneVia.Resources.page7.xls");
                    buf = new byte[s.Length];
                    s.Read(buf, 0, (int)s.Length);
                    workbookSet.Workbooks.OpenFromMemory(buf).Worksheets[0].CopyAfter(workbook.Worksheets[workbook.Worksheets.Count - 1]);
                    ws = workbook.Worksheets[workbook.Worksheets.Count - 1];
                    ws.Name = "отх. " + okato.Code + "-" + strCount + "-2";
                    if (!CommonHelper.SignAllCalcPages)
                        ws.Range["A26:X29"].EntireRow.Delete();
                    // Page7 shows no documents of its own, but it takes rowStart from page6's
                    // document count and inserts the same number of rows at row 5, so its fact
                    // rows start at the same row as page6's.
                    rowStart = 22 + page6.Page6Docs.Count;
                    if (page6.Page6Docs.Count > 0)                   //Если есть согласования с Рыбводством, Роском... заполняем
                    {
                        for (int i = 1; i < page6.Page6Docs.Count; i++)
                            ws.Range["A5"].EntireRow.Insert();
                    }
                    else
                    {
                        rowStart++;                   //Перенос фактов для 5 страницы на их предыдущую строку
                    }
                    // rowEnd is set only inside this block; when page7 has no facts it is not
                    // recomputed, and nothing after it in this iteration uses it.
                    if (page7.Page7Facts.Count > 0)                   //Если есть факты, то добавляем их
                    {
                        rowEnd = rowStart + page7.Page7Facts.Count - 1;
                        for (int i = 1; i < page7.Page7Facts.Count; i++)
                            ws.Cells[rowStart, 0].EntireRow.Insert();
                        // Values span A through Z on each fact row.
                        range = ws.Cells["A" + rowStart.ToString() + ":Z" + rowEnd.ToString()];
                        range.Value = List2Array<Page7FactRow>(page7.Page7Facts);
                        range.EntireRow.AutoFit();
                        for (int i = rowStart + 1; i <= rowEnd; i++)
                        {
                            ws.Range["V" + i.ToString()].Borders[(BordersIndex)4].Weight = (BorderWeight)2;
                            ws.Range["E" + i.ToString() + ":G" + i.ToString()].Merge();
                            ws.Range["H" + i.ToString() + ":L" + i.ToString()].Merge();
                            ws.Range["M" + i.ToString() + ":O" + i.ToString()].Merge();
                            ws.Range["V" + i.ToString() + ":X" + i.ToString()].Merge();
                        }
                        ws.Range["T" + (rowEnd + 1).ToString()].Formula = string.Format("=SUM(T{0}:T{1})", rowStart.ToString(), rowEnd.ToString());
                        ws.Range["U" + (rowEnd + 1).ToString()].Formula = string.Format("=SUM(U{0}:U{1})", rowStart.ToString(), rowEnd.ToString());
                        // Unlike T and U, the V total sums the block V through X, e.g.
                        // =SUM(V17:X19) for facts in rows 17 to 19.
                        ws.Range["V" + (rowEnd + 1).ToString()].Formula = string.Format("=SUM(V{0}:X{1})", rowStart.ToString(), rowEnd.ToString());
                    }
                    strCount++;
                    // As on page5, row 1 is removed last.
                    ws.Range["A1"].EntireRow.Delete();
                    
                }
            }
            // -------------------------------------------------------------------

            workbook.ErrorCells = ErrorCells.Automatic;
            // Before saving, A3 is made the active cell of whichever sheet is active.
            workbook.ActiveSheet.Range["A3"].Activate();

            // Excel8 is the binary .xls format; buf is reused to hold the saved bytes that are
            // returned.
            buf = workbook.SaveToMemory(FileFormat.Excel8);
            return buf;
        }
    }
}
