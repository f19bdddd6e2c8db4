/*
 * Exercises the FenbeZa business layer from plain xUnit without a UI. One test reads every static
 * property of TheBusinessLayer, which forces its static constructor to run. Another pairs each
 * init data reader with the parser for its dictionary and drains each reader. CreateDatabase runs
 * the Initializer end to end. It deletes the database file MainContext connects to, swaps the
 * process working directory and saves DBVersion, then waits on an event for Completed before
 * restoring both. The remaining theories call date and OKATO rules of Common and DocumentCtrlLogic
 * directly with fixed inputs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using CaltaVia;
using DalsaZo;
using DalsaZo.ApplicationFacade;
using FenbeZa.BusinessLayer;
using FenbeZa.BusinessLayer.ApplicationFacade;
using FenbeZa.DataLayer.ApplicationFacade;
using Xunit;

namespace PelveRel.Tests
{
	/// <summary>
	/// Бизнес-слой FenbeZa: запуск фасада, справочники новой БД, правила Common и действие документов.
	/// </summary>
	public class FenbeZaTests
	{
		// Каждый экран обращается к TheBusinessLayer: статический конструктор создает все логики без WPF.
		[Fact]
		public void TheBusinessLayer_ComesUpWithEveryLogic()
		{
			// The first GetValue runs TheBusinessLayer's static constructor, so a throw there
			// fails this test. ImportXMLLogic is the one property allowed to be null.
			var missing = typeof(TheBusinessLayer).GetProperties(BindingFlags.Public | BindingFlags.Static)
				.Where(p => p.Name != "ImportXMLLogic" && p.GetValue(null) == null)
				.Select(p => p.Name).ToList();
			// Asserting on the list of names makes the failure message show exactly which logics
			// are missing.
			Assert.Empty(missing);
			// Also proves the initializer factory can be called once the static layer is up.
			Assert.NotNull(TheBusinessLayer.InitializationWorkflow.CreateInitializer());
		}

		// Создание новой БД: каждый справочник PelveRelRes читается и разбирается так, как это делает Initializer.
		[Fact]
		public void NewDatabase_EveryDictionaryReadsAndParses()
		{
			// One reader factory and one serialization object serve all the dictionaries below.
			var f = TheDataLayer.InitDataReaderFactory;
			var s = TheBusinessLayer.InitDictionarySerialization;
			// Each pair couples a reader with the parser for the same dictionary. The parser is
			// typed as returning object, so entity types of different kinds fit in one list.
			var readers = new List<Tuple<IInitDataReader, Func<IDictionary<string, string>, object>>>
			{
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForEconomicRegions(), s.EconomicRegionEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForEconomicRegionCoeffs(), s.EconomicRegionCoeffEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForRPNAgencys(), s.RPNAgencyFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForAeroPollutions344(), s.AeroPollution344EntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForAeroPollutions(), s.AeroPollutionEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForAero344Maps(), s.Aero344MapEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForAeroPays(), s.AeroPayEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForAquaPollutions(), s.AquaPollutionEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForAquaPollutions344(), s.AquaPollution344EntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForAqua344Maps(), s.Aqua344MapEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForAquaPays(), s.AquaPayEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForOkveds(), s.OkvedEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForEntypes(), s.EnTypeEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForUnitMeasures(), s.UnitMeasureEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForBudgetClassCodes(), s.BudgetClassCodeEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForFuels(), s.FuelEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForFuelPays(), s.FuelPayEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForWastes(), s.WasteEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForWasteConvs(), s.WasteConvEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForWastePays(), s.WastePayEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForOkatos(), s.OkatoEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForRPN_ATE(), s.RPN_ATEFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForWaterSheds(), s.WatershedEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForWaterShedCoeffs(), s.WatershedCoeffEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForPayCoeffs(), s.PayCoeffEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForPayCoeffValues(), s.PayCoeffValueEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForIcTypes(), s.IcTypeEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForOROTypes(), s.OROTypeEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForSubjectCodes(), s.SubjectCodeEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForGasCleans(), s.GasCleanEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForOkopfs(), s.OkopfEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForOkpd(), s.OkpdEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForTnvdBase(), s.TnvdBaseEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForTnvd(), s.TnvdEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForGrpGoodsPack(), s.GrpGoodsPackEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForUtil(), s.UtilEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForPackMaterial(), s.PackMaterialEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForGrpOkpdTnvdMap(), s.GrpOkpdTnvdMapEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForRateEnvCharge(), s.RateEnvChargeEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForObjCatClassifCriteria(), s.ObjCatClassifCriteriaEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForWaterPurpose(), s.WaterPurposeEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForWaterSpecies(), s.WaterSpeciesEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForSeas(), s.SeaEntityFromInitDictionary),
				Tuple.Create<IInitDataReader, Func<IDictionary<string, string>, object>>(f.ReaderForCfWs2016(), s.CfWs2016EntityFromInitDictionary),
			};
			// Pins the list length, so an entry lost from the list fails the test; a new
			// dictionary means adding a pair and raising this number.
			Assert.Equal(44, readers.Count);
			foreach (var r in readers)
			{
				// Each reader is disposed before the next dictionary is opened.
				using (var idr = r.Item1)
				{
					// Init must come before the first Read.
					idr.Init();
					// Counts the rows actually read, to compare with the reader's own Count.
					int rows = 0;
					// Reads until the reader reports no more rows.
					while (idr.Read())
					{
						// The parser is handed to the reader for the current row; a parse
						// exception or a null entity fails the test.
						Assert.NotNull(idr.GetValue(r.Item2));
						rows++;
					}
					// An empty dictionary or a count mismatch fails, and the reader's Name in the
					// message identifies which dictionary did.
					Assert.True(rows > 0 && rows == idr.Count, idr.Name);
				}
			}
		}

		// Создание новой БД при первом запуске (App.xaml.cs): Initializer из InitializationWorkflow строит
		// схему в пустом .sdf из App.config и загружает все справочники PelveRelRes; версия БД берется из
		// PelveRel.exe в папке программы (текущая папка - другая, без него) и в конце помечается
		// действующей. Initialize(true) передает ошибку в ErrorInfo, а не бросает ее в потоке пула.
		internal static InitializerEventArgs CreateDatabase(string dir)
		{
			// The current directory is saved because it is changed below for the whole process.
			string file, cwd = Environment.CurrentDirectory;
			// The .sdf path is whatever the configured connection of MainContext names as its
			// DataSource. The context is disposed at once and only its connection is read.
			using (var context = new MainContext()) file = context.Database.Connection.DataSource;
			// Creates the folder and deletes any old file, so the Initializer always starts with
			// no database.
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.Delete(file);
			// This folder becomes the working directory for the run.
			Directory.CreateDirectory(dir);
			// Overwrite is allowed, so repeated runs replace the copy left by a previous run.
			File.Copy(typeof(TheBusinessLayer).Assembly.Location, CommonHelper.AppPath + "PelveRel.exe", true);
			// Removes any copy from the working directory, so only the copy at AppPath can be
			// found.
			File.Delete(Path.Combine(dir, "PelveRel.exe"));
			// The desktop folder CommonHelper points at must exist before initialization.
			Directory.CreateDirectory(CommonHelper.DesktopPath);
			// The version is saved because it is restored in finally.
			var saved = CommonHelper.DBVersion;
			InitializerEventArgs result = null;
			// Set from the Completed handler; the test thread blocks on it.
			var done = new ManualResetEvent(false);
			// This changes the current directory for every thread in the process, including the
			// pool thread that runs the Initializer.
			Environment.CurrentDirectory = dir;
			try
			{
				using (IInitializer initializer = TheBusinessLayer.InitializationWorkflow.CreateInitializer())
				{
					// Subscribed before Initialize is called, so a completion that arrives early
					// is not missed. result is assigned before Set, so a successful wait always
					// sees it.
					initializer.Completed += (s, a) => { result = a; done.Set(); };
					initializer.Initialize(true);
					// Gives up after five minutes and fails the assertion; the using block then
					// disposes the initializer either way.
					Assert.True(done.WaitOne(TimeSpan.FromMinutes(5)));
				}
			}
			finally
			{
				// Both are restored even when the wait or an assertion throws.
				Environment.CurrentDirectory = cwd;
				CommonHelper.DBVersion = saved;
			}
			// Non-null here, because a timed-out wait would already have thrown.
			return result;
		}

		[Fact]
		public void NewDatabase_CreatedByInitializer()
		{
			// Uses a working folder of its own under the temp path.
			var result = CreateDatabase(Path.Combine(Path.GetTempPath(), "FenbeZaTests.NewDatabase"));
			// Passes ErrorInfo as the message, so the Initializer's error text appears in the
			// failure.
			Assert.True(string.IsNullOrEmpty(result.ErrorInfo), result.ErrorInfo);
			// The stage must be the final one, not the stage where a run stopped.
			Assert.Equal("Завершено", result.Stage);
			using (var context = new MainContext())
			{
				// Single requires exactly one row in the version table.
				var version = context.Version.Single();
				// The database must be recorded as version 5.1.
				Assert.Equal(new[] { 5, 1 }, new[] { version.Release, version.Build });
				Assert.True(version.Valid);
				// Agencies must be linked to OKATO codes, which shows the many-to-many link table
				// was filled and not just the agency rows.
				Assert.True(context.RPNAgencys.Any(r => r.Okatos.Any()));
				// CfWs2016 is the last dictionary in the list above and must hold rows.
				Assert.True(context.CfWs2016.Any());
			}
		}

		// Пересечение периодов: оба конца входят в период.
		[Theory]
		[InlineData("2017-01-01", "2017-03-31", "2017-03-01", "2017-06-30", true)]
		[InlineData("2017-01-01", "2017-03-31", "2017-03-31", "2017-06-30", true)]
		[InlineData("2017-04-01", "2017-06-30", "2017-01-01", "2017-12-31", true)]
		[InlineData("2017-01-01", "2017-03-31", "2017-04-01", "2017-06-30", false)]
		[InlineData("2017-07-01", "2017-09-30", "2017-01-01", "2017-06-30", false)]
		public void IsPeriodsIntersect_CountsTouchingDays(string b1, string e1, string b2, string e2, bool expected)
		{
			// Ends count as inside. A first period ending 2017-03-31 and a second starting
			// 2017-03-31 intersect; the same first period against one starting 2017-04-01 does
			// not.
			Assert.Equal(expected, Common.IsPeriodsIntersect(DateTime.Parse(b1), DateTime.Parse(e1), DateTime.Parse(b2), DateTime.Parse(e2)));
		}

		// Действие документа на сегодня (Common) и на заданную дату (DocumentCtrlLogic): основной срок,
		// продление до даты прекращения (сам день прекращения не входит), незаданные даты.
		// Смещения в днях от проверяемой даты; int.MinValue - дата не задана.
		[Theory]
		[InlineData(-10, 10, int.MinValue, int.MinValue, int.MinValue, true)]
		[InlineData(-10, 10, int.MinValue, int.MinValue, -5, true)]
		[InlineData(0, 0, int.MinValue, int.MinValue, int.MinValue, true)]
		[InlineData(-30, -10, -9, 10, int.MinValue, true)]
		[InlineData(-30, -10, -9, 10, 1, true)]
		[InlineData(-30, -10, -9, 10, 0, false)]
		[InlineData(-30, -10, int.MinValue, int.MinValue, int.MinValue, false)]
		[InlineData(-30, int.MinValue, int.MinValue, int.MinValue, int.MinValue, false)]
		[InlineData(int.MinValue, int.MinValue, int.MinValue, int.MinValue, int.MinValue, false)]
		public void IsWrk_MainPeriodOrExtensionBeforeStopDate(int begin, int end, int extBegin, int extEnd, int stop, bool expected)
		{
			// int.MinValue maps to no date and any other value is an offset in days from the base
			// date. In the row -30, -10, -9, 10, 0 the main term ended ten days earlier and the
			// extension covers the date, but the stop date is the date itself, so the result is
			// false; with stop at +1 it is true.
			Func<DateTime, int, DateTime?> day = (d, n) => n == int.MinValue ? (DateTime?)null : d.AddDays(n);
			// Common.IsWrk takes no check date, so its offsets are applied to today.
			var today = DateTime.Now.Date;
			Assert.Equal(expected, Common.IsWrk(day(today, begin), day(today, end), day(today, extBegin), day(today, extEnd), day(today, stop)));
			var check = new DateTime(2017, 6, 15);
			// DocumentCtrlLogic gets the same offsets around the fixed date 2017-06-15, so both
			// methods must agree on every row.
			Assert.Equal(expected, TheBusinessLayer.DocumentCtrlLogic.IsWrk(day(check, begin), day(check, end), day(check, extBegin), day(check, extEnd), day(check, stop), check));
		}

		// Действие документа в отчетном периоде (2 квартал 2017): хотя бы один день основного срока
		// или продления до даты прекращения.
		[Theory]
		[InlineData("2015-01-01", "2017-04-01", null, null, null, true)]
		[InlineData("2017-06-30", "2022-01-01", null, null, null, true)]
		[InlineData("2012-01-01", "2017-03-31", null, null, null, false)]
		[InlineData("2012-01-01", "2016-12-31", "2017-01-01", "2017-12-31", null, true)]
		[InlineData("2012-01-01", "2016-12-31", "2017-01-01", "2017-12-31", "2017-05-01", true)]
		[InlineData("2012-01-01", "2016-12-31", "2017-01-01", "2017-12-31", "2017-04-01", false)]
		[InlineData("2012-01-01", "2016-12-31", "2017-01-01", "2017-03-31", null, false)]
		[InlineData(null, null, null, null, null, false)]
		public void IsWrkInCalculatePeriod_AnyDayOfPeriod(string begin, string end, string extBegin, string extEnd, string stop, bool expected)
		{
			// Null strings become null dates. With an extension through 2017 and a stop date of
			// 2017-05-01, April days still count, so the result is true. A stop date of 2017-04-01
			// leaves no day of the quarter, so the result is false.
			Func<string, DateTime?> d = s => s == null ? (DateTime?)null : DateTime.Parse(s);
			Assert.Equal(expected, TheBusinessLayer.DocumentCtrlLogic.IsWrkInCalculatePeriod(d(begin), d(end), d(extBegin), d(extEnd), d(stop),
				new DateTime(2017, 4, 1), new DateTime(2017, 6, 30)));
		}

		// Код субъекта РФ: девять нулей подряд.
		[Theory]
		[InlineData("45000000000", true)]
		[InlineData("28000000000", true)]
		[InlineData("28401000000", false)]
		[InlineData("28701000", false)]
		public void IsSubject_NineZeros(string code, bool expected)
		{
			// "45000000000" has nine zeros after its first two digits. "28401000000" has only six
			// zeros after the 1.
			Assert.Equal(expected, Common.IsSubject(code));
		}

		// Город и населенный пункт по ОКАТО: Москва и Санкт-Петербург, города подчинения субъекту
		// (2-й разряд 4, 1-49; 2, 65-99), поселки (6-й разряд 3, 5/6 с 7-8 разрядами 1-49), сельские
		// пункты только для населенного пункта.
		[Theory]
		[InlineData("45000000000", true, true)]
		[InlineData("40286000000", true, true)]
		[InlineData("28401000000", true, true)]
		[InlineData("28265000000", true, true)]
		[InlineData("28450000000", false, true)]
		[InlineData("28220000000", false, false)]
		[InlineData("28201300000", true, true)]
		[InlineData("28201510000", true, true)]
		[InlineData("28201555000", false, true)]
		[InlineData("28201800000", false, true)]
		[InlineData("28201000000", false, false)]
		[InlineData("2840100000", false, false)]
		public void CheckOKATOCityAndPopPlace(string code, bool city, bool popPlace)
		{
			// Both checks run on the same code. In every row shown, a city is also a populated
			// place.
			Assert.Equal(city, Common.CheckOKATOCity(code));
			// For example, "28201555000" has 5 in the sixth digit but 55 in digits seven and
			// eight, above 49, so it is a populated place but not a city. "2840100000" has only
			// ten digits and fails both checks.
			Assert.Equal(popPlace, Common.CheckOKATOPopPlace(code));
		}

		// Нецифровой разряд в разбираемых позициях - ошибка формата.
		[Fact]
		public void CheckOKATO_NonDigitThrows()
		{
			// The letter sits in the third position; the city check must throw on it rather than
			// return false.
			Assert.Throws<FormatException>(() => Common.CheckOKATOCity("28A01000000"));
			// Here the letter sits in the eighth position, which the populated-place check reads.
			Assert.Throws<FormatException>(() => Common.CheckOKATOPopPlace("2840100X000"));
		}
	}
}
