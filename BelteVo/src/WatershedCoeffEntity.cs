/*
 * Plain data record tying an okato id and a watershed id to a dated PayAqua value, with no logic.
 */
using System;

namespace BelteVo
{
    internal class WatershedCoeffEntity
    {
        public string Id { get; set; }

        public string OkatoId { get; set; }

        public string WatershedId { get; set; }

        public DateTime Date { get; set; }

        public double PayAqua { get; set; }
    }
}
