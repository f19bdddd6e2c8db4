/*
 * Tests that the database updater raises an old database to version 5.1 the way the application
 * runs it. Each test builds a database at an older version. Upgrade then reads the stored version,
 * drops the migration history, runs UpdaterLogic.Update, waits for its Completed event and checks
 * the new version and the log. Fresh contexts then check the dictionary rows the update steps
 * changed, and the tests count the step lines in the update log that Log reads from the desktop
 * folder.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using CaltaVia;
using DalsaZo;
using DalsaZo.ApplicationFacade;
using NordaVio;
using NordaVio.BusinessLayer.BusinessLogic;
using Xunit;

namespace PelveRel.Tests
{
	/// <summary>
	/// Обновление старой БД (задание 3) так, как его запускают App и ViewModelUpdate.
	/// </summary>
	public class NordaVioTests
	{
		[Fact]
		public void Update_Database49_BecomesVersion51WithDictionaryChanges()
		{
			// БД версии 4.9: схема из модели MainContext (как ее создает Initializer), строка VERSION
			// 4.9 и строки справочников, которые меняет шаг 4.9 -> 5.0.
			string dbFile = Common.ConnectionString.Split('=')[1].Trim();
			string closedCode;
			// The first line of this embedded resource is stored below as both Code and OktmoCode
			// of the seeded OLD_28628 row.
			using (var upd = new StreamReader(Assembly.Load("PelveRelRes").GetManifestResourceStream("PelveRelRes.R_ATE_50_upd.txt")))
				closedCode = upd.ReadLine();
			Directory.CreateDirectory(Path.GetDirectoryName(dbFile));
			// Removes any file left by an earlier run so the schema is created in an empty
			// database.
			if (File.Exists(dbFile)) File.Delete(dbFile);
			// With no initializer, creating a context neither builds nor checks the schema, so
			// CreateDatabase below builds it from the model.
			Database.SetInitializer<MainContext>(null);
			using (var context = new MainContext())
			{
				((IObjectContextAdapter)context).ObjectContext.CreateDatabase();
				// Valid = true marks the version row as complete, so the stored version reads as
				// 4.9 and only the steps after 4.9 apply.
				context.Version.Add(new VersionEntity { Release = 4, Build = 9, Valid = true });
				context.RPNAgencys.Add(new RPNAgencyEntity { Id = "A5373A100508413F8986A776DE9B5530", FName = "Управление Росприроднадзора по Республике Ингушетия", SName = "Управление по Ингушетии", RpnType = 1 });
				context.EconomicRegions.Add(new EconomicRegionEntity { Id = "3", Name = "Центральный" });
				context.EconomicRegions.Add(new EconomicRegionEntity { Id = "12", Name = "Калининградский" });
				context.Okatos.Add(new OkatoEntity { Id = "D00C7BB3845A4F2A8F015417C95A3CAA", Code = "28000000000", Name = "Тверская область" });
				context.Okatos.Add(new OkatoEntity { Id = "66A9E312F96D4A6D83E274289C299A83", Code = "27000000000", Name = "Калининградская область" });
				context.Okatos.Add(new OkatoEntity { Id = "3DEE2F522CBA4A9B8727E4B725313F51", Code = "46000000000", Name = "Московская область" });
				context.Okatos.Add(new OkatoEntity { Id = "OLD_28628", Code = closedCode, Name = "Кашинский район", OktmoCode = closedCode, OktmoName = "Кашинский муниципальный район" });
				context.Okatos.Add(new OkatoEntity { Id = "OLD_46701", Code = "46201000000", Name = "г Клин", OktmoCode = "46737000001", OktmoName = "город Клин" });
				context.SaveChanges();
			}

			Upgrade(new Version(4, 9));
			using (var context = new MainContext())
			{
				Assert.Equal(new DateTime(2019, 1, 1), context.Okatos.Find("OLD_28628").End);
				// This row is not seeded, so finding it shows the upgrade inserted it with that
				// start date.
				Assert.Equal(new DateTime(2019, 1, 1), context.Okatos.Find("891E650D7E8C4838907C14836313C230").Begin);
				Assert.Null(context.Okatos.Find("OLD_46701").OktmoCode);
				Assert.Equal("Минприроды Ингушетии", context.RPNAgencys.Find("A5373A100508413F8986A776DE9B5530").SName);
			}
			// Only step entries contain " -> ", so starting from 4.9 exactly these two steps must
			// be logged, in this order.
			Assert.Equal(new[] { "4.9 -> 5.0", "5.0 -> 5.1" }, Log().Where(l => l.Contains(" -> ")).ToArray());
		}

		// БД версии 4.0 со справочниками PelveRelRes (как их грузит Initializer): шаги 4.0 -> 5.1 находят
		// строки, под которые добавляют свои (ТН ВЭД группы 15, ОКАТО Калининградской и Московской
		// областей, экономический район 12, орган РПН по Ингушетии).
		[Fact]
		public void Update_Database40_BecomesVersion51()
		{
			var created = FenbeZaTests.CreateDatabase(Path.Combine(Path.GetTempPath(), "NordaVioTests"));
			// An empty ErrorInfo means creation succeeded; otherwise its text becomes the
			// assertion message.
			Assert.True(string.IsNullOrEmpty(created.ErrorInfo), created.ErrorInfo);
			// Rewrites the version row so the seeded database reads as 4.0 and every step from 4.0
			// runs.
			using (var context = new MainContext())
				context.Database.ExecuteSqlCommand("UPDATE VERSION SET Release = 4, Build = 0");

			Upgrade(new Version(4, 0));
			using (var context = new MainContext())
			{
				var tyres = context.Tnvds.Find("9B805969E30444E7813D763C0786C228");
				// Parent and group are compared as one array so a failure shows both values at
				// once.
				Assert.Equal(new object[] { "fb2cad2b31dc4b8788400511e5b0f392", (short)15 }, new object[] { tyres.ParentId, tyres.GroupId });
				Assert.Equal("Калининградский", context.Okatos.Find("E791B18CDA4F40949C0811F535E58348").EconomicRegion.Name);
				Assert.Equal(new DateTime(2019, 1, 1), context.Okatos.Find("ATE_28228").End);
				Assert.Equal("Минприроды Ингушетии", context.RPNAgencys.Find("A5373A100508413F8986A776DE9B5530").SName);
			}
			// Going from 4.0 to 5.1 logs eleven step lines.
			Assert.Equal(11, Log().Count(l => l.Contains(" -> ")));
		}

		// Как App.App_Startup перед окном обновления и окно обновления (ViewModelUpdate): версия БД,
		// история миграций, UpdaterLogic.Update; обновление завершено, версия 5.1.
		static void Upgrade(Version from)
		{
			CommonHelper.IsCE = false; // резервная копия и сжатие собирают пути через '\' (Windows)
			// The version read from the database is passed to Update, and Update must advance this
			// same property to 5.1.
			CommonHelper.DBVersion = Common.GetCurrentVersionCE();
			Assert.Equal(from, CommonHelper.DBVersion);
			Common.DropMigrationHistoryCE();
			// Log reads the update log from this folder, so the folder must exist before Update
			// runs.
			Directory.CreateDirectory(CommonHelper.DesktopPath);

			var updater = new UpdaterLogic();
			InitializerEventArgs result = null;
			var done = new ManualResetEvent(false);
			// The handler keeps the event arguments and signals, because the test thread waits on
			// the event rather than on Update itself.
			updater.Completed += (s, a) => { result = a; done.Set(); };
			updater.Update(CommonHelper.DBVersion, Path.GetDirectoryName(Common.ConnectionString.Split('=')[1].Trim()));

			// WaitOne returns false after five minutes, which fails the test instead of hanging
			// it.
			Assert.True(done.WaitOne(TimeSpan.FromMinutes(5)));
			Assert.True(result.Successful, result.ErrorInfo);
			Assert.Equal(new Version(5, 1), Common.GetCurrentVersionCE());
			Assert.Equal(new Version(5, 1), CommonHelper.DBVersion);
			Assert.Equal("Обновление базы данных завершено", Log().Last());
		}

		/// <summary>
		/// DesktopPath is joined to the file name without a separator, so it must already end with
		/// one.
		/// </summary>
		static string[] Log() => File.ReadAllLines(CommonHelper.DesktopPath + "RaldarenPNVDBUpdate.log");
	}
}
