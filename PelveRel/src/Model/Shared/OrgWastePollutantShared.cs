/*
 * Loads organization waste rows either for selection or for one waste placement object. Both
 * loaders pass the static Select projection to the business layer. Fill then resolves the hazard
 * class name and picks the displayed code. The class list is loaded once per instance on first
 * use. An empty id gives an empty collection without any query.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.Shared
{
    /// <summary>
    /// Перечень отходов организации: DataInEmiss - отходы организации для выбора в объектах, документах и отчетах,
    /// Data - отходы, закрепленные за объектом размещения отходов.
    /// </summary>
    public class OrgWastePollutantShared
    {
        public ObservableCollection<OrgWastePollutantRowModel> Data { get; set; }
        public ObservableCollection<OrgWastePollutantRowModel> DataInEmiss { get; set; }

        List<EntypesRowModel> listWasteClassFull;
        /// <summary>
        /// Классы опасности отходов.
        /// </summary>
        public List<EntypesRowModel> ListWasteClassFull
        {
            // Loaded on first access and kept for the life of this instance.
            get { return listWasteClassFull ?? (listWasteClassFull = EntypesModel.GetData((int)Entype.WasteClass)); }
        }

        /// <summary>
        /// Отходы организации; fkkoType: 0 - код по действующему ФККО, иначе - по ФККО-2002 (PolCodeView).
        /// </summary>
        public void GetDataInEmiss(string orgId, byte fkkoType)
        {
            DataInEmiss = new ObservableCollection<OrgWastePollutantRowModel>(string.IsNullOrEmpty(orgId)
                ? new List<OrgWastePollutantRowModel>()
                : Fill(TheBusinessLayer.OrganizationLogic.GetOrgWastePollutant(orgId, Select), fkkoType));
        }

        /// <summary>
        /// Отходы, закрепленные за объектом размещения отходов.
        /// </summary>
        public void GetDataWasteOrgPollutantByCobjectId(string cobjectId)
        {
            // Placement-object rows always show the current ФККО code (fkkoType 0).
            Data = new ObservableCollection<OrgWastePollutantRowModel>(string.IsNullOrEmpty(cobjectId)
                ? new List<OrgWastePollutantRowModel>()
                : Fill(TheBusinessLayer.CObjectLogic.GetWasteOrgPollutantByCobjectId(cobjectId, Select), 0));
        }

        /// <summary>
        /// The projection shared by both loaders; PolName2002 comes from FKKO2002Name.
        /// </summary>
        static IQueryable<OrgWastePollutantRowModel> Select(IQueryable<OrgPollutantEntity> t)
        {
            return t.OrderBy(a => a.NoneFKKOName).Select(a => new OrgWastePollutantRowModel
            {
                OrgPolId = a.Id,
                PolId = a.WasteId,
                PolCode = a.Waste.Code,
                PolName = a.NoneFKKOName,
                PolId2002 = a.WasteId2002,
                PolCode2002 = a.Waste2002.Code,
                PolName2002 = a.FKKO2002Name,
                Class = a.WSType
            });
        }

        /// <summary>
        /// Changes the rows in place and returns the same list.
        /// </summary>
        List<OrgWastePollutantRowModel> Fill(List<OrgWastePollutantRowModel> list, byte fkkoType)
        {
            foreach (var r in list)
            {
                // A null Class is looked up as code 0. If no entry has that code, ClassName stays
                // null.
                var cls = ListWasteClassFull.FirstOrDefault(c => c.Code == (r.Class ?? 0));
                r.ClassName = cls == null ? null : cls.Name;
                // Any nonzero fkkoType selects the 2002 code, so 1 and 2 behave alike.
                r.PolCodeView = fkkoType == 0 ? r.PolCode : r.PolCode2002;
            }
            return list;
        }
    }

    /// <summary>
    /// Строка перечня отходов организации.
    /// </summary>
    public class OrgWastePollutantRowModel
    {
        public string OrgPolId { get; set; }
        public string PolId { get; set; }
        public string PolCode { get; set; }
        public string PolName { get; set; }
        public string PolId2002 { get; set; }
        public string PolCode2002 { get; set; }
        public string PolName2002 { get; set; }
        public byte? Class { get; set; }
        public string ClassName { get; set; }
        /// <summary>
        /// Код отхода по выбранному классификатору ФККО.
        /// </summary>
        public string PolCodeView { get; set; }

        public OrgWastePollutantRowModel Clone()
        {
            // Shallow copy; every member is a string or a value type, so edits to the copy leave
            // the original unchanged.
            return (OrgWastePollutantRowModel)MemberwiseClone();
        }
    }
}
