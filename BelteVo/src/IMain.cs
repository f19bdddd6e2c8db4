/*
 * Serves as the entry point through which a COM client reaches the calculation model and feeds it
 * reference data. The Get...Interface methods hand out IMainCalc, ITotalOkato and IObjTypeVehicle,
 * and ImportMainCalcData loads a whole IMainCalc. Each remaining Import method adds one row of
 * coefficients, pay rates, map entries or territory records, keyed by ids and dates. DoCalculation
 * runs a calculation selected by two byte codes, an EntityType and an ID. OkatoExistsById and
 * GetDictionaryCount let a caller check what has been loaded.
 */
using System;
using System.Runtime.InteropServices;

namespace BelteVo
{
    [Guid("dfc3256a-7beb-47e5-9ae0-ce7c15616176")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public interface IMain
    {
        /// <summary>
        /// Pins GetMainCalcInterface to dispatch id 1 for late-bound callers; the other members
        /// receive dispatch ids assigned when the type library is exported.
        /// </summary>
        [DispId(1)]
        IMainCalc GetMainCalcInterface();

        ITotalOkato GetTotalOkatoInterface();

        IObjTypeVehicle GetObjTypeVehicleInterface();

        bool ImportMainCalcData(IMainCalc CalcData, int Rewrite);

        IMainCalc GetMainCalc();

        void ImportPayCoeff(string CP_CODE, DateTime CP_DATE, double CP_VALUE);

        void ImportFuelCoeff(string FUEL_ID, DateTime CF_DATE, double CF_VALUE);

        void ImportWatershedCoeff(string ID, string OKATO_ID, string WATERSHED_ID, DateTime DATE, double PAY_AQUA);

        void ImportAeroPollutionMap(string AERO_ID, string AERO344_ID, bool IS_AP2016);

        void ImportAquaPollutionMap(string AQUA_ID, string AQUA344_ID, bool IS_AQP2016);

        void ImportAeroPay(string AEROPOLLUTION_ID, DateTime AP_BEGIN_DATE, DateTime AP_END_DATE, double AP_NPDVPAY, double AP_NVSVPAY);

        void ImportAquaPay(string AQUAPOLLUTION_ID, DateTime AQ_BEGIN_DATE, DateTime AQ_END_DATE, double AQ_NPDVPAY, double AQ_NVSVPAY);

        void ImportWastePay(string WASTEPOLLUTION_ID, byte WP_CLASS, DateTime WP_DATE, double WP_NORMPAY, byte WP_INDTYPE, byte WP_TKO = 0);

        void ImportCFWS2016(byte WSDISP_TYPE, byte WSIND_TYPE, byte WSTYPE, DateTime CFWS_DATE, double CF_WS2016);

        void ImportERCoeff(string ER_ID, DateTime ER_DATE, double ER_PAYAERO, double ER_PAYWASTE);

        void ImportOkato(string Id, string ParentId, DateTime Begin, DateTime End, string Name, string Code, string EconomicRegionId);

        void DoCalculation(byte Calc_Type, byte Calc_Target, EntityType EntType, string ID);

        bool OkatoExistsById(string Id);

        int GetDictionaryCount(string DictionaryName);
    }
}
