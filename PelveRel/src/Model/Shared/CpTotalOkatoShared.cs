/*
 * Supplies OKATO-total rows for the calculation tree and the note of one selected total.
 * GetDataTree projects each total with its OKATO code and name and then formats every note in
 * memory. GetNoteTree loads a single total by id into a partial row and keeps its formatted note
 * in Note. Both share CreateNoteForTree.
 */
using System.Collections.Generic;
using System.Linq;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.Shared
{
    /// <summary>
    /// Строка дерева расчетов: итог расчета по ОКАТО.
    /// </summary>
    public class CpTotalOkatoRowModel
    {
        public string Id { get; set; }
        public string Note { get; set; }
        public string CalcPaymentId { get; set; }
        public short LineNum { get; set; }
        public string OkatoCode { get; set; }
        public string OkatoName { get; set; }
    }

    /// <summary>
    /// Итоги расчетов по ОКАТО для дерева расчетов и примечание выбранного итога.
    /// </summary>
    public class CpTotalOkatoShared
    {
        public List<CpTotalOkatoRowModel> Data { get; set; }

        public string Note { get; set; }

        public void GetDataTree()
        {
            Data = TheBusinessLayer.CpTotalOkatoLogic.GetCpTotalOkatos(t => t.Select(a => new CpTotalOkatoRowModel
            {
                Id = a.Id,
                CalcPaymentId = a.CalcPaymentId,
                LineNum = a.LineNum,
                OkatoCode = a.Okato.Code,
                OkatoName = a.Okato.Name
            }));
            // Notes are formatted over the already loaded rows, not inside the query.
            Data.ForEach(data => data.Note = CreateNoteForTree(data));
        }

        public void GetNoteTree(string id)
        {
            // Only the three fields the note needs are projected; Id and CalcPaymentId stay null
            // in this temporary row.
            Note = CreateNoteForTree(TheBusinessLayer.CpTotalOkatoLogic.GetCpTotalOkato(id, a => new CpTotalOkatoRowModel
            {
                LineNum = a.LineNum,
                OkatoCode = a.Okato.Code,
                OkatoName = a.Okato.Name
            }));
        }

        /// <summary>
        /// Например: "1. ОКАТО 45000000000 - Москва".
        /// </summary>
        private string CreateNoteForTree(CpTotalOkatoRowModel data)
        {
            return string.Format("{0}. ОКАТО {1} - {2}", data.LineNum, data.OkatoCode, data.OkatoName);
        }
    }
}
