/*
 * Carries the editable fields of a waste object record as get/set properties. Nullable members
 * allow a value to stay unset.
 */
using System;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    public interface IRptObjWasteData
    {
        string Id { get; set; }
        string OrgId { get; set; }
        string OkatoId { get; set; }
        byte Type { get; set; }
        string Name { get; set; }
        DateTime? ManufactureDate { get; set; }
        string Manufacturer { get; set; }
        string Appointment { get; set; }
        string TypeRecovery { get; set; }
        decimal? Capacity { get; set; }
        short? AccumTerm { get; set; }
        string Location { get; set; }
        /// <summary>
        /// Lat and Lon are nullable decimals, so a record may have no coordinates at all.
        /// </summary>
        decimal? Lat { get; set; }
        decimal? Lon { get; set; }
    }
}
