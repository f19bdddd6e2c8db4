/*
 * Loads an organization's water pollutant list in two shapes, ordered and named by NoneFKKOName.
 * GetData refills the card rows in place and makes one more call per row for payment normatives
 * based on the row's 344, main and 2016 pollutant ids. GetDataInEmiss creates a new collection of
 * selection rows from one query. The main code is CodeRfi.
 */
using System.Collections.ObjectModel;
using System.Linq;
using PelveRel.Model.OrganizationEdit;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.Shared
{
    /// <summary>
    /// Перечень загрязняющих веществ водных объектов организации: Data - строки карточки организации,
    /// DataInEmiss - строки для выбора ЗВ в объектах и документах.
    /// </summary>
    public class OrgAquaPollutantShared
    {
        public ObservableCollection<OrgAquaPollutantModel> Data { get; set; }
        public ObservableCollection<OrgAquaPollutantRowModel> DataInEmiss { get; set; }

        /// <summary>
        /// Строки карточки организации; нормативы платы берутся по кодам 344/913 строки.
        /// </summary>
        public void GetData(string orgId)
        {
            // The existing collection is cleared and refilled, so bound views keep working with
            // the same instance.
            if (Data == null)
                Data = new ObservableCollection<OrgAquaPollutantModel>();
            Data.Clear();
            // An empty org id leaves Data cleared and makes no business-layer call.
            if (string.IsNullOrEmpty(orgId))
                return;
            // The int? casts let a missing related pollutant give a null code instead of failing
            // the projection.
            var list = TheBusinessLayer.OrganizationLogic.GetOrgAquaPollutant(orgId, t => t.OrderBy(a => a.NoneFKKOName).Select(a => new
            {
                a.Id,
                a.AquaPollutionId,
                Code = (int?)a.AquaPollution.CodeRfi,
                a.AquaPollution344Id,
                Code344 = (int?)a.AquaPollution344.Code,
                Name344 = a.AquaPollution344.Name,
                a.Aqua2016Id,
                a.NoneFKKOName,
                a.NDate,
                a.WType
            }));
            foreach (var a in list)
            {
                // Normatives are fetched per row, so the number of calls grows with the list.
                var norm = TheBusinessLayer.OrganizationLogic.GetOrgPollutantAquaNormativeDate(a.AquaPollution344Id, a.AquaPollutionId, a.Aqua2016Id);
                // Aqua2016Id is stored as _Pol913Id. The displayed name comes from NoneFKKOName.
                var m = new OrgAquaPollutantModel
                {
                    Id = a.Id,
                    PolId = a.AquaPollutionId,
                    _Pol344Id = a.AquaPollution344Id,
                    _Pol913Id = a.Aqua2016Id,
                    PolCode = a.Code,
                    PolName = a.NoneFKKOName,
                    PolCode344 = a.Code344,
                    PolName344 = a.Name344,
                    Pdv = norm.Pdv,
                    Vsv = norm.Vsv,
                    NPdv = norm.NPdv,
                    Date = a.NDate,
                    Class = a.WType
                };
                Data.Add(m);
            }
        }

        /// <summary>
        /// Строки для выбора ЗВ (код, наименование, код 344).
        /// </summary>
        public void GetDataInEmiss(string orgId)
        {
            // DataInEmiss is a new instance each call and is empty for an empty org id.
            DataInEmiss = new ObservableCollection<OrgAquaPollutantRowModel>(string.IsNullOrEmpty(orgId)
                ? Enumerable.Empty<OrgAquaPollutantRowModel>()
                : TheBusinessLayer.OrganizationLogic.GetOrgAquaPollutant(orgId, t => t.OrderBy(a => a.NoneFKKOName).Select(a => new OrgAquaPollutantRowModel
                {
                    OrgPolId = a.Id,
                    PolId = a.AquaPollutionId,
                    Code = (int?)a.AquaPollution.CodeRfi,
                    Name = a.NoneFKKOName,
                    Code344 = (int?)a.AquaPollution344.Code,
                    Name344 = a.AquaPollution344.Name
                })));
        }
    }

    /// <summary>
    /// Строка перечня ЗВ водных объектов организации для выбора.
    /// </summary>
    public class OrgAquaPollutantRowModel
    {
        public string OrgPolId { get; set; }
        public string PolId { get; set; }
        public int? Code { get; set; }
        public string Name { get; set; }
        public int? Code344 { get; set; }
        public string Name344 { get; set; }
    }
}
