/*
 * Fills a form page from one calculation-payment record, with multi-digit codes and dates spread
 * one digit per property. GetData fetches a projection of the record by id through the business
 * layer. It then writes the period text, the document-type marks, the identity fields and one of
 * three signature blocks. Properties it does not reach keep their defaults. The INN, KPP and
 * AppStr digit properties are set by building the property name from a prefix and an index and
 * assigning it through reflection, so those names and counts must match the loops. PageCount works
 * apart from GetData: its setter splits the count into three digit strings.
 */
using FenbeZa.BusinessLayer;
using System;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;

namespace BelneVia.Model
{
    public class Page1
    {
        /// <summary>
        /// Backing value for PageCount. PageCount1 to PageCount3 are derived from it only in the
        /// setter, so assigning those three directly does not change it.
        /// </summary>
        private int pageCount;

        public string RptPeriod { get; set; }
        public string RptYear { get;set;}
        public string TypeFirst { get; set; }
        public string TypeCorr { get; set;}
        public int? NumbCorRpt { get; set; }
        public string Rosprir { get; set; }
        public string OrgName {get; set;}
        public string PhisName {get; set;}
        public string AddrStr {get; set;}
        public string Phone {get; set;}
        /// <summary>
        /// The INN digits are non-nullable, so when the record has no INN all twelve stay 0,
        /// whereas the nullable KPP and AppStr digits stay null.
        /// </summary>
        public byte Inn1 { get; set; }
        public byte Inn2 { get; set; } 
        public byte Inn3 { get; set; }
        public byte Inn4 { get; set; }
        public byte Inn5 { get; set; }
        public byte Inn6 { get; set; }
        public byte Inn7 { get; set; }
        public byte Inn8 { get; set; }
        public byte Inn9 { get; set; }
        public byte Inn10 { get; set; }
        public byte Inn11 { get; set; }
        public byte Inn12 { get; set; }
        public byte? Kpp1 { get; set; }
        public byte? Kpp2 { get; set; }
        public byte? Kpp3 { get; set; }
        public byte? Kpp4 { get; set; }
        public byte? Kpp5 { get; set; }
        public byte? Kpp6 { get; set; }
        public byte? Kpp7 { get; set; }
        public byte? Kpp8 { get; set; }
        public byte? Kpp9 { get; set; }

        public int PageCount
        {
            get { return this.pageCount; }
            set
            {
                this.pageCount = value;
                // Format "000" pads to at least three digits, so 7 becomes "007" and PageCount1 to
                // PageCount3 get "0", "0" and "7"; a count of 1234 gives "1234", and only "1", "2"
                // and "3" are kept.
                string v = value.ToString("000");
                this.PageCount1 = v[0].ToString();
                this.PageCount2 = v[1].ToString();
                this.PageCount3 = v[2].ToString();
            }
        }

        public string PageCount1 { get; set; }
        public string PageCount2 { get; set; }
        public string PageCount3 { get; set; }
        public byte? AppStr1 { get; set; }
        public byte? AppStr2 { get; set; }
        public byte? AppStr3 { get; set; }
        public string Chief { get; set; }
        public byte? ChiefDateD1 { get; set; }
        public byte? ChiefDateD2 { get; set; }
        public byte? ChiefDateM1 { get; set; }
        public byte? ChiefDateM2 { get; set; }
        public byte? ChiefDateY1 { get; set; }
        public byte? ChiefDateY2 { get; set; }
        public string ChiefDiv { get; set; }
        public byte? ChiefDivDateD1 { get; set; }
        public byte? ChiefDivDateD2 { get; set; }
        public byte? ChiefDivDateM1 { get; set; }
        public byte? ChiefDivDateM2 { get; set; }
        public byte? ChiefDivDateY1 { get; set; }
        public byte? ChiefDivDateY2 { get; set; }
        public string ChSubDoc { get; set; }
        public string Acntg { get; set; }
        public byte? AcntgDateD1 { get; set; }
        public byte? AcntgDateD2 { get; set; }
        public byte? AcntgDateM1 { get; set; }
        public byte? AcntgDateM2 { get; set; }
        public byte? AcntgDateY1 { get; set; }
        public byte? AcntgDateY2 { get; set; }
        public string AcntgDiv { get; set; }
        public byte? AcntgDivDateD1 { get; set; }
        public byte? AcntgDivDateD2 { get; set; }
        public byte? AcntgDivDateM1 { get; set; }
        public byte? AcntgDivDateM2 { get; set; }
        public byte? AcntgDivDateY1 { get; set; }
        public byte? AcntgDivDateY2 { get; set; }
        public string AcSubDoc { get; set; }
        public string FNAME { get; set; }
        public byte? FNAMEDateD1 { get; set; }
        public byte? FNAMEDateD2 { get; set; }
        public byte? FNAMEDateM1 { get; set; }
        public byte? FNAMEDateM2 { get; set; }
        public byte? FNAMEDateY1 { get; set; }
        public byte? FNAMEDateY2 { get; set; }

        /// <summary>
        /// Properties are only assigned here and never reset, so calling this twice on one instance
        /// can keep values from the first record, for example OrgName left set after a later record
        /// fills PhisName.
        /// </summary>
        public void GetData(string cpId)
        {
            // When CpmClose is true the projection takes the record's own phone, chief, accountant
            // and sub-document values, otherwise the organization's; INN, KPP and the individual
            // and separate-division flags always come from the organization.
            var b = ApplicationFacade.TheBusinessLayer.CalcPaymentLogic
                .GetCalcPayment(cpId,
                a => new
                {
                    RptPeriod = a.RptPeriod,
                    RptYear = a.RptYear,
                    TypeDoc = a.TypeDoc,
                    NumbCorRpt = a.NumbCorRpt,
                    Rosprir = a.Rosprir,
                    FName = a.FName,
                    AddrStr = a.AddrStr,
                    Phone = a.CpmClose ? a.Phone : a.Organization.Phone,
                    Inn = a.Organization.Inn,
                    Kpp = a.Organization.Kpp,
                    AppStr = a.AppStr,
                    Chief = a.CpmClose ? a.Chief : a.Organization.Chief,
                    ChiefSDate = a.ChiefSDate,
                    ChSubDoc = a.CpmClose ? a.ChSubDoc : a.Organization.ChsubDoc,
                    Actng = a.CpmClose ? a.Acntg : a.Organization.Acntg,
                    ActngSDate = a.AcntgSDate,
                    AcSubDoc = a.CpmClose ? a.AcSubDoc : a.Organization.AcsubDoc,
                    Findivid = a.Organization.Findivid,
                    SepDivision = a.Organization.SepDivision
                });

            // Reused as scratch text for the INN, the AppStr value and each date in turn.
            string tmpStr;
            // Period 0 gives the year followed by "г.", and 5 gives the year with the forecast
            // note; any other value is treated as a quarter, so 3 gives "3 квартал " then the year
            // and " г.".
            switch (b.RptPeriod)
            {
                case 0: RptPeriod = b.RptYear.ToString() + "г."; break;
                case 5: RptPeriod = b.RptYear.ToString() + "г. (прогноз платы)"; break;
                default: RptPeriod = b.RptPeriod.ToString() + " квартал " + b.RptYear.ToString() + " г."; break;
            }

            // Exactly one of TypeFirst or TypeCorr gets "V". The correction number is copied only
            // when the type is not 1, so for type 1 it stays null.
            if (b.TypeDoc == 1)
                TypeFirst = "V";
            else
            {
                TypeCorr = "V";
                NumbCorRpt = b.NumbCorRpt;
            }

            Rosprir = b.Rosprir;

            // The same FName goes to PhisName for an individual and to OrgName otherwise; the
            // other property stays null.
            if (b.Findivid) PhisName = b.FName; else OrgName = b.FName;
            AddrStr = b.AddrStr;
            Phone = b.Phone;

            //inn
            if (b.Inn != null)
            {
                // A shorter INN is left-padded with zeros to twelve characters, so "1234567890"
                // becomes "001234567890", giving Inn1 and Inn2 the value 0 and Inn3 the value 1. A
                // longer value keeps only its first twelve characters.
                if (b.Inn.Length < 12)
                    tmpStr = new string('0', 12 - b.Inn.Length) + b.Inn;
                else
                    tmpStr = b.Inn;
                for (int i = 1; i < 13; i++)
                {
                    // Each property is looked up by name, so Inn1 to Inn12 must keep these names;
                    // byte.Parse throws FormatException when a character is not a digit.
                    GetType().GetProperty("Inn" + i.ToString()).SetValue(this, byte.Parse(tmpStr[i - 1].ToString()), null);
                }
            }

            //KPP
            if (b.Kpp != null)
            {
                // There is no padding here. Each KPP character fills Kpp1 onward and the unused
                // properties stay null. Only Kpp1 to Kpp9 exist, so the value must be at most nine
                // characters, or GetProperty returns null for the tenth and SetValue throws.
                for (int i = 1; i < b.Kpp.Length + 1; i++)
                {
                    GetType().GetProperty("Kpp" + i.ToString()).SetValue(this, byte.Parse(b.Kpp[i - 1].ToString()), null);
                }
            }

            //AppStr
            if (b.AppStr != null)
            {
                // The value's string form is split across AppStr1 to AppStr3, so 12 sets AppStr1
                // to 1 and AppStr2 to 2 and leaves AppStr3 null; it may hold at most three digit
                // characters.
                tmpStr = b.AppStr.ToString();
                for (int i = 1; i < tmpStr.Length + 1; i++)
                {
                    GetType().GetProperty("AppStr" + i.ToString()).SetValue(this, byte.Parse(tmpStr[i - 1].ToString()), null);
                }
            }

            //Mainsignature
            if (b.Findivid)
            {
                // An individual signs alone: the name and ChiefSDate go to the FNAME fields, and
                // the accountant fields are left unset.
                FNAME = b.FName;
                if (b.ChiefSDate != null)
                {
                    // Format ddMMyy yields six digits: day, month, then the last two digits of the
                    // year. So day 5 of month 3 starts "0503", giving D1 and D2 the values 0 and 5
                    // and M1 and M2 the values 0 and 3.
                    tmpStr = ((DateTime)b.ChiefSDate).ToString("ddMMyy");
                    FNAMEDateD1 = byte.Parse(tmpStr.Substring(0, 1));
                    FNAMEDateD2 = byte.Parse(tmpStr.Substring(1, 1));
                    FNAMEDateM1 = byte.Parse(tmpStr.Substring(2, 1));
                    FNAMEDateM2 = byte.Parse(tmpStr.Substring(3, 1));
                    FNAMEDateY1 = byte.Parse(tmpStr.Substring(4, 1));
                    FNAMEDateY2 = byte.Parse(tmpStr.Substring(5, 1));
                }
            }
            else if (b.SepDivision)
            {
                // A separate division fills the Div variants of the chief and accountant fields,
                // and this is the only branch that also copies both sub-document values.
                ChiefDiv = b.Chief;
                AcntgDiv = b.Actng;
                if (b.ChiefSDate != null)
                {
                    tmpStr = ((DateTime)b.ChiefSDate).ToString("ddMMyy");
                    ChiefDivDateD1 = byte.Parse(tmpStr[0].ToString());
                    ChiefDivDateD2 = byte.Parse(tmpStr[1].ToString());
                    ChiefDivDateM1 = byte.Parse(tmpStr[2].ToString());
                    ChiefDivDateM2 = byte.Parse(tmpStr[3].ToString());
                    ChiefDivDateY1 = byte.Parse(tmpStr[4].ToString());
                    ChiefDivDateY2 = byte.Parse(tmpStr[5].ToString());
                }
                ChSubDoc = b.ChSubDoc;
                // Each date is checked on its own, so a missing accountant date leaves its six
                // digits null while the chief's digits are still filled.
                if (b.ActngSDate != null)
                {
                    tmpStr = ((DateTime)b.ActngSDate).ToString("ddMMyy");
                    AcntgDivDateD1 = byte.Parse(tmpStr[0].ToString());
                    AcntgDivDateD2 = byte.Parse(tmpStr[1].ToString());
                    AcntgDivDateM1 = byte.Parse(tmpStr[2].ToString());
                    AcntgDivDateM2 = byte.Parse(tmpStr[3].ToString());
                    AcntgDivDateY1 = byte.Parse(tmpStr[4].ToString());
                    AcntgDivDateY2 = byte.Parse(tmpStr[5].ToString());
                }
                AcSubDoc = b.AcSubDoc;
            }
            else
            {
                // Otherwise the main chief and accountant fields are filled; ChSubDoc and AcSubDoc
                // are not set in this branch.
                Chief = b.Chief;
                Acntg = b.Actng;
                if (b.ChiefSDate != null)
                {
                    tmpStr = ((DateTime)b.ChiefSDate).ToString("ddMMyy");
                    ChiefDateD1 = byte.Parse(tmpStr[0].ToString());
                    ChiefDateD2 = byte.Parse(tmpStr[1].ToString());
                    ChiefDateM1 = byte.Parse(tmpStr[2].ToString());
                    ChiefDateM2 = byte.Parse(tmpStr[3].ToString());
                    ChiefDateY1 = byte.Parse(tmpStr[4].ToString());
                    ChiefDateY2 = byte.Parse(tmpStr[5].ToString());
                }
                if (b.ActngSDate != null)
                {
                    tmpStr = ((DateTime)b.ActngSDate).ToString("ddMMyy");
                    AcntgDateD1 = byte.Parse(tmpStr[0].ToString());
                    AcntgDateD2 = byte.Parse(tmpStr[1].ToString());
                    AcntgDateM1 = byte.Parse(tmpStr[2].ToString());
                    AcntgDateM2 = byte.Parse(tmpStr[3].ToString());
                    AcntgDateY1 = byte.Parse(tmpStr[4].ToString());
                    AcntgDateY2 = byte.Parse(tmpStr[5].ToString());
                }
            }
        }
    }
}
