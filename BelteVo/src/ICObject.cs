/*
 * Describes one object for COM clients: identifiers, a name and location, byte and bool
 * classification fields, and numeric areas and factors. GetParent returns the ITotalOkato that
 * holds the object and GetMainCalc returns the IMainCalc root. IMainCalc.AddNewCObject creates
 * such objects, and GetCObjectByNum or GetCObjectById finds them.
 */
using System;
using System.Runtime.InteropServices;

namespace BelteVo
{
  [Guid("20d819f4-4a2a-450e-92ea-6d28f9d1ba3c")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [System.Security.SuppressUnmanagedCodeSecurity]
  public interface ICObject
  {
    string OBJ_ID { get; set; }
    string MC_ID { get; set; }
    string TOK_ID { get; set; }
    string WATERSHED_ID { get; set; }
    string OBJ_NAME { get; set; }
    string OBJ_LOCATION { get; set; }
    byte OBJ_TYPE { get; set; }
    byte OBJ_EXPLOITATION { get; set; }
    int TERR_TYPE { get; set; }
    bool URBAN_AIR { get; set; }
    bool PROTECT_AREA { get; set; }
    bool MED_AREA { get; set; }
    bool NORTH_AREA { get; set; }
    bool BAIKAL_AREA { get; set; }
    bool ECODIS_ZONE { get; set; }
    byte FISH_CAT { get; set; }
    bool POPUL_LOC { get; set; }
    bool DRINK_WTS { get; set; }
    double MG_FON { get; set; }
    byte WSIND_TYPE { get; set; }
    bool WSIND_ZONE { get; set; }
    bool WSIND_SPEC { get; set; }
    byte ZONE_SPR { get; set; }
    /// <summary>
    /// Declared int here, while IObjTypeWater declares its Q20 as double.
    /// </summary>
    int Q20 { get; set; }
    byte OROOrder { get; set; }
    double SQ_WATERSHED { get; set; }
    double SQ_WATERPROOF { get; set; }
    double SQ_WASHING { get; set; }
    double INTEGR_APG_FACTOR { get; set; }
    ITotalOkato GetParent();
    IMainCalc GetMainCalc();
  }
}
