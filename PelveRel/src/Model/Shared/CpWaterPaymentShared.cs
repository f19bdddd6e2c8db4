/*
 * Builds display notes for water payment entries, either from a business-layer list or from a
 * single edit model. GetDataTree projects the fetched payments into rows. It then sets each Note
 * from the object with a matching Id and from the documents whose CpId equals the row Id.
 * GetNoteTree instead uses the edit model's object list and its DataInEmiss documents.
 */
using System.Linq;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;
using System.Collections.Generic;
using DalsaZo;

namespace PelveRel.Model.Shared {
    public class CpWaterPaymentShared {
        public List<CpWaterPaymentRowModel> Data { get; set; }

        public string Note { get; set; }

        public void GetDataTree(
            List<CObjectSharedRowModel> cobjects,
            List<DocumentCtrlSharedRowModel> documents) {

            this.Data = TheBusinessLayer.CpWaterPaymentLogic.GetCpWaterPayments(
                tt => tt.Select(
                    t => new CpWaterPaymentRowModel() {
                        Id = t.Id,
                        CpTotalOkatoId = t.CpTotalOkato.Id,
                        CObjectId = t.CObjectId
                    }));

            this.Data.ForEach((data) => {
                data.Note = CreateNoteForTree(
                    cobjects.FirstOrDefault(t => t.Id == data.CObjectId),
                    documents.Where(doc => doc.CpId == data.Id).ToList());
            });
        }

        public string GetNoteTree(PelveRel.Model.CpWaterPaymentEdit.CpWaterPaymentModel m) {
            return CreateNoteForTree(
                m.ListCobject.DataByOrg.FirstOrDefault(t => t.Id == m.CObjectId),
                m.ListDocuments.DataInEmiss);
        }

        private string CreateNoteForTree(
            CObjectSharedRowModel cobject,
            List<DocumentCtrlSharedRowModel> documents) {

            string note = string.Empty;
            // Documents numbered 3 and 4 yield "Разрешение от d1 № 3, d2 № 4" once the trailing ",
            // " is cut off.
            if (documents.Count > 0) {
                note = "Разрешение от ";
                documents.ForEach(doc => note += string.Format("{0} № {1}, ", doc.Date.ToShortDateString(), doc.Number));
                note = note.Substring(0, note.Length - 2);
            }
            // A space goes before the object text only when a document part exists. With neither
            // part present the note stays empty, since there is no fallback text here.
            if (cobject != null) {
                if (!string.IsNullOrEmpty(note))
                    note += " ";
                note += string.Format("{0} - {1}", cobject.Name, cobject.Location);
            }

            return note;
        }
    }
}
