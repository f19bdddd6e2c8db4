/*
 * Holds a report's header details as settable properties. The only computed member, EgrulipStr,
 * rebuilds a display string from EgrulipDate and EgrulipNum each time it is read.
 */
using System;
using DalsaZo;

namespace BelneVia.Model
{
    public class RptGoodsBase
    {
        public short Year { get; set; }
        public byte Type { get; set; }
        public string RPN { get; set; }
        public string FName { get; set; }
        public string SName { get; set; }
        public string Inn { get; set; }
        public string Kpp { get; set; }
        public string Address { get; set; }
        public string Ogrn { get; set; }
        public string EgrulipNum { get; set; }
        public DateTime? EgrulipDate { get; set; }

        public string EgrulipStr
        {
            get
            {
                // With both values set, this gives "от " plus the date as dd.MM.yyyy plus " № "
                // and the number. With only the date, TrimEnd removes the trailing space. A null
                // or empty number adds nothing, and with neither value the result is an empty
                // string.
                return ((EgrulipDate == null ? "" : "от " + EgrulipDate.Value.ToString("dd.MM.yyyy") + " ")
                    + (string.IsNullOrEmpty(EgrulipNum) ? "" : "№ " + EgrulipNum)).TrimEnd();
            }
        }

        public string Okved { get; set; }
        public string Okato { get; set; }
        public string Oktmo { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        public string Contacts { get; set; }
        public string Official { get; set; }
        public string FioOfficial { get; set; }
        public string Chief { get; set; }
        public DateTime? CreateDate { get; set; }

    }
}
