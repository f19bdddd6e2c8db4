/*
 * Builds calculation-tree rows for stationary-object emissions and the text note shown for each.
 * GetDataTree projects the rows through the business layer and then composes every note in memory
 * from caller-supplied objects and permits. GetNoteTree produces the same note for an edit model.
 * Both go through CreateNoteForTree, so the note format stays identical.
 */
using System.Collections.Generic;
using System.Linq;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.Shared
{
    /// <summary>
    /// Строка дерева расчетов: выбросы стационарным объектом (ApgEmiss 0) или при сжигании ПНГ.
    /// </summary>
    public class CpStatObjEmissRowModel
    {
        public string Id { get; set; }
        public string Note { get; set; }
        public string CpTotalOkatoId { get; set; }
        public string CObjectId { get; set; }
        public byte ApgEmiss { get; set; }
    }

    /// <summary>
    /// Выбросы стационарными объектами для дерева расчетов; примечание строится из разрешений и объекта, как у сбросов.
    /// </summary>
    public class CpStatObjEmissShared
    {
        public List<CpStatObjEmissRowModel> Data { get; set; }

        public void GetDataTree(List<CObjectSharedRowModel> cobjects, List<DocumentCtrlSharedRowModel> documents)
        {
            Data = TheBusinessLayer.CpStatObjEmissLogic.GetCpStatObjEmisses(t => t.Select(a => new CpStatObjEmissRowModel
            {
                Id = a.Id,
                CpTotalOkatoId = a.CpTotalOkatoId,
                CObjectId = a.CObjectId,
                ApgEmiss = a.ApgEmiss
            }));
            // Permits are matched by CpId equal to the row id. A row whose CObjectId matches no
            // object gets only the permit part.
            Data.ForEach(data => data.Note = CreateNoteForTree(
                cobjects.FirstOrDefault(t => t.Id == data.CObjectId),
                documents.Where(doc => doc.CpId == data.Id).ToList()));
        }

        public string GetNoteTree(PelveRel.Model.CpStatObjEmissEdit.CpStatObjEmissModel m)
        {
            return CreateNoteForTree(
                m.ListCobject.DataByOrg.FirstOrDefault(t => t.Id == m.CObjectId),
                m.ListDocuments.DataInEmiss);
        }

        /// <summary>
        /// Result shape: "Разрешение от &lt;date&gt; № &lt;number&gt;, &lt;date&gt; №
        /// &lt;number&gt; &lt;name&gt; - &lt;location&gt;". Dates use ToShortDateString, so they
        /// follow the current culture.
        /// </summary>
        private string CreateNoteForTree(CObjectSharedRowModel cobject, List<DocumentCtrlSharedRowModel> documents)
        {
            string note = string.Empty;
            if (documents.Count > 0)
                note = "Разрешение от " + string.Join(", ", documents.Select(doc => string.Format("{0} № {1}", doc.Date.ToShortDateString(), doc.Number)));
            if (cobject != null)
            {
                // The separator is added only after a permit part, so an object-only note has no
                // leading space; with neither part the note is empty.
                if (!string.IsNullOrEmpty(note))
                    note += " ";
                note += string.Format("{0} - {1}", cobject.Name, cobject.Location);
            }
            return note;
        }
    }
}
