/*
 * Holds the IVehiclePollution records of one object under an ITotalOkato, with the same add, read
 * and delete methods as the other object types. Unlike them, it has no AddDocument, ClearDocuments
 * or coefficient fields, only a read-only DocCount. IMain.GetObjTypeVehicleInterface also hands
 * one out.
 */
using System;
using System.Runtime.InteropServices;

namespace BelteVo
{
  [Guid("c2416f9f-8df2-4dae-9ec8-92128f49b3fa")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [System.Security.SuppressUnmanagedCodeSecurity]
  public interface IObjTypeVehicle
  {
    string OBT_ID { get; set; }

    int PollutionType { get; set; }

    int DocCount { get; }

    string OBJ_ID { get; set; }

    string TOK_ID { get; set; }

    string MC_ID { get; set; }

    ITotalOkato GetParent();

    IMainCalc GetMainCalc();

    int GetPollutionCount();

    bool DeletePollutionById(string POL_ID);

    IVehiclePollution AddNewVehiclePollution();

    IVehiclePollution GetPollutionByNum(int NumInList);

    IVehiclePollution GetPollutionById(string POL_ID);
  }
}
