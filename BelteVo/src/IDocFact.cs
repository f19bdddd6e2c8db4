/*
 * Holds fact data for one document and pollution pair, which IMainCalc finds by DOC_ID and POL_ID,
 * or by those plus RowNum. Two parallel groups of fields, one prefixed PDV_ and one VSV_, each
 * hold the same shape of values: a bool flag, two ints and four doubles. Linked tech report ids
 * are read by index through GetTechRepIdCount and GetTechRepIdByNum.
 */
using System;
using System.Runtime.InteropServices;

namespace BelteVo
{
    [Guid("357d53ce-ef00-4516-96bc-4d49048ed89c")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public interface IDocFact
    {
        string DOC_ID { get; set; }

        string POL_ID { get; set; }

        string OBJ_ID { get; set; }

        int RowNum { get; set; }

        double RSG1 { get; set; }

        double RSG2 { get; set; }

        double SLIM { get; set; }

        double EPD { get; set; }

        int DPD { get; set; }

        bool PDV_ISBYYEAR { get; set; }

        int PDV_Dpl { get; set; }

        int PDV_Dpld { get; set; }

        double PDV_LIMp { get; set; }

        double PDV_LIMpf { get; set; }

        double PDV_LIMps { get; set; }

        double PDV_LIMfk { get; set; }

        bool VSV_ISBYYEAR { get; set; }

        int VSV_Dpl { get; set; }

        int VSV_Dpld { get; set; }

        double VSV_LIMp { get; set; }

        double VSV_LIMpf { get; set; }

        double VSV_LIMps { get; set; }

        double VSV_LIMfk { get; set; }

        string GetTechRepIdByNum(int NumInList);

        int GetTechRepIdCount();

        bool NeedTechRep { get; set; }
    }
}
