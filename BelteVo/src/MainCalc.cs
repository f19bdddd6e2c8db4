using System;
using System.Collections.Generic;
using System.Linq;

namespace BelteVo
{
    #region Структура главного класса пакета расчетов

    // ReSharper disable DoubleNullableStructProblem
    partial class MainCalc : IMainCalc
    {
        #region Public Variables

        public List<DocFact> DocFacts;
        public List<PayCoeffEntity> PayCoefficients;
        public List<FuelCoeffEntity> FuelCoefficients;
        public List<WatershedCoeffEntity> WaterCoefficients;
        public List<AeroPayEntity> AeroPayCoefficients;
        public List<AquaPayEntity> AquaPayCoefficients;
        public List<WastePayEntity> WastePayCoefficients;
        public List<CFWS2016Entity> CFWS2016Coefficients;
        public List<EconomicRegionCoeffEntity> EconomicRegionCoefficients;
        public List<OkatoEntity> Okatos;
        public List<DocFact> AdditionalCalcDocFacts;
        public List<DocFact> CurrentCalcDocFacts;
        public List<DocFact> RazmCalcFacts;
        public List<AeroPollutionMap> AeroPollutionMaps;
        public List<AquaPollutionMap> AquaPollutionMaps;
        #endregion

        #region Private Variables

        private List<TotalOkato> TotalOkatos;
        private List<CObject> CObjects;
        private List<Document> Documents;
        private List<DocTechReport> TechReports;
        private List<ApgPolluter> ApgPolluterObjects;
        private List<ApgPolluter> ApgPolluterOrgs;
        private MainCalc CalculatedData;
        private List<MainCalc> OfferedCalcData;
        #endregion

        #region Constants

        public const int CpStatObjEmissPrecision = 13;
        public const int CpWaterObjEmissPrecision = 13;
        public const int CpWasteObjEmissPrecision = 13;
        public const int AquaCodeSuspended = 143;
        /// <summary>
        /// A zero used in place of a null double, so an absent value and a real 0 cannot be told
        /// apart.
        /// </summary>
        public const double DoubleNull = 0d;
        #endregion

        #region Accessories

        public string MC_ID { get; set; }
        public int RPT_YEAR { get; set; }
        public byte RPT_PERIOD { get; set; }
        public byte TYPE_DOC { get; set; }
        public int NUMB_COR_RPT { get; set; }
        public bool CPM_STATE { get; set; }
        public string ROSPRIR { get; set; }
        public string FNAME { get; set; }
        public DateTime CHIEF_SDATE { get; set; }
        public DateTime ACNTG_SDATE { get; set; }
        public bool CPM_CLOSE { get; set; }
        public byte CM_APG_FACTOR { get; set; }
        public string GRP_APG_NAME { get; set; }
        public double CF_Z { get; set; }
        public double CF_I { get; set; }
        public double FACT_APG_FACTOR { get; set; }
        public double APG_SCOPE_SUPP { get; set; }
        public double APG_SUM_EXPENSES { get; set; }
        public double APG_YEAR_OUTPUT { get; set; }
        public double CF_ND { get; set; }
        public double CF_VR { get; set; }
        public double CF_L { get; set; }
        public int APG_PLAN_STOP { get; set; }
        public string INN { get; set; }
        public string KPP { get; set; }
        public byte ORG_WS_INDTYPE { get; set; }

        #region Additional Calculation Flags

        public bool NeedRecalc { get; set; }

        // Whether to override low coefficient in cases defined below
        public bool CalcUseMGFon { get; set; }
        public bool CalcUseHighCfFbMining { get; set; }
        public bool CalcUseHighCfFbProcessing { get; set; }
        public bool CalcUseHighCfFbOther { get; set; }
        /// <summary>
        /// Ограничивать высокие значения коэффициентов согласно п. 27 и п. 31 методики расчета
        /// </summary>
        public bool CalcConstLimit { get; set; }
        /// <summary>
        /// Использовать низкий коэфф на объектах . " Аренда у чужого(http://www.consultant.ru/document/cons_doc_LAW_184876/49b147847261fa26eeae9c686b65417191716df5/#dst100165)" признак.
        /// </summary>
        public bool CalcUseLowCoeffOnForeignObjs { get; set; }
        #endregion

        // Режим ПАКо
        public bool PakMode { get; set; }

        #endregion

        public bool ExceptionDebugInfo = true;

        #region Функции класса

        /// <summary>
        /// Создает экземпляр главного класса пакета расчетов
        /// </summary>
        public MainCalc()
        {
            NeedRecalc = true;
            Documents = new List<Document>();
            TotalOkatos = new List<TotalOkato>();
            AdditionalCalcDocFacts = new List<DocFact>();
            CurrentCalcDocFacts = new List<DocFact>();
            DocFacts = new List<DocFact>();
            CObjects = new List<CObject>();
            ApgPolluterObjects = new List<ApgPolluter>();
            ApgPolluterOrgs = new List<ApgPolluter>();
            PakMode = false;
        }

        /// <summary>
        /// Создает экземпляр главного класса пакета расчетов
        /// </summary>
        /// <param name="CalcData">ружный список данных об отчете (<c>IMainCalc</c>), переданный из-вне</param>
        public MainCalc(IMainCalc CalcData)
        {
            MC_ID = CalcData.MC_ID;
            RPT_YEAR = CalcData.RPT_YEAR;
            RPT_PERIOD = CalcData.RPT_PERIOD;
            TYPE_DOC = CalcData.TYPE_DOC;
            NUMB_COR_RPT = CalcData.NUMB_COR_RPT;
            CPM_STATE = CalcData.CPM_STATE;
            ROSPRIR = CalcData.ROSPRIR;
            FNAME = CalcData.FNAME;
            CHIEF_SDATE = CalcData.CHIEF_SDATE;
            ACNTG_SDATE = CalcData.ACNTG_SDATE;
            CPM_CLOSE = CalcData.CPM_CLOSE;
            CM_APG_FACTOR = CalcData.CM_APG_FACTOR;
            GRP_APG_NAME = CalcData.GRP_APG_NAME;
            CF_Z = CalcData.CF_Z;
            CF_I = CalcData.CF_I;
            CF_ND = CalcData.CF_ND;
            CF_VR = CalcData.CF_VR;
            CF_L = CalcData.CF_L;
            INN = CalcData.INN;
            KPP = CalcData.KPP;
            // Every new instance starts flagged for recalculation. The lists are not copied from
            // the source; each one starts empty, including RazmCalcFacts, which the parameterless
            // constructor leaves null.
            NeedRecalc = true;
            CalcUseMGFon = CalcData.CalcUseMGFon;
            CalcUseHighCfFbMining = CalcData.CalcUseHighCfFbMining;
            CalcUseHighCfFbProcessing = CalcData.CalcUseHighCfFbProcessing;
            CalcUseHighCfFbOther = CalcData.CalcUseHighCfFbOther;
            CalcConstLimit = CalcData.CalcConstLimit;
            CalcUseLowCoeffOnForeignObjs = CalcData.CalcUseLowCoeffOnForeignObjs;

            Documents = new List<Document>();
            AdditionalCalcDocFacts = new List<DocFact>();
            CurrentCalcDocFacts = new List<DocFact>();
            RazmCalcFacts = new List<DocFact>();
            DocFacts = new List<DocFact>();
            TotalOkatos = new List<TotalOkato>();
            CObjects = new List<CObject>();
            ApgPolluterObjects = new List<ApgPolluter>();
            ApgPolluterOrgs = new List<ApgPolluter>();
            PakMode = false;
        }

        /// <summary>
        /// Добавляет новый экземпляр класса TotalOkato в решение для расчетов. Как правило определяется 1 код ОКАТО на отчет
        /// </summary>
        public ITotalOkato AddNewTotalOkato()
        {
            var totalOkato = new TotalOkato(this);
            AddTotalOkato(totalOkato);
            return totalOkato;
        }
        /// <summary>
        /// Добавляет новый экземпляр класса Document в решение для расчетов
        /// </summary>
        public IDocument AddNewDocument()
        {
            var doc = new Document(this);
            AddDocument(doc);
            return doc;
        }
        /// <summary>
        /// Добавляет новый экземпляр класса DocTechReport в решение для расчетов
        /// </summary>
        public IDocTechReport AddNewTechReport()
        {
            var report = new DocTechReport();
            AddTechReport(report);
            return report;
        }
        /// <summary>
        /// Добавляет новый экземпляр класса CObject в решение для расчетов
        /// </summary>
        public ICObject AddNewCObject()
        {
            var obj = new CObject(this);
            AddCObject(obj);
            return obj;

        }
        /// <summary>
        /// Возвращает количество экземпляров класса TotalOkato, содержащихся в решении для расчетов
        /// </summary>
        public int GetTotalOkatoCount()
        {
            if (TotalOkatos == null)
            {
                return 0;
            }
            return TotalOkatos.Count;
        }
        /// <summary>
        /// Возвращает экземпляр класса TotalOkato по его порядковому номеру в решении для расчетов
        /// </summary>
        /// <param name="NumInList">Номер экземпляра класса TotalOkato в списке (по умолчанию - первый, = 0)</param>
        public ITotalOkato GetTotalOkatoByNum(int NumInList)
        {
            // Only an index that is too high returns null; a negative index throws from the list
            // indexer.
            return NumInList >= TotalOkatos.Count ? null : TotalOkatos[NumInList];
        }
        /// <summary>
        /// Возвращает экземпляр класса TotalOkato по его ID в решении для расчетов
        /// </summary>
        /// <param name="TOK_ID">ID экземпляра класса TotalOkato в решении для расчетов</param>
        public ITotalOkato GetTotalOkatoById(string TOK_ID)
        {
            // Returns the first TotalOkato with a matching id, so duplicate ids shadow later
            // entries.
            foreach (var totalOkato in TotalOkatos.Where(totalOkato => totalOkato.TOK_ID == TOK_ID))
            {
                return totalOkato;
            }
            return null;
        }
        /// <summary>
        /// Добавляет экземпляр класса TotalOkato в решение для расчетов
        /// </summary>
        /// <param name="NewTotalOkatoData">Экземпляр класса TotalOkato для добавляения в ресение</param>
        public void AddTotalOkato(TotalOkato NewTotalOkatoData)
        {
            if (TotalOkatos == null)
            {
                TotalOkatos = new List<TotalOkato>();
            }
            TotalOkatos.Add(NewTotalOkatoData);
        }

        /// <summary>
        /// Добавляет экземпляр класса DocFact в решение для расчетов
        /// </summary>
        /// <param name="NewDocFactData">Экземпляр класса DocFact для добавляения в ресение</param>
        public void AddAdditionalCalcDocFact(DocFact NewDocFactData)
        {
            if (AdditionalCalcDocFacts == null)
            {
                AdditionalCalcDocFacts = new List<DocFact>();
            }
            AdditionalCalcDocFacts.Add(NewDocFactData);
        }

        /// <summary>
        /// Добавляет экземпляр класса DocFact в решение для расчетов
        /// </summary>
        /// <param name="NewDocFactData">Экземпляр класса DocFact для добавляения в ресение</param>
        public void AddCurrentCalcDocFact(DocFact NewDocFactData)
        {
            if (CurrentCalcDocFacts == null)
            {
                CurrentCalcDocFacts = new List<DocFact>();
            }
            CurrentCalcDocFacts.Add(NewDocFactData);
        }

        /// <summary>
        /// Добавляет экземпляр класса DocFact в решение для расчетов
        /// </summary>
        /// <param name="NewDocFactData">Экземпляр класса DocFact для добавляения в ресение</param>
        public void AddRazmCalcFact(DocFact NewDocFactData)
        {
            if (RazmCalcFacts == null)
            {
                RazmCalcFacts = new List<DocFact>();
            }
            RazmCalcFacts.Add(NewDocFactData);
        }

        /// <summary>
        /// Добавляет экземпляр класса DocFact в решение для расчетов
        /// </summary>
        /// <param name="NewDocFactData">Экземпляр класса DocFact для добавляения в ресение</param>
        public void AddDocFact(DocFact NewDocFactData)
        {
            if (DocFacts == null)
            {
                DocFacts = new List<DocFact>();
            }
            DocFacts.Add(NewDocFactData);
        }

        /// <summary>
        /// Возвращает количество экземпляров класса CObject, содержащихся в решении для расчетов
        /// </summary>
        public int GetCObjectCount()
        {
            if (CObjects == null)
            {
                return 0;
            }
            return CObjects.Count;
        }
        /// <summary>
        /// Возвращает экземпляр класса CObject по его порядковому номеру в решении для расчетов
        /// </summary>
        /// <param name="NumInList">Номер экземпляра класса CObject в списке (по умолчанию - первый, = 0)</param>
        public ICObject GetCObjectByNum(int NumInList)
        {
            return NumInList >= CObjects.Count ? null : CObjects[NumInList];
        }
        /// <summary>
        /// Возвращает экземпляр класса CObject по его ID в решении для расчетов
        /// </summary>
        /// <param name="OBJ_ID">ID экземпляра класса CObject в решении для расчетов</param>
        public ICObject GetCObjectById(string OBJ_ID)
        {
            foreach (var cObject in CObjects.Where(cObject => cObject.OBJ_ID == OBJ_ID))
            {
                return cObject;
            }
            return null;
        }
        /// <summary>
        /// Добавляет экземпляр класса CObject в решение для расчетов
        /// </summary>
        /// <param name="NewCObjectData">Экземпляр класса CObject для добавляения в ресение</param>
        public void AddCObject(CObject NewCObjectData)
        {
            if (CObjects == null)
            {
                CObjects = new List<CObject>();
            }
            CObjects.Add(NewCObjectData);
        }

        /// <summary>
        /// Добавляет экземпляр класса Document в решение для расчетов
        /// </summary>
        /// <param name="NewDocData">Экземпляр класса Document для добавляения в ресение</param>
        public void AddDocument(Document NewDocData)
        {
            if (Documents == null)
            {
                Documents = new List<Document>();
            }
            Documents.Add(NewDocData);
        }
        /// <summary>
        /// Добавляет экземпляр класса DocTechReport в решение для расчетов
        /// </summary>
        /// <param name="NewDocData">Экземпляр класса DocTechReport для добавляения в ресение</param>
        public void AddTechReport(DocTechReport NewDocData)
        {
            if (TechReports == null)
            {
                TechReports = new List<DocTechReport>();
            }
            TechReports.Add(NewDocData);
        }

        /// <summary>
        /// Доступ к расчетному отчету
        /// </summary>
        public IMainCalc GetCalculatedData()
        {
            return CalculatedData;
        }

        /// <summary>
        /// Доступ к предлагаемому отчету
        /// </summary>
        /// <param name="Num">Порядковый номер предлагаемого отчета</param>
        public IMainCalc GetOfferedData(int Num)
        {
            if (OfferedCalcData == null)
            {
                OfferedCalcData = new List<MainCalc>();
            }
            // Out-of-range numbers return null. The list is created on demand so that the count
            // check has something to read.
            return Num < OfferedCalcData.Count() ? OfferedCalcData[Num] : null;
        }

        /// <summary>
        /// Доступ к показателю
        /// </summary>
        /// <param name="DOC_ID">ID экземпляра класса Document, показатель которого ищем</param>
        /// <param name="POL_ID">ID загрязняющего вещества в отчете</param>
        public IDocFact GetDocFactData(string DOC_ID, string POL_ID)
        {
            if (DocFacts == null)
            {
                DocFacts = new List<DocFact>();
            }
            var df = DocFacts.Where(t => t.DOC_ID == DOC_ID && t.POL_ID == POL_ID).ToList();
            return df.Count > 0 ? df.First() : null;
        }
        /// <summary>
        /// Доступ к показателю
        /// </summary>
        /// <param name="DOC_ID">ID экземпляра класса Document, показатель которого ищем</param>
        /// <param name="POL_ID">ID загрязняющего вещества в отчете</param>
        /// <param name="RowNum">Порядковый номер строки в шаблоне Excel</param>
        public IDocFact GetDocFactDataWithRowNum(string DOC_ID, string POL_ID, int RowNum)
        {
            if (DocFacts == null)
            {
                DocFacts = new List<DocFact>();
            }
            var df = DocFacts.Where(t => t.DOC_ID == DOC_ID && t.POL_ID == POL_ID && t.RowNum == RowNum).ToList();
            return df.Count > 0 ? df.First() : null;
        }


        /// <summary>
        /// Доступ к экземпляру класса с объектом АПЗРВ
        /// </summary>
        /// <param name="APG_ID">ID экземпляра класса ApgPolluter</param>
        public IApgPolluter GetApgPolluterObject(string APG_ID)
        {
            if (ApgPolluterObjects == null)
            {
                ApgPolluterObjects = new List<ApgPolluter>();
            }
            var p = ApgPolluterObjects.Where(t => t.APG_ID == APG_ID).ToList();
            return p.Count > 0 ? p.First() : null;
        }

        /// <summary>
        /// Доступ к экземпляру класса с АПЗРВ
        /// </summary>
        /// <param name="APG_ID">ID экземпляра класса ApgPolluter</param>
        public IApgPolluter GetApgPolluterOrg(string APG_ID)
        {
            if (ApgPolluterOrgs == null)
            {
                ApgPolluterOrgs = new List<ApgPolluter>();
            }
            var p = ApgPolluterOrgs.Where(t => t.APG_ID == APG_ID).ToList();
            return p.Count > 0 ? p.First() : null;
        }

        /// <summary>
        /// Добавляет новый экземпляр класса ApgPolluter в подраздел ApgPolluterObjects решения для расчетов
        /// </summary>
        /// <param name="NewApgPolluterData">Экземпляр класса ApgPolluter для добавления в решение</param>
        public void AddApgPolluterObject(ApgPolluter NewApgPolluterData)
        {
            if (ApgPolluterObjects == null)
            {
                ApgPolluterObjects = new List<ApgPolluter>();
            }
            ApgPolluterObjects.Add(NewApgPolluterData);
        }
        /// <summary>
        /// Добавляет новый экземпляр класса ApgPolluter в подраздел ApgPolluterOrgs решения для расчетов
        /// </summary>
        /// <param name="NewApgPolluterData">Экземпляр класса ApgPolluter для добавления в решение</param>
        public void AddApgPolluterOrg(ApgPolluter NewApgPolluterData)
        {
            if (ApgPolluterOrgs == null)
            {
                ApgPolluterOrgs = new List<ApgPolluter>();
            }
            ApgPolluterOrgs.Add(NewApgPolluterData);
        }

        /// <summary>
        /// Возвращает количество экземпляров класса ApgPolluter в подразделе ApgPolluterObjects данного решения для расчетов
        /// </summary>
        public int GetApgPolluterObjectCount()
        {
            if (ApgPolluterObjects == null)
            {
                return 0;
            }
            return ApgPolluterObjects.Count;
        }
        /// <summary>
        /// Возвращает количество экземпляров класса ApgPolluter в подразделе ApgPolluterOrgs данного решения для расчетов
        /// </summary>
        public int GetApgPolluterOrgCount()
        {
            if (ApgPolluterOrgs == null)
            {
                return 0;
            }
            return ApgPolluterOrgs.Count;
        }

        /// <summary>
        /// Добавляет новый экземпляр класса ApgPolluter в подраздел ApgPolluterObjects решения для расчетов
        /// </summary>
        public IApgPolluter AddNewApgPolluterObject()
        {
            var rapg = new ApgPolluter();
            AddApgPolluterObject(rapg);
            return rapg;
        }
        /// <summary>
        /// Добавляет новый экземпляр класса ApgPolluter в подраздел ApgPolluterOrgs решения для расчетов
        /// </summary>
        public IApgPolluter AddNewApgPolluterOrg()
        {
            var rapg = new ApgPolluter();
            AddApgPolluterOrg(rapg);
            return rapg;
        }
        public List<TotalOkato> GetTotalOkatos()
        {
            return TotalOkatos;
        }
        public List<CObject> GetCObjects()
        {
            return CObjects;
        }
        public List<Document> GetDocs()
        {
            return Documents;
        }
        public List<ApgPolluter> GetApgPolluterObjects()
        {
            return ApgPolluterObjects;
        }
        public List<ApgPolluter> GetApgPolluterOrgs()
        {
            return ApgPolluterOrgs;
        }
        public IObjTypeVehicle GetObjTypeVehicleById(string Id)
        {
            // These lookups search each TotalOkato in insertion order and return the first
            // non-null hit, or null when none matches.
            return TotalOkatos.Select(totalOkato => totalOkato.GetObjTypeVehicleById(Id)).FirstOrDefault(res => res != null);
        }

        public IObjTypeStat GetObjTypeStatById(string Id)
        {
            return TotalOkatos.Select(totalOkato => totalOkato.GetObjTypeStatById(Id)).FirstOrDefault(res => res != null);
        }

        public IObjTypeWater GetObjTypeWaterById(string Id)
        {
            return TotalOkatos.Select(totalOkato => totalOkato.GetObjTypeWaterById(Id)).FirstOrDefault(res => res != null);
        }

        public IObjTypeWaste GetObjTypeWasteById(string Id)
        {
            return TotalOkatos.Select(totalOkato => totalOkato.GetObjTypeWasteById(Id)).FirstOrDefault(res => res != null);
        }

        public IObjTypeApg GetObjTypeApgById(string Id)
        {
            return TotalOkatos.Select(totalOkato => totalOkato.GetObjTypeApgById(Id)).FirstOrDefault(res => res != null);
        }

        public IVehiclePollution GetVehiclePollutionById(string Id)
        {
            return TotalOkatos.Select(totalOkato => totalOkato.GetVehiclePollutionById(Id)).FirstOrDefault(res => res != null);
        }

        public IStatPollution GetStatPollutionById(string Id)
        {
            return TotalOkatos.Select(totalOkato => totalOkato.GetStatPollutionById(Id)).FirstOrDefault(res => res != null);
        }

        public IWaterPollution GetWaterPollutionById(string Id)
        {
            return TotalOkatos.Select(totalOkato => totalOkato.GetWaterPollutionById(Id)).FirstOrDefault(res => res != null);
        }

        public IWastePollution GetWastePollutionById(string Id)
        {
            return TotalOkatos.Select(totalOkato => totalOkato.GetWastePollutionById(Id)).FirstOrDefault(res => res != null);
        }

        public IApgPollution GetApgPollutionById(string Id)
        {
            return TotalOkatos.Select(totalOkato => totalOkato.GetApgPollutionById(Id)).FirstOrDefault(res => res != null);
        }
        /// <summary>
        /// Возвращает количество предлагаемых отчетов
        /// </summary>
        public int GetOfferedDataCount()
        {
            return OfferedCalcData != null ? OfferedCalcData.Count() : 0;
        }

        #region PrivateFunctions



        private DateTime GetCpBegin()
        {
            try
            {
                // CalcPeriod turns the report year and period code into a date range. Only the
                // start date is used for the coefficient lookups.
                var calcPeriod = new CalcPeriod(RPT_YEAR, RPT_PERIOD);
                return calcPeriod.Begin;

            }
            catch (Exception ex)
            {
                var message = ex.Message;
                if (ExceptionDebugInfo)
                    message = (message + Environment.NewLine + ex.StackTrace);
                // The exception is rethrown with the message, plus the stack trace when
                // ExceptionDebugInfo is set. It keeps the original's inner exception rather than
                // the original itself.
                throw new Exception(message, ex.InnerException);
            }
        }

        private List<double> GetCfPaUa(string CpTotalOkatoId, DateTime CalcPeriodBegin, string Code)
        {
            try
            {
                // The list is seeded with 1, so index 0 is always the neutral value and the newest
                // dated table value, if any, is at index 1. Callers read [1], which throws when no
                // coefficient with this code is dated on or before the period start.
                var pp = new List<double> { 1 };
                // Only rows dated on or before the period start count, newest first, so the value
                // in force at that date comes right after the seeded 1.
                var ppp = PayCoefficients.Where(t => t.CP_CODE == Code &&
                    t.CP_DATE <= CalcPeriodBegin).OrderByDescending(t => t.CP_DATE).ToList();
                pp.AddRange(ppp.Select(cf => cf.CP_VALUE));
                return pp.ToList();
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                if (ExceptionDebugInfo)
                    message = (message + Environment.NewLine + ex.StackTrace);
                throw new Exception(message, ex.InnerException);
            }
        }

        public double GetCfPa(DateTime CalcPeriodBegin, string ObjectId)
        {
            var c = CObjects.Find(t => t.OBJ_ID == ObjectId);
            // An unknown object id gets the neutral coefficient 1 instead of an error.
            if (c == null) return 1;
            // The object is exempt from CF_PA only when it lies in none of the listed areas. The
            // north flag counts only for report years before 2016. For example, a north-only
            // object gives 1 for 2016 but CF_PA for 2015.
            return !c.PROTECT_AREA && !c.MED_AREA && (RPT_YEAR >= 2016 || !c.NORTH_AREA) && !c.BAIKAL_AREA && !c.ECODIS_ZONE
                ? 1
                : GetCfPaUa(null, CalcPeriodBegin, "CF_PA")[1];
        }

        public double GetCfUa(DateTime CalcPeriodBegin, string ObjectId, string CpmOkatoCode)
        {
            var c = CObjects.Find(t => t.OBJ_ID == ObjectId);
            if (c != null)
            {
                return !c.URBAN_AIR ? 1 : GetCfPaUa(null, CalcPeriodBegin, "CF_UA")[1];
            }
            // With no matching object, the OKATO code decides: a null code or one that
            // CheckOKATOCity does not accept gives 1, otherwise CF_UA.
            return CpmOkatoCode == null ? 1 : !CheckOKATOCity(CpmOkatoCode) ? 1 : GetCfPaUa(null, CalcPeriodBegin, "CF_UA")[1];
        }

        public double GetCfEsWt(string cobjectId, string cpTotalOkatoId, DateTime beginDate)
        {
            try
            {
                // Throws if no TotalOkato has this id, because FirstOrDefault yields null before
                // OkatoId is read. The exception is rewrapped below.
                var okatoId = GetOkatoRootId(TotalOkatos.Where(t => t.TOK_ID == cpTotalOkatoId).FirstOrDefault().OkatoId);
                // Takes the newest watershed row for the root OKATO dated on or before beginDate.
                // Null rows in the table are skipped.
                WatershedCoeffEntity wc = WaterCoefficients.Where(t => t != null).Where(
                    t => t.OkatoId == okatoId && t.Date <= beginDate).OrderByDescending(t => t.Date).FirstOrDefault();
                // With no row for the watershed the coefficient is 1; otherwise PayAqua is rounded
                // to two places, for example 1.137 becomes 1.14.
                return wc == null ? 1 : Math.Round(wc.PayAqua, 2);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                if (ExceptionDebugInfo)
                    message = (message + Environment.NewLine + ex.StackTrace);
                throw new Exception(message, ex.InnerException);
            }
        }

        public double GetCfEsEm(DateTime beginDate, string okatoId, string cpTotalOkatoId = null)
        {
            try
            {
                // An empty okatoId falls back to the OKATO of the given TotalOkato.
                if (String.IsNullOrEmpty(okatoId))
                    okatoId = TotalOkatos.Where(t => t.TOK_ID == cpTotalOkatoId).FirstOrDefault().OkatoId;

                // Returns 0, not 1, when the OKATO or its economic region has no coefficients at
                // all, so the caller gets a zero factor.
                if (!Okatos.Any(t => t.Id == okatoId) || !EconomicRegionCoefficients.Any(
                    t1 => t1.ER_ID == Okatos.Where(t3 => t3.Id == okatoId).FirstOrDefault().EconomicRegionId))
                    return 0;

                // This throws if the region has coefficients but none dated on or before
                // beginDate, because the guard above ignores dates.
                return EconomicRegionCoefficients.Where(t1 => t1.ER_ID == Okatos.Where(t3 => t3.Id == okatoId).FirstOrDefault().EconomicRegionId
                    && t1.ER_DATE <= beginDate).OrderByDescending(t => t.ER_DATE).
                    FirstOrDefault().ER_PAYAERO;
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                if (ExceptionDebugInfo)
                    message = (message + Environment.NewLine + ex.StackTrace);
                throw new Exception(message, ex.InnerException);
            }
        }

        private double GetCfFb(string FuelId, DateTime CalcPeriodBegin)
        {
            try
            {
                string Code;
                // The fuel's newest dated coefficient row decides the code: a row dated exactly on
                // this day selects CF_FB1, any other date selects CF_FB2.
                var df = new DateTime(2003, 6, 12);
                // Throws if the fuel has no row dated on or before the period start, because
                // FirstOrDefault returns null.
                if (FuelCoefficients.Where(t => t.FUEL_ID == FuelId && t.CF_DATE <=
                    CalcPeriodBegin).OrderByDescending(t => t.CF_DATE).
                    FirstOrDefault().CF_DATE == df)
                {
                    Code = "CF_FB1";
                }
                else
                {
                    Code = "CF_FB2";
                }
                var ppp = PayCoefficients.Where(t => t.CP_CODE == Code && t.CP_DATE <= CalcPeriodBegin).OrderByDescending(t => t.CP_DATE).ToList();
                // With no payment coefficient for the chosen code in force, the factor is 1.
                return ppp.Count > 0 ? ppp.FirstOrDefault().CP_VALUE : 1;
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                if (ExceptionDebugInfo)
                    message = (message + Environment.NewLine + ex.StackTrace);
                throw new Exception(message, ex.InnerException);
            }
        }

        /// <summary>
        /// Same choice of CF_FB1 or CF_FB2 as in GetCfFb, but the date is passed in directly. With
        /// no date, or no matching coefficient, the factor is 1.
        /// </summary>
        private double GetNDateCfFb(DateTime beginDate, DateTime? nDate)
        {
            if (!nDate.HasValue)
                return 1;

            var df = new DateTime(2003, 6, 12);
            string Code = nDate.Value == df ? "CF_FB1" : "CF_FB2";
            List<PayCoeffEntity> ppp = PayCoefficients.Where(t => t.CP_CODE == Code && t.CP_DATE <= beginDate).
                OrderByDescending(t => t.CP_DATE).
                ToList();

            if (ppp.Count <= 0)
                return 1;

            return ppp.FirstOrDefault().CP_VALUE;
        }

        private double GetNPlataFu(string FuelId, DateTime CalcPeriodBegin)
        {
            try
            {
                // Unlike GetCfFb, this has no fallback: a fuel with no rate dated on or before the
                // period start throws, and the exception is rewrapped.
                return FuelCoefficients.Where(t => t.FUEL_ID == FuelId && t.CF_DATE <=
                    CalcPeriodBegin).OrderByDescending(t => t.CF_DATE).
                    FirstOrDefault().CF_VALUE;
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                if (ExceptionDebugInfo)
                    message = (message + Environment.NewLine + ex.StackTrace);
                throw new Exception(message, ex.InnerException);
            }
        }

        #endregion

        #endregion

    }

    #endregion

    // ReSharper restore DoubleNullableStructProblem
}
