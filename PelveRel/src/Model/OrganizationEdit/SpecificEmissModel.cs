/*
 * Holds one record's fields as a bindable model whose setters store a value and call
 * RaisePropertyChanged only on an actual change. IsValid fails when OrgPolId or OkvedId is null or
 * empty, running both checks and leaving the writing of messages to ErrorInfoBuilder.
 */
namespace PelveRel.Model.OrganizationEdit
{
    using DevExpress.XtraEditors.DXErrorProvider;
    using System.Diagnostics;

    public class SpecificEmissModel : ModelBase
    {
        /// <summary>
        /// The backing fields are hidden from debugger variable windows so that only the properties
        /// appear.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string id;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string orgId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string orgPolId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string okvedId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? poo;

        /// <summary>
        /// Each setter compares the new value with the stored one and skips both the assignment and
        /// the notification when they are equal.
        /// </summary>
        public string Id
        {
            get => 
                this.id;
            set
            {
                if (this.id != value)
                {
                    this.id = value;
                    this.RaisePropertyChanged("Id");
                }
            }
        }

        public string OrgId
        {
            get => 
                this.orgId;
            set
            {
                if (this.orgId != value)
                {
                    this.orgId = value;
                    this.RaisePropertyChanged("OrgId");
                }
            }
        }

        public string OrgPolId
        {
            get => 
                this.orgPolId;
            set
            {
                if (this.orgPolId != value)
                {
                    this.orgPolId = value;
                    this.RaisePropertyChanged("OrgPolId");
                }
            }
        }

        public string OkvedId
        {
            get => 
                this.okvedId;
            set
            {
                if (this.okvedId != value)
                {
                    this.okvedId = value;
                    this.RaisePropertyChanged("OkvedId");
                }
            }
        }

        /// <summary>
        /// Poo is a nullable decimal: null over null is no change, and numerically equal values
        /// such as 2.0m and 2.00m also count as unchanged.
        /// </summary>
        public decimal? Poo
        {
            get => 
                this.poo;
            set
            {
                if (this.poo != value)
                {
                    this.poo = value;
                    this.RaisePropertyChanged("Poo");
                }
            }
        }

        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            bool flag = true;
            // A null property name becomes string.Empty before it is passed to IsNeedToWriteInfo.
            if (propertyName == null)
            {
                propertyName = string.Empty;
            }
            // The flag drops to false as soon as OrgPolId is missing, independent of whether its
            // message is written. The candidate names for that decision are string.Empty and
            // "OrgPolId".
            if (string.IsNullOrEmpty(this.OrgPolId))
            {
                flag = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "OrgPolId" }, propertyName))
                {
                    ErrorInfo info2 = new ErrorInfo {
                        ErrorType = ErrorType.Critical,
                        ErrorText = "Код ЗВ - обязательное поле."
                    };
                    ErrorInfoBuilder.AddInfo(info, info2, null);
                }
            }
            // This check still runs after an OrgPolId failure, so both messages can be recorded in
            // one call.
            if (string.IsNullOrEmpty(this.OkvedId))
            {
                flag = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "OkvedId" }, propertyName))
                {
                    ErrorInfo info3 = new ErrorInfo {
                        ErrorType = ErrorType.Critical,
                        ErrorText = "ОКВЭД - обязательное поле."
                    };
                    ErrorInfoBuilder.AddInfo(info, info3, null);
                }
            }
            // The method returns true only when both OrgPolId and OkvedId hold non-empty strings.
            return flag;
        }
    }
}
