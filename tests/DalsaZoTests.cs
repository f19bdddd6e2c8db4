using DalsaZo;
using Xunit;

namespace PelveRel.Tests
{
	/// <summary>
	/// Правила CommonHelper, на которых стоят печатные формы, выгрузка XML, проверка организации и расчеты.
	/// </summary>
	public class DalsaZoTests
	{
		// Адреса, реквизиты и строки печатных форм: пустые части пропускаются.
		[Theory]
		[InlineData(", ", new[] { "101000", null, "Москва", "", "ул. Тверская, 1" }, "101000, Москва, ул. Тверская, 1")]
		[InlineData("; ", new string[] { null, "" }, "")]
		[InlineData(" ", new[] { "1", "Котельная" }, "1 Котельная")]
		public void Concat_SkipsEmptyParts(string separator, string[] parts, string expected)
		{
			Assert.Equal(expected, CommonHelper.Concat(separator, parts));
		}

		// Числа в формах объекта НВОС: без незначащих нулей, с точкой; пустое значение не печатается.
		[Theory]
		[InlineData("12.500", "12.5")]
		[InlineData("1000", "1000")]
		[InlineData("0.000015", "0.000015")]
		[InlineData(null, null)]
		public void NumToStr_PrintsNumberWithoutTrailingZeros(string value, string expected)
		{
			Assert.Equal(expected, CommonHelper.NumToStr(value == null ? (decimal?)null : decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture)));
		}

		// Проверка ИНН при сохранении организации.
		[Theory]
		[InlineData("7707083893", true)]
		[InlineData("7707083894", false)]
		[InlineData("500100732259", true)]
		[InlineData("500100732258", false)]
		[InlineData("500100732269", false)]
		[InlineData("770708389", false)]
		[InlineData("77070838A3", false)]
		public void CheckINN_ValidatesControlDigits(string inn, bool expected)
		{
			Assert.Equal(expected, CommonHelper.CheckINN(inn));
		}

		// Код объекта НВОС в выгрузке XML и декларации.
		[Theory]
		[InlineData("450177000123П", "45-0177-000123-П")]
		[InlineData("4501770001", "4501770001")]
		[InlineData(null, null)]
		public void GetObjCode_FormatsRegisteredCode(string code, string expected)
		{
			Assert.Equal(expected, CommonHelper.GetObjCode(code));
		}

		// Какой ФККО берется для расчета: по началу отчетного периода (0, 5 - год, 1-4 - квартал).
		[Theory]
		[InlineData(2013, 5, true)]
		[InlineData(2014, 0, true)]
		[InlineData(2014, 1, true)]
		[InlineData(2014, 4, false)]
		[InlineData(2015, 1, false)]
		public void IsFKKO2002_ByPeriodStart(int year, byte period, bool expected)
		{
			Assert.Equal(expected, CommonHelper.IsFKKO2002(year, period));
		}
	}
}
