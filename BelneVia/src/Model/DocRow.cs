using System;
using System.Data.Common;
using System.Dynamic;

namespace BelneVia.Model
{
    /// <summary>
    /// Describes one document with its validity dates. The string date properties format these
    /// dates as dd.MM.yyyy text for the report cells.
    /// </summary>
    public class DocRow
    {
        /// <summary>
        /// Номер документа
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// Дата документа
        /// </summary>
        public DateTime DocDate { get; set; }

        /// <summary>
        /// Дата документа
        /// </summary>
        public string Date
        {
            // DocDate is not nullable, so this always yields text. An unset date gives 01.01.0001.
            get => DocDate.ToString("dd.MM.yyyy");
            // The setter is empty, so assigning a value has no effect and the text is always taken
            // from DocDate.
            set { }
        }
        /// <summary>
        /// Дата начала действия
        /// </summary>

        public DateTime? DocBeginDate { get; set; }

        /// <summary>
        /// Дата начала действия
        /// </summary>
        public string BeginDate
        {
            // Gives null when there is no begin date, so an empty date stays null rather than
            // becoming an empty string.
            get => DocBeginDate?.ToString("dd.MM.yyyy");
            set { }
        }

        /// <summary>
        /// Дата окончания действия
        /// </summary>
        public DateTime? DocEndDate { get; set; }

        /// <summary>
        /// Дата окончания действия
        /// </summary>
        public string EndDate
        {
            get => DocEndDate?.ToString("dd.MM.yyyy");
            set { }
        }

        /// <summary>
        /// Дата продления действия
        /// </summary>
        public DateTime? DocExtEDate { get; set; }

        /// <summary>
        /// Дата продления действия
        /// </summary>
        public string ExtEDate
        {
            get => DocExtEDate?.ToString("dd.MM.yyyy");
            set { }
        }

        /// <summary>
        /// Takes part in choosing the end of Period when no extension date is set.
        /// </summary>
        public DateTime? DocStopDate { get; set; }

        public string StopDate
        {
            get => DocStopDate?.ToString("dd.MM.yyyy");
            set { }
        }

        /// <summary>
        /// The period is "begin - end". For the end it takes the extension date first, then the
        /// stop date, then the planned end date. Example: begin 01.02.2020, end 31.12.2024,
        /// extension 31.12.2025 gives "01.02.2020 - 31.12.2025". With only an end date it gives " -
        /// 31.12.2024", with an empty begin part. The result is null only when all four dates are
        /// missing.
        /// </summary>
        public string Period => BeginDate != null || EndDate != null || ExtEDate != null || StopDate != null
            ? $"{BeginDate} - {(ExtEDate ?? StopDate ?? EndDate)}"
            : null;
    }
}
