using System.Collections.ObjectModel;
using System.Linq;
using PelveRel.Model.Shared;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.CObjectEdit
{
    /// <summary>
    /// Выбор объекта, на который копируются нормативы объекта документа: объекты организации того же вида,
    /// что и объекты документа, еще не включенные в документ.
    /// </summary>
    public class CobjectCopyModel : ModelBase
    {
        public CobjectCopyModel(string icType, string organizationId, string docId)
        {
            var docObjs = TheBusinessLayer.DocumentCObjectLogic.GetDocObjs(t => t.Where(d => d.DocId == docId).Select(d => new { ObjId = d.CObjectId, d.CObject.Type }));

            var shared = new CObjectShared();
            ListCobject = new ObservableCollection<CObjectSharedRowModel>();
            switch (icType)
            {
                case "20074":
                    // Выбросы: производственные территории и участки/цеха.
                    shared.GetDataFilterByOrgId(organizationId, 1);
                    foreach (var o in shared.DataFilterByOrgId) ListCobject.Add(o);
                    shared.GetDataFilterByOrgId(organizationId, 4);
                    foreach (var o in shared.DataFilterByOrgId) ListCobject.Add(o);
                    break;
                case "20075":
                    // Сбросы: выпуски, либо территории, если документ выдан на территории.
                    shared.GetDataFilterByOrgId(organizationId, docObjs.Any() && docObjs.All(o => o.Type != 2) ? 1 : 2);
                    ListCobject = shared.DataFilterByOrgId;
                    break;
                case "20107":
                    shared.GetDataFilterByOrgId(organizationId, 3);
                    ListCobject = shared.DataFilterByOrgId;
                    break;
            }
            foreach (var o in ListCobject.Where(c => docObjs.Any(d => d.ObjId == c.Id)).ToList())
                ListCobject.Remove(o);
        }

        /// <summary>
        /// Объекты, на которые можно скопировать нормативы.
        /// </summary>
        public ObservableCollection<CObjectSharedRowModel> ListCobject { get; private set; }

        /// <summary>
        /// Id выбранного объекта; null - копирование отменено.
        /// </summary>
        public string SelectedId { get; set; }
    }
}
