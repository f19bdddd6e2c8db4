using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace BelneVia.Model
{
  /// <summary>
  /// Data of Object of Impact on environment and its Subject
  /// </summary>
  public class CObjWaste
  {
    /// <summary>
    /// Gets or sets the name of the oro.
    /// </summary>
    /// <value>
    /// The name of the oro.
    /// </value>
    public string OROName { get; set; }
    /// <summary>
    /// Gets or sets the year of inv.
    /// </summary>
    /// <value>
    /// The year of inv.
    /// </value>
    public int? InvDate { get; set; }
    /// <summary>
    /// Gets or sets the uch num oro.
    /// Unique number
    /// </summary>
    /// <value>
    /// The uch num oro.
    /// </value>
    public string UchNumORO { get; set; }
    /// <summary>
    /// Gets or sets the oro order.
    /// </summary>
    /// <value>
    /// The oro order.
    /// </value>
    public string OROOrder { get; set; }
    /// <summary>
    /// Gets or sets the name of the oro type.
    /// </summary>
    /// <value>
    /// The name of the oro type.
    /// </value>
    public string OROTypeName { get; set; }
    /// <summary>
    /// Gets or sets the okato.
    /// </summary>
    /// <value>
    /// The okato.
    /// </value>
    public string Okato { get; set; }
    /// <summary>
    /// Gets or sets the name of the subj.
    /// </summary>
    /// <value>
    /// The name of the subj.
    /// </value>
    public string SubjName { get; set; }
    /// <summary>
    /// Gets or sets the nas point.
    /// </summary>
    /// <value>
    /// The nas point.
    /// </value>
    public string NasPoint { get; set; }
    /// <summary>
    /// Gets or sets the name of the doc.
    /// </summary>
    /// <value>
    /// The name of the doc.
    /// </value>
    public string DocName { get; set; }
    /// <summary>
    /// Gets or sets the doc date.
    /// </summary>
    /// <value>
    /// The doc date.
    /// </value>
    public string DocDate { get; set; }
    /// <summary>
    /// Gets or sets the doc num.
    /// </summary>
    /// <value>
    /// The doc num.
    /// </value>
    public string DocNum { get; set; }
    /// <summary>
    /// Gets or sets the name of the proj.
    /// </summary>
    /// <value>
    /// The name of the proj.
    /// </value>
    public string ProjName { get; set; }
    /// <summary>
    /// Gets or sets the proj num.
    /// </summary>
    /// <value>
    /// The proj num.
    /// </value>
    public string ProjNum { get; set; }
    /// <summary>
    /// Gets or sets the proj date.
    /// </summary>
    /// <value>
    /// The proj date.
    /// </value>
    public string ProjDate { get; set; }
    /// <summary>
    /// Gets or sets the name of the GEE.
    /// </summary>
    /// <value>
    /// The name of the GEE.
    /// </value>
    public string GEEName { get; set; }
    /// <summary>
    /// Gets or sets the GEE num.
    /// </summary>
    /// <value>
    /// The GEE num.
    /// </value>
    public string GEENum { get; set; }
    /// <summary>
    /// Gets or sets the GEE date.
    /// </summary>
    /// <value>
    /// The GEE date.
    /// </value>
    public string GEEDate { get; set; }
    /// <summary>
    /// Gets or sets the expl date.
    /// exploitation Date
    /// </summary>
    /// <value>
    /// The expl date.
    /// </value>
    public string ExplDate { get; set; }
    /// <summary>
    /// Gets or sets the OROC ap sum.
    /// </summary>
    /// <value>
    /// The OROC ap sum.
    /// </value>
    public string OROCapSum { get; set; }
    /// <summary>
    /// Gets or sets the OROA llo c sum.
    /// </summary>
    /// <value>
    /// The OROA llo c sum.
    /// </value>
    public string OROAllocSum { get; set; }
    /// <summary>
    /// Gets or sets the wastes.
    /// </summary>
    /// <value>
    /// The wastes.
    /// </value>
    public List<OrgPollutantEntity> Wastes { get; set; }
    /// <summary>
    /// Gets or sets the wastes STR.
    /// </summary>
    /// <value>
    /// The wastes STR.
    /// </value>
    public string WastesStr { get; set; }
    /// <summary>
    /// Gets or sets the oro area.
    /// </summary>
    /// <value>
    /// The oro area.
    /// </value>
    public decimal? OROArea { get; set; }
    /// <summary>
    /// Gets or sets the PRT sys.
    /// </summary>
    /// <value>
    /// The PRT sys.
    /// </value>
    public int? PrtSys { get; set; }
    /// <summary>
    /// Gets or sets the monitor knd.
    /// </summary>
    /// <value>
    /// The monitor knd.
    /// </value>
    public int? MonitorKnd { get; set; }
    /// <summary>
    /// Gets or sets the PRT sys STR.
    /// </summary>
    /// <value>
    /// The PRT sys STR.
    /// </value>
    public string PrtSysStr { get; set; }
    /// <summary>
    /// Gets or sets the monitor knd STR.
    /// </summary>
    /// <value>
    /// The monitor knd STR.
    /// </value>
    public string MonitorKndStr { get; set; }
    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="CObjWaste"/> is nvos.
    /// </summary>
    /// <value>
    /// <c>true</c> if nvos; otherwise, <c>false</c>.
    /// </value>
    public string IsNvos { get; set; }
    /// <summary>
    /// Gets or sets the addj.
    /// </summary>
    /// <value>
    /// The addj.
    /// </value>
    public string Addj { get; set; }
    /// <summary>
    /// Gets or sets the contacts.
    /// </summary>
    /// <value>
    /// The contacts.
    /// </value>
    public string Contacts { get; set; }
    /// <summary>
    /// Gets or sets the lic.
    /// </summary>
    /// <value>
    /// The lic.
    /// </value>
    public string Lic { get; set; }

    /// <summary>
    /// Gets the data.
    /// </summary>
    /// <param name="objId">The obj id.</param>
    public void GetData(string objId)
    {
      // The projection flattens the object into one row; the numbered markers pair each field with
      // its assignment below. InvDate is reduced to its year.
      var tmpObj = FenbeZa.BusinessLayer.ApplicationFacade.TheBusinessLayer.WasteObjectLogic.GetWasteObject(objId, a => new
      {
        a.OROName
        //0
        , InvDate = a.InvDate.HasValue ? a.InvDate.Value.Year : new int?()
        //1
        , a.UchNumORO//2
        , a.OROOrder//3
        , OROTypeName = a.OROType != null ? a.OROType.Name : null//4
        , Okato = a.Okato.Name//5
        , SubjName = a.Subject != null ? a.Subject.Name : null//6
        , a.NasPoint//7
        , a.DocName//8
        , a.DocDate//9
        , a.DocNum//10
        , a.ProjName//11
        , a.ProjNum//12
        , a.ProjDate//13
        , GEEName = a.GEENameZak + " " + a.GEEOrg//14
        , a.GEENum//15
        , a.GEEDate//16
        , a.ExplDate//17
        , a.OROCapSumM//18
        , a.OROCapSumT//19
        , a.OROAllocSumM//20
        , a.OROAllocSumT//21
        , Wastes = a.OrgPollutants//22
        , a.OROArea//23
        , a.PrtSys//24
        , a.MonitorKnd//25
        , IsNvos = a.IsNvos ? "Да" : "Нет"//26
        , Addj = a.Organization.Sname + " " + a.Organization.AddjIndex
              + ", " + a.Organization.AddrJur
                + ", " + a.Organization.AddjStreet//27
        , Contacts = a.Organization.Phone + ", " + a.Organization.Email + ", " + a.Organization.Fax//28
        , a.LicNum//29
        , a.LicDate//30
        , LicRPN = a.LICRPN == null ? null : a.LICRPN.SName//31
      });
      this.OROName = tmpObj.OROName;
      this.InvDate = tmpObj.InvDate;
      this.UchNumORO = tmpObj.UchNumORO;

      // Looks up type group 14 by code; when nothing matches, OROOrder stays null rather than
      // showing the raw code.
      var Ryears = FenbeZa.BusinessLayer.ApplicationFacade.TheBusinessLayer.GeneralLogic.GetEntypes<CaltaVia.EnTypeEntity>(
        t => t.Select(b => new EnTypeEntity { Code = b.Code, Name = b.Name }), 14).Where(t1 => t1.Code == tmpObj.OROOrder).ToList();
      if (Ryears.Count > 0)
      {
        this.OROOrder = Ryears.FirstOrDefault().Name;//3
      }
      if (tmpObj.OROTypeName != null)
      {
        this.OROTypeName = tmpObj.OROTypeName;//4
      }
      this.Okato = tmpObj.Okato;//5
      this.SubjName = tmpObj.SubjName;//6
      this.NasPoint = tmpObj.NasPoint;//7
      this.DocName = tmpObj.DocName;//8
      // Dates are rendered as dd.MM.yyyy, and a missing date leaves the property null.
      if (tmpObj.DocDate != null) this.DocDate = tmpObj.DocDate.Value.ToString("dd.MM.yyyy");//9
      this.DocNum = tmpObj.DocNum;//10
      this.ProjName = tmpObj.ProjName;//11
      this.ProjNum = tmpObj.ProjNum;//12
      if (tmpObj.ProjDate != null) this.ProjDate = tmpObj.ProjDate.Value.ToString("dd.MM.yyyy");//13
      this.GEEName = tmpObj.GEEName;//14
      this.GEENum = tmpObj.GEENum;//15
      if (tmpObj.GEEDate != null) this.GEEDate = tmpObj.GEEDate.Value.ToString("dd.MM.yyyy");//16
      if (tmpObj.ExplDate != null) this.ExplDate = tmpObj.ExplDate.Value.ToString("dd.MM.yyyy");//17
      // The M and T values are always joined by " / ", and a missing side becomes empty. For
      // example, 5 and null give "5 / ".
      this.OROCapSum = (tmpObj.OROCapSumM == null ? "" : tmpObj.OROCapSumM.ToString()) + " / " + (tmpObj.OROCapSumT == null ? "" : tmpObj.OROCapSumT.ToString());//18     //19
      this.OROAllocSum = (tmpObj.OROAllocSumM == null ? "" : tmpObj.OROAllocSumM.ToString()) + " / " + (tmpObj.OROAllocSumT == null ? "" : tmpObj.OROAllocSumT.ToString());//20     //21
      var separator = new[] { ',', ' ' };
      // Wastes must not be null here; an empty list leaves WastesStr null.
      if (tmpObj.Wastes.Count > 0)
      {
        foreach (var o in tmpObj.Wastes)
        {
          // A non-empty NoneFKKOName takes priority over the linked waste's name. Entries with
          // neither add nothing, because concatenating null leaves the string unchanged.
          WastesStr += (string.IsNullOrEmpty (o.NoneFKKOName) ? (o.Waste != null ? o.Waste.Name + ", " : null) : o.NoneFKKOName + ", " );
        }
        // TrimEnd drops the final ", " but also any trailing commas or spaces of the last name.
        WastesStr = WastesStr.TrimEnd(separator);
      }//22
      this.OROArea = tmpObj.OROArea;//23
      // The list is ordered by Code so that bit i of PrtSys maps to the i-th smallest code.
      var Ss = FenbeZa.BusinessLayer.ApplicationFacade.TheBusinessLayer.GeneralLogic.GetEntypes<CaltaVia.EnTypeEntity>(
        t => t.Select(a => new EnTypeEntity { Code = a.Code, Name = a.Name }), 15).OrderBy(t1 => t1.Code).ToList();
      if (tmpObj.PrtSys != null)//24
      {
        if (tmpObj.PrtSys == 0) {
          // A zero mask yields the marker "99" instead of an empty string, so "no bits set" is
          // kept apart from a null mask, which leaves PrtSysStr null.
          this.PrtSysStr = "99";
        }
        else
        {
          // Only bits 0–12 are read; any higher bit in the mask is ignored.
          for (int i = 0; i < 13; i++)
          {
            // Shifting left by 31 moves bit i of the mask into the top bit, so the test is nonzero
            // exactly when bit i is set. For example, PrtSys = 5 (binary 101) selects positions 0
            // and 2.
            if ((tmpObj.PrtSys >> (i) << 31 & 0x80000000) != 0)
            {
              // The bit position indexes the code-ordered list, so Ss must hold at least 13
              // entries or indexing throws. Code 12 is written as 98 and every other code as Code
              // + 1; for example, codes 0 and 2 give "1, 3".
              this.PrtSysStr += (Ss[i].Code == 12 ? 98 : (Ss[i].Code + 1)) + ", ";
            }
          }
          // PrtSysStr stays null when no bit among 0–12 is set, so TrimEnd is only called when
          // text was appended.
          if (!string.IsNullOrEmpty(this.PrtSysStr))
          {
            this.PrtSysStr = this.PrtSysStr.TrimEnd(separator);
          }
        }
      }
      var kndLst = FenbeZa.BusinessLayer.ApplicationFacade.TheBusinessLayer.GeneralLogic.GetEntypes<CaltaVia.EnTypeEntity>(
        t => t.Select(a => new EnTypeEntity { Code = a.Code, Name = a.Name }), 16).OrderBy(t1 => t1.Code).ToList();
      if (tmpObj.MonitorKnd != null)//25
      {
        if (tmpObj.MonitorKnd == 0)
        {
          this.MonitorKndStr = "99";
        }
        else
        {
          // Only bits 0–5 are read, and kndLst must hold at least 6 entries for the indexing
          // below.
          for (int i = 0; i < 6; i++)
          {
            if ((tmpObj.MonitorKnd >> (i) << 31 & 0x80000000) != 0)
            {
              // Unlike PrtSys, every monitoring code is shifted by one with no special case.
              this.MonitorKndStr += (kndLst[i].Code + 1) + ", " ;
            }
          }
          if (!string.IsNullOrEmpty(this.MonitorKndStr))
          {
            this.MonitorKndStr = this.MonitorKndStr.TrimEnd(separator);
          }
        }
      }
      this.IsNvos = tmpObj.IsNvos;//26
      this.Addj = tmpObj.Addj;//27
      this.Contacts = tmpObj.Contacts;//28
      string l = tmpObj.LicNum != null ? tmpObj.LicNum + ", " : null;//29
      string m = tmpObj.LicDate != null ? tmpObj.LicDate.Value.ToString("dd.MM.yyyy") + ", " : null;//30
      // Null parts vanish in concatenation, so the result is never null. For example, LicNum "A1"
      // with no date and no RPN gives "A1, ", which is trimmed to "A1".
      this.Lic = l + m + tmpObj.LicRPN;//31
      this.Lic = this.Lic.TrimEnd(separator);
    }
  }
}
