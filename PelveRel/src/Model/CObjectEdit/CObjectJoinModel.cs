/*
 * Builds the list of objects that can be joined to a section, filtered by one organization and the
 * given object type. The constructor stores both filters and loads the object-type and
 * exploitation lookup lists. The first read of ListCobjects then queries the business layer, turns
 * each object into a row and fills in its display names from those lists and from the shared OKATO
 * data.
 */
using System.Collections.Generic;
using System.Linq;
using PelveRel.Model.Shared;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.CObjectEdit
{
    /// <summary>
    /// Модель участка включения объекта
    /// </summary>
    public class CobjectJoinModel : ModelBase
    {
        /// <summary>
        /// "Id" организации
        /// </summary>
        private string organizationId { get; set; }
        
        /// <summary>
        /// Выбранный тип объекта
        /// </summary>
        private int? type { get; set; }

        /// <summary>
        /// Типы объекта
        /// </summary>
        private List<EntypesRowModel> ListCobjectType { get; set; }

        /// <summary>
        /// Назначения объекта
        /// </summary>
        private List<EntypesRowModel> ListCobjectExpl { get; set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        public CobjectJoinModel(int? type, string organizationId)
        {
            // The filters are set only here, so the list loaded later always matches the
            // organization and type given at construction.
            this.type = type;
            this.organizationId = organizationId;
            ListCobjectType = EntypesModel.GetData((int)EntypesConst.CObjectType);
            // Both lookups are loaded eagerly because DataCobject resolves every row's type and
            // exploitation name against them.
            ListCobjectExpl = EntypesModel.GetData(5);
        }

        /// <summary>
        /// Подключаемые объекты для которого создаётся участок
        /// </summary>
        private List<CObjectSharedRowModel> _ListCobjects { get; set; }

        /// <summary>
        /// Объекты для присваивания
        /// </summary>
        public List<CObjectSharedRowModel> ListCobjects {
            // The list loads on first access and is then cached. An empty result is a non-null
            // list, so it is not queried again.
            get { if (_ListCobjects == null) DataCobject(); return _ListCobjects; }
        }

        /// <summary>
        /// Заполненение списка объектов
        /// </summary>
        private void DataCobject()
        {
            // The projection passed in copies only the fields the grid needs, and takes OrgName
            // from each object's Parent. The type and exploitation names are left empty here and
            // filled in below.
            _ListCobjects = TheBusinessLayer.CObjectLogic.GetCObjectsFilterByOrgIdByType(organizationId, type, x => (from a in x
                                                                                                                      select new CObjectSharedRowModel()
                                                                                                                      {
                                                                                                                          Id = a.Id,
                                                                                                                          Name = a.Name,
                                                                                                                          Location = a.Location,
                                                                                                                          Type = a.Type,
                                                                                                                          Exploitation = (int)a.Exploitation,
                                                                                                                          Okato = a.OkatoId,
                                                                                                                          OrgName = a.Parent.Name
                                                                                                                      }));
            // Each row's code is matched to its lookup entry. First throws
            // InvalidOperationException when a code has no entry, so one unmatched row stops the
            // whole load.
            _ListCobjects.ForEach(data =>
            {
                data.TypeName = ListCobjectType.First(t => t.Code == data.Type).Name;
                data.ExploitationName = ListCobjectExpl.First(t => t.Code == data.Exploitation).Name;
                // The OKATO name comes from the shared OkatoModel.Data rather than from a list
                // loaded by this model.
                data.OkatoName = OkatoModel.Data.First(t => t.Id == data.Okato).Name;
            });
        }
    }


}
