namespace PelveRel.Model.CalcPaymentEdit
{
    using DevExpress.XtraEditors.DXErrorProvider;

    using FenbeZa.BusinessLayer.ApplicationFacade;

    /// <summary>
    /// Затраты на проекты ПНГ: строка объекта или прочего пользователя недр (IsOrg), как ApgFactorModel.
    /// </summary>
    public class ApgExpenseModel : ModelBase, IApgExpenseData
    {
        public string Id { get; set; }
        public string ObjName { get; set; }
        public string ObjPurpose { get; set; }
        public string Type { get; set; }
        public string DocDetails { get; set; }
        public decimal? MasteredExpend { get; set; }
        public decimal? Sum1 { get; set; }
        public decimal? Sum2 { get; set; }
        public decimal? Sum3 { get; set; }
        public decimal? Sum4 { get; set; }
        public string CalcPaymentId { get; set; }
        public string OrganizationId { get; set; }

        /// <summary>
        /// Строка прочего пользователя недр (иначе - объекта).
        /// </summary>
        public bool IsOrg { get; set; }

        /// <summary>
        /// Строке пользователя недр нужна организация, строке объекта - его наименование.
        /// </summary>
        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            if (propertyName == null) propertyName = string.Empty;
            string field = IsOrg ? "OrganizationId" : "ObjName";
            if (!string.IsNullOrEmpty(IsOrg ? OrganizationId : ObjName))
                return true;
            if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, field }, propertyName))
                ErrorInfoBuilder.AddInfo(info, new ErrorInfo() { ErrorType = ErrorType.Critical, ErrorText = IsOrg ? "Пользователь недр - обязательное поле." : "Наименование объекта - обязательное поле." }, null);
            return false;
        }
    }
}
