using System.Data.Common;
using System.Dynamic;

namespace BelneVia.Model
{
    /// <summary>
    /// Строка данных для 6 страницы
    /// </summary>
    public class Page6FactRow
    {
        /// <summary>
        /// Название отхода
        /// </summary>
        public string WstName { get; set; }

        /// <summary>
        /// Код отхода
        /// </summary>
        public string WstCode { get; set; }

        /// <summary>
        /// Примечания по отходам
        /// </summary>
        public string UmNote { get; set; }

        /// <summary>
        /// Код группы отходов
        /// </summary>
        public byte? WSType { get; set; }

        /// <summary>
        /// Лимиты размещения
        /// </summary>
        public decimal? Limit { get; set; }

        /// <summary>
        /// Фактическое размещение в объекте(полигоне)  в пределах лимитов
        /// </summary>
        public decimal? FRazmLimit { get; set; }

        /// <summary>
        /// Фактическое размещение в объекте(полигоне)  свыше лимитов
        /// </summary>
        public decimal? FRazmSVLimit { get; set; }

        /// <summary>
        /// Образование
        /// </summary>
        public decimal? Forming { get; set; }

        /// <summary>
        /// Поступление
        /// </summary>
        public decimal? Arrival { get; set; }

        /// <summary>
        /// из них ИСПОТХ
        /// </summary>
        public decimal? ISPOTX { get; set; }

        /// <summary>
        /// Из них СОТХ
        /// </summary>
        public decimal? SOTX { get; set; }

        /// <summary>
        /// Кол-во прогнозных обращений
        /// </summary>
        public decimal? Drpred { get; set; }

        /// <summary>
        /// Кол-во прогнозных обращений свыше лимитов
        /// </summary>
        public decimal? DrpredRaz { get; set; }


        /// <summary>
        /// Builds one report line as a flat cell array for the sheet of page 6. Each index maps to
        /// a fixed column, so the order of the entries must match the page layout.
        /// </summary>
        public object[] GetRow()
        {
            // Nulls hold the places of columns this row leaves empty. Removing or adding one
            // shifts every later value into the wrong column. WstName is at index 1, Limit at
            // index 8, FRazmLimit at 12, FRazmSVLimit at 16 and SOTX at 21.
            var res = new object[]
            {
                null, WstName, WstCode, UmNote, WSType, null, null, null, Limit, null, null, null, FRazmLimit, null, null, null, FRazmSVLimit, Forming, Arrival, ISPOTX, null, SOTX, Drpred, DrpredRaz
            };
            // The array always has 24 entries, and unset nullable amounts are passed through as
            // null.
            return res;
        }
    }
}
