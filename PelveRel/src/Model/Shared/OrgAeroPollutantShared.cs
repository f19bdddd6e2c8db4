/*
 * Loads an organization's atmospheric pollutant list in two shapes, both ordered and named by
 * NoneFKKOName. GetData refills the card rows in place. For each row it makes one more
 * business-layer call to get payment normatives from the row's 344, main and 2016 pollutant ids.
 * GetDataInEmiss builds lightweight selection rows from a single query and replaces DataInEmiss.
 */
using System.Collections.ObjectModel;
using System.Linq;
using PelveRel.Model.OrganizationEdit;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.Shared
{
    /// <summary>
    /// Перечень загрязняющих веществ атмосферного воздуха организации: Data - строки карточки организации,
    /// DataInEmiss - строки для выбора ЗВ в объектах и документах.
    /// </summary>
    public class OrgAeroPollutantShared
    {
        public ObservableCollection<OrgAeroPollutantModel> Data { get; set; }
        public ObservableCollection<OrgAeroPollutantRowModel> DataInEmiss { get; set; }

        /// <summary>
        /// Строки карточки организации; нормативы платы берутся по кодам 344/913 строки.
        /// </summary>
        public void GetData(string orgId)
        {
            // Data is reused rather than replaced, so views bound to it see the clear and the new
            // rows.
            if (Data == null)
                Data = new ObservableCollection<OrgAeroPollutantModel>();
            Data.Clear();
            // After clearing, an empty org id leaves Data empty and skips the query.
            if (string.IsNullOrEmpty(orgId))
                return;
            // The projection goes to an anonymous type because the normatives come from separate
            // calls. The int? casts let a missing related pollutant give a null code.
            var list = TheBusinessLayer.OrganizationLogic.GetOrgAeroPollutant(orgId, t => t.OrderBy(a => a.NoneFKKOName).Select(a => new
            {
                a.Id,
                a.AeroPollutionId,
                Code = (int?)a.AeroPollution.CodeSpb,
                a.AeroPollution344Id,
                Code344 = (int?)a.AeroPollution344.Code,
                Name344 = a.AeroPollution344.Name,
                a.Aero2016Id,
                a.NoneFKKOName,
                a.NDate,
                a.WType
            }));
            foreach (var a in list)
            {
                // Each pollutant costs one extra call, so n rows mean n + 1 business-layer calls.
                var norm = TheBusinessLayer.OrganizationLogic.GetOrgPollutantAeroNormativeDate(a.AeroPollution344Id, a.AeroPollutionId, a.Aero2016Id);
                // Aero2016Id is stored as _Pol913Id. The displayed name is the organization's
                // NoneFKKOName, not the reference name.
                var m = new OrgAeroPollutantModel
                {
                    Id = a.Id,
                    PolId = a.AeroPollutionId,
                    _Pol344Id = a.AeroPollution344Id,
                    _Pol913Id = a.Aero2016Id,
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
            // Replaces DataInEmiss with a new collection on every call; an empty org id gives an
            // empty one without a query.
            DataInEmiss = new ObservableCollection<OrgAeroPollutantRowModel>(string.IsNullOrEmpty(orgId)
                ? Enumerable.Empty<OrgAeroPollutantRowModel>()
                : TheBusinessLayer.OrganizationLogic.GetOrgAeroPollutant(orgId, t => t.OrderBy(a => a.NoneFKKOName).Select(a => new OrgAeroPollutantRowModel
                {
                    OrgPolId = a.Id,
                    PolId = a.AeroPollutionId,
                    Code = (int?)a.AeroPollution.CodeSpb,
                    Name = a.NoneFKKOName,
                    Code344 = (int?)a.AeroPollution344.Code,
                    Name344 = a.AeroPollution344.Name
                })));
        }
    }

    /// <summary>
    /// Строка перечня ЗВ атмосферного воздуха организации для выбора.
    /// </summary>
    public class OrgAeroPollutantRowModel
    {
        public string OrgPolId { get; set; }
        public string PolId { get; set; }
        public int? Code { get; set; }
        public string Name { get; set; }
        public int? Code344 { get; set; }
        public string Name344 { get; set; }
    }
}
