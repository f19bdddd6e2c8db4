using System;
using System.Collections.Generic;
using DevExpress.XtraEditors.DXErrorProvider;
using PelveRel.Model.Shared;

namespace PelveRel.Model
{
    /// <summary>
    /// Параметры создания расчета (Type 0) или отчета (Type 3, 4, 25) из существующего: источник и новые год и период.
    /// </summary>
    public class CalcPaymentCreationFromExistModel : ModelBase
    {
        public CalcPaymentCreationFromExistModel()
        {
            ListRptPeriod = EntypesModel.GetData(7);
        }

        /// <summary>
        /// Исходный расчет или отчет.
        /// </summary>
        public string SrcId { get; set; }

        /// <summary>
        /// 0 - расчет, иначе тип отчета.
        /// </summary>
        public byte Type { get; set; }

        /// <summary>
        /// Описание исходного документа.
        /// </summary>
        public string Note { get; set; }

        public string OrgName { get; set; }

        public string RpnName { get; set; }

        /// <summary>
        /// Номер корректировки исходного расчета.
        /// </summary>
        public string CalcNumbCorRpt { get; set; }

        short? year;
        public short? Year
        {
            get { return year; }
            set { if (year != value) { year = value; RaisePropertyChanged("Year"); } }
        }

        byte? period;
        public byte? Period
        {
            get { return period; }
            set { if (period != value) { period = value; RaisePropertyChanged("Period"); } }
        }

        /// <summary>
        /// Отчетные периоды (перечисление вида 7).
        /// </summary>
        public List<EntypesRowModel> ListRptPeriod { get; private set; }

        /// <summary>
        /// Год нужен всегда, период - только расчету.
        /// </summary>
        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            bool result = true;
            propertyName = propertyName ?? string.Empty;
            Action<bool, string, string> check = (ok, field, text) =>
            {
                if (ok) return;
                result = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, field }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo { ErrorType = ErrorType.Critical, ErrorText = text });
            };
            check(Year != null, "Year", "Год - обязательное поле.");
            check(Type != 0 || Period != null, "Period", "Период - обязательное поле.");
            return result;
        }
    }
}
