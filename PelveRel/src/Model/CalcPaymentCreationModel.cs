/*
 * Collects the organization, agency, year and period used to create a payment calculation
 * automatically. Each field setter raises a notification only on a real change, and IsValid checks
 * the two identifiers.
 */
using System;
using System.Collections.Generic;
using DevExpress.XtraEditors.DXErrorProvider;
using PelveRel.Model.Shared;

namespace PelveRel.Model
{
    /// <summary>
    /// Параметры автоматического создания расчета: организация, орган Росприроднадзора, год и период.
    /// </summary>
    public class CalcPaymentCreationModel : ModelBase
    {
        /// <summary>
        /// Subtracting three months gives the previous year from January to March and the current
        /// year from April on.
        /// </summary>
        public CalcPaymentCreationModel()
        {
            // Как и при добавлении расчета вручную, по умолчанию год квартала, который закончился.
            Year = (short)DateTime.Now.AddMonths(-3).Year;
            // Loaded once here from enumeration kind 7; the list is not refreshed afterwards.
            ListRptPeriod = EntypesModel.GetData(7);
        }

        string organizationId;
        public string OrganizationId
        {
            get { return organizationId; }
            set { if (organizationId != value) { organizationId = value; RaisePropertyChanged("OrganizationId"); } }
        }

        string rpnId;
        public string RpnId
        {
            get { return rpnId; }
            set { if (rpnId != value) { rpnId = value; RaisePropertyChanged("RpnId"); } }
        }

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

        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            bool result = true;
            propertyName = propertyName ?? string.Empty;
            // Each failing check clears result and may add its own error, so one call reports
            // every missing field, not just the first.
            Action<bool, string, string> check = (ok, field, text) =>
            {
                if (ok) return;
                result = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, field }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo { ErrorType = ErrorType.Critical, ErrorText = text });
            };
            // Only the two identifiers are required here; Year and Period are not checked.
            check(!string.IsNullOrEmpty(OrganizationId), "OrganizationId", "Организация - обязательное поле.");
            check(!string.IsNullOrEmpty(RpnId), "RpnId", "Орган Росприроднадзора - обязательное поле.");
            return result;
        }
    }
}
