/*
 * Holds one editable record linking a waste pollutant, a year and an organization to an object,
 * with an optional limit value, and reports which required fields are missing. WastePollutantId,
 * TrLimYear, OrganizationId, Id and DocObjId raise a property change only when the new value
 * differs from the stored one. WId and LimitTr are plain auto-properties, so setting them raises
 * no notification. IsValid gives callers the validity result and can also collect error messages
 * into an ErrorInfo.
 */
using PelveRel.Utils;
using System;
using DevExpress.XtraEditors.DXErrorProvider;

namespace PelveRel.Model.DocumentCtrlEdit
{
    public class WasteTrLimitYearModel : ModelBase
    {
       
        /// <summary>
        /// Being auto-properties, WId and LimitTr change silently. Assigning them never calls
        /// RaisePropertyChanged.
        /// </summary>
        [Cancel]
        [StopNotify]
        public string WId { get; set; }
        string wastePollutantId;
        public string WastePollutantId
        {
            get { return wastePollutantId; }
            // The inequality check stops repeated assignments of the same value from firing change
            // events.
            set { if (wastePollutantId != value) { wastePollutantId = value; RaisePropertyChanged("WastePollutantId"); } }
        }
        Int16? trLimYear;
        public Int16? TrLimYear
        {
            get { return trLimYear; }
            set { if (trLimYear != value) { trLimYear = value; RaisePropertyChanged("TrLimYear"); } }
        }
        [StopNotify]
        [Cancel]
        public decimal? LimitTr { get; set; }
        string organizationId;
        public string OrganizationId
        {
            get { return organizationId; }
            set { if (organizationId != value) { organizationId = value; RaisePropertyChanged("OrganizationId"); } }
        }
        string id;
        public string Id
        {
            get { return id; }
            set { if (id != value) { id = value; RaisePropertyChanged("Id"); } }
        }
        
         /// <summary>
         /// DocObjId is not checked by IsValid, so it may stay null or empty on a valid record.
         /// </summary>
         string docObjId;
        public string DocObjId
        {
            get { return docObjId; }
            set { if (docObjId != value) { docObjId = value; RaisePropertyChanged("DocObjId"); } }
        }




        /// <summary>
        /// All four checks always run, so every missing field is found rather than just the first.
        /// The returned result does not depend on propertyName. That argument only decides, through
        /// IsNeedToWriteInfo, which critical error texts are added to info.
        /// </summary>
        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            bool valid = true;
            // A null propertyName is turned into an empty string, so it can be compared with the
            // key arrays below, which each contain string.Empty.
            if (propertyName == null) propertyName = string.Empty;

            if (string.IsNullOrEmpty(WastePollutantId))
            {
                valid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "WastePollutantId" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo() { ErrorText = "Наименование вида отхода - обязательное поле.", ErrorType = ErrorType.Critical }, null);
            }
            // Only null fails here. A year of 0 or a negative year passes this check.
            if (TrLimYear==null)
            {
                valid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "TrLimYear" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo() { ErrorText = "Год - обязательное поле.", ErrorType = ErrorType.Critical }, null);
            }
            if (string.IsNullOrEmpty(OrganizationId))
            {
                valid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "OrganizationId" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo() { ErrorText = "Собственник объекта/экспл. организация - обязательное поле.", ErrorType = ErrorType.Critical }, null);
            }
            if (string.IsNullOrEmpty(Id))
            {
                valid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "Id" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo() { ErrorText = "Наименование объекта размещения отхода - обязательное поле.", ErrorType = ErrorType.Critical }, null);
            }
            return valid;
        }







        public override void BeginEdit()
        {
           
        }

        public override void CancelEdit()
        {
           
        }

        public override void EndEdit()
        {
            
        }


    }
}
