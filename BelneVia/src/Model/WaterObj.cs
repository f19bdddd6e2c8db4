/*
 * Holds one water object's location, watershed, document name, number and date, limits and a
 * nested list of string rows as plain properties with no logic.
 */
using System;
using System.Collections.Generic;

namespace BelneVia.Model
{
    public class WaterObj
    {
        public string Id { get; set; }
        public int? OrdNum { get; set; }
        public string Location { get; set; }
        public string Watershed { get; set; }
        public string Coord { get; set; }
        public bool? PopulLoc { get; set; }
        public string WaterPurpose { get; set; }
        public string WaterSpecies { get; set; }
        public string DocName { get; set; }
        public string DocNum { get; set; }
        public DateTime? DocDate { get; set; }
        public byte? FishCat { get; set; }
        public string Descr { get; set; }
        public decimal? LimG { get; set; }
        public decimal? SVLimG { get; set; }
        public string Lim { get; set; }
        /// <summary>
        /// Exploitation is non-nullable, so it reads 0 when unset, unlike the nullable OrdNum,
        /// PopulLoc, DocDate and FishCat.
        /// </summary>
        public byte Exploitation { get; set; }
        public List<List<string>> WaterFact { get; set; }
    }
}
