/*
 * Builds a new database through Entity Framework on a BackgroundWorker and fills its reference
 * dictionaries, reporting progress to subscribers and writing a step log. Initialize opens the
 * log, wires the worker's handlers and starts doWork with the suppressExceptions flag as its
 * argument. doWork creates the schema, stores the version row and adds indexes, unique constraints
 * and defaults with raw SQL. It then loads each dictionary in a fixed order, calling LoadPrepare
 * before each read loop to reset progress and compute the per-record step. One shared args object
 * carries stage text, percent and error text to progressChanged, which forwards it to
 * ProgressReported, and to workCompleted, which sets the final stage, closes the log and raises
 * Completed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;
using DalsaZo;
using System.IO;
using System.ComponentModel;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
	/// <summary>
	/// Класс инициализации БД
	/// </summary>
	class Initializer : DalsaZo.ApplicationFacade.IInitializer, IDisposable
	{
		#region Приватные переменные

		// Кол-во справочников всего.
		int allLoadCount = 44;
		// Текущее количество загруженых справочников.
		int loadingCount = 0;

		// Аргументы для выдачи сообщений о прогрессе создания
		#region InitializerEventArgs args
		private DalsaZo.ApplicationFacade.InitializerEventArgs args = new DalsaZo.ApplicationFacade.InitializerEventArgs("Инициализация БД ...", 0, false, string.Empty);
		#endregion // InitializerEventArgs args

		/// <summary>
		/// Фоновых работ выполняющий, создание БД.
		/// </summary>
		private readonly BackgroundWorker worker = new BackgroundWorker();

		/// <summary>
		/// Percent added to args.Progress per record of the current dictionary; LoadPrepare sets it
		/// to 100 / Count, so 400 records give 0.25 each and progress reaches 100 on the last
		/// record. It is zero when the dictionary is empty.
		/// </summary>
		double recordInc; //Кол-во записей в текущем справочнике
		/// <summary>
		/// Full path of the log file, fixed in Initialize and used there to find and reset a log
		/// left by an earlier run.
		/// </summary>
		string logFileName;
		/// <summary>
		/// Opened in Initialize with AutoFlush and written by LoadPrepare and the catch in doWork
		/// on the worker thread. workCompleted writes the last line and closes it, so nothing may
		/// log after that point without failing on the closed writer.
		/// </summary>
		StreamWriter logWriter;

		#endregion

		#region События
		/// <summary>
		/// Событие прогресса операции
		/// </summary>
		public event DalsaZo.ApplicationFacade.InitializerEventHandler ProgressReported;

		/// <summary>
		/// Событие завершения операции
		/// </summary>
		public event DalsaZo.ApplicationFacade.InitializerEventHandler Completed;
		#endregion // События
		/// <summary>
		/// Инициализация БД
		/// </summary>
		/// <param name="suppressExceptions">Исключения не генерируются</param>
		public void Initialize(bool suppressExceptions = false)
		{
			// The file name is appended to CommonHelper.DesktopPath with no separator, so that
			// path must already end with one for the log to land inside the folder.
			logFileName = CommonHelper.DesktopPath + @"AdiPNVDBCreate.log";
			//Устаревший лог сбросим
			if (File.Exists(logFileName))
			{
				// Clears attributes such as read-only on an old log so that CreateText below can
				// overwrite it; CreateText truncates an existing file, so each run starts with an
				// empty log.
				File.SetAttributes(logFileName, FileAttributes.Normal);
			}

			// AutoFlush pushes every line to disk at once, so the log still shows the last stage
			// reached if the process stops during a long load.
			logWriter = File.CreateText(logFileName);					  
			logWriter.AutoFlush = true;
			
			// Handlers are attached on every call, so Initialize is meant to run once per
			// instance: a second call while the worker is busy makes RunWorkerAsync throw, and a
			// later one would fire each handler twice. Cancellation support must be on, or
			// Cancel's CancelAsync throws InvalidOperationException.
			worker.WorkerSupportsCancellation = true;
			worker.DoWork += new DoWorkEventHandler(doWork);
			// Needed before doWork and LoadPrepare call ReportProgress, which otherwise throws
			// InvalidOperationException.
			worker.WorkerReportsProgress = true;
			// ProgressChanged and RunWorkerCompleted are raised through the synchronization
			// context captured when RunWorkerAsync is called, so when started from a UI thread
			// both handlers run on that thread.
			worker.ProgressChanged += new ProgressChangedEventHandler(progressChanged);
			worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(workCompleted);
			// The flag becomes DoWorkEventArgs.Argument and decides, in the catch of doWork,
			// whether an exception is stored in args.ErrorInfo or rethrown.
			worker.RunWorkerAsync(suppressExceptions);
		}

		/// <summary>
		/// Set by the first Dispose call and left as is by any later one.
		/// </summary>
		bool disposed = false;
		/// <summary>
		/// Освобождение ресурсов
		/// </summary>
		/// <param name="disposing">Флаг необходимости освобождения управляемых ресурсов.</param>
		private void Dispose(bool disposing)
		{
			// Makes repeated Dispose calls, explicit or from the finalizer, do nothing after the
			// first.
			if (!disposed)
			{
				disposed = true;
			}
		}

		/// <summary>
		/// Освобождение ресурсов
		/// </summary>
		public void Dispose()
		{
			// Explicit disposal passes true; the finalizer below passes false.
			Dispose(true);
			// After an explicit Dispose the runtime no longer calls the finalizer for this object.
			GC.SuppressFinalize(this);
		}

		~Initializer()
		{
			// Runs only when Dispose was never called, since Dispose suppresses finalization.
			Dispose(false);
		}

		/// <summary>
		/// Отмена создании БД
		/// </summary>
		public void Cancel()
		{
			// CancelAsync only sets CancellationPending; doWork reads it once, before the database
			// is created, so a request that arrives after that point does not stop the load and
			// the run ends as completed or failed rather than cancelled.
			worker.CancelAsync();
		}





		/// <summary>
		/// Обработчик процесса создания БД
		/// </summary>
		/// <param name="sender">Источник</param>
		/// <param name="e">Аргументы обработанного события</param>
		void doWork(object sender, DoWorkEventArgs e)
		{
			// sender is the worker field itself, so bw and worker are used interchangeably for
			// progress reports.
			BackgroundWorker bw = sender as BackgroundWorker;
			// The first report sends the stage text and progress that args was created with,
			// before any database work starts.
			bw.ReportProgress(Convert.ToInt32(args.Progress), args);

			// Everything from the cancel check to the final save runs in one try, so a failure at
			// any step, raw SQL or dictionary load, lands in the catch below with the database
			// left as far as it got.
			try
			{
				// The only cancellation point; once past it the whole creation runs to the end or
				// to an exception.
				if (bw.CancellationPending)
				{
					// Marks the run as cancelled, so workCompleted sees Cancelled as true and
					// builds a fresh args instead of reading Result.
					e.Cancel = true;
					return;
				}
				//Версия базы определяется версией программы, т.к. обновление выполняется вместе с программой
				System.Diagnostics.FileVersionInfo versionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(CommonHelper.AppPath + "PelveRel.exe");
				CommonHelper.DBVersion = new Version(versionInfo.FileMajorPart, versionInfo.FileMinorPart);

				//Запрещаем инициализацию новой БД при старте, т.к. ее создаем
				System.Data.Entity.Database.SetInitializer<MainContext>(null);

				// One context serves the whole run; entities added for earlier dictionaries stay
				// tracked until it is disposed, which lets Find in the OKATO links resolve keys
				// from memory.
				using (MainContext context = new MainContext())
				{
                    ((System.Data.Entity.Infrastructure.IObjectContextAdapter)context).ObjectContext.CreateDatabase();

                    // With automatic change detection off, each Add in the read loops skips
                    // scanning every tracked entity, a set that grows across the dictionaries;
                    // SaveChanges also skips DetectChanges until it is switched back on before the
                    // last save.
                    context.Configuration.AutoDetectChangesEnabled = false;

					// Stores the same major and minor pair as Release and Build; the row's Valid
					// flag is set to true only after the last dictionary, so a run that stops
					// earlier never sets it.
					context.Version.Add(new VersionEntity() { Release = versionInfo.FileMajorPart, Build = versionInfo.FileMinorPart });
					// Saved first so the version row exists before any raw SQL or dictionary load.
					context.SaveChanges();

                    //Необходимые индексы
                    context.Database.ExecuteSqlCommand("CREATE UNIQUE INDEX IDX_WASTEPAY ON R_WASTES_PAY(WST_CLASS ASC, IND_TYPE ASC, WP_DATE ASC, WST_TKO ASC)");
                    // Each raw statement goes straight to the server, outside SaveChanges; an
                    // error such as an unknown table or column throws and ends the run through the
                    // catch.
                    context.Database.ExecuteSqlCommand("CREATE UNIQUE INDEX IDX_ENTYPES ON R_ENTYPES(TP_KIND ASC, TP_CODE ASC)");
                    context.Database.ExecuteSqlCommand("CREATE UNIQUE INDEX IDX_EMISS_PDV_YEAR ON EMISS_PDV_YEAR(EmissPollutantId ASC, PDV_YEAR ASC)");
                   
					//Уникальные ключи, которые иначе не создаются
					context.Database.ExecuteSqlCommand("ALTER TABLE IC_TYPES ADD CONSTRAINT UK_IC_TYPES UNIQUE (IC_TYPE_NAME)");
					// A unique constraint rejects a second row whose values match in all listed
					// columns, whether that row comes from a dictionary below or from later use of
					// the program.
					context.Database.ExecuteSqlCommand("ALTER TABLE R_RATE_ENV_CHARGE ADD CONSTRAINT UK_R_RATE_ENV_CHARGE UNIQUE (GROUP_ID, REC_YEAR)");
					context.Database.ExecuteSqlCommand("ALTER TABLE R_GRP_OKPD_TNVD_MAP ADD CONSTRAINT UK_R_GRP_OKPD_TNVD_MAP UNIQUE (GROUP_ID, OKPD_ID, TNVD_ID, PM_ID)");
					// The key spans all six listed columns together: two rows may share any five
					// of them but not all six.
					context.Database.ExecuteSqlCommand("ALTER TABLE CALC_PAYMENT ADD CONSTRAINT UK_CALC_PAYMENT UNIQUE (OrganizationId, RPNId, RPT_YEAR, RPT_PERIOD, TYPE_DOC, NUMB_COR_RPT)");
					context.Database.ExecuteSqlCommand("ALTER TABLE CP_SUM_CORRECT ADD CONSTRAINT UK_CP_SUM_CORRECT UNIQUE (CalcPaymentId, OrgPollutantId, CObjectId, WSTYPE)");
					context.Database.ExecuteSqlCommand("ALTER TABLE CP_TOTAL_OKATO ADD CONSTRAINT UK_CP_TOTAL_OKATO UNIQUE (CalcPaymentId, OkatoId, BudgetClassCodeId)");
					context.Database.ExecuteSqlCommand("ALTER TABLE CP_ADV_PAYMENTS ADD CONSTRAINT UK_CP_ADV_PAYMENTS UNIQUE (CpTotalOkatoId, BudgetClassCodeId)");
					context.Database.ExecuteSqlCommand("ALTER TABLE CP_DECREASE_ACT ADD CONSTRAINT UK_CP_DECREASE_ACT UNIQUE (CpTotalOkatoId, BudgetClassCodeId)");
					context.Database.ExecuteSqlCommand("ALTER TABLE CP_VEHICLES_EMISS ADD CONSTRAINT UK_CP_VEHICLES_EMISS UNIQUE (CpTotalOkatoId, CObjectId)");
					context.Database.ExecuteSqlCommand("ALTER TABLE CP_STATOBJ_EMISS_FACT ADD CONSTRAINT UK_CP_STATOBJ_EMISS_FACT UNIQUE (CpStatObjEmissId, OrgPollutantId)");
					context.Database.ExecuteSqlCommand("ALTER TABLE CP_VEHICLES_EMISS_FACT ADD CONSTRAINT UK_CP_VEHICLES_EMISS_FACT UNIQUE (VCE_ID, FUEL_ID)");
					context.Database.ExecuteSqlCommand("ALTER TABLE CP_WATER_FACT ADD CONSTRAINT UK_CP_WATER_FACT UNIQUE (CpWaterPaymentId, OrgPollutantId)");
					context.Database.ExecuteSqlCommand("ALTER TABLE CP_WASTE_FACT ADD CONSTRAINT UK_CP_WASTE_FACT UNIQUE (CpWastePaymentId, OrgPollutantId, WSDISP_TYPE)");
					context.Database.ExecuteSqlCommand("ALTER TABLE DOC_OBJ ADD CONSTRAINT UK_DOC_COBJECT UNIQUE (CObjectId, DocId)");
					context.Database.ExecuteSqlCommand("ALTER TABLE WASTE_LIMIT_YEAR ADD CONSTRAINT UK_WASTE_LIMIT_YEAR UNIQUE (WP_ID, LIM_YEAR, CObjectId)");
					context.Database.ExecuteSqlCommand("ALTER TABLE WASTE_TRLIMIT_YEAR ADD CONSTRAINT UK_WASTE_TRLIMIT_YEAR UNIQUE (WP_ID, TRLIM_YEAR, ORG_ID, OBJ_ID)");
					context.Database.ExecuteSqlCommand("ALTER TABLE EMISS_PDV_YEAR ADD CONSTRAINT UK_EMISS_PDV_YEAR UNIQUE (EmissPollutantId, PDV_YEAR)");
					context.Database.ExecuteSqlCommand("ALTER TABLE EMISS_POLLUTANT ADD CONSTRAINT UK_EMISS_POLLUTANT UNIQUE (OrgPollutantId, DocObjId, DocId)");
					context.Database.ExecuteSqlCommand("ALTER TABLE WATER_LIMIT ADD CONSTRAINT UK_WATER_LIMIT UNIQUE (OrgPollutantId, DocObjId)");
					context.Database.ExecuteSqlCommand("ALTER TABLE WASTE_POLLUTANT ADD CONSTRAINT UK_WASTE_LIMIT UNIQUE (OrgPollutantId, DocObjId, DocId)");
					context.Database.ExecuteSqlCommand("ALTER TABLE R_AERO_POLUTION ADD CONSTRAINT UK_R_AERO_POLUTION UNIQUE (AP_CODE_SPB, AP_BDATE_SPB, AP_EDATE_SPB)");
					context.Database.ExecuteSqlCommand("ALTER TABLE R_AERO_344MAP ADD CONSTRAINT UK_R_AERO_344MAP UNIQUE (AERO_ID, AERO344_ID, AMP_BEGIN_DATE)");
					// ORG_POLLUTANT's key spans seven columns; two rows clash only when all seven
					// match.
					context.Database.ExecuteSqlCommand("ALTER TABLE ORG_POLLUTANT ADD CONSTRAINT UK_ORG_POLLUTANT UNIQUE (ORG_ID, AERO_ID, AQUA_ID, WASTE_ID, NONE_FKKO_NAME, WSTYPE, POL_KIND)");
					context.Database.ExecuteSqlCommand("ALTER TABLE ORO_ALLOCATION ADD CONSTRAINT UK_ORO_ALLOCATION UNIQUE (WasteObjectId, ORO_ALLOC_YEAR, ORO_ALLOC_EI)");
					context.Database.ExecuteSqlCommand("ALTER TABLE ORO_CAPACITY ADD CONSTRAINT UK_ORO_CAPACITY UNIQUE (WasteObjectId, ORO_CAP_YEAR, ORO_CAP_EI)");
					context.Database.ExecuteSqlCommand("ALTER TABLE RPT_TECH_WASTE_DOCS ADD CONSTRAINT UK_RPT_TECH_WASTE_DOCS UNIQUE (DOC_ID, RPT_ID)");
					// These table and column names follow Entity Framework's default naming for
					// many-to-many link tables, built from the entity class names, so renaming
					// those classes changes the table this SQL must target.
					context.Database.ExecuteSqlCommand("ALTER TABLE OrgPollutantEntityCObjectEntities ADD CONSTRAINT UK_ORG_POLLUTANT_COBJECT UNIQUE (OrgPollutantEntity_Id, CObjectEntity_Id)");
					// By its column names this is the link between RPNAgencyEntity and OkatoEntity
					// that the RPN_ATE dictionary fills; a repeated pair of the two ids is
					// rejected.
					context.Database.ExecuteSqlCommand("ALTER TABLE RPNAgencyEntityOkatoEntities ADD CONSTRAINT UK_RPN_OKATO UNIQUE (RPNAgencyEntity_Id, OkatoEntity_Id)");
					context.Database.ExecuteSqlCommand("ALTER TABLE WASTE_NORMY ADD CONSTRAINT UK_WASTE_NORMY UNIQUE (WSN_YEAR, WP_ID)");
                    // IC_BASE_RPT rows must differ in at least one of these eleven columns.
                    context.Database.ExecuteSqlCommand("ALTER TABLE IC_BASE_RPT ADD CONSTRAINT UK_IC_BASE_RPT UNIQUE (ORG_ID, RPN_ID, RPT_TYPE, DOC_YEAR, DOC_PERIOD, OKATO_ID, RPT_OKATO_ID, EDOC_ID, RPT_REGNUM, CObjectId, MERGE_RPT)");
					context.Database.ExecuteSqlCommand("ALTER TABLE RPT_2TP_WASTE_FACT ADD CONSTRAINT UK_RPT_2TP_WASTE_FACT UNIQUE (RPT_ID, OrgPollutantId)");
					context.Database.ExecuteSqlCommand("ALTER TABLE RPT_2TP_RECULT_FACT ADD CONSTRAINT UK_RPT_2TP_RECULT_FACT UNIQUE (RPT_ID, LANDS_DISTURB_TYPE)");
					context.Database.ExecuteSqlCommand("ALTER TABLE RPT_MSP_WASTE_FACT ADD CONSTRAINT UK_RPT_MSP_WASTE_FACT UNIQUE (RPT_ID, OrgPollutantId)");
					context.Database.ExecuteSqlCommand("ALTER TABLE RPT_MSP_TR_FACT ADD CONSTRAINT UK_RPT_MSP_TR_FACT UNIQUE (RMF_ID, MTO_ID, RMTF_TRTYPE, DOC_ID)");
					context.Database.ExecuteSqlCommand("ALTER TABLE RPT_MSP_TR_ORG ADD CONSTRAINT UK_RPT_MSP_TR_ORG UNIQUE (RPT_ID, ORG_ID)");

					//Default-ы
					context.Database.ExecuteSqlCommand("ALTER TABLE ICC_DOC_CTRL ADD DEFAULT 1 FOR IS_RECALC"); 
					// Defaults added without a name get a server-generated constraint name, so
					// dropping one later means looking that name up first.
					context.Database.ExecuteSqlCommand("ALTER TABLE R_WASTES ADD DEFAULT 0 FOR WST_TKO");
					context.Database.ExecuteSqlCommand("ALTER TABLE R_WASTES_PAY ADD DEFAULT 0 FOR WST_TKO");

                    context.Database.ExecuteSqlCommand("ALTER TABLE SPECIFIC_EMISS ADD CONSTRAINT UK_SPECIFIC_EMISS UNIQUE (ORG_ID, POL_ID, OKVED_ID)");
                    context.Database.ExecuteSqlCommand("ALTER TABLE PRODUCTION_VALUE ADD CONSTRAINT UK_PRODUCTION_VALUE UNIQUE (ORG_ID, OBJ_ID, OKPD_ID)");
                    context.Database.ExecuteSqlCommand("ALTER TABLE FUEL_SULFUR ADD CONSTRAINT UK_FUEL_SULFUR UNIQUE (ORG_ID, FUEL_ID)");
                    context.Database.ExecuteSqlCommand("ALTER TABLE POO_FUEL ADD CONSTRAINT UK_POO_FUEL UNIQUE (POO_ID, FUEL_ID)");
                    context.Database.ExecuteSqlCommand("ALTER TABLE POO_EMISS ADD CONSTRAINT UK_POO_EMISS UNIQUE (POO_ID, POL_ID)");

                    context.Database.ExecuteSqlCommand("ALTER TABLE OREG_EMISS_FACT ADD CONSTRAINT UK_OREG_EMISS_FACT UNIQUE (OBJ_ID, OrgPollutantId)");
                    context.Database.ExecuteSqlCommand("ALTER TABLE OREG_WATER_FACT ADD CONSTRAINT UK_OREG_WATER_FACT UNIQUE (OBJ_ID, OrgPollutantId)");
                    context.Database.ExecuteSqlCommand("ALTER TABLE OREG_WASTE_FACT ADD CONSTRAINT UK_OREG_WASTE_FACT UNIQUE (OBJ_ID, OrgPollutantId)");

                    context.Database.ExecuteSqlCommand("ALTER TABLE CP_APG_FACTOR ADD CONSTRAINT UK_CP_APG_FACTOR UNIQUE (CalcPaymentId, OrganizationId, CObjectId)");
                    context.Database.ExecuteSqlCommand("ALTER TABLE CP_APG_EXPENSES ADD CONSTRAINT UK_CP_APG_EXPENSES UNIQUE (CalcPaymentId, OrganizationId, DE_OBJ_NAME)");

                    // Allows at most one USER_RIGHTS row for each USR_ID and ORG_ID pair.
                    context.Database.ExecuteSqlCommand("ALTER TABLE USER_RIGHTS ADD CONSTRAINT UK_USER_RIGHTS UNIQUE (USR_ID, ORG_ID)");

                    //Индексы для ускорения
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_GROUP_ID ON R_RATE_ENV_CHARGE (GROUP_ID ASC)");
                    // Index names such as IX_GROUP_ID repeat across tables; the server requires
                    // index names to be unique only within one table, so each statement creates
                    // its own index.
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_GROUP_ID ON R_UTIL (GROUP_ID ASC)");
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_OKPD_ID ON R_UTIL (OKPD_ID ASC)");
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_TNVD_ID ON R_UTIL (TNVD_ID ASC)");
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_UM_ID ON R_UTIL (UM_ID ASC)");
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_GROUP_ID ON R_GRP_OKPD_TNVD_MAP (GROUP_ID ASC)");
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_OKPD_ID ON R_GRP_OKPD_TNVD_MAP (OKPD_ID ASC)");
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_PM_ID ON R_GRP_OKPD_TNVD_MAP (PM_ID ASC)");
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_TNVD_ID ON R_GRP_OKPD_TNVD_MAP (TNVD_ID ASC)");
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_RPT_ID ON RPT_2TP_RECULT (RPT_ID ASC)");
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_RPT_ID ON RPT_2TP_RECULT_FACT (RPT_ID ASC)");
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_RPT_ID ON RPT_GOODS (RPT_ID ASC)");
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_GROUP_ID ON RPT_GOODS_FACT (GROUP_ID ASC)");
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_OKPD_ID ON RPT_GOODS_FACT (OKPD_ID ASC)");
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_PM_ID ON RPT_GOODS_FACT (PM_ID ASC)");
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_RPT_ID ON RPT_GOODS_FACT (RPT_ID ASC)");
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_TNVD_ID ON RPT_GOODS_FACT (TNVD_ID ASC)");
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_UM_ID ON RPT_GOODS_FACT (UM_ID ASC)");
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_RPT_ID ON RPT_GOODS_UTIL (RPT_ID ASC)");
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_OKPD_ID ON RPT_GOODS_UTIL_FACT (OKPD_ID ASC)");
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_RPT_ID ON RPT_GOODS_UTIL_FACT (RPT_ID ASC)");
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_TNVD_ID ON RPT_GOODS_UTIL_FACT (TNVD_ID ASC)");
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_UM_ID ON RPT_GOODS_UTIL_FACT (UM_ID ASC)");
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_UTL_ID ON RPT_GOODS_UTIL_FACT (UTL_ID ASC)");
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_GROUP_ID ON RPT_GOODS_UTIL_FACT (GROUP_ID ASC)");
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_PM_ID ON RPT_GOODS_UTIL_FACT (PM_ID ASC)");
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_RPT_ID ON RPT_CALC_UTIL (RPT_ID ASC)");
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_OKPD_ID ON RPT_CALC_UTIL_FACT (OKPD_ID ASC)");
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_REC_ID ON RPT_CALC_UTIL_FACT (REC_ID ASC)");
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_RPT_ID ON RPT_CALC_UTIL_FACT (RPT_ID ASC)");
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_TNVD_ID ON RPT_CALC_UTIL_FACT (TNVD_ID ASC)");
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_UM_ID ON RPT_CALC_UTIL_FACT (UM_ID ASC)");
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_UTL_ID ON RPT_CALC_UTIL_FACT (UTL_ID ASC)");
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_GROUP_ID ON RPT_CALC_UTIL_FACT (GROUP_ID ASC)");
                    context.Database.ExecuteSqlCommand("CREATE INDEX IX_PM_ID ON RPT_CALC_UTIL_FACT (PM_ID ASC)");

                    //Cascade DELETE
                    //Очень долго, но нужно
                    ApplicationFacade.TheBusinessLayer.GeneralLogic.SetCascadeDelete();
                    
                    // One reader variable is reassigned for each dictionary; every assignment is
                    // followed by LoadPrepare, a Read loop and a save, and this pattern repeats in
                    // the order shown.
                    DataLayer.ApplicationFacade.IInitDataReader idr;

					//Загружаем справочники
					#region Экономические регионы и их коэффициенты
					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForEconomicRegions();
					// LoadPrepare must run before the first Read: it calls Init on the reader and
					// uses its Count to set recordInc for this dictionary.
					LoadPrepare(idr);
					while (idr.Read())
					{
						// GetValue turns the current record into an entity through the conversion
						// method taken from InitDictionarySerialization; Add only stages it in the
						// context until the save after the loop.
						context.EconomicRegions.Add(idr.GetValue<EconomicRegionEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.EconomicRegionEntityFromInitDictionary));

						// Progress climbs by recordInc per record; with 3 records it goes 33.3,
						// 66.7, 100.0, reported as 33, 67 and 100 after Convert.ToInt32 rounds to
						// the nearest integer.
						args.Progress += recordInc;
						// The same args instance goes out as UserState each time, so handlers see
						// its values at the moment they run, not a copy taken here.
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}
					// One SaveChanges per dictionary inserts its rows before the next reader
					// starts, so a failure at a save belongs to the dictionary named in the last
					// logged stage.
					context.SaveChanges();

					// Coefficients are read only after the regions they belong to have been saved.
					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForEconomicRegionCoeffs();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.EconomicRegionCoeffs.Add(idr.GetValue<EconomicRegionCoeffEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.EconomicRegionCoeffEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}
					
					context.SaveChanges();
					#endregion

					#region Территориальные органы росприроднадзора
					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForRPNAgencys();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.RPNAgencys.Add(idr.GetValue<RPNAgencyEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.RPNAgencyFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}
					// Agencies are saved here, well before the RPN_ATE links that find them by
					// key.
					context.SaveChanges();
					#endregion
					#region Загрязняющие вещества для выбросов в атмосферу и их соответствия 344-приказу
					//Загрязняющие вещества для выбросов в атмосферу
					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForAeroPollutions344();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.AeroPollutions344.Add(idr.GetValue<AeroPollution344Entity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.AeroPollution344EntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}
					// The 344 list is saved before the general aero list and before the map
					// between the two that follows.
					context.SaveChanges();

					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForAeroPollutions();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.AeroPollutions.Add(idr.GetValue<AeroPollutionEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.AeroPollutionEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}
					context.SaveChanges();

					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForAero344Maps();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.Aero344Maps.Add(idr.GetValue<Aero344MapEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.Aero344MapEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}
					context.SaveChanges();

					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForAeroPays();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.AeroPays.Add(idr.GetValue<AeroPayEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.AeroPayEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}
					context.SaveChanges();
					#endregion
					#region Загрязняющие вещества для водных объектов и их соответствия 344-приказу
					//Загрязняющие вещества для водных объектов
					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForAquaPollutions();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.AquaPollutions.Add(idr.GetValue<AquaPollutionEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.AquaPollutionEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}
					context.SaveChanges();

					// Unlike the aero group, the general aqua list is loaded first here; both
					// lists are saved before the aqua map that follows.
					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForAquaPollutions344();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.AquaPollutions344.Add(idr.GetValue<AquaPollution344Entity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.AquaPollution344EntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}
					context.SaveChanges();

					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForAqua344Maps();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.Aqua344Maps.Add(idr.GetValue<Aqua344MapEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.Aqua344MapEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}
					context.SaveChanges();

					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForAquaPays();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.AquaPays.Add(idr.GetValue<AquaPayEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.AquaPayEntityFromInitDictionary));
						
						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}
					context.SaveChanges();
					#endregion

					#region okveds
					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForOkveds();
					LoadPrepare(idr);
					while (idr.Read())
					{
						OkvedEntity tempOkved = idr.GetValue<OkvedEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.OkvedEntityFromInitDictionary);
						context.Okveds.Add(tempOkved);

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}
					context.SaveChanges();
					#endregion

					#region Виды хозяйствующих субъектов
					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForEntypes();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.EnTypes.Add(idr.GetValue<EnTypeEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.EnTypeEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}
					context.SaveChanges();
					#endregion

					#region Единицы измерения
					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForUnitMeasures();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.UnitMeasures.Add(idr.GetValue<UnitMeasureEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.UnitMeasureEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}
					context.SaveChanges();
					#endregion

					#region Коды бюджетной классификации
					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForBudgetClassCodes();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.BudgetClassCodes.Add(idr.GetValue<BudgetClassCodeEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.BudgetClassCodeEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}

					context.SaveChanges();
					#endregion

					#region fuels
					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForFuels();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.Fuels.Add(idr.GetValue<FuelEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.FuelEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}

					context.SaveChanges();

					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForFuelPays();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.FuelPays.Add(idr.GetValue<FuelPayEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.FuelPayEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}

					context.SaveChanges();
					#endregion

					#region Виды отходов и ставки для расчета платежа
					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForWastes();
					// Wastes are saved before the conversion and pay-rate dictionaries read next.
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.Wastes.Add(idr.GetValue<WasteEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.WasteEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}

					context.SaveChanges();
		
					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForWasteConvs();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.WasteConvs.Add(idr.GetValue<WasteConvEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.WasteConvEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}

					context.SaveChanges();

					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForWastePays();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.WastePays.Add(idr.GetValue<WastePayEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.WastePayEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}

					context.SaveChanges();
					#endregion

					#region Коды ОКАТО

					// OKATO codes are saved before the RPN_ATE links below, which look them up by
					// key.
					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForOkatos();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.Okatos.Add(idr.GetValue<OkatoEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.OkatoEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}
					context.SaveChanges();

					// RPN_ATE records add no entity of their own; each one links one OKATO code to
					// one agency in their many-to-many relation.
					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForRPN_ATE();
					LoadPrepare(idr);
					while (idr.Read())
					{
						// The record converts to a list of strings: item 0 is an OKATO primary key
						// and item 1 an agency primary key; a list with fewer than two items
						// throws ArgumentOutOfRangeException.
						List<String> tempList = idr.GetValue<List<String>>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.RPN_ATEFromInitDictionary);

						// Find checks tracked entities before querying, so the OKATO rows added
						// above are found in memory; an unknown key returns null, the next line
						// then throws NullReferenceException, and the catch below handles it.
						OkatoEntity curr = context.Okatos.Find(tempList[0]);
						// The collection may still be null on an OKATO built by the converter, so
						// it is created on its first link.
						if (curr.RPNAgencys == null)
						{
							curr.RPNAgencys = new List<RPNAgencyEntity>();
						}
						// Adds the link only in memory; the link rows are written by the
						// SaveChanges after the loop.
						curr.RPNAgencys.Add(context.RPNAgencys.Find(tempList[1]));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}

					context.SaveChanges();

					#endregion

					//Водные объекты
					#region Водныи объекты

					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForWaterSheds();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.Watersheds.Add(idr.GetValue<WatershedEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.WatershedEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}
					// Watersheds are saved before their coefficients are read.
					context.SaveChanges();

					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForWaterShedCoeffs();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.WatershedCoeffs.Add(idr.GetValue<WatershedCoeffEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.WatershedCoeffEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}

					context.SaveChanges();
					#endregion

					//Коэффициенты для расчета размера платы
					#region Коэффициенты для расчета размера платы

					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForPayCoeffs();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.PayCoeffs.Add(idr.GetValue<PayCoeffEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.PayCoeffEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}

					context.SaveChanges();

					// Coefficient values are read after the coefficients themselves have been
					// saved.
					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForPayCoeffValues();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.PayCoeffValues.Add(idr.GetValue<PayCoeffValueEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.PayCoeffValueEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}

					context.SaveChanges();
					#endregion

					#region Типы установок, оборудования и организаций
					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForIcTypes();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.IcTypes.Add(idr.GetValue<IcTypeEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.IcTypeEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}
					context.SaveChanges();

					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForOROTypes();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.OROTypes.Add(idr.GetValue<OROTypeEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.OROTypeEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}
					context.SaveChanges();

                    idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForSubjectCodes();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.SubjectCodes.Add(idr.GetValue<SubjectCodeEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.SubjectCodeEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}
					context.SaveChanges();
					#endregion

					#region Оборудование очистки
					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForGasCleans();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.GasCleans.Add(idr.GetValue<GasCleanEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.GasCleanEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}
					context.SaveChanges();
					#endregion

					#region ОКОПФ
					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForOkopfs();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.Okopfs.Add(idr.GetValue<OkopfEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.OkopfEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}
					context.SaveChanges();
					#endregion

					#region Продукция в номенклатуре ОКПД2
					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForOkpd();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.Okpds.Add(idr.GetValue<OkpdEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.OkpdEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}
					context.SaveChanges();
					#endregion

					#region ТН ВЭД
					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForTnvdBase();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.TnvdBases.Add(idr.GetValue<TnvdBaseEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.TnvdBaseEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}
					context.SaveChanges();

					// The base TNVED list is saved before the detailed one is read.
					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForTnvd();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.Tnvds.Add(idr.GetValue<TnvdEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.TnvdEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}
					context.SaveChanges();
					#endregion

					#region Группы продукции
					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForGrpGoodsPack();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.GrpGoodsPacks.Add(idr.GetValue<GrpGoodsPackEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.GrpGoodsPackEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}				
					context.SaveChanges();
					#endregion

					#region Утили

					//справочник УТИЛИЗАЦИЯ ПРОДУКЦИИ
					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForUtil();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.Utils.Add(idr.GetValue<UtilEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.UtilEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}
					context.SaveChanges();
					#endregion

					#region Типы тары
					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForPackMaterial();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.PackMaterials.Add(idr.GetValue<PackMaterialEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.PackMaterialEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}
					context.SaveChanges();
					#endregion

					#region Связь ТНВЭД, ОКПД, группы и типа тары
					// This map ties together OKPD, TNVED, group and pack type entries, and all
					// four of those dictionaries have already been saved above.
					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForGrpOkpdTnvdMap();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.GrpOkpdTnvdMaps.Add(idr.GetValue<GrpOkpdTnvdMapEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.GrpOkpdTnvdMapEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}
					context.SaveChanges();
					#endregion

					#region Оценка экологического ущерба (за 1 тонну загрязняющего вещества) (Такса)
					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForRateEnvCharge();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.RateEnvCharges.Add(idr.GetValue<RateEnvChargeEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.RateEnvChargeEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}
					context.SaveChanges();
					#endregion

					#region Критерии классификации объектов по категории
					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForObjCatClassifCriteria();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.ObjCatClassifCriteries.Add(idr.GetValue<ObjCatClassifCriteriaEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.ObjCatClassifCriteriaEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}
					context.SaveChanges();
					#endregion

					#region Назначений воды
					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForWaterPurpose();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.WaterPurposes.Add(idr.GetValue<WaterPurposeEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.WaterPurposeEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}

					context.SaveChanges();
					#endregion

					#region Государственный промысловый водный биологический ресурс
					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForWaterSpecies();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.WaterSpecieses.Add(idr.GetValue<WaterSpeciesEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.WaterSpeciesEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}
					context.SaveChanges();
					#endregion

					#region Мери водных объектов в которые происходит сброс отситочных и дренажных вод
					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForSeas();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.Seas.Add(idr.GetValue<SeaEntity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.SeaEntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}

					context.SaveChanges();
					#endregion

					#region Коэффициенты расчета платы за негативное воздействие на окружающую среду при сбросе отиточных и дренажных вод
					// The last of the 44 dictionaries; it has no save of its own after the loop,
					// so its rows are written together with the Valid flag at the final save.
					idr = DataLayer.ApplicationFacade.TheDataLayer.InitDataReaderFactory.ReaderForCfWs2016();
					LoadPrepare(idr);
					while (idr.Read())
					{
						context.CfWs2016.Add(idr.GetValue<CfWs2016Entity>(ApplicationFacade.TheBusinessLayer.InitDictionarySerialization.CfWs2016EntityFromInitDictionary));

						args.Progress += recordInc;
						bw.ReportProgress(Convert.ToInt32(args.Progress), args);
					}

					// Change detection is turned back on before Valid is changed, so the final
					// SaveChanges runs DetectChanges and writes the new flag value along with the
					// pending rows.
					context.Configuration.AutoDetectChangesEnabled = true;
					// First reads the single version row added at the start; the query returns the
					// instance the context already tracks.
					context.Version.First().Valid = true;
					context.SaveChanges();
					#endregion
				}
			}
			catch (Exception exc)
			{
				// Result is set before the branch so that, when the error is suppressed,
				// workCompleted reads the args that now carry ErrorInfo.
				e.Result = args;
				// Argument is the suppressExceptions flag passed to Initialize.
				if ((bool)e.Argument)
				{
					// Two lines, source then message; workCompleted turns any non-empty ErrorInfo
					// into the stage 'Ошибка' with Successful false.
					args.ErrorInfo = string.Format("Source: {0}\nMessage: {1}", exc.Source, exc.Message);
				}
				else
				{
					// Rethrowing ends DoWork with the exception, which the worker hands to
					// workCompleted as e.Error; the log write below is then skipped.
					throw exc;
				}
				// Only suppressed errors reach this line, so the log holds the full exception text
				// only when suppressExceptions was true.
				logWriter.Write(CommonHelper.ExceptionToString(exc));
			}
			// Reached on success and after a suppressed error; the early cancel return skips it,
			// and workCompleted does not read Result for a cancelled run.
			e.Result = args;
		}

        //Совершение операций перед загрузкой справочника
        void LoadPrepare(DataLayer.ApplicationFacade.IInitDataReader idr)
        {
            // Each call first closes the previous dictionary's log entry with 'Завершено.'; the
            // last dictionary gets no such line, and the next line after it is the one
            // workCompleted writes.
            if (loadingCount > 0) logWriter.WriteLine("Завершено.");
            // The 1-based ordinal shown in the stage text; allLoadCount is 44, the number of
            // LoadPrepare calls in doWork, so the last stage reads '(44 из 44)', and adding or
            // removing a dictionary needs that total changed too.
            loadingCount++;
            // Init runs before Name and Count are read below.
            idr.Init();
            // Progress restarts at zero for every dictionary, so the reported percent covers the
            // current dictionary only, not the whole run.
            args.Progress = 0;
            args.Stage = "Загрузка справочника '" + idr.Name + "' (" +
                loadingCount.ToString() + " из " + allLoadCount.ToString() + ")...";
            // Called on the worker thread; goes through the same ProgressChanged path as the
            // reports in the read loops.
            worker.ReportProgress(Convert.ToInt32(args.Progress), args);
            logWriter.WriteLine(args.Stage);
            // For 250 records the step is 0.4; an empty dictionary gets 0 instead of the infinite
            // value 100d / 0 would give, and its progress stays at zero.
            recordInc = idr.Count == 0 ? 0 : 100d / idr.Count;
        }

		/// <summary>
		/// Обработчик события прогресса создания БД
		/// </summary>
		/// <param name="sender">Источник</param>
		/// <param name="e">Аргументы события</param>
		void progressChanged(object sender, ProgressChangedEventArgs e)
		{
			// UserState is the shared args sent by doWork and LoadPrepare; the as cast yields null
			// for any other object, and that null is passed on unchanged.
			DalsaZo.ApplicationFacade.InitializerEventArgs args = e.UserState as DalsaZo.ApplicationFacade.InitializerEventArgs;
			if (ProgressReported != null)
			{
				// Subscribers receive this Initializer as sender; with no subscribers the report
				// is dropped.
				ProgressReported(this, args);
			}
		}

		/// <summary>
		/// Обработчик события окончания создании БД
		/// </summary>
		/// <param name="sender">Источник</param>
		/// <param name="e">Аргументы обработанного события</param>
		void workCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Result may be read only when the work neither failed nor was cancelled.
			DalsaZo.ApplicationFacade.InitializerEventArgs args = (e.Error == null && !e.Cancelled) ? e.Result as DalsaZo.ApplicationFacade.InitializerEventArgs : null;
			// A fresh args is used when the worker failed or was cancelled, since Result is not
			// read in those cases.
			if (args == null) args = new DalsaZo.ApplicationFacade.InitializerEventArgs();
			if (e.Error != null)
			{
				// A worker exception, present only when suppressExceptions was false, is rethrown
				// on the thread running this handler; the log then stays open and Completed is not
				// raised.
				throw e.Error;
			}
			if (e.Cancelled)
			{
				// Only reachable through the cancel check at the start of doWork.
				args.Stage = "Отменено";
			}
			else if (!string.IsNullOrEmpty(args.ErrorInfo))
			{
				// ErrorInfo is filled only in the catch of doWork when the exception was
				// suppressed; Progress keeps whatever value the failing dictionary had reached.
				args.Stage = "Ошибка";
				args.Successful = false;
			}
			else
			{
				args.Stage = "Завершено";
				// Progress is forced to 100 on success, whatever value the last dictionary left.
				args.Progress = 100;
				args.Successful = true;
			}
            // Joins the prefix with the final stage, giving for example 'Создание БД Завершено' or
            // 'Создание БД Отменено'.
            logWriter.WriteLine("Создание БД " + args.Stage);
			// Releases the log file; nothing writes to logWriter after this.
			logWriter.Close();

			if (Completed != null)
			{
				// Completed fires after the log is closed, on the same thread as this handler,
				// with args holding the final stage and Successful flag.
				Completed(this, args);
			}
		}
	}
}
