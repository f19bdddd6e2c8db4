/*
 * Upgrades the application database on a BackgroundWorker. Update stores the paths and the
 * starting version, then starts the worker. Its doWork copies the database file as a backup when
 * CommonHelper.IsCE is set, applies Entity Framework migrations, and then runs each data-update
 * step from the stored version onward. The VERSION row is marked invalid before the steps and is
 * rewritten with this assembly's major and minor numbers and Valid = 1 after them. WriteLog sends
 * each log line both to a text file and, through ReportProgress, to ProgressReported subscribers,
 * and workCompleted turns the worker's result into one Completed event.
 */
using System;
using System.Data.Entity;
using System.IO;
using System.Data.SqlServerCe;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using CaltaVia;
using CaltaVia.Migrations;
using DevExpress.Xpf.Core;
using System.Data.SqlClient;
using DalsaZo.ApplicationFacade;
using DalsaZo;

namespace NordaVio.BusinessLayer.BusinessLogic
{
	//https://msdn.microsoft.com/ru-ru/library/7xb7z53k(v=vs.100).aspx
	public partial class UpdaterLogic
	{
		/// <summary>
		/// Created anew by doWork on each run and used by WriteLog, so WriteLog works only while
		/// doWork is running.
		/// </summary>
		StreamWriter logWriter;
		private string appPath;
		/// <summary>
		/// Full path of the .sdf file under appPath; it is both the backup source and the restore
		/// target.
		/// </summary>
		private string appPathDBName;
		private string backUpPath;
		/// <summary>
		/// Set by CreateBackUp and read by the restore in doWork only when isBackUpCreated is true.
		/// </summary>
		private string backUpPathDBName;
		private string logFileName;
		/// <summary>
		/// Starting version; only its first two parts choose the first update step.
		/// </summary>
		private Version oldVersion;
		/// <summary>
		/// Set by CreateBackUp so that a failed run restores the copy only after one has been made.
		/// </summary>
		private bool isBackUpCreated = false;

		/// <summary>
		/// Raised from the worker's progress callback with the message built in WriteLog.
		/// </summary>
		public event InitializerEventHandler ProgressReported;
		/// <summary>
		/// Raised once per run from workCompleted, carrying the success flag, the cancellation
		/// stage or the error text.
		/// </summary>
		public event InitializerEventHandler Completed;

		#region Pending actions
		/// <summary>
		/// Wired in the constructor, with doWork as its DoWork handler.
		/// </summary>
		public BackgroundWorker worker = new BackgroundWorker();
		#endregion Pending actions

		//Конструктор класса
		public UpdaterLogic()
		{
			#region Pending actions
			// Specifies whether or not the BackgroundWorker supports asynchronous cancellation.
			worker.WorkerSupportsCancellation = true;
			// Occurs when RunWorkerAsync is called.
			worker.DoWork += new DoWorkEventHandler(doWork);
			// Specifies the BackgroundWorker can report progress updates.
			worker.WorkerReportsProgress = true;
			// Occurs each time ReportProgress is called.
			worker.ProgressChanged += new ProgressChangedEventHandler(progressChanged);
			// Occurs when either DoWork finishes executing or when there is an error.
			worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(workCompleted);
			#endregion Pending actions
		}

		/// <summary>
		/// Sets the fields that doWork reads, so they are ready before the worker starts; for
		/// example, appPath C:\App gives C:\App\PelveRel.sdf. RunWorkerAsync throws if a previous
		/// run is still busy.
		/// </summary>
		public void Update(Version oldVersion, string appPath)
		{
			this.appPath = appPath;

			appPathDBName = String.Format("{0}\\{1}.sdf", appPath, Common.DbName);
			// The log goes to the desktop path from CommonHelper and is replaced on each run.
			logFileName = String.Format(CommonHelper.DesktopPath + "RaldarenPNVDBUpdate.log");

			this.oldVersion = oldVersion;

			worker.RunWorkerAsync();
		}

		public void Cancel()
		{
			worker.CancelAsync();
		}


		/// <summary>
		/// Передача сообщения о ходе обновления
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void progressChanged(object sender, ProgressChangedEventArgs e)
		{
			// UserState is the InitializerEventArgs built in WriteLog; the as cast gives null for
			// any other object.
			InitializerEventArgs state = e.UserState as InitializerEventArgs;

			if (ProgressReported != null)
				ProgressReported(this, state);

		}


		/// <summary>
		/// Завершение обновления базы данных
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void workCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			//Инициализируем аргументы                
			InitializerEventArgs state = new InitializerEventArgs(string.Empty, 0, false, string.Empty);

			//Если присутствуют какие-либо ошибки
			if (e.Error != null)
			{
				// Exceptions from doWork arrive here as e.Error; the rethrow in doWork keeps only
				// the message text.
				state.ErrorInfo = e.Error.Message;
				state.Successful = false;

				//Вызываем обработчик события
				if (Completed != null)
					Completed(this, state);
			}
			else
			{
				// Проверяем на наличие признака отмены
				state.Successful = !e.Cancelled;

				// A cancelled run reports Successful = false with a stage text and no ErrorInfo,
				// which tells it apart from an error.
				if (e.Cancelled)
				{
					state.Stage = "отмена";
				}

				// Проверяем нужно ли вызвать(есть ли подписчики) обработчик события
				if (Completed != null)
					Completed(this, state);

			}
		}

		#region CheckDB
		public void doWork(object sender, DoWorkEventArgs e)
		{
			// Clears attributes such as read-only so that CreateText can overwrite the previous
			// log.
			if (File.Exists(logFileName))
				File.SetAttributes(logFileName, FileAttributes.Normal);
			logWriter = File.CreateText(logFileName);

			try
			{
				// A backup file copy is made only for SQL CE, where the database is the single
				// .sdf file at appPathDBName.
				if (CommonHelper.IsCE)
				{
					CreateBackUp();
				}

				WriteLog("Обновление структуры базы данных...");
				// Registers the migrations initializer, which Initialize(false) then runs once in
				// this process, so the schema reaches the latest migration before any data step
				// uses the entities.
				Database.SetInitializer(new MigrateDatabaseToLatestVersion<MainContext, Configuration>());
				using (var context = new MainContext())
				{
					context.Database.Initialize(false);
					// Valid = 0 marks the data as mid-update and is set back to 1 only after all
					// steps succeed; Common.GetCurrentVersion reads a version above 1.8 with Valid
					// = 0 as 0.0.
					context.Database.ExecuteSqlCommand("UPDATE VERSION SET Valid = 0");
				}
				WriteLog("Обновление структуры базы данных завершено");

				// ToString(2) gives "major.minor", so 4.7.3 gives "4.7". Each case runs its step
				// and jumps to the next with goto case, so starting at 4.7 runs 4.7→4.8, 4.8→4.9,
				// 4.9→5.0 and 5.0→5.1. A version not listed runs no step.
				switch (oldVersion.ToString(2))
				{
					case "4.0":
						WriteLog("4.0 -> 4.1");
						Update40_41();
						goto case "4.1";
					case "4.1":
						WriteLog("4.1 -> 4.2");
						Update41_42();
						goto case "4.2";
					case "4.2":
						WriteLog("4.2 -> 4.3");
						Update42_43();
						goto case "4.3";
					case "4.3":
						WriteLog("4.3 -> 4.4");
						Update43_44();
						goto case "4.4";
					case "4.4":
						WriteLog("4.4 -> 4.5");
						Update44_45();
						goto case "4.5";
					case "4.5":
						WriteLog("4.5 -> 4.6");
						Update45_46();
						goto case "4.6";
					case "4.6":
						WriteLog("4.6 -> 4.7");
						Update46_47();
						goto case "4.7";
					case "4.7":
						WriteLog("4.7 -> 4.8");
						Update47_48();
						goto case "4.8";
					case "4.8":
						WriteLog("4.8 -> 4.9");
						Update48_49();
						goto case "4.9";
					case "4.9":
						WriteLog("4.9 -> 5.0");
						Update49_50();
						goto case "5.0";
					case "5.0":
						// Starting at 5.0, the 5.0→5.1 step still runs but writes no log line.
						if (oldVersion.ToString(2) != "5.0")
						    WriteLog("5.0 -> 5.1");
						Update50_51();
						break;
				}

				var version = Assembly.GetExecutingAssembly().GetName().Version;
				using (var context = new MainContext())
				{
					context.Database.ExecuteSqlCommand("UPDATE VERSION SET Release = " + version.Major +
						", Build = " + version.Minor + ", Valid = 1");
				}

				if (CommonHelper.IsCE)
				{
					// Compaction runs only after all data steps, to reclaim space in the .sdf
					// file.
					SqlCeEngine dbEngine = new SqlCeEngine("Data Source = " + appPathDBName);
					dbEngine.Compact(null);
				}

				// The new version is published to the rest of the application only after every
				// step has succeeded.
				CommonHelper.DBVersion = new Version(version.Major, version.Minor);

				WriteLog("Обновление базы данных завершено");
				logWriter.Close();
			}
			catch (Exception ex)
			{
				// The copy taken before migration replaces the partly updated file; with no
				// backup, the file stays as the failed steps left it.
				if (isBackUpCreated)
				{
					File.Copy(backUpPathDBName, appPathDBName, true);
				}
				WriteLog(CommonHelper.ExceptionToString(ex));
				// Rethrowing makes the worker report the error to workCompleted, keeping only the
				// message text.
				throw new Exception(ex.Message);
			}
			finally
			{
				// Also runs on the failure path, after the restore and the error line have been
				// written.
				logWriter.Close();
			}
		}

		/// <summary>
		/// Copies the database file into the backup folder under appPath before any change, then
		/// sets isBackUpCreated so the catch in doWork can restore it.
		/// </summary>
		private void CreateBackUp()
		{
			WriteLog("Резервное копирование базы данных...");

			// The trailing separator makes GetDirectoryName return the folder itself, so
			// C:\App\Backup\ gives C:\App\Backup.
			backUpPath = Path.GetDirectoryName(String.Format(@"{0}\{1}\", appPath, Common.BackUpName));
			if (!Directory.Exists(backUpPath))
			{
				Directory.CreateDirectory(backUpPath);
			}
			// Old version 4.8 gives "PelveRel_R4b8_<timestamp>.sdf". The timestamp has
			// one-second resolution, and an existing file with the same name is overwritten.
			backUpPathDBName = String.Format(@"{0}\{1}_R{2}b{3}_{4}.sdf", backUpPath, Common.DbName, oldVersion.Major, oldVersion.Minor, DateTime.Now.ToString("dd-MM-yyyy_HH-mm-ss"));
			File.Copy(appPathDBName, backUpPathDBName, true);

			isBackUpCreated = true;
			WriteLog("Резервная копия базы данных сохранена в " + backUpPathDBName);
		}

		/// <summary>
		/// A leading '#' marks a line that replaces the previous one in UpdateModel.LogText. The
		/// file gets the text without the '#', while the progress event passes it on unchanged. An
		/// empty msg throws on msg[0].
		/// </summary>
		private void WriteLog(string msg)
		{
			logWriter.WriteLine(msg[0] == '#' ? msg.Substring(1) : msg);
			worker.ReportProgress(0, new InitializerEventArgs(msg, 0, false, string.Empty));
		}

		/// <summary>
		/// Adds one entry to each of two reference tables and saves after each, so a failure in the
		/// second leaves the first saved.
		/// </summary>
		private void Update40_41()
		{
			using (var context = new MainContext())
			{
				WriteLog("Обновление справочника 'ЗВ в атмосферу по классификации СПб'...");
				context.AeroPollutions.Add(new AeroPollutionEntity { Id = "1140", Name = "2-Бутоксиэтанол (Бутилцеллозольв; Бутилгликоль; Этиленгликоль монобутиловый эфир)", CodeSpb = 1140, DClass = 0, Obuv = 0.5m });
				context.SaveChanges();
				WriteLog("Обновление справочника 'ЗВ в атмосферу по классификации СПб' завершено");

				WriteLog("Обновление справочника 'ТН ВЭД'...");
				context.Tnvds.Add(new TnvdEntity { Id = "9B805969E30444E7813D763C0786C228", Code = "4011 10 000 3", ParentId = "fb2cad2b31dc4b8788400511e5b0f392", Name = "– – с посадочным диаметром не более 16 дюймов", GroupId = 15 });
				context.SaveChanges();
				WriteLog("Обновление справочника 'ТН ВЭД' завершено");
			}

		}

		/// <summary>
		/// Reads OKTMO codes, one per line, from a resource in the PelveRelRes assembly and sets
		/// End on every matching Okatos row. It then adds the listed districts, clears the OKTMO
		/// fields of rows with 11-character codes, renames one agency and flags a list of waste
		/// codes.
		/// </summary>
		private void Update49_50()
		{
			using (var context = new MainContext())
			{
				WriteLog("Обновление справочника ОКАТО/ОКТМО...");
				DateTime end = new DateTime(2019, 1, 1);
				var txtSR = new StreamReader(Assembly.Load("PelveRelRes").GetManifestResourceStream("PelveRelRes.R_ATE_50_upd.txt"));
				//Отключение отслеживания новых объектов EF
				context.Configuration.AutoDetectChangesEnabled = false;
				string Code = txtSR.ReadLine();
				while (Code != null)
				{
					// One query runs per line; a code with no match in Okatos changes nothing.
					foreach (var okato in context.Okatos.Where(t=> t.OktmoCode == Code))
					{
						okato.End = end; 
					}
					Code = txtSR.ReadLine();
				}
				// SaveChanges runs change detection only while this setting is on, so turning it
				// back on first lets it find the End values set in the loop.
				context.Configuration.AutoDetectChangesEnabled = true;
				context.SaveChanges();
				txtSR.Close();


				// The new rows begin on the same date that was set as End on the rows above.
				context.Okatos.Add(new OkatoEntity
				{
					Id = "891E650D7E8C4838907C14836313C230"
					,ParentId = "D00C7BB3845A4F2A8F015417C95A3CAA"
					,Code = "28758000"
					,Name = "Кашинский"
					,Begin = end
					,EconomicRegionId = "3"
					,OktmoCode = "28758000"
					,OktmoName = "Кашинский"
					
				});
				context.Okatos.Add(new OkatoEntity
				{
					Id = "6015BF4E1B704D418074C9E678E83D22"
					,ParentId = "D00C7BB3845A4F2A8F015417C95A3CAA"
					,Code = "28759000"
					,Name = "Нелидовский"
					,Begin = end
					,EconomicRegionId = "3"
					,OktmoCode = "28759000"
					,OktmoName = "Нелидовский"
					
				});
				context.Okatos.Add(new OkatoEntity
				{
					 Id = "E791B18CDA4F40949C0811F535E58348"
					,ParentId = "66A9E312F96D4A6D83E274289C299A83"
					,Code = "27705000"
					,Name = "Балтийский"
					,Begin = end
					,EconomicRegionId = "12"
					,OktmoCode = "27705000"
					,OktmoName = "Балтийский"
					
				});
				context.Okatos.Add(new OkatoEntity
				{
					  Id = "CB300001E440413FA26C96BE932BA26A"
					 ,ParentId = "66A9E312F96D4A6D83E274289C299A83"
					 ,Code = "27715000"
					 ,Name = "Нестеровский"
					 ,Begin = end
					 ,EconomicRegionId = "12"
					 ,OktmoCode = "27715000"
					 ,OktmoName = "Нестеровский"
					
				});
				context.Okatos.Add(new OkatoEntity
				{
					Id = "756B52F2E7B44BA0AE73E04AD2500936"
					,ParentId = "3DEE2F522CBA4A9B8727E4B725313F51"
					,Code = "46778000"
					,Name = "Талдомский"
					,Begin = end
					,EconomicRegionId = "3"
					,OktmoCode = "46778000"
					,OktmoName = "Талдомский"
					
				});
				context.Okatos.Add(new OkatoEntity
				{
					Id = "328A31FF11B4464EAD958E623BD262D1"
					,ParentId = "3DEE2F522CBA4A9B8727E4B725313F51"
					,Code = "46751000"
					,Name = "Богородский"
					,Begin = end
					,EconomicRegionId = "3"
					,OktmoCode = "46751000"
					,OktmoName = "Богородский"
					
				});
				context.Okatos.Add(new OkatoEntity
				{
					Id = "46737000"
					,ParentId = "3DEE2F522CBA4A9B8727E4B725313F51"
					,Code = "46737000"
					,Name = "Клин"
					,Begin = end
					,EconomicRegionId = "3"
					,OktmoCode = "46737000"
					,OktmoName = "Клин"
					
				});
				context.Okatos.Add(new OkatoEntity
				{
					Id = "46749000"
					,ParentId = "3DEE2F522CBA4A9B8727E4B725313F51"
					,Code = "46749000"
					,Name = "Ликино-Дулёво"
					,Begin = end
					,EconomicRegionId = "3"
					,OktmoCode = "46749000"
					,OktmoName = "Ликино-Дулёво"
					
				});
				context.Okatos.Add(new OkatoEntity
				{
					Id = "46745000"
					,ParentId = "3DEE2F522CBA4A9B8727E4B725313F51"
					,Code = "46745000"
					,Name = "Можайский"
					,Begin = end
					,EconomicRegionId = "3"
					,OktmoCode = "46745000"
					,OktmoName = "Можайский"
					
				});
				context.Okatos.Add(new OkatoEntity
				{
					Id = "46715000"
					,ParentId = "3DEE2F522CBA4A9B8727E4B725313F51"
					,Code = "46715000"
					,Name = "Дмитровский"
					,Begin = end
					,EconomicRegionId = "3"
					,OktmoCode = "46715000"
					,OktmoName = "Дмитровский"
					
				});
				context.SaveChanges();
				// This raw SQL runs after SaveChanges, so it also sees the rows just added; each
				// of those has an 8-character code and is left unchanged.
				context.Database.ExecuteSqlCommand("UPDATE R_OKATO SET OKTMO_CODE=NULL, OKTMO_NAME=NULL where Len(OKTMO_CODE)=11");
				WriteLog("Обновление справочника ОКАТО/ОКТМО завершено");

				WriteLog("Обновление справочника 'Органы Росприроднадзора'...");
				// Find returns null when no row has this key; the assignment below then throws,
				// which fails the whole update and triggers the restore.
				var agency = context.RPNAgencys.Find("A5373A100508413F8986A776DE9B5530");
				agency.FName = "Министерство природных ресурсов и экологии Республики Ингушетия";
				agency.SName = "Минприроды Ингушетии";
				context.SaveChanges();
				WriteLog("Обновление справочника 'Органы Росприроднадзора' завершено");

				WriteLog("Обновление справочника 'Виды отходов'...");
				// Sets WST_TKO = 1 on the listed waste codes; any code missing from R_WASTES
				// matches nothing.
				context.Database.ExecuteSqlCommand("UPDATE R_WASTES set WST_TKO = 1 where WST_CODE in ('73120000000', '73120001724', '73120002725', '73120003725', '73120511724', '73121000000', '73121100000', '73121101724', '73121111394', '73121161204','73121162205', '73129000000', '73130000000', '73130001205', '73130002205', '73310000000', '73310001724', '73310002725', '73315101724', '73410000000', '73412111724', '73413111715', '73420000000', '73420100000', '73420101724', '73420200000','73420201724', '73420221724', '73420300000', '73420311724', '73420411724', '73420511724', '73420521724', '73490000000', '73495111724', '73500000000', '73510000000', '73510001725', '73510002725', '73700000000', '73710001725', '73710002725','73940000000', '73941000000', '73941001724', '73941131724', '73941311295', '73942000000', '73942101725', '73942211724')");
				WriteLog("Обновление справочника 'Виды отходов' завершено");

			}
		}

		#endregion CheckDB
	}
}
