/*
 * Holds one emission object's attributes as plain properties with no behavior of its own; nearly
 * all values are nullable or reference types, so any that are absent stay null.
 */
using System.Collections.Generic;

namespace BelneVia.Model
{
    public class EmissObj
    {
        public string Id { get; set; }
        public byte? EOType { get; set; }
        public byte? AreaType { get; set; }
        public string TypeStr { get; set; }
        public int? OrdNum { get; set; }
        public string Iski { get; set; }
        public string TechUse { get; set; }
        public string Coord { get; set; }
        public decimal? Height { get; set; }
        public int? Diameter { get; set; }
        public int? Length { get; set; }
        public int? Width { get; set; }
        public string Size { get; set; }
        public decimal? TempGVS { get; set; }
        public decimal? SpeedGVS { get; set; }
        public decimal? VolumeGVS { get; set; }
        public string GVS { get; set; }
        public string EmissPower { get; set; }
        public decimal? PercPng { get; set; }
        public decimal? MogCO2 { get; set; }
        /// <summary>
        /// Exploitation is the only non-nullable numeric property here, so it reads 0 when never
        /// assigned.
        /// </summary>
        public byte Exploitation { get; set; }
        /// <summary>
        /// A list of rows of string cells; it is null until assigned.
        /// </summary>
        public List<List<string>> EmissFact { get; set; }
    }
}
