/*
 * Holds one row of allowed discharges of a pollutant for a water outlet, and exposes it through
 * IWaterLimitData. Besides the document keys, the line number and OrgPolId, it carries two
 * parallel groups. The first is CPDS with the quarterly PermPDS1Q to PermPDS4Q and the yearly
 * PermPDSY. The second is CVSS with PermVSS1Q to PermVSS4Q and PermVSSY. Only OrgPolId is
 * required, and unlike the emission rows this class compares no quarterly sum with the year.
 */
using DevExpress.XtraEditors.DXErrorProvider;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.DocumentCtrlEdit
{
    /// <summary>
    /// Строка нормативов допустимых сбросов загрязняющего вещества по выпуску (документ 2.007.5)
    /// </summary>
    public class WaterLimitModel : ModelBase, IWaterLimitData
    {
        string id;
        public string Id
        {
            get { return id; }
            set { if (id != value) { id = value; RaisePropertyChanged("Id"); } }
        }
        string docId;
        public string DocId
        {
            get { return docId; }
            set { if (docId != value) { docId = value; RaisePropertyChanged("DocId"); } }
        }
        string docObjId;
        public string DocObjId
        {
            get { return docObjId; }
            set { if (docObjId != value) { docObjId = value; RaisePropertyChanged("DocObjId"); } }
        }
        short lineNum;
        public short LineNum
        {
            get { return lineNum; }
            set { if (lineNum != value) { lineNum = value; RaisePropertyChanged("LineNum"); } }
        }
        string orgPolId;
        public string OrgPolId
        {
            get { return orgPolId; }
            set { if (orgPolId != value) { orgPolId = value; RaisePropertyChanged("OrgPolId"); } }
        }
        /// <summary>
        /// CPDS and the PermPDS values form one group, and CVSS and the PermVSS values form the
        /// other. Nothing here ties the quarterly values to the yearly one, so any of them can be
        /// null on its own.
        /// </summary>
        decimal? cpds;
        public decimal? CPDS
        {
            get { return cpds; }
            set { if (cpds != value) { cpds = value; RaisePropertyChanged("CPDS"); } }
        }
        decimal? permPDS1Q;
        public decimal? PermPDS1Q
        {
            get { return permPDS1Q; }
            set { if (permPDS1Q != value) { permPDS1Q = value; RaisePropertyChanged("PermPDS1Q"); } }
        }
        decimal? permPDS2Q;
        public decimal? PermPDS2Q
        {
            get { return permPDS2Q; }
            set { if (permPDS2Q != value) { permPDS2Q = value; RaisePropertyChanged("PermPDS2Q"); } }
        }
        decimal? permPDS3Q;
        public decimal? PermPDS3Q
        {
            get { return permPDS3Q; }
            set { if (permPDS3Q != value) { permPDS3Q = value; RaisePropertyChanged("PermPDS3Q"); } }
        }
        decimal? permPDS4Q;
        public decimal? PermPDS4Q
        {
            get { return permPDS4Q; }
            set { if (permPDS4Q != value) { permPDS4Q = value; RaisePropertyChanged("PermPDS4Q"); } }
        }
        decimal? permPDSY;
        public decimal? PermPDSY
        {
            get { return permPDSY; }
            // For decimal?, != is false when both sides are null, so writing null over null raises
            // nothing. Writing 1.0 over 1.00 raises nothing either, because decimal compares by
            // value.
            set { if (permPDSY != value) { permPDSY = value; RaisePropertyChanged("PermPDSY"); } }
        }
        decimal? cvss;
        public decimal? CVSS
        {
            get { return cvss; }
            set { if (cvss != value) { cvss = value; RaisePropertyChanged("CVSS"); } }
        }
        decimal? permVSS1Q;
        public decimal? PermVSS1Q
        {
            get { return permVSS1Q; }
            set { if (permVSS1Q != value) { permVSS1Q = value; RaisePropertyChanged("PermVSS1Q"); } }
        }
        decimal? permVSS2Q;
        public decimal? PermVSS2Q
        {
            get { return permVSS2Q; }
            set { if (permVSS2Q != value) { permVSS2Q = value; RaisePropertyChanged("PermVSS2Q"); } }
        }
        decimal? permVSS3Q;
        public decimal? PermVSS3Q
        {
            get { return permVSS3Q; }
            set { if (permVSS3Q != value) { permVSS3Q = value; RaisePropertyChanged("PermVSS3Q"); } }
        }
        decimal? permVSS4Q;
        public decimal? PermVSS4Q
        {
            get { return permVSS4Q; }
            set { if (permVSS4Q != value) { permVSS4Q = value; RaisePropertyChanged("PermVSS4Q"); } }
        }
        decimal? permVSSY;
        public decimal? PermVSSY
        {
            get { return permVSSY; }
            set { if (permVSSY != value) { permVSSY = value; RaisePropertyChanged("PermVSSY"); } }
        }

        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            bool valid = true;
            if (propertyName == null) propertyName = string.Empty;
            // The result depends only on OrgPolId. The text is added when info is given and
            // propertyName is null, empty or "OrgPolId". The cell error for any other column of an
            // invalid row therefore stays empty, while the row-level Error shows the message.
            if (string.IsNullOrEmpty(OrgPolId))
            {
                valid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "OrgPolId" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo() { ErrorText = "Наименование ЗВ - обязательное поле.", ErrorType = ErrorType.Critical }, null);
            }
            return valid;
        }
    }
}
