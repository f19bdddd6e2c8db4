/*
 * Holds the IWaterPollution records of one object under an ITotalOkato, with the usual add, read
 * and delete methods and a list of document ids. It carries the most fields of any object type:
 * coefficients, MG_FON, the watershed areas, and Q20 and ZONE_SPR, whose names are shared with
 * ICObject. It also has further doubles, counts, a range byte and two bool switches.
 */
using System;
using System.Runtime.InteropServices;

namespace BelteVo
{
  [Guid("c5c1ebbf-02eb-4264-9a9b-e27fd519be3c")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [System.Security.SuppressUnmanagedCodeSecurity]
  public interface IObjTypeWater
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

    double CF_ES_WT { get; set; }

    double CF_PA { get; set; }

    double CF_PI { get; set; }

    double MG_FON { get; set; }

    byte WO_LIM { get; set; }

    double SQ_WATERSHED { get; set; }

    double SQ_WATERPROOF { get; set; }

    double SQ_WASHING { get; set; }

    /// <summary>
    /// Declared double here, while ICObject's Q20 is an int.
    /// </summary>
    double Q20 { get; set; }

    byte ZONE_SPR { get; set; }

    double SL_WARM { get; set; }

    double SL_COLD { get; set; }

    double KT { get; set; }

    double KQ { get; set; }

    double KIN { get; set; }

    double KP { get; set; }

    double WASHING_WF { get; set; }

    int WASHING_CNT { get; set; }

    double RET_RUNOFF { get; set; }

    byte USED_RANGE_CONC { get; set; }

    bool USE_FONPOL { get; set; }

    bool USE_SPECPOL { get; set; }

    IWaterPollution AddNewWaterPollution();

    IWaterPollution GetPollutionByNum(int NumInList);

    IWaterPollution GetPollutionById(string POL_ID);
  }
}
