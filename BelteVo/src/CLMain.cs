/*
 * CLMain is a COM-exposed entry point that keeps one MainCalc and fills its reference lists: pay,
 * fuel, watershed, air, water, waste, economic-region and CFWS2016 coefficients, OKATO records and
 * pollution-code maps. Most Import* methods upsert: they find an entry with the same key, remove
 * it, then append a new entity, so each key holds one entry. The two map imports only append.
 * MainCalcData must exist before any Import*, DoCalculation or GetDictionaryCount call, so
 * ImportMainCalcData or GetMainCalc has to run first. CalcPeriod turns a year and period code into
 * an inclusive date range, and CObject holds a declarant's attributes bound to a calculation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace BelteVo
{
    /// <summary>
    /// Реализация объекта
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("57b23013-478c-4b00-af49-45a9660b8560")]
    [ComSourceInterfaces(typeof(CLEvents))]
    public class CLMain : IMain
    {

        #region CLMain implementation

        //Глоабльные данные
        private MainCalc MainCalcData;

        /// <summary>
        /// Each call returns a new empty MainCalc, not MainCalcData. A caller can fill it and hand
        /// it back through ImportMainCalcData.
        /// </summary>
        public IMainCalc GetMainCalcInterface() 
        {
           return new MainCalc();
        }

        /// <summary>
        /// Each call returns a new TotalOkato that is not attached to any calculation or to
        /// MainCalcData.
        /// </summary>
        public ITotalOkato GetTotalOkatoInterface() 
        {
            return new TotalOkato();
        }

        /// <summary>
        /// Each call returns a new ObjTypeVehicle that is not attached to any okato or calculation.
        /// </summary>
        public IObjTypeVehicle GetObjTypeVehicleInterface() 
        {
            return new ObjTypeVehicle();
        }

        /// <summary>
        /// Attaches a vehicle object-type record to the okato whose TOK_ID equals OkatoID. It
        /// returns false and adds nothing when no okato matches.
        /// </summary>
        private Boolean ImportObjTypeVehicleData(IObjTypeVehicle ObjTypeData, String OkatoID, int Rewrite)
        {
            TotalOkato Okato = null;

            // The loop does not stop at a match, so if two okatos share a TOK_ID, the last one in
            // enumeration order receives the new item.
            foreach (TotalOkato tok in MainCalcData.GetTotalOkatos())
                if (tok.TOK_ID == OkatoID)
                    Okato = tok;

            if (Okato == null)
                return false;
        
            // The new item is bound to both the calculation and the found okato before it is added
            // to that okato's list.
            ObjTypeVehicle NewItem = new ObjTypeVehicle(ObjTypeData, MainCalcData, Okato);
        
            Okato.AddObjTypeVehicle(NewItem);
        
            return true;
        }

        /// <summary>
        /// Wraps the incoming data in a TotalOkato bound to MainCalcData and appends it; it always
        /// reports true.
        /// </summary>
        private Boolean ImportTotalOkatoData(ITotalOkato TotalOkatoData, int Rewrite)
        {
            TotalOkato NewItem = new TotalOkato(TotalOkatoData,  MainCalcData);
            MainCalcData.AddTotalOkato(NewItem);
            return true;
        }

        /// <summary>
        /// Replaces MainCalcData with a MainCalc built from CalcData. The previous instance can no
        /// longer be reached through this object, so coefficient imports should follow this call,
        /// not precede it.
        /// </summary>
        public Boolean ImportMainCalcData(IMainCalc CalcData, int Rewrite)
        {
            MainCalcData = new MainCalc(CalcData);       
            return true;
        }

       
        /// <summary>
        /// Creates an empty MainCalc only when none exists, then returns that same instance on
        /// every later call. Changes made through the returned interface therefore affect the data
        /// the import methods fill.
        /// </summary>
        public IMainCalc GetMainCalc()
        {
            if(MainCalcData == null)
                MainCalcData = new MainCalc();

            return MainCalcData;
        }

        /// <summary>
        /// Upserts a pay coefficient keyed by CP_CODE and CP_DATE. For example, importing ("A", d,
        /// 1.0) and then ("A", d, 2.0) leaves one entry, valued 2.0, at the end of the list.
        /// </summary>
        public void ImportPayCoeff(string CP_CODE, DateTime CP_DATE, double CP_VALUE)
        {
            // The list is created on first import, so counts and lookups must treat a null list as
            // empty.
            if (MainCalcData.PayCoefficients == null)
            {
                MainCalcData.PayCoefficients = new List<PayCoeffEntity>();
            }

            // Find returns only the first match. Because every import removes the old entry before
            // adding, a key has at most one entry when all entries arrive through this method.
            var pc = MainCalcData.PayCoefficients.Find(i => i.CP_CODE == CP_CODE && i.CP_DATE == CP_DATE);

            if (pc != null)
            {
                MainCalcData.PayCoefficients.Remove(pc);
            }

            pc = new PayCoeffEntity();
            pc.CP_CODE = CP_CODE;
            pc.CP_DATE = CP_DATE;
            pc.CP_VALUE = CP_VALUE;

            MainCalcData.PayCoefficients.Add(pc);
        }

        /// <summary>
        /// Same upsert pattern, keyed by FUEL_ID together with CF_DATE.
        /// </summary>
        public void ImportFuelCoeff(string FUEL_ID, DateTime CF_DATE, double CF_VALUE)
        {
            if (MainCalcData.FuelCoefficients == null)
            {
                MainCalcData.FuelCoefficients = new List<FuelCoeffEntity>();
            }

            var pc = MainCalcData.FuelCoefficients.Find(i => i.CF_DATE == CF_DATE && i.FUEL_ID == FUEL_ID);

            if (pc != null)
            {
                MainCalcData.FuelCoefficients.Remove(pc);
            }

            pc = new FuelCoeffEntity();
            pc.CF_DATE = CF_DATE;
            pc.CF_VALUE = CF_VALUE;
            pc.FUEL_ID = FUEL_ID;

            MainCalcData.FuelCoefficients.Add(pc);
        }

        /// <summary>
        /// The key is ID, WATERSHED_ID and DATE. OKATO_ID is stored but not compared, so a
        /// re-import that differs only in OKATO_ID replaces the earlier entry.
        /// </summary>
        public void ImportWatershedCoeff(string ID, string OKATO_ID, string WATERSHED_ID, DateTime DATE, double PAY_AQUA)
        {
            if (MainCalcData.WaterCoefficients == null)
            {
                MainCalcData.WaterCoefficients = new List<WatershedCoeffEntity>();
            }

            var pc = MainCalcData.WaterCoefficients.Find(i => i.Date == DATE && i.Id == ID && i.WatershedId == WATERSHED_ID);

            if (pc != null)
            {
                MainCalcData.WaterCoefficients.Remove(pc);
            }

            pc = new WatershedCoeffEntity();
            pc.Id = ID;
            pc.Date = DATE;
            pc.OkatoId = OKATO_ID;
            pc.WatershedId = WATERSHED_ID;
            pc.PayAqua = PAY_AQUA;

            MainCalcData.WaterCoefficients.Add(pc);
        }

        /// <summary>
        /// The key includes both period dates. A record with the same pollutant and begin date but
        /// a different end date becomes a separate entry rather than a replacement.
        /// </summary>
        public void ImportAeroPay(string AEROPOLLUTION_ID, DateTime AP_BEGIN_DATE, DateTime AP_END_DATE, double AP_NPDVPAY, double AP_NVSVPAY)
        {
            if (MainCalcData.AeroPayCoefficients == null)
            {
                MainCalcData.AeroPayCoefficients = new List<AeroPayEntity>();
            }

            var pc = MainCalcData.AeroPayCoefficients.Find(i => i.AP_BEGIN_DATE == AP_BEGIN_DATE && i.AP_END_DATE == AP_END_DATE && i.AEROPOLLUTION_ID == AEROPOLLUTION_ID);

            if (pc != null)
            {
                MainCalcData.AeroPayCoefficients.Remove(pc);
            }

            pc = new AeroPayEntity();
            pc.AP_BEGIN_DATE = AP_BEGIN_DATE;
            pc.AP_END_DATE = AP_END_DATE;
            pc.AEROPOLLUTION_ID = AEROPOLLUTION_ID;
            pc.AP_NPDVPAY = AP_NPDVPAY;
            pc.AP_NVSVPAY = AP_NVSVPAY;

            MainCalcData.AeroPayCoefficients.Add(pc);
        }

        /// <summary>
        /// Same as ImportAeroPay for water pollutants: the key is the pollutant id with both period
        /// dates.
        /// </summary>
        public void ImportAquaPay(string AQUAPOLLUTION_ID, DateTime AQ_BEGIN_DATE, DateTime AQ_END_DATE, double AQ_NPDVPAY, double AQ_NVSVPAY)
        {
            if (MainCalcData.AquaPayCoefficients == null)
            {
                MainCalcData.AquaPayCoefficients = new List<AquaPayEntity>();
            }

            var pc = MainCalcData.AquaPayCoefficients.Find(i => i.AQ_BEGIN_DATE == AQ_BEGIN_DATE && i.AQ_END_DATE == AQ_END_DATE && i.AQUAPOLLUTION_ID == AQUAPOLLUTION_ID);

            if (pc != null)
            {
                MainCalcData.AquaPayCoefficients.Remove(pc);
            }

            pc = new AquaPayEntity();
            pc.AQ_BEGIN_DATE = AQ_BEGIN_DATE;
            pc.AQ_END_DATE = AQ_END_DATE;
            pc.AQUAPOLLUTION_ID = AQUAPOLLUTION_ID;
            pc.AQ_NPDVPAY = AQ_NPDVPAY;
            pc.AQ_NVSVPAY = AQ_NVSVPAY;

            MainCalcData.AquaPayCoefficients.Add(pc);
        }

        /// <summary>
        /// The key is only WASTEPOLLUTION_ID and WP_DATE. Rows that differ only in WP_CLASS,
        /// WP_INDTYPE or WP_TKO replace each other, and WP_TKO is 0 when the caller omits it.
        /// </summary>
        public void ImportWastePay(String WASTEPOLLUTION_ID, byte WP_CLASS, DateTime WP_DATE, double WP_NORMPAY, byte WP_INDTYPE, byte WP_TKO = 0)
        {
            if (MainCalcData.WastePayCoefficients == null)
            {
                MainCalcData.WastePayCoefficients = new List<WastePayEntity>();
            }

            var pc = MainCalcData.WastePayCoefficients.Find(i => i.WP_DATE == WP_DATE && i.WASTEPOLLUTION_ID == WASTEPOLLUTION_ID);

            if (pc != null)
            {
            MainCalcData.WastePayCoefficients.Remove(pc);
            }

            pc = new WastePayEntity();
            pc.WASTEPOLLUTION_ID = WASTEPOLLUTION_ID;
            pc.WP_CLASS = WP_CLASS;
            pc.WP_DATE = WP_DATE;
            pc.WP_NORMPAY = WP_NORMPAY;
            pc.WP_INDTYPE = WP_INDTYPE;
            pc.WP_TKO = WP_TKO;

            MainCalcData.WastePayCoefficients.Add(pc);
        }
        
        /// <summary>
        /// Upsert keyed by ER_ID and ER_DATE. The air and waste payments for one region and date
        /// are replaced together.
        /// </summary>
        public void ImportERCoeff(String ER_ID, DateTime ER_DATE, double ER_PAYAERO, double ER_PAYWASTE)
        {
            if (MainCalcData.EconomicRegionCoefficients == null)
            {
                MainCalcData.EconomicRegionCoefficients = new List<EconomicRegionCoeffEntity>();
            }

            var pc = MainCalcData.EconomicRegionCoefficients.Find(i => i.ER_ID == ER_ID && i.ER_DATE == ER_DATE);

            if (pc != null)
            {
                MainCalcData.EconomicRegionCoefficients.Remove(pc);
            }

            pc = new EconomicRegionCoeffEntity();
            pc.ER_ID = ER_ID;
            pc.ER_DATE = ER_DATE;
            pc.ER_PAYAERO = ER_PAYAERO;
            pc.ER_PAYWASTE = ER_PAYWASTE;

            MainCalcData.EconomicRegionCoefficients.Add(pc);
        }

        /// <summary>
        /// The key is Id, Begin, End and Code together. The same Id with another validity period or
        /// code is kept as a separate entry, which is why OkatoExistsById matches on Id alone.
        /// </summary>
        public void ImportOkato(String Id, String ParentId, DateTime Begin, DateTime End, String Name, String Code, String EconomicRegionId)
        {
            if (MainCalcData.Okatos == null)
            {
                MainCalcData.Okatos = new List<OkatoEntity>();
            }

            // Begin and End are nullable on the entity, so these comparisons use lifted equality
            // against the non-null arguments.
            var pc = MainCalcData.Okatos.Find(i => i.Id == Id && i.Begin == Begin && i.End == End && i.Code == Code);
            if(pc != null) 
            {
                MainCalcData.Okatos.Remove(pc);
            }
            // The replacement is appended, so a re-imported okato moves to the end of the list.
            pc = new OkatoEntity();
            pc.Id = Id;
            pc.ParentId = ParentId;
            pc.Begin = Begin;
            pc.End = End;
            pc.Name = Name;
            pc.Code = Code;
            pc.EconomicRegionId = EconomicRegionId;
            MainCalcData.Okatos.Add(pc);
        }


		/// <summary>
		/// Appends without looking for an existing entry. Importing the same AERO_ID twice leaves
		/// two mappings, unlike the keyed coefficient imports.
		/// </summary>
		public void ImportAeroPollutionMap(String AERO_ID, String AERO344_ID, Boolean IS_AP2016)
		{
			if (MainCalcData.AeroPollutionMaps == null)
			{
				MainCalcData.AeroPollutionMaps = new List<AeroPollutionMap>();
			}

			var item = new AeroPollutionMap();
			item.AERO_ID = AERO_ID;
			item.AERO344_ID = AERO344_ID;
			item.IS_AP2016 = IS_AP2016;
			MainCalcData.AeroPollutionMaps.Add(item); 
		}

		/// <summary>
		/// Same append-only behaviour as ImportAeroPollutionMap, for water pollutant codes.
		/// </summary>
		public void ImportAquaPollutionMap(String AQUA_ID, String AQUA344_ID, Boolean IS_AQP2016)
		{
			if (MainCalcData.AquaPollutionMaps == null)
			{
				MainCalcData.AquaPollutionMaps = new List<AquaPollutionMap>();
			}

			var item = new AquaPollutionMap();
			item.AQUA_ID = AQUA_ID;
			item.AQUA344_ID = AQUA344_ID;
			item.IS_AQP2016 = IS_AQP2016;
			MainCalcData.AquaPollutionMaps.Add(item);
		}

        /// <summary>
        /// Forwards the request unchanged to the shared calculation. The coefficients imported
        /// above are whatever MainCalcData holds at the moment of the call.
        /// </summary>
        public void DoCalculation(byte Calc_Type, byte Calc_Target, EntityType EntType, String ID)
        {
            MainCalcData.DoCalculation(Calc_Type, Calc_Target, EntType, ID);
        }

        /// <summary>
        /// The name is lower-cased first, so "OKATO" and "okato" both count Okatos. A list that was
        /// never created counts as 0.
        /// </summary>
        public int GetDictionaryCount(String DictionaryName)
        {
            switch (DictionaryName.ToLower())
            {
                case "paycoeff": if (MainCalcData.PayCoefficients != null) { return MainCalcData.PayCoefficients.Count(); } return 0;
                case "fuelcoeff": if (MainCalcData.FuelCoefficients != null) { return MainCalcData.FuelCoefficients.Count(); } return 0;
                case "aeropay": if (MainCalcData.AeroPayCoefficients != null) { return MainCalcData.AeroPayCoefficients.Count(); } return 0;
                case "aquapay": if (MainCalcData.AquaPayCoefficients != null) { return MainCalcData.AquaPayCoefficients.Count(); } return 0;
                case "wastepay": if (MainCalcData.WastePayCoefficients != null) { return MainCalcData.WastePayCoefficients.Count(); } return 0;
                case "watershedcoeff": if (MainCalcData.WaterCoefficients != null) { return MainCalcData.WaterCoefficients.Count(); } return 0;
                case "ercoeff": if (MainCalcData.EconomicRegionCoefficients != null) { return MainCalcData.EconomicRegionCoefficients.Count(); } return 0;
                case "okato": if (MainCalcData.Okatos != null) { return MainCalcData.Okatos.Count(); } return 0;
                // The pollution maps have no name in this switch, so asking for them falls through
                // to the exception below.
                case "cfws2016": if (MainCalcData.CFWS2016Coefficients != null) { return MainCalcData.CFWS2016Coefficients.Count(); } return 0;
            }

            // Reached for any name not matched above.
            throw new Exception("Неверное имя справочника");
        }

        /// <summary>
        /// Linear scan that compares only Id, ignoring period and code, and returns on the first
        /// hit. It returns false when no okato was ever imported.
        /// </summary>
        public Boolean OkatoExistsById(string Id)
        {
            if (MainCalcData.Okatos == null) return false;

            foreach (var okato in MainCalcData.Okatos)
            {
                if (okato.Id == Id)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Upsert keyed by all four of WSDISP_TYPE, WSIND_TYPE, WSTYPE and CFWS_DATE. Only
        /// CF_WS2016 is treated as a value.
        /// </summary>
        public void ImportCFWS2016(byte WSDISP_TYPE, byte WSIND_TYPE, byte WSTYPE, DateTime CFWS_DATE, double CF_WS2016)
        {
            if (MainCalcData.CFWS2016Coefficients == null)
            {
                MainCalcData.CFWS2016Coefficients = new List<CFWS2016Entity>();
            }

            var pc = MainCalcData.CFWS2016Coefficients.Find(i => i.WSDISP_TYPE == WSDISP_TYPE && i.WSTYPE == WSTYPE && i.WSIND_TYPE == WSIND_TYPE && i.CFWS_DATE == CFWS_DATE);

            if (pc != null)
            {
                MainCalcData.CFWS2016Coefficients.Remove(pc);
            }

            pc = new CFWS2016Entity();
            pc.WSDISP_TYPE = WSDISP_TYPE;
            pc.WSTYPE = WSTYPE;
            pc.WSIND_TYPE = WSIND_TYPE;
            pc.CFWS_DATE = CFWS_DATE;
            pc.CF_WS2016 = CF_WS2016;

            MainCalcData.CFWS2016Coefficients.Add(pc);
        }
        #endregion
    }

    /// <summary>
    /// Record created by ImportPayCoeff; the pair CP_CODE plus CP_DATE identifies it within the
    /// list.
    /// </summary>
    class PayCoeffEntity
    {
        public string CP_CODE { get; set; }
        public DateTime CP_DATE { get; set; }
        public double CP_VALUE { get; set; }
    }


    /// <summary>
    /// Record created by ImportFuelCoeff; FUEL_ID plus CF_DATE identifies it.
    /// </summary>
    class FuelCoeffEntity
    {
        public DateTime CF_DATE { get; set; }
        public double CF_VALUE { get; set; }
        public string FUEL_ID { get; set; }
    }

    /// <summary>
    /// Record created by ImportOkato; Id can repeat across entries with different Begin, End or
    /// Code.
    /// </summary>
    class OkatoEntity
    {
        public string Id { get; set; }
        public string ParentId { get; set; }
        /// <summary>
        /// Nullable, although ImportOkato always fills it from a non-nullable argument.
        /// </summary>
        public DateTime? Begin { get; set; }
        public DateTime? End { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public string EconomicRegionId { get; set; }
    }

    /// <summary>
    /// Record created by ImportERCoeff; ER_ID plus ER_DATE identifies it, and it carries separate
    /// air and waste values.
    /// </summary>
    class EconomicRegionCoeffEntity
    {
        public String ER_ID { get; set; }
        public DateTime ER_DATE { get; set; }
        public double ER_PAYAERO { get; set; }
        public double ER_PAYWASTE { get; set; }
    }

    /// <summary>
    /// Запись об отчетном периоде
    /// </summary>
    public class CalcPeriod
    {
        public DateTime Begin { get; set; }
        public DateTime End { get; set; }
        public int Days { get; set; }

        /// <summary>
        /// ENone and EYear both give the whole calendar year. A Period byte matching no case leaves
        /// Begin and End at default(DateTime), so Days becomes 1.
        /// </summary>
        public CalcPeriod(int Year, byte Period)
        {
            switch (Period)
            {
                case (byte)EPeriod.ENone:
                case (byte)EPeriod.EYear:
                    {
                        Begin = new DateTime(Year, 01, 01);
                        End = new DateTime(Year, 12, 31);
                        break;
                    }

                case (byte)EPeriod.EQuarter1:
                    {
                        Begin = new DateTime(Year, 01, 01);
                        End = new DateTime(Year, 03, 31);
                        break;
                    }

                case (byte)EPeriod.EQuarter2:
                    {
                        Begin = new DateTime(Year, 04, 01);
                        End = new DateTime(Year, 06, 30);
                        break;
                    }

                case (byte)EPeriod.EQuarter3:
                    {
                        Begin = new DateTime(Year, 07, 01);
                        End = new DateTime(Year, 09, 30);
                        break;
                    }

                case (byte)EPeriod.EQuarter4:
                    {
                        Begin = new DateTime(Year, 10, 01);
                        End = new DateTime(Year, 12, 31);
                        break;
                    }
            }

            // The +1 makes the range inclusive. For a 2024 first quarter, March 31 minus January 1
            // is 90 days, so Days = 91; for a non-leap full year, 364 + 1 = 365.
            Days = (End.Subtract(Begin)).Days + 1;
        }
    }


    /// <summary>
    /// Декларант
    /// </summary>
    class CObject : ICObject
    {
        /// <summary>
        /// The calculation this declarant belongs to; it stays null when the object is built with
        /// the parameterless constructor.
        /// </summary>
        private MainCalc MainCalc;
        /// <summary>
        /// Returned by GetParent as the owning okato.
        /// </summary>
        private TotalOkato Parent;

        public string OBJ_ID { get; set; }
        public string MC_ID { get; set; }
        public string TOK_ID { get; set; }
        public string WATERSHED_ID { get; set; }
        public string OBJ_NAME { get; set; }
        public string OBJ_LOCATION { get; set; }
        public Byte OBJ_TYPE { get; set; }
        public Byte OBJ_EXPLOITATION { get; set; }
        public int TERR_TYPE { get; set; }
        public Boolean URBAN_AIR { get; set; }
        public Boolean PROTECT_AREA { get; set; }
        public Boolean MED_AREA { get; set; }
        public Boolean NORTH_AREA { get; set; }
        public Boolean BAIKAL_AREA { get; set; }
        public Boolean ECODIS_ZONE { get; set; }
        public Byte FISH_CAT { get; set; }
        public Boolean POPUL_LOC { get; set; }
        public Boolean DRINK_WTS { get; set; }
        public double MG_FON { get; set; }
        public Byte WSIND_TYPE { get; set; }
        public Boolean WSIND_ZONE { get; set; }
        public Boolean WSIND_SPEC { get; set; }
        public Byte ZONE_SPR { get; set; }
        public int Q20 { get; set; }
        public Byte OROOrder { get; set; }
        public double SQ_WATERSHED { get; set; }
        public double SQ_WATERPROOF { get; set; }
        public double SQ_WASHING { get; set; }
        public double INTEGR_APG_FACTOR { get; set; }

        public ITotalOkato GetParent()
        {
            return Parent;
        }

        public IMainCalc GetMainCalc()
        {
            return MainCalc;
        }

        /// <summary>
        /// Parameterless constructor giving an unbound object that a COM client can fill field by
        /// field.
        /// </summary>
        public CObject()
        {
            MainCalc = null;
            Parent = null;
        }

        /// <summary>
        /// Binds to CalcData and takes its MC_ID. With null, both stay unset, so GetMainCalc
        /// returns null.
        /// </summary>
        public CObject(MainCalc CalcData)
        {
            if (CalcData != null)
            {
                MC_ID = CalcData.MC_ID;
                MainCalc = CalcData;
            }
        }

        /// <summary>
        /// Copies the declarant's descriptive and area attributes from ObjData, then decides MC_ID
        /// and the calculation link from CalcData.
        /// </summary>
        public CObject(ICObject ObjData, MainCalc CalcData)
        {
            OBJ_ID = ObjData.OBJ_ID;
            OBJ_NAME = ObjData.OBJ_NAME;
            OBJ_LOCATION = ObjData.OBJ_LOCATION;
            OBJ_TYPE = ObjData.OBJ_TYPE;
            OBJ_EXPLOITATION = ObjData.OBJ_EXPLOITATION;
            TERR_TYPE = ObjData.TERR_TYPE;
            URBAN_AIR = ObjData.URBAN_AIR;
            PROTECT_AREA = ObjData.PROTECT_AREA;
            MED_AREA = ObjData.MED_AREA;
            NORTH_AREA = ObjData.NORTH_AREA;
            BAIKAL_AREA = ObjData.BAIKAL_AREA;
            ECODIS_ZONE = ObjData.ECODIS_ZONE;
            FISH_CAT = ObjData.FISH_CAT;
            POPUL_LOC = ObjData.POPUL_LOC;
            DRINK_WTS = ObjData.DRINK_WTS;
            MG_FON = ObjData.MG_FON;
            WSIND_TYPE = ObjData.WSIND_TYPE;
            ZONE_SPR = ObjData.ZONE_SPR;
            Q20 = ObjData.Q20;
            SQ_WATERSHED = ObjData.SQ_WATERSHED;
            SQ_WATERPROOF = ObjData.SQ_WATERPROOF;
            SQ_WASHING = ObjData.SQ_WASHING;
            INTEGR_APG_FACTOR = ObjData.INTEGR_APG_FACTOR;

            // When CalcData is given, its MC_ID wins even if ObjData carried a different one. Only
            // without a calculation is ObjData's MC_ID kept.
            if (CalcData != null)
            {
                MC_ID = CalcData.MC_ID;
                MainCalc = CalcData;
            }
            else
            {
                MC_ID = ObjData.MC_ID;
            }
        }
    }


}
