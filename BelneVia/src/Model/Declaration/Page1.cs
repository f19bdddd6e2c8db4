/*
 * Fills one page of a declaration from one payment calculation fetched by id. GetData projects the
 * needed fields in a single call, then writes the period text, type marks, name, address and
 * phone, digit grids for Inn, Kpp and AppStr, and signature dates as digit bytes. The object
 * arrays are grids whose cells sit at fixed column steps, so digits land in every fourth cell and
 * the cells between stay null. Person and separate-division flags decide which name and signature
 * fields are filled, and the fields not chosen stay null.
 */
using System.Collections.Generic;
using System.Linq;
using FenbeZa.BusinessLayer.ApplicationFacade;
using DalsaZo;
using FenbeZa;

namespace BelneVia.Model.Declaration
{
	public class Page1
	{
	    /// <summary>
	    /// Holds up to 12 digits at every fourth column (0, 4, ..., 44); Kpp holds 9 digits up to
	    /// column 32, and AppStr right-aligns up to 4 digits at columns 12, 8, 4, 0.
	    /// </summary>
	    public object[,] Inn = new object[1, 45];
        public object[,] Kpp = new object[1, 33];
        public object[,] AppStr = new object[1, 13];

        public string RptPeriod { get; set; }

        public string RptYear { get; set; }

        public string TypeFirst { get; set; }

        public string TypeCorr { get; set; }

        public int? NumbCorRpt { get; set; }

        public string Rosprir { get; set; }

        public string OrgName { get; set; }

        public string PhisName { get; set; }

        public string AddrStr { get; set; }

        public string Phone { get; set; }

        public string Chief { get; set; }

        public byte[] ChiefDate { get; set; }

        public string ChiefDiv { get; set; }

        public byte[] ChiefDivDate { get; set; }

        public string Acntg { get; set; }

        public byte[] AcntgDate { get; set; }

        public string Performer { get; set; }

        public byte[] PerfSDate { get; set; }

		public void GetData(string cpId)
		{
            // Phone, Chief and Acntg come from the calculation itself when CpmClose is set, and
            // otherwise from its organization.
            var cp = TheBusinessLayer.CalcPaymentLogic.GetCalcPayment(cpId,
                a => new { a.RptPeriod, a.RptYear, a.TypeDoc, a.NumbCorRpt, a.Rosprir, a.FName, a.AddrStr,
                    Phone = a.CpmClose ? a.Phone : a.Organization.Phone,
                    a.Organization.Inn, a.Organization.Kpp, a.AppStr,
                    Chief = a.CpmClose ? a.Chief : a.Organization.Chief,
                    a.Organization.ChiefPost, a.ChiefSDate,
                    Acntg = a.CpmClose ? a.Acntg : a.Organization.Acntg,
                    a.AcntgSDate, a.Performer, a.PerfSDate, a.Organization.Findivid, a.Organization.SepDivision
                });

            // For RptYear 2021, period 0 gives "2021г.", and period 3 gives "3 квартал 2021 г.".
            switch (cp.RptPeriod)
            {
                case 0:
                    RptPeriod = cp.RptYear + "г.";
                    break;
                case 5:
                    RptPeriod = cp.RptYear + "г. (прогноз платы)";
                    break;
                default:
                    RptPeriod = cp.RptPeriod + " квартал " + cp.RptYear + " г.";
                    break;
            }

		    // TypeDoc 1 marks TypeFirst with "V"; any other value marks TypeCorr and copies
		    // NumbCorRpt, with null staying null.
		    if (cp.TypeDoc == 1)
		        TypeFirst = "V";
		    else
		    {
                TypeCorr = "V";
                NumbCorRpt = cp.NumbCorRpt.HasValue ? (int?)cp.NumbCorRpt.GetValueOrDefault() : null;
		    }

            Rosprir = cp.Rosprir;
            // Findivid decides whether the name goes to PhisName or OrgName; the other one stays
            // null.
            if (cp.Findivid)
                PhisName = cp.FName;
            else
                OrgName = cp.FName;
            AddrStr = cp.AddrStr;
            Phone = cp.Phone;

            // An Inn shorter than 12 characters gets two leading zeros, so a 10-digit value
            // becomes 12 digits and fills columns 0 to 44; any non-digit character makes
            // byte.Parse throw.
            var innStr = cp.Inn.Length < 12 ? "00" + cp.Inn : cp.Inn;
            for (int i = 0; i < innStr.Length; i++)
            {
                Inn[0, i*4] = byte.Parse(innStr.Substring(i, 1));
            }

            if (cp.Kpp != null)
            {
                for (int i = 0; i < cp.Kpp.Length; i++)
                {
                    Kpp[0, i*4] = byte.Parse(cp.Kpp.Substring(i, 1));
                }
            }

		    if (cp.AppStr != null)
		    {
                var appStr = cp.AppStr.ToString();
                for (int i = 0; i < appStr.Length; i++)
                {
                    // Digits are written from the right: AppStr 57 puts 7 at column 12 and 5 at
                    // column 8, and columns 0 and 4 stay null.
                    AppStr[0, 12 - i * 4] = byte.Parse(appStr.Substring(appStr.Length - 1 - i, 1));
                }
		    }

            Performer = cp.Performer;
            // Each date becomes six digit bytes in ddMMyy order, so 5 March 2021 gives
            // 0,5,0,3,2,1.
            if (cp.PerfSDate != null)
                PerfSDate = cp.PerfSDate.Value.ToString("ddMMyy").ToArray().Select(t => byte.Parse(t.ToString())).ToArray();

		    // Signature fields are filled only for organizations; for an individual, Chief,
		    // ChiefDiv, Acntg and their dates stay null.
		    if (!cp.Findivid)
		    {
		        // For a separate division, the head's name alone goes into ChiefDiv; otherwise
		        // Chief gets the name and post joined by a comma.
		        if (cp.SepDivision)
		        {
                    ChiefDiv = cp.Chief;
		            if (cp.ChiefSDate != null)
		                ChiefDivDate =
		                    cp.ChiefSDate.Value.ToString("ddMMyy")
		                      .ToArray()
		                      .Select(t => byte.Parse(t.ToString()))
		                      .ToArray();
		        }
		        else
		        {
		            Chief = CommonHelper.Concat(", ", cp.Chief, cp.ChiefPost);
		            if (cp.ChiefSDate != null)
		                ChiefDate =
		                    cp.ChiefSDate.Value.ToString("ddMMyy")
		                      .ToArray()
		                      .Select(t => byte.Parse(t.ToString()))
		                      .ToArray();
		        }

                Acntg = cp.Acntg;
                if (cp.AcntgSDate != null)
                    AcntgDate = cp.AcntgSDate.Value.ToString("ddMMyy").ToArray().Select(t => byte.Parse(t.ToString())).ToArray();
		    }
		}
	}
}
