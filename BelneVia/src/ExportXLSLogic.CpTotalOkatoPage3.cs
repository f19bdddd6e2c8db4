/*
 * Builds the air-emissions statistics workbook for one total record and writes it to a caller's
 * stream as an Excel 97-2003 file. It opens an embedded template, then walks the record's
 * territories in code order and the emission rows of each. For each head object not yet handled,
 * it copies a fresh sheet template to the end of the workbook and fills it from a Page3 data
 * object. The filling runs as a chain of row insertions whose row counters (rowStart, rowEnd,
 * objIndex) are carried from one block to the next, so each block's addresses depend on every
 * insertion made above it. The set of processed head objects and the sheet counter are shared by
 * all territories.
 */
namespace BelneVia
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Reflection;

  using SpreadsheetGear;
  using FenbeZa;
  using FenbeZa.BusinessLayer.ApplicationFacade;
  using DalsaZo;
  using LinqCtx = CaltaVia;
  using LinqModel = BelneVia.Model;
public partial class ExportXLSLogic : IExportXLSLogic
  {
      #region Формы государственной статистической отчетности 2-тп (воздух на Страницу 3)
      /// <summary>
      /// Writes into outputStream without closing it. If the record has no territories, the output
      /// is just the opening template.
      /// </summary>
      public void CpTotalOkato3pageExportTo(System.IO.Stream outputStream, LinqCtx.CpTotalEntity cp)
      {
          Assembly resAssembly = GetType().Assembly;
          IWorkbookSet workbookSet;
          IWorkbook workbook;
          IWorksheet ws;
          byte[] buf;
          Stream s;

          workbookSet = SpreadsheetGear.Factory.GetWorkbookSet();
          // Sets the separator SpreadsheetGear uses when it parses formula text for this workbook
          // set.
          workbookSet.Formulas.ListSeparator = ";";

          // The first workbook comes from the page33 template. Every generated sheet is appended
          // after its last sheet.
          workbook = workbookSet.Workbooks.OpenFromMemory(resAssembly.GetManifestResourceStream("BelneVia.Resources.Declaration.page33.xls"));

          // Fetches all territory rows of the record, projected as themselves, with no filter,
          // ordered by Code. That order sets the order of the generated sheets.
          List<LinqModel.CpTotalOkato> OkatoList = TheBusinessLayer.CpTotalOkatoLogic.GetCpTotalOkatoList<LinqModel.CpTotalOkato>
          (
              cp.Id,
              (LinqModel.CpTotalOkato t) => t,
              tt => true,
              tt =>
                  from t in tt
                  orderby t.Code
                  select t
          );

          if ((OkatoList != null) && (OkatoList.Count > 0))
          {
              // Both arrays are indexed by an emission's ApgEmiss. One gives the resource name
              // suffix of the sheet template, the other the sheet name prefix.
              string[] epn = new String []{ "33", "34", "35", "36" }; // Шаблоны отчета
              string[] wsn = new String []{ "33 Стац. ист.Фед.-", "34 Стац. ист.Субъек.-", "35 Передв. ист.Фед.-", "36 Передв. ист.Субъек.-" }; // Имя страницы
              ws = workbook.Worksheets[workbook.Worksheets.Count - 1];

              object[,] objData;
              IRange range;
              int rowStart;
              int rowEnd;

              int pageCount = 0;

              // Records head objects that already have a sheet. It is declared outside the
              // territory loop, so a head object met again under a later territory is skipped.
              List<string> ProcessedObjIdListStat = new List<string>();
              int strCount;
              // Appended to each sheet name and incremented once per generated sheet, starting at
              // 1.
              strCount = 1;
              OkatoList.ForEach(okato =>
              {
                  List<EmissRow<string, string, byte, bool, string>> emisses;
                  // Only Id, HeadObjId and ApgEmiss are loaded for each emission of the current
                  // territory.
                  emisses = TheBusinessLayer.CpStatObjEmissLogic.GetCpStatObjEmissesByOkato<EmissRow<string, string, byte, bool, string>>
                  (
                      okato.Id,
                      tt =>
                          from t in tt
                          select new EmissRow<string, string, byte, bool, string>
                          {
                              Id = t.Id,
                              HeadObjId = t.HeadObjId,
                              ApgEmiss = t.ApgEmiss
                          }
                  );

                  foreach (EmissRow<string, string, byte, bool, string> emiss in emisses.OrderBy(t => t.ApgEmiss))
                  {
                      LinqModel.Declaration.Page3 pg = new LinqModel.Declaration.Page3(pageCount);
                      // Only emissions whose head object has no sheet yet and whose ApgEmiss is 0
                      // produce a sheet. All the filling below belongs to this branch.
                      if (!ProcessedObjIdListStat.Contains(emiss.HeadObjId) && emiss.ApgEmiss == 0)
                      {
                          pg.GetData(emiss.Id, emiss.HeadObjId, cp.Id);
                          // The template is read fully into a byte buffer, opened as its own
                          // workbook, and its first sheet is copied after the current last sheet.
                          s = resAssembly.GetManifestResourceStream("BelneVia.Resources.Declaration.page" + epn[emiss.ApgEmiss] + ".xls");
                          buf = new byte[s.Length];
                          s.Read(buf, 0, (int)s.Length);
                          SpreadsheetGear.IWorksheet ws1 = workbookSet.Workbooks.OpenFromMemory(buf).Worksheets[0];
                          ws1.CopyAfter(workbook.Worksheets[workbook.Worksheets.Count - 1]);
                          // ws is reset to the copy so that every range below addresses the new
                          // sheet.
                          ws = workbook.Worksheets[workbook.Worksheets.Count - 1];
                          // The sheet name takes the current territory's code together with a
                          // running counter, which keeps names unique across territories.
                          ws.Name = wsn[emiss.ApgEmiss] + okato.Code + "-" + strCount.ToString();

                      // When not all calculation pages are to be signed, rows 35-38 are removed
                      // before any insertion, so the later row numbers are counted without them.
                      if (!CommonHelper.SignAllCalcPages)
                      {
                          ws.Range["A35:A38"].EntireRow.Delete();
                      }


                      if (pg.ObjExists)
                      {
                          ws.Range["M7"].Value = pg.ObjCategory;
                          ws.Range["C9"].Value = pg.ObjName;
                          // A 13-character code gets hyphens. For example, 1234567890123 becomes
                          // 12-3456-7890123 after Insert(2) and Insert(7), then 12-3456-789012-3
                          // after Insert(14), because each insert shifts the later positions.
                          ws.Range["C11"].Value = pg.ObjCode != null && pg.ObjCode.Length == 13 ? pg.ObjCode.Insert(2, "-").Insert(7, "-").Insert(14, "-") : pg.ObjCode;
                      }
                      ws.Range["D13"].Value = pg.LocAddr;

                      // Row 21 is where the fact blocks start when the template's single two-row
                      // permit block is unchanged.
                      rowStart = 21;

                      int objIndex;
                      int i;
                      int j;

                      #region Разрешения на выброс загрязняющих веществ (если они есть)
                      // если есть выбросы, надо добавить сроки

                      if (pg.Page3Docs.Count > 0)
                      {
                          // Each permit takes two rows of 27 cells, matching B:AB. The labels sit
                          // in column 0, and the date, number and validity period sit in columns
                          // 3, 5 and 18 of the second row.
                          objData = new object[pg.Page3Docs.Count * 2, 27];
                          for (j = 0; j < pg.Page3Docs.Count; j++) // i - строка таблицы, j - строка отчета
                          {
                              objData[j * 2, 0] = "Разрешение на выброс вредных (загрязняющих) веществ";
                              objData[j * 2 + 1, 0] = "в атмосферный воздух от";

                              objData[j * 2 + 1, 3] = pg.Page3Docs[j].Date;
                              objData[j * 2 + 1, 4] = "№";
                              objData[j * 2 + 1, 5] = pg.Page3Docs[j].Number;
                              objData[j * 2 + 1, 16] = "Срок действия";
                              objData[j * 2 + 1, 18] = pg.Page3Docs[j].Period;
                          }

                          // The template already holds one permit's two rows, so only (count-1)*2
                          // rows are inserted at row 16. For example, 3 permits insert 4 rows.
                          for (i = 0; i < (pg.Page3Docs.Count - 1) * 2; i++) // Количество объектов минус 1 вставить (мерж не работает)
                          {
                              ws.Range["A16"].EntireRow.Insert();
                          }

                          // The target starts at row 15 and covers count*2 rows. With 3 permits
                          // that is B15:AB20.
                          range = ws.Cells["B15:AB" + (14 + pg.Page3Docs.Count * 2).ToString()];
                          if (pg.Page3Docs.Count > 1)
                          {
                              // FillDown copies the top row down over the newly inserted rows
                              // before the values are written.
                              range.FillDown();
                          }
                          range.Value = objData;

                          // Every row below the permits has moved down by the inserted count. For
                          // example, 3 permits move rowStart from 21 to 25.
                          rowStart = rowStart + (pg.Page3Docs.Count - 1) * 2; // Смещаемся
                      }
                      #endregion

                      #region Заполнение строк с данными о фактических выбросах

                      // objIndex keeps the first fact row for the grand-total formulas. rowEnd
                      // advances with every row inserted.
                      objIndex = rowStart;
                      rowEnd = rowStart;

                      foreach (LinqModel.Declaration.Page3ObjData obj in pg.Page3Objects)
                      {
                          if (obj.Page3Facts.Count() > 0)
                          {
                              // Facts.Count+2 rows are inserted, one per fact plus two for the
                              // heading and subtotal, each with the template's merged column
                              // groups.
                              for (i = -2; i < obj.Page3Facts.Count(); i++) // -2 для 2х строк подзаголовка
                              {
                                  ws.Range["A" + (rowStart + 2).ToString()].EntireRow.Insert();
                                  ws.Range["F" + (rowStart + 2).ToString() + ":H" + (rowStart + 2).ToString()].Merge();
                                  ws.Range["I" + (rowStart + 2).ToString() + ":L" + (rowStart + 2).ToString()].Merge();
                                  ws.Range["M" + (rowStart + 2).ToString() + ":P" + (rowStart + 2).ToString()].Merge();
                                  ws.Range["U" + (rowStart + 2).ToString() + ":V" + (rowStart + 2).ToString()].Merge();
                                  ws.Range["Z" + (rowStart + 2).ToString() + ":AB" + (rowStart + 2).ToString()].Merge();
                                  rowEnd++;
                              }
                              // rowStart becomes the object's heading row, merged across A:AB.
                              ws.Range["A" + rowStart.ToString() + ":AB" + rowStart.ToString()].Merge();

                              // Type 1 objects get no "stationary source" prefix. An entry with no
                              // object is labelled as the total for the whole entity.
                              if (obj.ObjExists)
                                  ws.Range["A" + rowStart.ToString()].Value = (obj.ObjType == 1 ? "" : "Стационарный источник ") + obj.ObjName + " " + obj.ObjCode + " ОКТМО " + obj.ObjOkato;
                              else
                                  ws.Range["A" + rowStart.ToString()].Value = "По хозяйствующему субъекту в целом";


                              // The fact rows run from rowStart+1 to rowEnd-2. For example, with
                              // rowStart 21 and 3 facts, rowEnd is 26 and the range is A22:Z24.
                              range = ws.Cells["A" + (rowStart + 1).ToString() + ":Z" + (rowEnd - 2).ToString()];
                              range.Value = List2Array(obj.Page3Facts);
                              range.Borders[BordersIndex.InsideHorizontal].LineStyle = LineStyle.None;
                              range.EntireRow.AutoFit();

                              // A template row three below rowEnd, pushed down by the insertions,
                              // is copied over rows rowEnd-1 and rowEnd to style the subtotal.
                              ws.Range["A" + (rowEnd + 3).ToString() + ":AB" + (rowEnd + 3).ToString()].Copy(ws.Range["A" + (rowEnd - 1).ToString() + ":AB" + rowEnd.ToString()]);
      
                              // The subtotal in row rowEnd-1 sums this object's fact rows only. In
                              // the example above, row 25 sums rows 22 to 24.
                              ws.Range["W" + (rowEnd - 1).ToString()].Formula = "=SUM(W" + (rowStart + 1).ToString() + ":W" + (rowEnd - 2).ToString() + ")";
                              ws.Range["X" + (rowEnd - 1).ToString()].Formula = "=SUM(X" + (rowStart + 1).ToString() + ":X" + (rowEnd - 2).ToString() + ")";
                              ws.Range["Y" + (rowEnd - 1).ToString()].Formula = "=SUM(Y" + (rowStart + 1).ToString() + ":Y" + (rowEnd - 2).ToString() + ")";
                              ws.Range["Z" + (rowEnd - 1).ToString()].Formula = "=SUM(Z" + (rowStart + 1).ToString() + ":Z" + (rowEnd - 2).ToString() + ")";


                              // The next object's heading starts at this object's last row.
                              rowStart = rowEnd;
                          }
                      }

                      // The summary and corrections are written only if at least one object
                      // contributed fact rows.
                      if (rowEnd > objIndex)
                      {
                          #region Сводная строка
                          // Eight rows starting at rowStart are deleted. The row that then moves
                          // up to rowEnd, equal to rowStart here, holds the grand totals.
                          ws.Range["A" + rowStart.ToString() + ":AE" + (rowStart + 7).ToString()].EntireRow.Delete();
                          // The summed range holds each object's fact rows and also its subtotal
                          // row. Dividing by 2 removes the double count.
                          ws.Range["W" + rowEnd.ToString()].Formula = "=SUM(W" + (objIndex).ToString() + ":W" + (rowEnd - 1).ToString() + ")/2";
                          ws.Range["X" + rowEnd.ToString()].Formula = "=SUM(X" + (objIndex).ToString() + ":X" + (rowEnd - 1).ToString() + ")/2";
                          ws.Range["Y" + rowEnd.ToString()].Formula = "=SUM(Y" + (objIndex).ToString() + ":Y" + (rowEnd - 1).ToString() + ")/2";
                          ws.Range["Z" + rowEnd.ToString()].Formula = "=SUM(Z" + (objIndex).ToString() + ":Z" + (rowEnd - 1).ToString() + ")/2";

                          rowStart++; // Смещается, потому что добавилась строка



                          #endregion

                          #region Суммарные корректировки к выбросам загрязняющих веществ
                          // rowEnd now points at the first row after the corrections block, which
                          // is widened by each insertion below.
                          rowEnd = rowStart + 2;

                          if (pg.Page3SumCorrects.Count > 0)
                          {
                              // One row is inserted below rowStart+2 for each correction, with the
                              // same merged column groups as the fact rows.
                              for (i = 0; i < pg.Page3SumCorrects.Count; i++)
                              {
                                  ws.Range["A" + (rowStart + 3).ToString()].EntireRow.Insert();

                                  ws.Range["F" + (rowStart + 3).ToString() + ":H" + (rowStart + 3).ToString()].Merge();
                                  ws.Range["I" + (rowStart + 3).ToString() + ":L" + (rowStart + 3).ToString()].Merge();
                                  ws.Range["M" + (rowStart + 3).ToString() + ":P" + (rowStart + 3).ToString()].Merge();
                                  ws.Range["U" + (rowStart + 3).ToString() + ":V" + (rowStart + 3).ToString()].Merge();
                                  ws.Range["Z" + (rowStart + 3).ToString() + ":AB" + (rowStart + 3).ToString()].Merge();
                                  rowEnd++;
                              }

                              // The corrections fill rows rowStart+2 to rowEnd-1. For example,
                              // with rowStart 30 and 2 corrections, rowEnd is 34 and the range is
                              // A32:Z33.
                              range = ws.Cells["A" + (rowStart + 2).ToString() + ":Z" + (rowEnd - 1).ToString()];
                              range.Value = List2Array(pg.Page3SumCorrects);
                              range.Borders[BordersIndex.InsideHorizontal].LineStyle = LineStyle.None;
                              range.Borders[BordersIndex.EdgeBottom].LineStyle = LineStyle.None;

                              range.EntireRow.AutoFit();

                              // The correction totals go into row rowStart, above the correction
                              // rows they sum.
                              ws.Range["W" + rowStart.ToString()].Formula = "=SUM(W" + (rowStart + 2).ToString() + ":W" + (rowEnd - 1).ToString() + ")";
                              ws.Range["X" + rowStart.ToString()].Formula = "=SUM(X" + (rowStart + 2).ToString() + ":X" + (rowEnd - 1).ToString() + ")";
                              ws.Range["Y" + rowStart.ToString()].Formula = "=SUM(Y" + (rowStart + 2).ToString() + ":Y" + (rowEnd - 1).ToString() + ")";
                              ws.Range["Z" + rowStart.ToString()].Formula = "=SUM(Z" + (rowStart + 2).ToString() + ":Z" + (rowEnd - 1).ToString() + ")";

                              // Removes the leftover row just below the written corrections.
                              ws.Range["A" + (rowEnd).ToString() + ":AE" + (rowEnd).ToString()].EntireRow.Delete();
                          }
                          #endregion
                      }
                      #endregion
                      strCount++;
                      // Marks the head object as done only after its sheet is built, which blocks
                      // any later emission of it from making a second sheet.
                      ProcessedObjIdListStat.Add(emiss.HeadObjId);
                      }
                  }
              });
          }
          // Saves in the Excel 97-2003 binary format, matching the .xls templates.
          workbook.SaveToStream(outputStream, FileFormat.Excel8);
      }
      #endregion
  }
}
