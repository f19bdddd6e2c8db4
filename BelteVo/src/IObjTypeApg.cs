/*
 * Groups the IApgPollution records of one object under an ITotalOkato. AddNewApgPollution creates
 * a record, GetPollutionByNum, GetPollutionById and GetPollutionCount read the records, and
 * DeletePollutionById takes one out by id. Document links are held as DOC_ID strings managed
 * through AddDocument and ClearDocuments, alongside a read-only DocCount. Beyond IObjTypeStat's
 * coefficient and sum fields, it adds CF_K, CF_KI and SUMAPG.
 */
using System;
using System.Runtime.InteropServices;

namespace BelteVo
{
  [Guid("2c23981d-763e-4799-aee4-03634f6cffc2")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [System.Security.SuppressUnmanagedCodeSecurity]
  public interface IObjTypeApg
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

    double CF_K { get; set; }

    double CF_KI { get; set; }

    double SUMRSG1 { get; set; }

    double SUMRSG2 { get; set; }

    double SUMLIMG { get; set; }

    double SUMAPG { get; set; }

    IApgPollution AddNewApgPollution();
    IApgPollution GetPollutionByNum(int NumInList);
    IApgPollution GetPollutionById(string POL_ID);
  }

}
