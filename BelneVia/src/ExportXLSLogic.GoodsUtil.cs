/*
 * Fills one of two Excel templates embedded in the BelneVia assembly with a single report's data
 * and saves the result as an Excel 97–2003 workbook. Both methods follow the same path: copy the
 * template into memory, load the report through RptGoodsUtil.GetData, append the organisation
 * details to the label text already in the first sheet, and then write the report rows into two
 * tables on the second sheet. Rows with Type 0 go to the first table and rows with Type 1 to the
 * second. A row is inserted for each record, so later tables and the signature block move down,
 * and their positions are computed from the number of rows written. The methods share no state,
 * and each one opens its own workbook.
 */
namespace BelneVia
{
    using System;
    using BelneVia.Model;
    using SpreadsheetGear;
    using System.Linq;
    using System.Reflection;


    /// <inheritdoc/>
    public partial class ExportXLSLogic : IExportXLSLogic
    {
        /// <inheritdoc/>
        public void ExportGoodsUtil(string rptId, string fileName)
        {
            // The resource name must match the embedded template's full manifest name; a null
            // stream would fail at stream.Length on the next line.
            var stream = Assembly.Load("BelneVia").GetManifestResourceStream(
                "BelneVia.Resources.RptGoodsUtil.xls");
            // The whole template is copied into a byte array sized to the stream, so the (int)
            // cast assumes the resource is under 2 GB.
            var bytes = new byte[stream.Length];
            stream.Read(bytes, 0, (int)stream.Length);
            // The workbook is opened from the in-memory copy, so the embedded template is never
            // changed; only SaveAs at the end writes output.
            var wb = Factory.GetWorkbookSet().Workbooks.OpenFromMemory(bytes);
            var ws = wb.Worksheets[0];

            var rpt = RptGoodsUtil.GetData(rptId);

            // This text is the default for any Type other than 0, 1 or 2. Type 0 throws before
            // anything is saved, so no file is produced for it.
            string typeTxt = "производителе и импортере";
            switch (rpt.Type)
            {
                case 0:
                    throw new Exception("Организация должна быть производителем или импортером!");
                case 1:
                    typeTxt = "производителе";
                    break;
                case 2:
                    typeTxt = "импортере";
                    break;
            }

            // For a UnionType outside 1–3 the text stays empty, and the "#" placeholder in A7 is
            // removed with nothing in its place.
            string unionTypeTxt = string.Empty;
            switch (rpt.UnionType)
            {
                case 1:
                    unionTypeTxt = "производителей";
                    break;
                case 2:
                    unionTypeTxt = "импортеров";
                    break;
                case 3:
                    unionTypeTxt = "производителей и импортеров";
                    break;
            }

            // Заполняем реквизиты организации
            ws.Range["A4"].Value = ws.Range["A4"].Value + rpt.Year.ToString() + " год";
            // The template cells hold label text, and each value is appended to that text by
            // string concatenation instead of replacing the cell.
            ws.Range["A6"].Value = ws.Range["A6"].Value + rpt.RPN;
            // Without a union name the whole A7 line is cleared. With one, ToString needs the
            // template cell to be non-empty.
            ws.Range["A7"].Value = string.IsNullOrEmpty(rpt.UnionName)
                ? (object)null
                : ws.Range["A7"].Value.ToString().Replace("#", unionTypeTxt) + rpt.UnionName;

            // Both organisation blocks get their "#" replaced before the branch below, so the
            // block that is not filled keeps its label without data.
            ws.Range["A10"].Value = ws.Range["A10"].Value.ToString().Replace("#", typeTxt);
            ws.Range["A16"].Value = ws.Range["A16"].Value.ToString().Replace("#", typeTxt);

            // A 10-character INN selects block A10–A15, which includes the KPP and a second name;
            // any other length, for example 12 characters, fills block A16–A20, which has no KPP
            // row. A null Inn throws here.
            if (rpt.Inn.Length == 10)
            {
                var r = ws.Range["A10"];
                r.Value = r.Value + rpt.FName + " " + rpt.SName;
                r = ws.Range["A11"];
                r.Value = r.Value + rpt.Inn;
                r = ws.Range["A12"];
                r.Value = r.Value + rpt.Kpp;
                r = ws.Range["A13"];
                r.Value = r.Value + rpt.Address;
                r = ws.Range["A14"];
                r.Value = r.Value + rpt.Ogrn;
                r = ws.Range["A15"];
                r.Value = r.Value + rpt.EgrulipStr;
            }
            else
            {
                var r = ws.Range["A16"];
                r.Value = r.Value + rpt.FName;
                r = ws.Range["A17"];
                r.Value = r.Value + rpt.Inn;
                r = ws.Range["A18"];
                r.Value = r.Value + rpt.Address;
                r = ws.Range["A19"];
                r.Value = r.Value + rpt.Ogrn;
                r = ws.Range["A20"];
                r.Value = r.Value + rpt.EgrulipStr;
            }

            // OKVED, OKATO, OKTMO and contacts go to A21–A24 whichever block was filled.
            var rng10 = ws.Range["A21"];
            rng10.Value = rng10.Value + rpt.Okved;
            rng10 = ws.Range["A22"];
            rng10.Value = rng10.Value + rpt.Okato;
            rng10 = ws.Range["A23"];
            rng10.Value = rng10.Value + rpt.Oktmo;
            rng10 = ws.Range["A24"];
            rng10.Value = rng10.Value + rpt.Contacts;

            // Заполняем таблицу
            ws = wb.Worksheets[1];

            // Таблица 1.1
            var records = rpt.Rows.Where(t => t.Type == 0).ToList();
            // The count is kept because table 1.2 sits below table 1.1 and its row offsets shift
            // by this many inserted rows.
            int cnt1 = records.Count;
            if (records.Count > 0)
            {
                // The 21 columns match A–U. Indexes 7, 9, 11, 14, 17 and 20 stay null because they
                // are the right halves of the merged pairs G:H, I:J, K:L, N:O, Q:R and T:U.
                object[,] table = new object[records.Count, 21];

                // Each pass inserts at row 8 and merges the new row. The next insert pushes it
                // down, so every inserted row keeps its merges, and everything below moves down
                // one row per record.
                for (int i = 0; i < records.Count; i++)
                {
                    // Добавляем строку =)
                    ws.Range["A8"].EntireRow.Insert();

                    // Объединяем ячейки последней строки
                    ws.Range["G8:H8"].Merge();
                    ws.Range["I8:J8"].Merge();
                    ws.Range["K8:L8"].Merge();
                    ws.Range["N8:O8"].Merge();
                    ws.Range["Q8:R8"].Merge();
                    ws.Range["T8:U8"].Merge();

                    // Заполняем и массив =)
                    table[i, 0] = i + 1;
                    table[i, 1] = records[i].OkpdName;
                    table[i, 2] = records[i].OkpdCode;
                    table[i, 3] = records[i].TnvdName;
                    table[i, 4] = records[i].TnvdCode;
                    table[i, 5] = "кг";
                    table[i, 6] = records[i].GoodsValue;
                    table[i, 8] = records[i].Ratio;
                    table[i, 10] = records[i].UtilGoods;
                    table[i, 12] = records[i].WasteValue;
                    table[i, 13] = records[i].WasteOverValue;
                    table[i, 15] = records[i].GoodsUtilValue;
                    table[i, 16] = records[i].WasteUtilValue;
                    table[i, 18] = records[i].WasteNNUtilValue;
                    table[i, 19] = records[i].Docs;
                }

                // Рисуем рамки для строк
                var rngCells = ws.Cells[6, 0, 5 + records.Count, 20];
                rngCells.Borders[BordersIndex.EdgeTop].Weight = BorderWeight.Thin;
                rngCells.Borders[BordersIndex.EdgeBottom].Weight = BorderWeight.Thin;
                rngCells.Borders[BordersIndex.EdgeLeft].Weight = BorderWeight.Thin;
                rngCells.Borders[BordersIndex.InsideVertical].Weight = BorderWeight.Thin;
                rngCells.Borders[BordersIndex.InsideHorizontal].Weight = BorderWeight.Thin;

                // Assigning the 2-D array writes the whole block in one call; its n×21 shape must
                // equal the range's shape.
                rngCells.Value = table;
                // Row heights are fitted after the values are written, so long names wrap to full
                // height.
                rngCells.Rows.AutoFit();
            }

            // Таблица 1.2
            records = rpt.Rows.Where(t => t.Type == 1).ToList();
            if (records.Count > 0)
            {
                // Every column is filled in this table, and no merges are made for it.
                object[,] table = new object[records.Count, 21];

                for (int i = 0; i < records.Count; i++)
                {
                    // Добавляем строку =)
                    ws.Range[13 + cnt1, 0].EntireRow.Insert();

                    // Заполняем массив =)
                    table[i, 0] = i + 1;
                    table[i, 1] = records[i].OkpdName;
                    table[i, 2] = records[i].OkpdCode;
                    table[i, 3] = records[i].TnvdName;
                    table[i, 4] = records[i].TnvdCode;
                    table[i, 5] = "кг";
                    table[i, 6] = records[i].GoodsValue;
                    table[i, 7] = records[i].Ratio;
                    table[i, 8] = records[i].UtilGoods;
                    table[i, 9] = records[i].RePackValue;
                    table[i, 10] = records[i].RePackRatio;
                    table[i, 11] = records[i].LowerCoeff;
                    table[i, 12] = records[i].RePackLCValue;
                    table[i, 13] = records[i].PackValue;
                    table[i, 14] = records[i].TotalPackValue;
                    table[i, 15] = records[i].WasteValue;
                    table[i, 16] = records[i].WasteOverValue;
                    table[i, 17] = records[i].GoodsUtilValue;
                    table[i, 18] = records[i].WasteUtilValue;
                    table[i, 19] = records[i].WasteNNUtilValue;
                    table[i, 20] = records[i].Docs;
                }

                // Рисуем рамки для строк
                var rngCells = ws.Cells[12 + cnt1, 0, 11 + cnt1 + records.Count, 20];
                rngCells.Borders[BordersIndex.EdgeTop].Weight = BorderWeight.Thin;
                rngCells.Borders[BordersIndex.EdgeBottom].Weight = BorderWeight.Thin;
                rngCells.Borders[BordersIndex.EdgeLeft].Weight = BorderWeight.Thin;
                rngCells.Borders[BordersIndex.InsideVertical].Weight = BorderWeight.Thin;
                rngCells.Borders[BordersIndex.InsideHorizontal].Weight = BorderWeight.Thin;

                rngCells.Value = table;
                rngCells.Rows.AutoFit();
            }

            // Подпись и дата
            ws.Range["N" + (14 + rpt.Rows.Count)].Value = rpt.FioOfficial;
            // CreateDate is nullable; the date cell is written only when it has a value, in
            // day.month.year form.
            if (rpt.CreateDate != null)
            {
                ws.Range["A" + (18 + rpt.Rows.Count)].Value = ((DateTime)rpt.CreateDate).ToString("dd.MM.yyyy");
            }

            // FileFormat.Excel8 writes the binary .xls format to the given path.
            wb.SaveAs(fileName, FileFormat.Excel8);
        }

        /// <inheritdoc />
        public void ExportGoodsUtil2018(string rptId, string fileName)
        {
            // Выходной файл
            var stream = Assembly.Load("BelneVia").GetManifestResourceStream(
                "BelneVia.Resources.RptGoodsUtil2018.xls");
            // The template is loaded as in ExportGoodsUtil, but from the 2018 resource.
            var bytes = new byte[stream.Length];
            stream.Read(bytes, 0, (int)stream.Length);
            var wb = Factory.GetWorkbookSet().Workbooks.OpenFromMemory(bytes);

            var ws = wb.Worksheets[0];

            var rpt = RptGoodsUtil.GetData(rptId);

            // Тип производителя/импортера в родительном падеже
            string typeTxt = "производителе и импортере";
            switch (rpt.Type)
            {
                case 0:
                    throw new Exception("Организация должна быть производителем или импортером!");
                case 1:
                    typeTxt = "производителе";
                    break;
                case 2:
                    typeTxt = "импортере";
                    break;
            }

            // Что представляет ассоциация в родительном падеже
            var unionTypeTxt = string.Empty;
            switch (rpt.UnionType)
            {
                case 1:
                    unionTypeTxt = "производителей";
                    break;
                case 2:
                    unionTypeTxt = "импортеров";
                    break;
                case 3:
                    unionTypeTxt = "производителей и импортеров";
                    break;
            }

            // ---------------------- 1-я Вкладка -------------------------
            // Заполняем реквизиты организации
            ws.Range["A3"].Value = ws.Range["A3"].Value + rpt.Year.ToString() + " год";
            // This template's first sheet sits one row higher than the older one: A3, A5, A6, and
            // blocks starting at A9 and A15.
            ws.Range["A5"].Value = ws.Range["A5"].Value + rpt.RPN;
            ws.Range["A6"].Value = string.IsNullOrEmpty(rpt.UnionName)
                ? null
                : ws.Range["A6"].Value.ToString().Replace("#", unionTypeTxt) + rpt.UnionName;
            ws.Range["A9"].Value = ws.Range["A9"].Value.ToString().Replace("#", typeTxt);
            ws.Range["A15"].Value = ws.Range["A15"].Value.ToString().Replace("#", typeTxt);
            // The INN length chooses between A9–A14 (with KPP) and A15–A19, as in the older
            // layout.
            if (rpt.Inn.Length == 10)
            {
                var r = ws.Range["A9"];
                r.Value = r.Value + rpt.FName + " " + rpt.SName;
                r = ws.Range["A10"];
                r.Value = r.Value + rpt.Inn;
                r = ws.Range["A11"];
                r.Value = r.Value + rpt.Kpp;
                r = ws.Range["A12"];
                r.Value = r.Value + rpt.Address;
                r = ws.Range["A13"];
                r.Value = r.Value + rpt.Ogrn;
                r = ws.Range["A14"];
                r.Value = r.Value + rpt.EgrulipStr;
            }
            else
            {
                var r = ws.Range["A15"];
                r.Value = r.Value + rpt.FName;
                r = ws.Range["A16"];
                r.Value = r.Value + rpt.Inn;
                r = ws.Range["A17"];
                r.Value = r.Value + rpt.Address;
                r = ws.Range["A18"];
                r.Value = r.Value + rpt.Ogrn;
                r = ws.Range["A19"];
                r.Value = r.Value + rpt.EgrulipStr;
            }

            // These rows are filled for both kinds of organisation.
            var rng10 = ws.Range["A20"];
            rng10.Value = rng10.Value + rpt.Okved;
            rng10 = ws.Range["A21"];
            rng10.Value = rng10.Value + rpt.Okato;
            rng10 = ws.Range["A22"];
            rng10.Value = rng10.Value + rpt.Oktmo;
            rng10 = ws.Range["A23"];
            rng10.Value = rng10.Value + rpt.Contacts;
            // ---------------------- 2-я Вкладка -------------------------
            ws = wb.Worksheets[1];
            // pos is the zero-based row being written; it starts at index 7 (Excel row 8). num is
            // the running number shown in column A and continues across groups.
            int pos = 7, num = 1;

            // The query is not materialised, so each Any, Select, First and Where below re-filters
            // rpt.Rows.
            var records = rpt.Rows.Where(t => t.Type == 0);
            if (records.Any())
            {
                // A null GroupNum counts as 0, so ungrouped records share a group with records
                // numbered 0.
                foreach (var group in records.Select(t => t.GroupNum ?? 0).Distinct())
                {
                    // Each group starts with a header row merged across A–V and centred. Its
                    // caption comes from the first record in that group.
                    ws.Range[pos, 0].EntireRow.Insert();
                    ws.Range[pos, 0, pos, 21].Merge();
                    ws.Range[pos, 0, pos, 21].HorizontalAlignment = HAlign.Center;
                    ws.Range[pos, 0].Value = "Группа " + records.First(t => (t.GroupNum ?? 0) == group).Group;
                    pos++;

                    foreach (var rec in records.Where(t => (t.GroupNum ?? 0) == group))
                    {
                        // Inserting below pos instead of at it keeps one spare formatted row after
                        // the row being filled; the next record or group header then uses it.
                        ws.Range[pos + 1, 0].EntireRow.Insert();

                        // Объединяем ячейки последней строки
                        ws.Range[pos, 5, pos, 6].Merge();

                        ws.Range[pos, 20, pos, 21].Merge();

                        ws.Range[pos, 0].Value = num;
                        ws.Range[pos, 1].Value = rec.OkpdName;
                        ws.Range[pos, 2].Value = rec.OkpdCode;
                        ws.Range[pos, 3].Value = rec.TnvdName;
                        ws.Range[pos, 4].Value = rec.TnvdCode;
                        ws.Range[pos, 5].Value = rec.GoodsValue;
                        ws.Range[pos, 7].Value = rec.Ratio;
                        ws.Range[pos, 8].Value = rec.UtilGoods;
                        ws.Range[pos, 9].Value = rec.RePackValue;
                        ws.Range[pos, 10].Value = rec.RePackRatio;
                        ws.Range[pos, 11].Value = rec.LowerCoeff;
                        ws.Range[pos, 12].Value = rec.RePackLCValue;
                        ws.Range[pos, 13].Value = rec.TotalPackValue;
                        ws.Range[pos, 14].Value = rec.WasteValue;
                        ws.Range[pos, 15].Value = rec.WasteOverValue;
                        ws.Range[pos, 16].Value = rec.GoodsUtilValue;
                        ws.Range[pos, 17].Value = rec.WasteUtilValue;
                        ws.Range[pos, 18].Value = rec.WasteNNUtilValue;
                        ws.Range[pos, 19].Value = rec.Docs;
                        // This is a chained assignment: the note goes to column 40 (AO) and the
                        // same value to column 20.
                        ws.Range[pos, 20].Value =
                        ws.Range[pos, 40].Value = rec.Note;

                        // Each row is fitted as soon as it is written, because its position is not
                        // tracked afterwards.
                        ws.Range[pos, 1].EntireRow.AutoFit();

                        pos++;
                        num++;
                    }
                }

                // The border range runs from the first group header at index 7 to the last record
                // row (pos - 1), so headers are framed too. It is drawn only when Type 0 records
                // exist.
                var rngCells = ws.Cells[7, 0, pos - 1, 21];
                rngCells.Borders[BordersIndex.EdgeTop].Weight = BorderWeight.Thin;
                rngCells.Borders[BordersIndex.EdgeBottom].Weight = BorderWeight.Thin;
                rngCells.Borders[BordersIndex.EdgeLeft].Weight = BorderWeight.Thin;
                rngCells.Borders[BordersIndex.InsideVertical].Weight = BorderWeight.Thin;
                rngCells.Borders[BordersIndex.InsideHorizontal].Weight = BorderWeight.Thin;
            }

            // This skips six rows to the second table. If the first table is empty, pos goes from
            // 7 to 13.
            pos += 6;

            // ---------------------- Вторая таблица 2-й вкладки -------------------------
            int pos2 = pos;

            records = rpt.Rows.Where(t => t.Type == 1);
            if (records.Any())
            {
                // Numbering starts again at 1 for the second table.
                num = 1;
                foreach (var group in records.Select(t => t.GroupNum ?? 0).Distinct())
                {
                    ws.Range[pos, 0].EntireRow.Insert();
                    // Group headers here are merged only across A–K, and no data cells are merged
                    // in this table.
                    ws.Range[pos, 0, pos, 10].Merge();
                    ws.Range[pos, 0, pos, 10].HorizontalAlignment = HAlign.Center;
                    ws.Range[pos, 0].Value = "Группа " + records.First(t => (t.GroupNum ?? 0) == group).Group;
                    pos++;

                    foreach (var rec in records.Where(t => (t.GroupNum ?? 0) == group))
                    {
                        ws.Range[pos + 1, 0].EntireRow.Insert();
                        ws.Range[pos, 0].Value = num;
                        // The product name falls back to TnvdName when OkpdName is null.
                        ws.Range[pos, 1].Value = rec.OkpdName ?? rec.TnvdName;
                        ws.Range[pos, 2].Value = rec.PackMaterial;
                        ws.Range[pos, 3].Value = rec.PMLCode;
                        ws.Range[pos, 4].Value = rec.PMCCode;
                        ws.Range[pos, 5].Value = rec.OkpdCode;
                        ws.Range[pos, 6].Value = rec.TnvdCode;
                        ws.Range[pos, 7].Value = rec.GoodsValue;
                        ws.Range[pos, 8].Value = rec.Ratio;
                        ws.Range[pos, 9].Value = rec.UtilGoods;
                        ws.Range[pos, 10].Value = rec.RePackValue;
                        ws.Range[pos, 11].Value = rec.RePackRatio;
                        ws.Range[pos, 12].Value = rec.LowerCoeff;
                        ws.Range[pos, 13].Value = rec.RePackLCValue;
                        ws.Range[pos, 14].Value = rec.TotalPackValue;
                        ws.Range[pos, 15].Value = rec.WasteValue;
                        ws.Range[pos, 16].Value = rec.WasteOverValue;
                        ws.Range[pos, 17].Value = rec.GoodsUtilValue;
                        ws.Range[pos, 18].Value = rec.WasteUtilValue;
                        ws.Range[pos, 19].Value = rec.WasteNNUtilValue;
                        ws.Range[pos, 20].Value = rec.Docs;
                        ws.Range[pos, 21].Value = rec.Note;
                        ws.Range[pos, 1].EntireRow.AutoFit();

                        pos++;
                        num++;
                    }
                }

                // The border range runs from pos2 to the last written row, so it covers this
                // table's group headers as well.
                var rngCells = ws.Cells[pos2, 0, pos - 1, 21];
                rngCells.Borders[BordersIndex.EdgeTop].Weight = BorderWeight.Thin;
                rngCells.Borders[BordersIndex.EdgeBottom].Weight = BorderWeight.Thin;
                rngCells.Borders[BordersIndex.EdgeLeft].Weight = BorderWeight.Thin;
                rngCells.Borders[BordersIndex.InsideVertical].Weight = BorderWeight.Thin;
                rngCells.Borders[BordersIndex.InsideHorizontal].Weight = BorderWeight.Thin;
            }

            // Подпись и дата
            ws.Range[pos + 1, 15].Value = rpt.FioOfficial;
            if (rpt.CreateDate != null)
            {
                ws.Range[pos + 5, 0].Value = ((DateTime)rpt.CreateDate).ToString("dd.MM.yyyy");
            }

            wb.SaveAs(fileName, FileFormat.Excel8);
        }
    }
}
