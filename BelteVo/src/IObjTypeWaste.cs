/*
 * Holds the IWastePollution records of one object under an ITotalOkato, with the usual add,
 * read-by-number-or-id and delete methods and a list of document ids. Its own fields carry
 * coefficients (CF_PA, CF_WF, CF_ES_EM and CF_ES_WS), two bool indicators, the FROF and WSP_TKO
 * bytes, and OBJ_TERID.
 */
using System;
using System.Runtime.InteropServices;

namespace BelteVo
{
    [Guid("4c68d53b-236f-45d7-958c-c0559fda9cbe")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public interface IObjTypeWaste
    {
        string OBT_ID { get; set; }

        int PollutionType { get; set; }

        int DocCount { get; }

        string OBJ_ID { get; set; }

        string OBJ_TERID { get; set; }

        string TOK_ID { get; set; }

        string MC_ID { get; set; }

        double CF_PA { get; set; }

        double CF_WF { get; set; }

        double CF_ES_EM { get; set; }

        double CF_ES_WS { get; set; }

        /// <summary>
        /// IND_ZONE, IND_SPEC and FROF share their names with the arguments of the
        /// IMainCalc.GetCfWf(bool, bool, DateTime, int) overload, which takes indSpec before
        /// indZone.
        /// </summary>
        bool IND_ZONE { get; set; }

        bool IND_SPEC { get; set; }

        byte FROF { get; set; }

        byte WSP_TKO { get; set; }

        bool NO_EFFECT { get; set; }

        bool ClearDocuments();

        bool AddDocument(string DOC_ID);

        ITotalOkato GetParent();

        IMainCalc GetMainCalc();

        int GetPollutionCount();

        bool DeletePollutionById(string POL_ID);

        IWastePollution AddNewWastePollution();

        IWastePollution GetPollutionByNum(int NumInList);

        IWastePollution GetPollutionById(string POL_ID);
    }
}
