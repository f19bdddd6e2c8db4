/*
 * Carries one record's fields as input to IPooLogic's Create, Update and CreateOrUpdate, with
 * location, dimension, cleaning and emission values.
 */
using System;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    public interface IPooData
    {
        string Id { get; set; }
        string OrgId { get; set; }
        string CObjectId { get; set; }
        string OkatoId { get; set; }
        string OkvedId { get; set; }
        string GasCleanId { get; set; }
        /// <summary>
        /// Type is a non-nullable byte, so it always holds a value, while most numeric fields here
        /// are nullable and may be unset.
        /// </summary>
        byte Type { get; set; }
        string Process { get; set; }
        string Note { get; set; }
        /// <summary>
        /// Latitude and longitude are separate nullable decimals, so one can be set without the
        /// other.
        /// </summary>
        decimal? Lat { get; set; }
        decimal? Lon { get; set; }
        string AddrIndex { get; set; }
        string Address { get; set; }
        string AddrStreet { get; set; }
        short? Num { get; set; }
        decimal? Height { get; set; }
        decimal? Square { get; set; }
        decimal? Diameter { get; set; }
        string Area { get; set; }
        decimal? Speed { get; set; }
        decimal? VolumeWaste { get; set; }
        decimal? GasTemp { get; set; }
        string CleanName { get; set; }
        decimal? CleanPower { get; set; }
        decimal? CleanEfficiency { get; set; }
        string Repair { get; set; }
        string Count { get; set; }
        byte? MovType { get; set; }
        string MovNum { get; set; }
        byte? EcoClass { get; set; }
        decimal? Value { get; set; }
        decimal? CO2Emiss { get; set; }
    }
}
