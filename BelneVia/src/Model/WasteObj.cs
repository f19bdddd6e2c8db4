/*
 * Holds a waste object's name, coordinates, GRORONum and a nested list of string rows, with no
 * logic.
 */
using System.Collections.Generic;

namespace BelneVia.Model
{
    public class WasteObj
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Coord { get; set; }
        public string GRORONum { get; set; }
        public byte Exploitation { get; set; }
        public List<List<string>> WasteFact { get; set; }
    }
}
