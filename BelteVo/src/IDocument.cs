/*
 * Describes one document of a calculation for COM clients: its number, type, several date ranges
 * and flags. GetMainCalc leads back to the IMainCalc root, and the AddNew methods create the
 * document's child IDocPerm, IDocLim, waste limit and waste norm records.
 */
using System;
using System.Runtime.InteropServices;

namespace BelteVo
{
  /// <summary>
  /// InterfaceIsDual lets clients call members by name through IDispatch or early through the
  /// vtable, whose slot order follows the order of the declarations below.
  /// </summary>
  [Guid("13f43a52-2697-496c-a6a4-f03dbdca44ab")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [System.Security.SuppressUnmanagedCodeSecurity]  
    public interface IDocument
  {
    string DOC_ID { get; set; }

    string OBJ_ID { get; set; }

    string DOC_NUMBER { get; set; }

    int DOC_TYPE { get; set; }

    DateTime DOC_DATE { get; set; }

    DateTime DOC_BEGIN_DATE { get; set; }

    DateTime DOC_END_DATE { get; set; }      

    bool IS_WRK { get; set; }   

    DateTime DOC_EXT_BDATE { get; set; }

    DateTime DOC_EXT_EDATE { get; set; }

    DateTime DOC_STOP_DATE { get; set; }

    bool IS_RECALC { get; set; }

    bool PERMANENT_FLAG { get; set; }

    string MC_ID { get; set; }

    IMainCalc GetMainCalc();

    void CalcActiveTime();

    IDocPerm AddNewPerm();

    IDocLim AddNewLim();

    IDocWasteLimitYear AddNewWasteLimitYear();

    IDocWasteTrLimitYear AddNewWasteTrLimitYear();

    IDocWasteNormy AddNewWasteNormy();
  }
}
