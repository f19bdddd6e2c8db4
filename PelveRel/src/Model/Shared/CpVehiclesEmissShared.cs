using System.Collections.Generic;
using System.Linq;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.Shared
{
    /// <summary>
    /// Строка дерева расчетов: выбросы передвижными объектами.
    /// </summary>
    public class CpVehiclesEmissRowModel
    {
        public string Id { get; set; }
        public string Note { get; set; }
        public string CpTotalOkatoId { get; set; }
        public string CObjectId { get; set; }
    }

    /// <summary>
    /// Выбросы передвижными объектами для дерева расчетов; примечание - объект расчета или организация.
    /// </summary>
    public class CpVehiclesEmissShared
    {
        public List<CpVehiclesEmissRowModel> Data { get; set; }

        public void GetDataTree()
        {
            Data = TheBusinessLayer.CpVehiclesEmissLogic.GetCpVehiclesEmisses(t => t.Select(a => new CpVehiclesEmissRowModel
            {
                Id = a.Id,
                CpTotalOkatoId = a.CpTotalOkatoId,
                CObjectId = a.CObjectId
            }));
            Data.ForEach(data => data.Note = GetNoteForTree(data.CObjectId));
        }

        /// <summary>
        /// Без объекта расчета выбросы учитываются по организации.
        /// </summary>
        public string GetNoteForTree(string cObjectId)
        {
            return string.IsNullOrEmpty(cObjectId) ? "по организации" : new CObjectShared().GetNoteTree(cObjectId);
        }
    }
}
