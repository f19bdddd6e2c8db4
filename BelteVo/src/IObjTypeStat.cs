/*
 * Follows the same pattern as IObjTypeApg but for IStatPollution records: they are created by
 * AddNewStatPollution, read by number or POL_ID, and deleted by id, and document ids can be added
 * or cleared. It keeps CF_PA, CF_UA and three SUM fields, and IMainCalc.GetObjTypeStatById reaches
 * it without walking down from ITotalOkato.
 */
using System;
using System.Runtime.InteropServices;

namespace BelteVo
{
  [Guid("d1dd0008-8baa-44ad-9f91-6a98bc5e2756")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [System.Security.SuppressUnmanagedCodeSecurity]
  public interface IObjTypeStat
  {
    string OBT_ID { get; set; }

    int PollutionType { get; set; }

    int DocCount { get; }

    string OBJ_ID { get; set; }

    string TOK_ID { get; set; }

    string MC_ID { get; set; }

    bool ClearDocuments();

    bool AddDocument(string DOC_ID);

    ITotalOkato GetParent();

    IMainCalc GetMainCalc();

    int GetPollutionCount();

    bool DeletePollutionById(string POL_ID);

    double CF_PA { get; set; }

    double CF_UA { get; set; }

    double SUMRSG1 { get; set; }

    double SUMRSG2 { get; set; }

    double SUMLIMG { get; set; }

    IStatPollution AddNewStatPollution();

    IStatPollution GetPollutionByNum(int NumInList);

    IStatPollution GetPollutionById(string POL_ID);
  }

}
