/*
 * Builds display notes for waste payment entries, either for a fetched list or for a single edit
 * model. GetDataTree loads rows through the business layer, then fills each row's Note by matching
 * objects and documents. GetNoteTree passes an edit model's own lists into the same private
 * builder, so both paths produce identical text.
 */
using System.Linq;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;
using System.Collections.Generic;
using DalsaZo;

namespace PelveRel.Model.Shared {
    public class CpWastePaymentShared {
        public List<CpWastePaymentRowModel> Data { get; set; }

        public string Note { get; set; }

        /// <summary>
        /// Both the territory and the object of each row are looked up by Id in cobjects, and
        /// documents are filtered by CpId equal to the row Id. An unmatched Id gives null, which
        /// the note builder accepts.
        /// </summary>
        public void GetDataTree(
            List<CObjectSharedRowModel> cobjects,
            List<DocumentCtrlSharedRowModel> documents) {

            this.Data = TheBusinessLayer.CpWastePaymentLogic.GetCpWastePayments(
                tt => tt.Select(
                    t => new CpWastePaymentRowModel() {
                        Id = t.Id,
                        WspTko = t.WspTko,
                        CpTotalOkatoId = t.CpTotalOkato.Id,
                        CObjectTerrId = t.CObjectTerrId,
                        CObjectId = t.CObjectId,
                    }));

            this.Data.ForEach((data) => {
                data.Note = CreateNoteForTree(
                    data.WspTko,
                    cobjects.FirstOrDefault(t => t.Id == data.CObjectTerrId),
                    cobjects.FirstOrDefault(t => t.Id == data.CObjectId),
                    documents.Where(doc => doc.CpId == data.Id).ToList());
            });
        }

        public string GetNoteTree(PelveRel.Model.CpWastePaymentEdit.CpWastePaymentModel m) {
            return CreateNoteForTree(
                m.WspTko,
                m.ListCobjectTerr.DataByOrg.FirstOrDefault(t => t.Id == m.CObjectTerrId),
                m.ListCobject.DataWasteByOrg.FirstOrDefault(t => t.Id == m.CObjectId),
                m.ListDocument);
        }

        private string CreateNoteForTree(
            byte wspTko,
            CObjectSharedRowModel objTerr,
            CObjectSharedRowModel obj,
            List<DocumentCtrlSharedRowModel> documents) {

            string note = string.Empty;
            // Two documents numbered 5 and 7 give "Лимит от d1 № 5, d2 № 7". Each document appends
            // "date № number, ", and Substring then drops the final two characters.
            if (documents.Count > 0) {
                note = "Лимит от ";
                documents.ForEach(doc => note += string.Format("{0} № {1}, ", doc.Date.ToShortDateString(), doc.Number));
                note = note.Substring(0, note.Length - 2);
            }

            string objTerrDenote = objTerr == null ? null : string.Format("{0} - {1}", objTerr.Name, objTerr.Location);
            string objDenote = obj == null ? null : string.Format("{0} - {1}", obj.Name, obj.Location);
            // The document part comes first, then the territory and object texts joined with ", ".
            note = CommonHelper.Concat(" ", note, CommonHelper.Concat(", ", objTerrDenote, objDenote));

            // The fallback is applied only when the documents and both objects contributed
            // nothing.
            if (string.IsNullOrEmpty(note))
                note = "размещение отходов хозяйствующего субъекта";

            // This prefix is added after the fallback, so a flagged entry with no other data reads
            // "ТКО размещение отходов хозяйствующего субъекта".
            if (wspTko == 1)
                note = "ТКО " + note;

            return note;
        }
    }
}
