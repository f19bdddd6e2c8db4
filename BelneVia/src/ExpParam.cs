/*
 * Request parameters for Export, which passes Year, Period and RPNId to the territory lookup.
 */
using System;

namespace BelneVia
{
    public class ExpParam
    {
        public System.Int16 Year { get; set; }
        public System.Byte Period { get; set; }
        public System.Byte TypeDoc { get; set; }
        public string OrgName { get; set; }
        public string RPNId { get; set; }
    }
}
