using System;
using System.Data.Common;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DalsaZo
{
	/// <summary>
	/// Общие настройки и функции, которые используют все сборки программы.
	/// Настройки заполняет App при запуске и OptionsModel при сохранении параметров.
	/// </summary>
	public static class CommonHelper
	{
		#region Настройки
		/// <summary>Версия БД; null - БД не создана.</summary>
		public static Version DBVersion;
		/// <summary>БД - файл SQL Server Compact (.sdf).</summary>
		public static bool IsCE;
		/// <summary>Версия программы для заголовка окна: "5.1.0 x86".</summary>
		public static string ClientVersion;
		/// <summary>Адрес сервера обновлений; к нему дописываются имена файлов.</summary>
		public static string UpdatePath;
		public static bool CalcUseMGFon;
		public static bool CalcUseLowCoeffOnForeignObjs;
		public static bool SignAllCalcPages;
		public static bool SeparateWastePollutions;
		public static bool CalcCreateSeparateWthoutLimits;
		public static bool CalcConstLimit;
		public static bool CalcUseHighCfFbMining;
		public static bool CalcUseHighCfFbProcessing;
		public static bool CalcUseHighCfFbOther;
		/// <summary>Расчеты по ОКАТО Москвы (45...) выгружаются на общий ОКАТО CommonOkatoMskId.</summary>
		public static bool UseCommonOkatoMsk;
		public static string CommonOkatoMskId;
		/// <summary>Сохранять ли книгу Excel расчета в файл SaveSheetPath.</summary>
		public static bool SaveSheet;
		public static string SaveSheetPath;
		#endregion

		#region Пути (все оканчиваются разделителем: к ним дописывается имя файла)
		public static readonly string AppPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
		public static readonly string DesktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + Path.DirectorySeparatorChar;
		public static readonly string CryptoolsPath = AppPath + "cryptools" + Path.DirectorySeparatorChar;
		/// <summary>Папка вложений: файлы "Id.zip" организаций и документов.</summary>
		public static readonly string AttachPath = AppPath + "Attach" + Path.DirectorySeparatorChar;
		#endregion

		/// <summary>Формат даты в XML выгрузке.</summary>
		public const string XMLDateFormat = "yyyy-MM-dd";

		/// <summary>Дата начала действия ФККО 2014 (приказ Росприроднадзора № 445 от 18.07.2014).</summary>
		public static readonly DateTime FKKO2014StartDate = new DateTime(2014, 8, 12);

		/// <summary>
		/// Отчетный период (год, 0/5 - год, 1-4 - квартал) начинается до ФККО 2014, т.е. отходы берутся по ФККО 2002.
		/// </summary>
		public static bool IsFKKO2002(int year, byte period)
		{
			int month = period >= 1 && period <= 4 ? (period - 1) * 3 + 1 : 1;
			return new DateTime(year, month, 1) < FKKO2014StartDate;
		}

		/// <summary>
		/// Соединяет через separator непустые строки; пустые и null пропускаются.
		/// </summary>
		public static string Concat(string separator, params string[] values)
		{
			return string.Join(separator, values.Where(v => !string.IsNullOrEmpty(v)));
		}

		/// <summary>
		/// Число для печатных форм: без незначащих нулей, с точкой независимо от культуры; null - null.
		/// </summary>
		public static string NumToStr(decimal? value)
		{
			return value.HasValue ? value.Value.ToString("0.############", CultureInfo.InvariantCulture) : null;
		}

		/// <summary>
		/// Код объекта НВОС (13 знаков) в виде "XX-XXXX-XXXXXX-X"; иное значение не меняется.
		/// </summary>
		public static string GetObjCode(string code)
		{
			if (code == null || code.Length != 13) return code;
			return code.Substring(0, 2) + "-" + code.Substring(2, 4) + "-" + code.Substring(6, 6) + "-" + code.Substring(12);
		}

		/// <summary>
		/// Проверка контрольных разрядов ИНН: 10 цифр (юр. лицо) или 12 цифр (физ. лицо, ИП).
		/// </summary>
		public static bool CheckINN(string inn)
		{
			if (inn == null || (inn.Length != 10 && inn.Length != 12) || !inn.All(c => c >= '0' && c <= '9')) return false;
			Func<int[], int> check = w =>
			{
				int sum = 0;
				for (int i = 0; i < w.Length; i++) sum += w[i] * (inn[i] - '0');
				return sum % 11 % 10;
			};
			if (inn.Length == 10)
				return check(new[] { 2, 4, 10, 3, 5, 9, 4, 6, 8 }) == inn[9] - '0';
			return check(new[] { 7, 2, 4, 10, 3, 5, 9, 4, 6, 8 }) == inn[10] - '0'
				&& check(new[] { 3, 7, 2, 4, 10, 3, 5, 9, 4, 6, 8 }) == inn[11] - '0';
		}

		/// <summary>
		/// Подпись документа в дереве: "№ 15 от 05.03.2017".
		/// </summary>
		public static string CreateDocNoteForTree(DateTime date, string number, string type)
		{
			return "№ " + number + " от " + date.ToString("dd.MM.yyyy");
		}

		public static string ExceptionToString(Exception ex)
		{
			return ex.ToString();
		}

		/// <summary>
		/// Пишет исключение с датой в файл журнала; append = false перезаписывает файл.
		/// </summary>
		public static void ExceptionToLog(Exception ex, string fileName, bool append)
		{
			using (StreamWriter writer = new StreamWriter(fileName, append))
			{
				writer.WriteLine(DateTime.Now + ": " + ExceptionToString(ex));
			}
		}

		/// <summary>
		/// Открывает адрес в браузере по умолчанию.
		/// </summary>
		public static void OpenUrl(string url)
		{
			Process.Start(url);
		}

		/// <summary>
		/// Провайдер SQL Server Compact 4.0 зарегистрирован в DbProviderFactories.
		/// </summary>
		public static bool IsSQLServerCeInstalled()
		{
			try
			{
				DbProviderFactories.GetFactory("System.Data.SqlServerCe.4.0");
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Элемент дерева, содержащий source (например, под курсором мыши).
		/// </summary>
		public static TreeViewItem VisualUpwardSearch(DependencyObject source)
		{
			while (source != null && !(source is TreeViewItem))
				source = VisualTreeHelper.GetParent(source);
			return source as TreeViewItem;
		}
	}
}
