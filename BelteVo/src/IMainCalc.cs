/*
 * Acts as the root of the calculation model as COM clients see it, holding report header fields,
 * organisation data, APG inputs, calculation switches and the collections below it. Children are
 * created by the AddNew methods, counted by the Get...Count methods, reached by index
 * (GetTotalOkatoByNum, GetCObjectByNum) or by id, and emptied by the Clear methods. Object types
 * and pollution records of each kind can be looked up by id directly here, so a caller need not
 * walk the ITotalOkato tree. Each coefficient getter takes a date and ids and returns one double,
 * and DoApgCalc and GetApgCfK_KI work with the APG fields.
 */
using System;
using System.Runtime.InteropServices;

namespace BelteVo
{
  /// <summary>
  /// The interface is exported both as a vtable and through IDispatch, and early-bound clients
  /// depend on slot order. New members therefore go at the end, and the GUID must stay fixed for
  /// existing clients to find the interface.
  /// </summary>
  [Guid("ee2a7ba2-11b5-4619-ba0e-e3f3130cd2fb")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [System.Security.SuppressUnmanagedCodeSecurity]
  public interface IMainCalc
  {
    string MC_ID { get; set; }

    int RPT_YEAR { get; set; }

    byte RPT_PERIOD { get; set; }

    byte TYPE_DOC { get; set; }

    int NUMB_COR_RPT { get; set; }

    bool CPM_STATE { get; set; }

    string ROSPRIR { get; set; }

    string FNAME { get; set; }

    DateTime CHIEF_SDATE { get; set; }

    DateTime ACNTG_SDATE { get; set; }

    bool CPM_CLOSE { get; set; }

    byte CM_APG_FACTOR { get; set; }

    string GRP_APG_NAME { get; set; }

    double CF_Z { get; set; }

    double CF_I { get; set; }

    double FACT_APG_FACTOR { get; set; }

    string INN { get; set; }

    string KPP { get; set; }

    byte ORG_WS_INDTYPE { get; set; }

    bool CalcUseMGFon { get; set; }

    bool CalcUseHighCfFbMining { get; set; }

    bool CalcUseHighCfFbProcessing { get; set; }

    bool CalcUseHighCfFbOther { get; set; }

    bool CalcConstLimit { get; set; }

    bool CalcUseLowCoeffOnForeignObjs { get; set; }

    int GetTotalOkatoCount();

    int GetCObjectCount();

    IDocFact AddNewAddCalcDocFactData();

    IDocFact AddNewCurCalcDocFactData();

    IDocFact AddNewRazmDocFactData();

    ITotalOkato AddNewTotalOkato();

    ICObject AddNewCObject();

    IDocument AddNewDocument();

    IDocTechReport AddNewTechReport();
          
    ITotalOkato GetTotalOkatoByNum(int NumInList);

    ITotalOkato GetTotalOkatoById(string TOK_ID);

    IObjTypeVehicle GetObjTypeVehicleById(string Id);
    
    IObjTypeStat GetObjTypeStatById(string Id);

    IObjTypeWater GetObjTypeWaterById(string Id);

    IObjTypeWaste GetObjTypeWasteById(string Id);

    IObjTypeApg GetObjTypeApgById(string Id);

    IVehiclePollution GetVehiclePollutionById(string Id);

    IStatPollution GetStatPollutionById(string Id);

    IWaterPollution GetWaterPollutionById(string Id);

    IWastePollution GetWastePollutionById(string Id);

    IApgPollution GetApgPollutionById(string Id);

    ICObject GetCObjectByNum(int NumInList);

    ICObject GetCObjectById(string OBJ_ID);

    /// <summary>
    /// Returns an IMainCalc rather than loose values, so calculated data is read through the same
    /// members used for input data.
    /// </summary>
    IMainCalc GetCalculatedData();

    /// <summary>
    /// Offered data sets are numbered, and GetOfferedDataCount gives how many there are to choose
    /// from with Num.
    /// </summary>
    IMainCalc GetOfferedData(int Num);

    IDocFact GetDocFactData(string DOC_ID, string POL_ID);

    IDocFact GetDocFactDataWithRowNum(string DOC_ID, string POL_ID, int RowNum);

    IApgPolluter GetApgPolluterObject(string APG_ID);

    IApgPolluter AddNewApgPolluterObject();

    IApgPolluter GetApgPolluterOrg(string AGP_ID);

    IApgPolluter AddNewApgPolluterOrg();

    int GetOfferedDataCount();

    int GetApgPolluterObjectCount();

    int GetApgPolluterOrgCount();

    bool DeleteTotalOkatoById(string TOK_ID);

    bool PakMode { get; set; }

    double GetDoubleNull();

    bool NeedRecalc { get; set; }
    
    void ClearTotalOkato();

    void ClearDocs();

    void ClearTechReports();

    void ClearAdditionalCalcDocFacts();

    void ClearCurrentCalcDocFacts();

    void ClearRazmCalcFacts();

    void ClearAeroPollutionMap();

    void ClearAquaPollutionMap();

    void ClearCFWS2016();

    void ClearApgPolluterObjects();

    void ClearApgPolluterOrgs();

    /// <summary>
    /// ObjectId defaults to null; the default is written into the exported type library, so COM
    /// callers may omit the argument.
    /// </summary>
    double GetCfPa(DateTime CalcPeriodBegin, string ObjectId = null);

    double GetCfUa(DateTime CalcPeriodBegin, string ObjectId, string CpmOkatoCode);

    double GetCfPi(string cobjectId, DateTime beginDate);

    double GetCfEsWt(string cobjectId, string cpTotalOkatoId, DateTime beginDate);

    double GetCfWf(string cobjectId, DateTime beginDate, int FRof);

    /// <summary>
    /// Overloads GetCfWf. COM has no overloading, so the type library exporter gives this overload
    /// a decorated name such as GetCfWf_2, which late-bound callers must use.
    /// </summary>
    double GetCfWf(bool indSpec, bool indZone, DateTime beginDate, int FRof);

    double GetCfEsWs(DateTime beginDate, string okatoId, string cpTotalOkatoId = null);

    double GetCfEsEm(DateTime beginDate, string okatoId, string cpTotalOkatoId = null);

    double GetWasteFactCfFb(DateTime beginDate, string wastePayId, byte wsType, byte indType, byte wpTKO);

    double GetApgCfI();

    double GetApgCfZ();

    double GetApgFactFactor();

    void DoApgCalc();

    double APG_SUM_EXPENSES { get; set; }

    double APG_SCOPE_SUPP { get; set; }

    double APG_YEAR_OUTPUT { get; set; }

    double CF_ND { get; set; }

    double CF_VR { get; set; }

    double CF_L { get; set; }

    int APG_PLAN_STOP { get; set; }

    /// <summary>
    /// Returns two coefficients through out parameters, which COM exposes as by-reference arguments
    /// the caller has to supply.
    /// </summary>
    void GetApgCfK_KI(string OBJ_ID, DateTime beginDate, out double CF_K, out double CF_KI);

    double GetCfCalc2016(DateTime beginDate, string CF_CODE);
  }
}
