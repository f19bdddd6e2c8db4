using System;
using System.Runtime.InteropServices;
using System.Security;

namespace BelteVo
{
    #region Интерфейсы

    /// <summary>
    /// Расчет платежей по ОКАТО
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("043df259-c18d-4d3f-a0e6-293246d7c124")]
    [SuppressUnmanagedCodeSecurity]
    public interface ITotalOkato
    {
        /// <summary>
        /// Members of a dual COM interface are reached by slot order and dispatch id, so adding,
        /// removing or reordering any member here changes the contract that existing COM clients
        /// were built against.
        /// </summary>
        string TOK_ID { get; set; }

        int LINE_NUM { get; set; }

        /// <summary>
        /// The add and get methods below pair each record kind with a PollutionType value, so a
        /// stored kind is read against that enum's numbers. Changing this from byte changes the COM
        /// signature.
        /// </summary>
        byte KIND_NEGIMP { get; set; }

        double S_LIM { get; set; }

        double S_VLIM { get; set; }

        double S_SVLIM { get; set; }

        double S_NOPRIV { get; set; }

        double S_PAY { get; set; }

        string CPM_KBK { get; set; }

        string CPM_OKATO_CODE { get; set; }

        string OkatoId { get; set; }

        double SAction { get; set; }

        double SSocial { get; set; }

        double SSewage { get; set; }

        double Sum031 { get; set; }

        double Sum032 { get; set; }

        double Sum033 { get; set; }

        double Sum034 { get; set; }

        double Sum035 { get; set; }

        double Sum036 { get; set; }

        double Sum037 { get; set; }

        double Sum038 { get; set; }

        double Sum039 { get; set; }

        string MC_ID { get; set; }

        /// <summary>
        /// Returns the calculation this total belongs to, the one MC_ID identifies.
        /// </summary>
        IMainCalc GetMainCalc();

        /// <summary>
        /// Получить кол-во записей о расчете ПНВ по объекту для выделенного ОКАТО
        /// </summary>
        /// <returns></returns>
        int GetObjTypeCount();

        /// <summary>
        /// Добавление записи об объекте для расчета ПНВ из выделенного ОКАТО
        /// для автотранспорта. Для выбора: EVehicle = 1
        /// </summary>
        /// <returns></returns>
        IObjTypeVehicle AddNewObjTypeVehicle();

        /// <summary>
        /// Получить запись об объекте для расчета ПНВ из выделенного ОКАТО
        /// для автотранспорта. Для выбора: EVehicle = 1 
        /// </summary>
        /// <param name="OBT_ID"></param>
        /// <returns></returns>
        IObjTypeVehicle GetObjTypeVehicleById(string OBT_ID);

        /// <summary>
        /// Получить запись об объекте для расчета ПНВ из выделенного ОКАТО
        /// для автотранспорта. Для выбора: EVehicle = 1
        /// </summary>
        /// <param name="NumInList"></param>
        /// <returns></returns>
        IObjTypeVehicle GetObjTypeVehicleByNum(int NumInList);

        /// <summary>
        /// Получить запись о загрязнении для автотранспорта
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        IVehiclePollution GetVehiclePollutionById(string Id);

        /// <summary>
        /// Добавление записи об объекте для расчета ПНВ из выделенного ОКАТО
        /// для стационарного загрязнения. Для выбора: EStatObj = 0
        /// </summary>
        /// <returns></returns>
        IObjTypeStat AddNewObjTypeStat();

        /// <summary>
        /// Получить запись об объекте для расчета ПНВ из выделенного ОКАТО
        /// для стационарного загрязнения. Для выбора: EStatObj = 0
        /// </summary>
        /// <param name="OBT_ID"></param>
        /// <returns></returns>
        IObjTypeStat GetObjTypeStatById(string OBT_ID);

        /// <summary>
        /// Получить запись об объекте для расчета ПНВ из выделенного ОКАТО
        /// для стационарного загрязнения. Для выбора: EStatObj = 0
        /// </summary>
        /// <param name="NumInList"></param>
        /// <returns></returns>
        IObjTypeStat GetObjTypeStatByNum(int NumInList);

        /// <summary>
        /// Получить запись о загрязнении для стационарных объектов
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        IStatPollution GetStatPollutionById(string Id);

        /// <summary>
        /// Добавление записи об объекте для расчета ПНВ из выделенного ОКАТО
        /// для водного объекта. Для выбора: EWater = 2
        /// </summary>
        /// <returns></returns>
        IObjTypeWater AddNewObjTypeWater();

        /// <summary>
        /// Получить запись об объекте для расчета ПНВ из выделенного ОКАТО
        /// для водного объекта. Для выбора: EWater = 2 
        /// </summary>
        /// <param name="OBT_ID"></param>
        /// <returns></returns>
        IObjTypeWater GetObjTypeWaterById(string OBT_ID);

        /// <summary>
        /// Получить запись об объекте для расчета ПНВ из выделенного ОКАТО
        /// для водного объекта. Для выбора: EWater = 2
        /// </summary>
        /// <param name="NumInList"></param>
        /// <returns></returns>
        IObjTypeWater GetObjTypeWaterByNum(int NumInList);

        /// <summary>
        /// Получить запись о загрязнении для объектов в водном фонде
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        IWaterPollution GetWaterPollutionById(string Id);

        /// <summary>
        /// Добавление записи об объекте для расчета ПНВ из выделенного ОКАТО
        /// для отходов. Для выбора: EWaste = 3
        /// </summary>
        /// <returns></returns>
        IObjTypeWaste AddNewObjTypeWaste();

        /// <summary>
        /// Получить запись об объекте для расчета ПНВ из выделенного ОКАТО
        /// для отходов. Для выбора: EWaste = 3 
        /// </summary>
        /// <param name="OBT_ID"></param>
        /// <returns></returns>
        IObjTypeWaste GetObjTypeWasteById(string OBT_ID);

        /// <summary>
        /// Получить запись об объекте для расчета ПНВ из выделенного ОКАТО
        /// для отходов. Для выбора: EWaste = 3 
        /// </summary>
        /// <param name="NumInList"></param>
        /// <returns></returns>
        IObjTypeWaste GetObjTypeWasteByNum(int NumInList);

        /// <summary>
        /// Получить запись об загрязнении для отходов
        /// </summary>
        /// <returns></returns>
        IWastePollution GetWastePollutionById(string Id);

        /// <summary>
        /// Добавление записи об объекте для расчета ПНВ из выделенного ОКАТО
        /// для загрязнения вида EApg. Для выбора: EApg = 4
        /// </summary>
        /// <returns></returns>
        IObjTypeApg AddNewObjTypeApg();

        /// <summary>
        /// Получить запись об объекте для расчета ПНВ из выделенного ОКАТО
        /// для загрязнения вида EApg. Для выбора: EApg = 4 
        /// </summary>
        /// <param name="OBT_ID"></param>
        /// <returns></returns>
        IObjTypeApg GetObjTypeApgById(string OBT_ID);

        /// <summary>
        /// Получить запись об объекте для расчета ПНВ из выделенного ОКАТО
        /// для загрязнения вида EApg. Для выбора: EApg = 4 
        /// </summary>
        /// <param name="NumInList"></param>
        /// <returns></returns>
        IObjTypeApg GetObjTypeApgByNum(int NumInList);

        /// <summary>
        /// Загрязнение объекта вида EApg
        /// </summary>
        /// <returns></returns>
        IApgPollution GetApgPollutionById(string Id);

        /// <summary>
        /// Удалить запись об объекте по его идентификатору
        /// </summary>
        /// <param name="OBT_ID"></param>
        /// <returns></returns>
        bool DeleteObjTypeById(string OBT_ID);
    } 

    /// <summary>
    /// Загрязнение для автотранспорта
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("633b6399-39c7-4c87-8c36-06ebd8d614b6")]
    [SuppressUnmanagedCodeSecurity]
    public interface IVehiclePollution
    {
        /// <summary>
        /// Keep this member order and the Guid above together. A member change under the same Guid
        /// leaves registered clients calling the wrong slots.
        /// </summary>
        string VEF_ID { get; set; }

        int LINE_NUM { get; set; }

        string FUEL_ID { get; set; }

        string EI { get; set; }

        double RASX { get; set; }

        double NPLATA_FU { get; set; }

        /// <summary>
        /// DateTime crosses COM as an OLE Automation date, so only dates that format can hold come
        /// through.
        /// </summary>
        DateTime POL_NDATE { get; set; }

        Double CF_PA { get; set; }

        Double CF_UA { get; set; }

        Double CF_FB { get; set; }

        Double CF_ES_EM { get; set; }

        Double S_VEMISS { get; set; }

        /// <summary>
        /// OBT_ID names the owning object record, the one GetParent returns. It should match an id
        /// that GetObjTypeVehicleById accepts on the same ITotalOkato.
        /// </summary>
        string OBT_ID { get; set; }

        /// <summary>
        /// MC_ID ties the record to the calculation that GetMainCalc returns, so both should name
        /// the same one.
        /// </summary>
        string MC_ID { get; set; }

        /// <summary>
        /// The parent is typed as the vehicle object record, so a vehicle pollution record belongs
        /// only under an EVehicle object.
        /// </summary>
        IObjTypeVehicle GetParent();

        IMainCalc GetMainCalc();
    }

    /// <summary>
    /// Загрязнение для отходов
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("038597bd-01b3-47e9-9ea5-c7bbd5e4af31")]
    [SuppressUnmanagedCodeSecurity]
    public interface IWastePollution
    {
        /// <summary>
        /// The waste record exposes the same OBT_ID, MC_ID and parent pattern as the vehicle
        /// record, and its parent is typed as IObjTypeWaste.
        /// </summary>
        string WST_ID { get; set; }

        string AP_ID { get; set; }

        string WASTE_ID { get; set; }

        string WASTE344_ID { get; set; }

        string NONE_FKKO_NAME { get; set; }

        string NEW_WASTE_ID { get; set; }

        string NEW_NONE_FKKO_NAME { get; set; }

        /// <summary>
        /// WSTYPE, WSIND_TYPE and WSDISP_TYPE are byte codes, so each is limited to 0 through 255
        /// and a wider value does not fit across COM.
        /// </summary>
        byte WSTYPE { get; set; }

        byte WSIND_TYPE { get; set; }

        byte WSDISP_TYPE { get; set; }

        int RowNum { get; set; }

        double LIMIT { get; set; }

        double FRAZM_LIMIT { get; set; }

        double FRAZM_SVLIMIT { get; set; }

        double FORMING { get; set; }

        double ARRIVAL { get; set; }

        double ISPOTX { get; set; }

        double SOTX { get; set; }

        double DRPRED { get; set; }

        double DRPREDISP { get; set; }

        double DRPREDOB { get; set; }

        double DRPREDHR { get; set; }

        double DRPREDZAH { get; set; }

        double DRPREDRAZ { get; set; }

        double ACCUM_WASTE { get; set; }

        double RAZM { get; set; }

        double RAZM_LIMIT { get; set; }

        double RAZM_SVLIMIT { get; set; }

        double ACCUMUL_3Y { get; set; }

        double NPLATA_LIMIT { get; set; }

        double NPLATA_SVLIMIT { get; set; }

        double CF_SP { get; set; }

        double CF_FB { get; set; }

        double CF_WS2016 { get; set; }

        double TOTALLCOST_LIM { get; set; }

        double TOTALLCOST_SVLIM { get; set; }

        double S_WASTE { get; set; }

        double BP_ACCUM_WASTE { get; set; }

        double EU { get; set; }

        double CF_SL { get; set; }

        double ACCUM_WASTE_11 { get; set; }

        double DRPRED_TKO { get; set; }

        /// <summary>
        /// DP is an int while CALC_MODE is a byte here. The water record declares its CALC_MODE as
        /// int, so the two are not interchangeable across the interfaces.
        /// </summary>
        int DP { get; set; }

        byte CALC_MODE { get; set; }

        DateTime POL_NDATE { get; set; }

        /// <summary>
        /// START_NEGIMP and END_NEGIMP bound the period of negative impact for this record. These
        /// properties do not enforce that start comes before end.
        /// </summary>
        DateTime START_NEGIMP { get; set; }

        DateTime END_NEGIMP { get; set; }

        string OBT_ID { get; set; }

        string MC_ID { get; set; }

        IObjTypeWaste GetParent();

        IMainCalc GetMainCalc();
    }

    /// <summary>
    /// Загрязнение в водном фонде
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("6b0c45cb-1f33-495a-a74c-78e909d67834")]
    [SuppressUnmanagedCodeSecurity]
    public interface IWaterPollution
    {
        string WEF_ID { get; set; }

        string AQ_ID { get; set; }

        string AQUA_ID { get; set; }

        string AQUA344_ID { get; set; }

        string NONE_FKKO_NAME { get; set; }

        double PDS { get; set; }

        double VSS { get; set; }

        double SBG { get; set; }

        double PDSG { get; set; }

        double WTF_LIMG { get; set; }

        double SVLIMG { get; set; }

        double NPLATA_PDS { get; set; }

        double NPLATA_VSS { get; set; }

        double NPLATA_SL { get; set; }

        double CF_SP { get; set; }

        double CF_SS { get; set; }

        double CF_FB { get; set; }

        double SPDS { get; set; }

        double SLIM { get; set; }

        double SSVLIM { get; set; }

        double SUMSL { get; set; }

        double S_WATER { get; set; }

        /// <summary>
        /// CodeRfi is exposed only on the water record. The waste record has no matching member.
        /// </summary>
        int CodeRfi { get; set; }

        double EU { get; set; }

        double CF_SR { get; set; }

        int DP { get; set; }

        /// <summary>
        /// This is declared int, unlike the byte CALC_MODE on IWastePollution. Changing either type
        /// changes that interface's COM signature.
        /// </summary>
        int CALC_MODE { get; set; }

        DateTime POL_NDATE { get; set; }

        DateTime START_NEGIMP { get; set; }

        DateTime END_NEGIMP { get; set; }

        string OBT_ID { get; set; }

        string MC_ID { get; set; }

        /// <summary>
        /// The parent is typed as the water object record, so this record belongs only under an
        /// EWater object.
        /// </summary>
        IObjTypeWater GetParent();

        IMainCalc GetMainCalc();
    } 

    #endregion

    #region Перечисления

    /// <summary>
    /// Тип загрязнения объекта
    /// </summary>
    public enum PollutionType
    {
        /// <summary>
        /// Объект на основе стационарного источника
        /// </summary>
        EStatObj = 0,
        /// <summary>
        /// Объект на основе вида транспорта
        /// </summary>
        EVehicle = 1,
        /// <summary>
        /// Объект на основе вида в фонде водопользования
        /// </summary>
        EWater = 2,
        /// <summary>
        /// Объект на основе вида отхода
        /// </summary>
        EWaste = 3,
        /// <summary>
        /// EApg has no doc comment, unlike the other values. ITotalOkato selects its add and get
        /// methods with this number.
        /// </summary>
        EApg = 4
    } 

    #endregion
}
