/*
 * Plain data holder: a date range, two double amounts and a string identifier, all settable, with
 * an empty constructor.
 */
using System;

namespace BelteVo
{
    class AeroPayEntity
    {
        public DateTime AP_BEGIN_DATE { get; set; }
        public DateTime AP_END_DATE { get; set; }
        public double AP_NPDVPAY { get; set; }
        public double AP_NVSVPAY { get; set; }
        public string AEROPOLLUTION_ID { get; set; }
        public AeroPayEntity() { }
    }
}
