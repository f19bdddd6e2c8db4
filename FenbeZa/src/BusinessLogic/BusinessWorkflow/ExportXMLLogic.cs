/*
 * Builds one XML data packet from database records and, when a certificate is given, signs and
 * encrypts it before writing it to disk. Export reads the header values for the chosen export type
 * on the calling thread and then starts a BackgroundWorker. The worker's doWork creates the
 * DATA_PACKET_NI root, runs one per-type routine that appends organization, object, document and
 * report nodes, adds attachments and a CHECKSUM element, and writes the file. Entities are loaded
 * through short-lived MainContext instances and turned into nodes with cached XmlSerializers.
 * Those nodes are then renamed to the packet's element names and imported into the shared XmlDoc.
 * Progress text and the final summary reach callers through the ProgressReported and Completed
 * events, and orgCount, objCount and docCount are shared by every routine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Xsl;
using System.IO;
using System.Reflection;
using CaltaVia;
using DalsaZo;
using DalsaZo.ApplicationFacade;
using DraroRo;
using FenbeZa.BusinessLayer.ApplicationFacade;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    public class ExportXMLLogic : IExportXMLLogic
    {
        #region Поляы
        /// <summary>
        /// Directory prefix that doWork concatenates directly with GetFileName, with no separator
        /// added, so a trailing separator has to be part of this value. WriteFile creates it only
        /// in the signed branch.
        /// </summary>
        protected string _filePath;
        /// <summary>
        /// Id of the main organization, whose INN, KPP and OGRN go into the header. For T_DOCUMENT,
        /// T_POO, T_MTO and the claim types it is the expId itself; for the others it is read from
        /// the exported record.
        /// </summary>
        protected string _orgId;
        /// <summary>
        /// Agency Id that GetFileName uses to list OKATO codes for the file name prefix. It comes
        /// from the exported record for calculations and reports, and from the rpnId argument
        /// otherwise.
        /// </summary>
        protected string _rpnId;
        /// <summary>
        /// Id of the record being exported. Its meaning depends on _type: a calculation, waste
        /// object, report, organization or object Id.
        /// </summary>
        protected string ExpId;
        /// <summary>
        /// Reporting year. It is null for T_OBJTERR and claims and may be null for T_WASTE; in
        /// those cases the header falls back to the current year and the file name has no year
        /// part.
        /// </summary>
        protected short? _year;
        /// <summary>
        /// Period code. It is null for types without a period, which writes RPT_PERIOD 0 and leaves
        /// the period out of the file name; report types set it to 0, which still adds a period
        /// name looked up for code 0.
        /// </summary>
        protected byte? _period;
        /// <summary>
        /// Correction number, set only for T_INVEST. When null, Nullable.ToString gives an empty
        /// string, so NUMB_COR_RPT is written empty.
        /// </summary>
        protected byte? _numbcorrpt;
        /// <summary>
        /// StatCodes export type. It selects how Export fills the header, which routine doWork
        /// runs, the CALC_TYPE rule and the file name part.
        /// </summary>
        protected byte _type;
        /// <summary>
        /// True for corrective calculations and for objects that already have a code. It drives
        /// CALC_TYPE only for T_INVEST, and the "кор_" file name part also only for T_INVEST.
        /// </summary>
        protected bool _isCorrectCalc;
        /// <summary>
        /// Set to true by doWork just before the preview wait, and set back to false by Resume from
        /// the caller.
        /// </summary>
        protected bool _paused;
        /// <summary>
        /// Agency code written to the RPN_TO header attribute. A null value is written as an empty
        /// string.
        /// </summary>
        protected int? _rpnCode;
        /// <summary>
        /// Export date. ExportDoc uses it as the date on which documents must be in force, and
        /// complaint claims write it as ACT_DATE.
        /// </summary>
        protected DateTime _date;
        /// <summary>
        /// Signing certificate. When null there is no preview pause, no signing or encryption, and
        /// the file gets the .xml extension instead of .xms.
        /// </summary>
        protected X509Certificate2 UserCert;
        /// <summary>
        /// Number of organization nodes. It is reset to 1 in doWork, raised by each routine as it
        /// appends linked, parent or union organizations, and shown in the completion summary.
        /// </summary>
        public int orgCount;
        /// <summary>
        /// Number of object nodes appended in this run. It is reset in doWork and reported by
        /// workCompleted.
        /// </summary>
        public int objCount;
        /// <summary>
        /// Number of document and report nodes appended in this run. It is reset in doWork and
        /// reported by workCompleted.
        /// </summary>
        public int docCount;
        /// <summary>
        /// The caller's list, used by reference. For T_OBJTERR and the claim types its leading
        /// entries are field values that are removed while the packet is built; the remaining paths
        /// are zipped into the packet-level ATTACH.
        /// </summary>
        private List<string> AttachedFiles;
        /// <summary>
        /// The packet under construction. CreateXMLDoc replaces it at the start of every run, and
        /// every node builder imports into it.
        /// </summary>
        private XmlDocument XmlDoc;
        #endregion

        #region Свойства
        /// <summary>
        /// File name without the directory, set by GetFileName during WriteFile. It can be read
        /// once the export has finished.
        /// </summary>
        public string FileName { get; set; }
        #endregion

        #region События
        /// <summary>
        /// Raised by progressChanged. BackgroundWorker runs that handler on the synchronization
        /// context that started the worker, so UI handlers may touch controls directly.
        /// </summary>
        public event InitializerEventHandler ProgressReported;
        /// <summary>
        /// Raised once per run by workCompleted, with either a summary, a cancellation stage or
        /// error text.
        /// </summary>
        public event InitializerEventHandler Completed;
        #endregion

        #region Приватные поля
        /// <summary>
        /// The single worker used for every run. BackgroundWorker throws when RunWorkerAsync is
        /// called while it is busy, so Export must not be called again until Completed has been
        /// raised.
        /// </summary>
        private readonly BackgroundWorker worker = new BackgroundWorker();
        /// <summary>
        /// Serializer cache filled by GetSerializer. Keys are Type.ToString() values, so each
        /// entity type is compiled into a serializer only once per instance.
        /// </summary>
        private Dictionary<string, XmlSerializer> SerializerDict = new Dictionary<string, XmlSerializer>();
        #endregion

        #region Конструкторы
        /// <summary>
        /// Wires the worker handlers once, so one instance can run several exports one after
        /// another.
        /// </summary>
        public ExportXMLLogic()
        {
            // Cancellation support is needed for Cancel's CancelAsync to set CancellationPending.
            // Progress support is needed because ReportProgress throws InvalidOperationException
            // when WorkerReportsProgress is false.
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += new DoWorkEventHandler(doWork);
            worker.WorkerReportsProgress = true;
            worker.ProgressChanged += new ProgressChangedEventHandler(progressChanged);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(workCompleted);
        }
        #endregion

        #region Открытые методы
        /// <summary>
        /// Fills the header fields from the record named by expId and starts the worker. For
        /// T_INVEST and the report types the rpnId argument is ignored and the agency comes from
        /// the record; for the other types rpnId must name an existing agency, or Find returns null
        /// and reading Code throws.
        /// </summary>
        public void Export(byte type, string expId, string rpnId, DateTime Date, string filePath, X509Certificate2 Cert, List<string> attachedFiles)
        {
            _type = type;
            ExpId = expId;
            _date = Date;
            _filePath = filePath;
            UserCert = Cert;
            AttachedFiles = attachedFiles;
            // The context is disposed before the worker starts, so doWork and the export routines
            // open their own contexts.
            using (var DB = new MainContext())
            {
                DB.Configuration.AutoDetectChangesEnabled = false;
                switch (_type)
                {
                    // ProxyCreationEnabled is left on in this context, unlike in the export
                    // routines, so navigation properties such as cp.RPN are reachable here without
                    // Include.
                    case StatCodes.T_INVEST:
                        CalcPaymentEntity cp = DB.CalcPayments.Find(ExpId);
                        _orgId = cp.OrganizationId;
                        _rpnId = cp.RPNId;
                        _rpnCode = cp.RPN.Code;
                        _year = cp.RptYear;
                        _period = cp.RptPeriod;
                        // TypeDoc 2 marks a corrective calculation; it sets CALC_TYPE "2" and adds
                        // the correction suffix to the file name.
                        _isCorrectCalc = cp.TypeDoc == 2;
                        _numbcorrpt = cp.NumbCorRpt;
                        break;
                    // The year comes from the object's inventory date when present. The period
                    // stays null, so RPT_PERIOD is written as 0 and the file name gets no period
                    // part.
                    case StatCodes.T_WASTE:
                        WasteObjectEntity wasteobj = DB.WasteObjects.Find(ExpId);
                        _orgId = wasteobj.OrganizationId;
                        _rpnId = rpnId;
                        _rpnCode = DB.RPNAgencys.Find(rpnId).Code;
                        _year = wasteobj.InvDate.HasValue ? (short?)wasteobj.InvDate.Value.Year : null;
                        _period = null;
                        _isCorrectCalc = false;
                        _numbcorrpt = null;
                        break;
                    // The report types share one header rule. Period 0 is not null, so GetFileName
                    // and GetParametersStr both look up the kind-7 type with code 0 and add its
                    // name.
                    case StatCodes.T_1TP:
                    case StatCodes.T_MSP:
                    case StatCodes.T_RESOURCE:
                    case StatCodes.T_VOLUME:
                    case StatCodes.T_VOLUTIL:
                    case StatCodes.T_2TPR:
                        BaseRptEntity rpt = DB.BaseRpts.Find(ExpId);
                        _orgId = rpt.OrganizationId;
                        _rpnId = rpt.RPNId;
                        _rpnCode = rpt.RPN.Code;
                        _year = rpt.DocYear;
                        _period = 0;
                        _isCorrectCalc = false;
                        _numbcorrpt = null;
                        break;
                    // For these types expId is the organization Id itself, and the year comes from
                    // the export date passed in.
                    case StatCodes.T_DOCUMENT:
                    case StatCodes.T_POO:
                    case StatCodes.T_MTO:
                        _orgId = ExpId;
                        _rpnId = rpnId;
                        _rpnCode = DB.RPNAgencys.Find(rpnId).Code;
                        _year = (short)Date.Year;
                        _period = null;
                        _isCorrectCalc = false;
                        _numbcorrpt = null;
                        break;
                    // The year stays null here, so CreateXMLDoc writes the current year and
                    // GetFileName adds no year part.
                    case StatCodes.T_OBJTERR:
                        CObjectEntity cObject = DB.CObjects.Find(ExpId);
                        _orgId = cObject.OrganizationId;
                        _rpnId = rpnId;
                        _rpnCode = DB.RPNAgencys.Find(rpnId).Code;
                        _year = null;
                        _period = null;
                        // An object that already has a code is exported as a correction.
                        _isCorrectCalc = !String.IsNullOrEmpty(cObject.Code);
                        _numbcorrpt = null;
                        break;
                    // Claims have no record of their own. Their field values arrive as leading
                    // AttachedFiles entries, which CreateClaimNode reads later.
                    case StatCodes.T_RECCOMPLAINTCLAIM:
                    case StatCodes.T_RECCONFLICTCLAIM:
                    case StatCodes.T_RECACTIVEMETHOD:
                        _orgId = ExpId;
                        _rpnId = rpnId;
                        _rpnCode = DB.RPNAgencys.Find(rpnId).Code;
                        _year = null;
                        _period = null;
                        _isCorrectCalc = false;
                        _numbcorrpt = null;
                        break;
                }
            }
            // Header data is gathered on the calling thread; the worker then builds, previews,
            // signs and saves the packet.
            worker.RunWorkerAsync(false);
        }
        /// <summary>
        /// Without a certificate, doWork never reaches its cancellation check, so the export runs
        /// to the end whatever this sets.
        /// </summary>
        public void Cancel()
        {
            // Only sets the cancellation flag; it is checked once, after the preview wait ends.
            worker.CancelAsync();
        }
        public void Resume()
        {
            // Releases the wait in doWork after the preview; call it after Cancel too, or the
            // worker keeps waiting.
            _paused = false;
        }
        #endregion

        #region Обработчики
        /// <summary>
        /// UserState is cast with as. Every ReportProgress call in this class passes an
        /// InitializerEventArgs, so handlers receive that object unchanged.
        /// </summary>
        private void progressChanged(object sender, ProgressChangedEventArgs e)
        {
            InitializerEventArgs args = e.UserState as InitializerEventArgs;
            if (ProgressReported != null)
            {
                ProgressReported.Invoke(this, args);
            }
        }
        /// <summary>
        /// Runs after doWork returns or throws, and turns the worker outcome into one
        /// InitializerEventArgs for Completed.
        /// </summary>
        private void workCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The result starts as not successful with zero progress; only the success branch
            // below sets Progress to 100 and Successful to true.
            InitializerEventArgs args = new InitializerEventArgs(string.Empty, 0, false, string.Empty);
            // A thrown exception yields ErrorInfo with Successful false and progress 0.
            if (e.Error == null)
            {
                // e.Cancelled is true both after a user cancel and after WriteFile returned false,
                // so a signing or encryption failure also shows the cancel stage.
                if (e.Cancelled)
                {
                    args.Stage = Environment.NewLine + "Экспорт отменен " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + ".";
                }
                else
                {
                    // "расчета" is used for T_INVEST and "отчета" for every other type. For
                    // example, a calculation with two linked organizations and one parent would
                    // report 4 payers, because orgCount starts at 1.
                    args.Stage = Environment.NewLine + "Экспорт " + (_type == StatCodes.T_INVEST ? "расчета" : "отчета") + " завершен " + 
                        DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + Environment.NewLine + 
                        "Экспортировано плательщиков " + orgCount + ", объектов " + 
                        objCount + ", документов " + docCount + ".";
                    args.Progress = 100;
                    args.Successful = true;
                }
            }
            else
            {
                args.ErrorInfo = CommonHelper.ExceptionToString(e.Error);
            }
            if (Completed != null)
            {
                Completed.Invoke(this, args);
            }
        }
        /// <summary>
        /// Runs on a thread-pool thread. The false argument given to RunWorkerAsync is not read
        /// here. The steps are: header, per-type nodes, attachments, optional preview and wait,
        /// checksum, then WriteFile.
        /// </summary>
        private void doWork(object sender, DoWorkEventArgs e)
        {
            // The first progress message lists the organization, year and period. GetParametersStr
            // reads these from the database using the header fields set by Export.
            worker.ReportProgress(0, new InitializerEventArgs("Экспорт начат " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + Environment.NewLine + GetParametersStr(), 0, true, string.Empty));
            // orgCount starts at 1 for the main organization; ExportCObjWaste decrements it
            // because its packet holds only an object and no organization node.
            orgCount = 1;
            objCount = 0;
            docCount = 0;
            // CreateXMLDoc must run after Export filled the header fields and before any export
            // routine, which all look up DATA_PACKET_NI.
            CreateXMLDoc();
            switch (_type)
            {
                case StatCodes.T_INVEST:
                    ExportCP();
                    break;
                case StatCodes.T_WASTE:
                    ExportCObjWaste();
                    break;
                case StatCodes.T_1TP:
                    Export2TP();
                    break;
                case StatCodes.T_2TPR:
                    Export2TPRecult();
                    break;
                case StatCodes.T_MSP:
                    ExportMSP();
                    break;
                case StatCodes.T_DOCUMENT:
                    ExportDoc();
                    break;
                case StatCodes.T_POO:
                    ExportPoo();
                    break;
                case StatCodes.T_RESOURCE:
                    ExportCalcUtil();
                    break;
                case StatCodes.T_VOLUME:
                    ExportGoods();
                    break;
                case StatCodes.T_VOLUTIL:
                    ExportGoodsUtil();
                    break;
                case StatCodes.T_MTO:
                    ExportObjWaste();
                    break;
                case StatCodes.T_OBJTERR:
                    ExportObjTerr();
                    break;
                case StatCodes.T_RECCOMPLAINTCLAIM:
                case StatCodes.T_RECCONFLICTCLAIM:
                case StatCodes.T_RECACTIVEMETHOD:
                    ExportClaim();
                    break;
            }
            // Packet-level attachments are zipped into one ATTACH under the root; per-organization
            // and per-document ATTACH nodes come from stored zip files named by entity Id.
            AddAttach(XmlDoc, AttachedFiles, true);
            // The preview, the wait and the cancellation point all happen only for signed exports.
            if (UserCert != null)
            {
                // The stylesheet is an embedded resource of the FenbeZa assembly. If the resource
                // is missing, GetManifestResourceStream returns null and XmlReader.Create throws,
                // which ends the run with an error.
                XslCompiledTransform xslt = new XslCompiledTransform();
                // The preview runs only when a certificate is supplied, so unsigned exports are
                // saved without a confirmation pause.
                xslt.Load(XmlReader.Create(Assembly.Load("FenbeZa").GetManifestResourceStream("FenbeZa.ExportPreview.xslt")));
                // ConformanceLevel.Auto lets the transform write HTML that need not form a single
                // well-formed document.
                StringBuilder htmlBuilder = new StringBuilder();
                xslt.Transform(XmlDoc, XmlWriter.Create(htmlBuilder, new XmlWriterSettings { ConformanceLevel = ConformanceLevel.Auto }));
                // The preview text has every "true"/"false" substring replaced, including inside
                // names or other text, not only boolean values.
                worker.ReportProgress(0, new InitializerEventArgs(htmlBuilder.ToString().Replace("true", "Да").Replace("false", "Нет"), 99, true, string.Empty));
                // The worker thread blocks here after posting the HTML preview until Resume is
                // called; Cancel alone does not end the wait, so the caller must call Resume after
                // Cancel for the cancellation check below to run.
                _paused = true;
                // The loop polls once a second, so the worker continues within about a second
                // after Resume is called.
                while (_paused)
                {
                    System.Threading.Thread.Sleep(1000);
                }
                // This is the only place where a user cancel is honoured. Once past it, the export
                // always goes on to the checksum and WriteFile.
                if (worker.CancellationPending == true)
                {
                    e.Cancel = true;
                    return;
                }
            }
            // The checksum is computed over a clone with every ATTACH removed at the packet,
            // organization and object levels, so attachments never affect it; only three levels
            // are stripped, deeper ATTACH nodes stay in the hashed text.
            XmlNode xmlNode = XmlDoc.Clone().SelectSingleNode("DATA_PACKET_NI");
            XmlNode attachNode = xmlNode.SelectSingleNode("ATTACH");
            if (attachNode != null)
            {
                xmlNode.RemoveChild(attachNode);
            }
            // pcValue collects the root attribute values in the order CreateXMLDoc set them.
            string pcValue = string.Empty;
            MD5 md5 = MD5.Create();
            // Children of the root are organization nodes; for T_WASTE the root child is the
            // object node itself, whose ATTACH-bearing children are checked one level down.
            foreach (XmlNode doc in xmlNode.ChildNodes)
            {
                attachNode = doc.SelectSingleNode("ATTACH");
                if (attachNode != null)
                {
                    doc.RemoveChild(attachNode);
                }
                foreach (XmlNode obj in doc.ChildNodes)
                {
                    attachNode = obj.SelectSingleNode("ATTACH");
                    if (attachNode != null)
                    {
                        obj.RemoveChild(attachNode);
                    }
                }
            }
            // ExpDate is one of these attributes and carries the export time, so two exports of
            // the same data get different checksums.
            foreach (XmlAttribute a in xmlNode.Attributes)
            {
                pcValue += a.InnerText;
            }
            // CHECKSUM is appended after ATTACH and before signing and encryption in WriteFile, so
            // the signature covers it.
            XmlDoc.LastChild.AppendChild(XmlDoc.CreateElement("CHECKSUM"));
            // Checksum is MD5 over UTF-8 of all root attribute values concatenated in attribute
            // order, followed by the InnerText of the stripped clone, written as uppercase hex
            // without dashes. Reordering or adding root attributes changes the checksum.
            XmlDoc.LastChild.LastChild.InnerText = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(pcValue + xmlNode.InnerText))).Replace("-", "");
            // A false return is reported as cancellation; workCompleted then shows "Экспорт
            // отменен" and Successful stays false.
            if (!WriteFile(_filePath + GetFileName()))
            {
                // Cancelling here instead of throwing means the failure text has already been
                // reported as progress, and Completed carries only the cancel stage.
                e.Cancel = true;
                return;
            }
        }
        /// <summary>
        /// Reports attached files, then either saves plainly or finds the crypto provider, signs,
        /// encrypts and saves. It returns false when the provider or the agency certificate is
        /// missing or when any step in the signed branch throws.
        /// </summary>
        private bool WriteFile(string fName)
        {
            // An empty packet is not an error: nothing is written and true is returned, so
            // completion is reported as successful.
            if (XmlDoc.SelectSingleNode("DATA_PACKET_NI").ChildNodes.Count < 1)
            {
                worker.ReportProgress(0, new InitializerEventArgs(Environment.NewLine + "Нет организаций для экспорта.", 0, false, string.Empty));
                return true;
            }
            // By now CreateXMLDoc or CreateClaimNode has removed the leading value entries, so
            // only file paths are listed.
            if (AttachedFiles != null && AttachedFiles.Count > 0)
            {
                string s = Environment.NewLine + "Добавлены файлы:";
                foreach (string attachFile in AttachedFiles)
                {
                    s = s + Environment.NewLine + attachFile;
                }
                worker.ReportProgress(0, new InitializerEventArgs(s, 0, false, string.Empty));
            }
            // Unsigned files are saved as they are, with the CHECKSUM but no signature or
            // encryption.
            if (UserCert == null)
            {
                worker.ReportProgress(0, new InitializerEventArgs(Environment.NewLine + "Экспорт без подписи и шифрования", 0, true, string.Empty));
            }
            else
            {
                try
                {
                    worker.ReportProgress(0, new InitializerEventArgs(Environment.NewLine + "Поиск криптопровайдера...", 0, true, string.Empty));
                    // The provider type code selects the signing method passed to SignXML below.
                    byte progType = CryptoLogic.GetCryptoProviderType();
                    string progName;
                    // The switch only chooses the progress text; the two named codes match the
                    // CryptoLogic provider constants.
                    switch (progType)
                    {
                        case CryptoLogic.CRYPTO_CRYPTO_PRO:
                            progName = "Найден Крипто-Про";
                            break;
                        case CryptoLogic.CRYPTO_INFOTECS:
                            progName = "Найден Инфотекс";
                            break;
                        default:
                            progName = "Криптопровайдер не найден!";
                            break;
                    }
                    worker.ReportProgress(0, new InitializerEventArgs(progName, 0, true, string.Empty));
                    // CRYPTO_ERROR is treated as not found; any other code that is neither known
                    // provider still proceeds to signing with that code.
                    if (progType == CryptoLogic.CRYPTO_ERROR)
                    {
                        // Nothing has been changed in XmlDoc at this point, so returning false
                        // leaves the packet unsigned and unsaved.
                        return false;
                    }
                    // Signing happens before encryption, and both modify XmlDoc in place before
                    // Save.
                    CryptoLogic.SignXML(progType, UserCert, XmlDoc);
                    worker.ReportProgress(0, new InitializerEventArgs(Environment.NewLine + "Файл подписан", 0, true, string.Empty));
                    // The agency certificate is the recipient's key for EncryptXML. It is looked
                    // up only after signing.
                    X509Certificate2 RpnCert = CryptoLogic.GetRPNCertificate();
                    if (RpnCert == null)
                    {
                        worker.ReportProgress(0, new InitializerEventArgs(Environment.NewLine + "Файл не зашифрован. Не найден сертификат ФС по надзору в сфере природопользования!" + Environment.NewLine + "Выберите в главном меню пункт 'Настройка' - 'Установить\\обновить сертификат Росприроднадзора...'", 0, false, string.Empty));
                        // XmlDoc is already signed in memory when this returns false, but nothing
                        // is written to disk.
                        return false;
                    }
                    CryptoLogic.EncryptXML(RpnCert, XmlDoc);
                    worker.ReportProgress(0, new InitializerEventArgs(Environment.NewLine + "Файл зашифрован", 0, true, string.Empty));
                    // The directory is created only in the signed branch; unsigned exports rely on
                    // _filePath already existing.
                    if (!Directory.Exists(this._filePath))
                    {
                        Directory.CreateDirectory(_filePath);
                    }
                }
                catch (Exception ex)
                {
                    // Every exception from provider lookup, signing, encryption or directory
                    // creation becomes a progress message and a false result, so Completed shows a
                    // cancellation rather than ErrorInfo.
                    worker.ReportProgress(0, new InitializerEventArgs(Environment.NewLine + ex.Message, 0, false, string.Empty));
                    return false;
                }
            }
            // Save exceptions are not caught here. They propagate out of doWork and reach
            // workCompleted as e.Error.
            XmlDoc.Save(fName);
            worker.ReportProgress(0, new InitializerEventArgs(Environment.NewLine + "Выгружено в файл: " + fName, 0, true, string.Empty));
            return true;
        }
        /// <summary>
        /// Builds a payment calculation packet. It loads the main organization with all its
        /// documents and objects, computes per-OKATO sums and detail lists, and may merge
        /// common-OKATO totals. It then appends the calculation, followed by linked organizations
        /// with their objects and APG organizations without them.
        /// </summary>
        private void ExportCP()
        {
            List<string> LnkOrgIdList = new List<string>();
            XmlNode docNode = XmlDoc.SelectSingleNode("DATA_PACKET_NI");
            using (var DB = new MainContext())
            {
                DB.Configuration.AutoDetectChangesEnabled = false;
                DB.Configuration.ProxyCreationEnabled = false;
                // GetOrgNodeFull also adds to LnkOrgIdList the organizations of transfer limits
                // and of the objects those limits name.
                XmlNode orgNode = GetOrgNodeFull(_orgId, ref LnkOrgIdList, true);
                // Single throws when the Id does not match exactly one calculation, which ends the
                // run with an error.
                CalcPaymentEntity cp = DB.CalcPayments.Include("Organization")
                    .Include("RPN")
                    .Include("TotalOkatos.BudgetClassCode")
                    .Include("TotalOkatos.Okato")
                    .Include("TotalOkatos.CpDecreaseActs.BudgetClassCode")
                    .Include("TotalOkatos.CpAdvPayments.BudgetClassCode")
                    .Include("ApgFactors")
                    .Include("ApgExpenses")
                    .Include("CpSumCorrects.OrgPollutant")
                    .Single(t => t.Id == ExpId);
                // Years after 2015 use the declaration layout with per-KBK sums; after 2016 a
                // fifth KBK row is added and the loop below runs five times to match.
                bool IsDeclaration = cp.RptYear>2015;
                // Organizations named in APG factor and expense rows. They are appended later as
                // bare organization nodes.
                List<String> ExRngList = cp.ApgFactors.Where(t => t.OrganizationId != null).Select(t => t.OrganizationId).ToList();
                ExRngList.AddRange(cp.ApgExpenses.Where(t => t.OrganizationId != null).Select(t => t.OrganizationId));
                List<CpTotalOkatoEntity> CpTotalOkatoList = new List<CpTotalOkatoEntity>();
                List<CpTotalOkatoEntity> ExNodeList = new List<CpTotalOkatoEntity>();
                // The order of these KBK codes matches the row order of the GetCpSum matrix used
                // in the declaration loop.
                List<String> kbkList = new List<string>() { "04811201010016000120", 
                                                            "04811201070016000120", 
                                                            "04811201030016000120", 
                                                            "04811201041016000120"
                                                          };
                if (cp.RptYear > 2016)
                {
                    kbkList.Add("04811201042016000120");
                }
                // Maps SUM_TYPE 1..4 to CPValues columns 4, 6, 8 and 7, so SUM_TYPE 4 reads column
                // 7, the amount shown as payable in the log below.
                List<Int32> OkatoPayyearsList = new List<int>() { 4, 6, 8, 7 };

                // Proxies are off in this context, so every detail collection of a total is loaded
                // by an explicit query below rather than by lazy loading.
                foreach (CpTotalOkatoEntity okato in cp.TotalOkatos)
                {
                    // Rows of the returned matrix feed different fields: row 0 the S_AIR fields,
                    // row 1 the _APG fields, row 2 the S_WT fields and row 3 the S_WS fields. In
                    // declaration mode the rows also supply the per-KBK sums.
                    decimal[,] CPValues = TheBusinessLayer.CpTotalOkatoLogic.GetCpSum(okato.Id, IsDeclaration);
                    if (IsDeclaration == true)
                    {
                        okato.CpOkatoSumXml = new List<CpOkatoSum>();
                        // The row count must equal kbkList.Count; GetCpSum is expected to return
                        // at least that many rows.
                        for (int i = 0; i < (cp.RptYear > 2016 ? 5 : 4); i++)
                        {   
                            // The loop adds four sums per KBK. For example, i = 0 and t = 1 gives
                            // SUM_TYPE 1 with kbkList[0] and CPValues[0, 4], while t = 4 reads
                            // CPValues[0, 7].
                            for (byte t = 1; t < 5; t++)
                            {
                                    okato.CpOkatoSumXml.Add(
                                        new CpOkatoSum
                                        {
                                            SUM_TYPE = t,
                                            KBK = kbkList[i],
                                            SUM_TOTAL = CPValues[i, OkatoPayyearsList[t - 1]]
                                        });
                            }
                        }                     
                    }                   
                    // These air sums replace whatever the entity held before, while the water and
                    // waste sums below are added to it.
                    okato.S_AIRPDV = CPValues[0, 0];
                    okato.S_AIRVSV = CPValues[0, 1];
                    okato.S_AIRLIM = CPValues[0, 2];
                    okato.S_AIRPDV_APG = CPValues[1, 0];
                    okato.S_AIRVSV_APG = CPValues[1, 1];
                    okato.S_AIRLIM_APG = CPValues[1, 2];
                    okato.S_AIRLIM_APG_ZM = CPValues[1, 3];
                    // The transport sum comes from a separate vehicle-emission calculation, not
                    // from the matrix.
                    okato.S_TRANSP = TheBusinessLayer.CalculateLogic.GetSumCpVehicleEmissFact(okato.Id);
                    // Water and waste sums are added to the stored value while air sums are
                    // overwritten.
                    okato.S_WTPDS += CPValues[2, 0];
                    okato.S_WTVSS += CPValues[2, 1];
                    okato.S_WTLIM += CPValues[2, 2];
                    okato.S_WSINLIM += CPValues[3, 0];
                    okato.S_WSNOLIM += CPValues[3, 2];

                    // Stationary emission rows are loaded first, then each row's facts with their
                    // unit, documents and pollutant.
                    okato.CpStatObjEmisses = DB.CpStatObjEmisses.Where(t => t.CpTotalOkatoId == okato.Id).ToList();
                    foreach (CpStatObjEmissEntity stat in okato.CpStatObjEmisses)
                    {
                        stat.CpStatObjEmissFacts = DB.CpStatObjEmissFacts
                            .Include("UnitMeasure")
                            .Include("CpStatObjEmissFactDocs")
                            .Include("OrgPollutant.AeroPollution")
                            .Where(t => t.CpStatObjEmiss.Id == stat.Id)
                            .ToList();
                    }

                    // Vehicle rows include their object, so the serialized node can name it.
                    okato.CpVehiclesEmisses = DB.CpVehiclesEmisses.Include("CObject").Where(t => t.CpTotalOkatoId == okato.Id).ToList();
                    foreach (CpVehiclesEmissEntity vehicles in okato.CpVehiclesEmisses)
                    {
                        vehicles.CpVehiclesEmissFacts = DB.CpVehiclesEmissFacts
                            .Include("UnitMeasure")
                            .Include("Fuel")
                            .Where(t => t.CpVehiclesEmiss.Id == vehicles.Id)
                            .ToList();
                    }

                    // Water facts and their documents are loaded in two levels because the Include
                    // chain does not cover the fact documents.
                    okato.CpWaterPayments = DB.CpWaterPayments.Where(t => t.CpTotalOkatoId == okato.Id).ToList();
                    foreach (CpWaterPaymentEntity water in okato.CpWaterPayments)
                    {
                        water.CpWaterFacts = DB.CpWaterFacts
                            .Include("OrgPollutant.AquaPollution")
                            .Where(t => t.CpWaterPayment.Id == water.Id)
                            .ToList();
                        foreach (CpWaterFactEntity wf in water.CpWaterFacts)
                        {
                            wf.CpWaterFactDocs = DB.CpWaterFactDocs.Where(t => t.CpWaterFact.Id == wf.Id).ToList();
                        }
                    }

                    // Each waste payment contributes its organization, and its object's owning
                    // organization, to the linked organizations that are exported with their
                    // objects.
                    okato.CpWastePayments = DB.CpWastePayments.Include("RptMspWaste").Where(t => t.CpTotalOkatoId == okato.Id).ToList();
                    foreach (CpWastePaymentEntity waste in okato.CpWastePayments)
                    {
                        if (waste.OrganizationId != null)
                            LnkOrgIdList.Add(waste.OrganizationId);
                        if (waste.CObjectId != null)
                            LnkOrgIdList.Add(DB.CObjects.Find(waste.CObjectId).OrganizationId);
                        // Licenses are the documents linked to this waste payment through the
                        // many-to-many relation.
                        waste.Lics = DB.Docs.Where(t => t.CpWastePayments.Any(t1 => t1.Id == waste.Id)).ToList();
                        waste.CpWasteFacts = DB.CpWasteFacts
                            .Include("UnitMeasure")
                            .Include("CpWasteFactDocs")
                            .Include("OrgPollutant.Waste")
                            .Include("OrgPollutant.Waste2002")
                            .Where(t => t.CpWastePayment.Id == waste.Id)
                            .ToList();
                    }

                    // okatoani stays null unless this total should be merged into an earlier one.
                    CpTotalOkatoEntity okatoani = null;
                    // When the common Moscow OKATO option is on, totals whose OKATO begins with
                    // "45" and share a KBK are merged into the first such total; the merged ones
                    // are removed after the loop so the enumerated collection is not changed
                    // during iteration.
                    if (CommonHelper.UseCommonOkatoMsk && okato.Okato.Code.Substring(0, 2) == "45")
                    {
                        // The match is the first earlier total in CpTotalOkatoList with the same
                        // two-character prefix and the same KBK, so at most one survivor exists
                        // per KBK.
                        okatoani = CpTotalOkatoList.FirstOrDefault(t => t.Okato.Code.Substring(0, 2) == "45" && t.KBK == okato.KBK);
                    }
                    if (okatoani == null)
                    {
                        // A total that is not merged becomes a candidate survivor for later
                        // totals.
                        CpTotalOkatoList.Add(okato);
                    }
                    else
                    {
                        foreach (var zz in okato.CpStatObjEmisses)
                        {
                            okatoani.CpStatObjEmisses.Add(zz);
                        }
                        foreach (var zz in okato.CpVehiclesEmisses)
                        {
                            okatoani.CpVehiclesEmisses.Add(zz);
                        }
                        foreach (var zz in okato.CpWaterPayments)
                        {
                            okatoani.CpWaterPayments.Add(zz);
                        }
                        foreach (var zz in okato.CpWastePayments)
                        {
                            okatoani.CpWastePayments.Add(zz);
                        }
                        // Only the listed sums are merged; the _APG air sums and CpOkatoSumXml of
                        // the merged total are not added to the surviving one.
                        okatoani.S_AIRPDV += okato.S_AIRPDV;
                        okatoani.S_AIRVSV += okato.S_AIRVSV;
                        okatoani.S_AIRLIM += okato.S_AIRLIM;
                        okatoani.S_TRANSP += okato.S_TRANSP;
                        okatoani.S_WTPDS += okato.S_WTPDS;
                        okatoani.S_WTVSS += okato.S_WTVSS;
                        okatoani.S_WTLIM += okato.S_WTLIM;
                        okatoani.S_WSINLIM += okato.S_WSINLIM;
                        okatoani.S_WSNOLIM += okato.S_WSNOLIM;
                        okatoani.SAction += okato.SAction;
                        okatoani.SSocial += okato.SSocial;
                        okatoani.SSewage += okato.SSewage;
                        // The merged total is only recorded here; it is removed from
                        // cp.TotalOkatos after the loop.
                        ExNodeList.Add(okato);
                    }
                }
                foreach (CpTotalOkatoEntity exNode in ExNodeList)
                {
                    cp.TotalOkatos.Remove(exNode);
                }
                // Re-pointing happens after removal, so only survivors get the common OKATO.
                if (CommonHelper.UseCommonOkatoMsk)
                {
                    foreach (var to in cp.TotalOkatos.Where(t => t.Okato.Code.Substring(0, 2) == "45"))
                    {
                        // After merging, every remaining "45" total is pointed at the single
                        // configured common OKATO.
                        to.Okato = DB.Okatos.Find(CommonHelper.CommonOkatoMskId);
                    }
                }
                // TypeDoc 1 is reported as a primary calculation and any other value as corrective
                // with its number. FirstOrDefault().Name throws if no kind-7 type has the
                // calculation's period code.
                string Stage = Environment.NewLine +
                    (cp.TypeDoc == 1 ? "Первичный расчет" : "Корректирующий расчет № " + cp.NumbCorRpt.ToString()) + " " +
                        cp.FName + ", ИНН: " + cp.Organization.Inn + (String.IsNullOrEmpty(cp.Organization.Kpp) ? String.Empty : ", КПП: " + cp.Organization.Kpp) + ", " +
                        "год: " + cp.RptYear.ToString() + ", период: " + DB.EnTypes.Where(t => t.Kind == 7 && t.Code == cp.RptPeriod).FirstOrDefault().Name;
                // In declaration mode the payable amount is the sum of SUM_TYPE 4 rows across all
                // KBKs. For example, column 7 values of 100, 0, 50 and 0 give 150; otherwise S_PAY
                // is shown.
                cp.TotalOkatos.OrderBy(to => to.LineNum).ToList().ForEach(okato => {
                    Stage += Environment.NewLine + "ОКАТО " + okato.Okato.Code + ": итого сумма платы, подлежащая уплате в бюджет " + (IsDeclaration == true ? okato.CpOkatoSumXml.Where(t => t.SUM_TYPE == 4).Sum(t => t.SUM_TOTAL): okato.S_PAY).ToString()  + "руб.";
                });
                worker.ReportProgress(0, new InitializerEventArgs(Stage, 0, true, string.Empty));
                // The calculation node comes after the organization's documents and objects that
                // GetOrgNodeFull already appended.
                orgNode.AppendChild(XmlDoc.ImportNode(GetCalcNode(cp), true));
                docNode.AppendChild(orgNode);
                // The main organization is removed so it is not appended twice; linked
                // organizations get their objects, while organizations named only in APG rows are
                // appended without objects and without those already linked.
                LnkOrgIdList = LnkOrgIdList.Distinct().ToList();
                LnkOrgIdList.Remove(_orgId);
                // includeObjs true appends every object of types 1 to 4 for each linked
                // organization.
                AppendLnkOrgs(ref docNode, LnkOrgIdList, true);
                // Except also removes duplicates among the APG organizations.
                AppendLnkOrgs(ref docNode, ExRngList.Except(LnkOrgIdList).ToList(), false);
            }
        }
        /// <summary>
        /// Waste report export: the main organization, the report's object when it has one, the
        /// report node, then any parent and union organizations.
        /// </summary>
        private void Export2TP()
        {
            XmlNode docNode = XmlDoc.SelectSingleNode("DATA_PACKET_NI");
            using (var DB = new MainContext())
            {
                DB.Configuration.AutoDetectChangesEnabled = false;
                DB.Configuration.ProxyCreationEnabled = false;
                XmlNode orgNode = GetOrgNodeById(_orgId);
                Rpt2TPWasteEntity rpt = DB.Rpt2TPWastes
                    .Include("RPN")
                    .Include("Okato")
                    .Include("RptOkato")
                    .Include("Okveds")
                    .Include("CObject.Okato")
                    .Include("Rpt2TPWasteFacts")
                    .Single(t => t.Id == ExpId);
                worker.ReportProgress(0, new InitializerEventArgs("Отчет 2-ТП (отходы) № " + rpt.RptRegNum + " от " + rpt.DOC_DATE + Environment.NewLine +
                    "Наименование организации: " + rpt.SName + Environment.NewLine + "ИНН: " + rpt.Inn +
                    ", год: " + rpt.DocYear.ToString(), 0, true, string.Empty));
                if (rpt.CObject != null)
                {
                    worker.ReportProgress(0, new InitializerEventArgs(rpt.CObject.Name + ", местонахождение: " + rpt.CObject.Location, 0, true, string.Empty));
                    orgNode.AppendChild(XmlDoc.ImportNode(GetObjNode(rpt.CObject, false), true));
                    objCount++;
                }
                orgNode.AppendChild(XmlDoc.ImportNode(GetRptNode<Rpt2TPWasteEntity>(rpt), true));
                docNode.AppendChild(orgNode);
                // A null list makes AppendLnkOrgs add only the parent and union of the main
                // organization.
                AppendLnkOrgs(ref docNode, null, false);
            }
        }
        /// <summary>
        /// Reclamation report export, shaped like Export2TP but with a summary fact row added
        /// before serialization.
        /// </summary>
        private void Export2TPRecult()
        {
            XmlNode docNode = XmlDoc.SelectSingleNode("DATA_PACKET_NI");
            using (var DB = new MainContext())
            {
                DB.Configuration.AutoDetectChangesEnabled = false;
                DB.Configuration.ProxyCreationEnabled = false;
                XmlNode orgNode = GetOrgNodeById(_orgId);
                Rpt2TPRecultEntity rpt = DB.Rpt2TPRecults
                    .Include("RPN")
                    .Include("Okato")
                    .Include("RptOkato")
                    .Include("Okveds")
                    .Include("CObject.Okato")
                    .Include("Rpt2TPRecultFacts")
                    .Single(t => t.Id == ExpId);
                // Reports without facts leave Rpt2TPRecultFactsXML unset, so no summary row is
                // written.
                if (rpt.Rpt2TPRecultFacts != null && rpt.Rpt2TPRecultFacts.Count > 0)
                {
                    // A summary row with DisturbType 0 holding the totals of all facts is placed
                    // first, followed by the individual facts.
                    rpt.Rpt2TPRecultFactsXML = new List<Rpt2TPRecultFactEntity>() { 
                        new Rpt2TPRecultFactEntity() { 
                            DisturbType = 0,
                            DisturbBeginAll = rpt.Rpt2TPRecultFacts.Sum(t => t.DisturbBeginAll),
                            ProcessingBegin = rpt.Rpt2TPRecultFacts.Sum(t => t.ProcessingBegin),
                            DisturbAll = rpt.Rpt2TPRecultFacts.Sum(t => t.DisturbAll),
                            WorkedDisturb = rpt.Rpt2TPRecultFacts.Sum(t => t.WorkedDisturb),
                            All = rpt.Rpt2TPRecultFacts.Sum(t => t.All),
                            Arable = rpt.Rpt2TPRecultFacts.Sum(t => t.Arable),
                            Agricult = rpt.Rpt2TPRecultFacts.Sum(t => t.Agricult),
                            Forest = rpt.Rpt2TPRecultFacts.Sum(t => t.Forest),
                            Waters = rpt.Rpt2TPRecultFacts.Sum(t => t.Waters),
                            DisturbEndAll = rpt.Rpt2TPRecultFacts.Sum(t => t.DisturbEndAll),
                            ProcessingEnd = rpt.Rpt2TPRecultFacts.Sum(t => t.ProcessingEnd)
                        }
                    };
                    // For example, two facts with All values 3 and 5 give XML rows of 8, then 3,
                    // then 5.
                    rpt.Rpt2TPRecultFactsXML.AddRange(rpt.Rpt2TPRecultFacts);
                }
                worker.ReportProgress(0, new InitializerEventArgs("Отчет 2-ТП (рекультивация) № " + rpt.RptRegNum + " от " + rpt.DOC_DATE + Environment.NewLine +
                    "Наименование организации: " + rpt.SName + Environment.NewLine + "ИНН: " + rpt.Inn +
                    ", год: " + rpt.DocYear.ToString(), 0, true, string.Empty));
                if (rpt.CObject != null)
                {
                    worker.ReportProgress(0, new InitializerEventArgs(rpt.CObject.Name + ", местонахождение: " + rpt.CObject.Location, 0, true, string.Empty));
                    orgNode.AppendChild(XmlDoc.ImportNode(GetObjNode(rpt.CObject, false), true));
                    objCount++;
                }
                orgNode.AppendChild(XmlDoc.ImportNode(GetRptNode<Rpt2TPRecultEntity>(rpt), true));
                docNode.AppendChild(orgNode);
                AppendLnkOrgs(ref docNode, null, false);
            }
        }
        /// <summary>
        /// MSP report export. Waste licenses (20170) and transfer agreements (20084) are written
        /// for the main organization and for each transporting organization, followed by the report
        /// and the parent and union organizations.
        /// </summary>
        private void ExportMSP()
        {
            XmlNode docNode = XmlDoc.SelectSingleNode("DATA_PACKET_NI");
            using (var DB = new MainContext())
            {
                DB.Configuration.AutoDetectChangesEnabled = false;
                DB.Configuration.ProxyCreationEnabled = false;
                XmlNode orgNode = GetOrgNodeById(_orgId);
                foreach (DocEntity doc in DB.Docs.Where(t => t.Organization.Id == _orgId && t.IcType=="20170"))    
                {
                    worker.ReportProgress(0, new InitializerEventArgs("Лицензия на деятельность с отходами № " + doc.Number + " от " + doc.Date.ToString("dd.MM.yyyy"), 0, true, string.Empty));
                    // GetLicDocNode writes licenses as WASTE_LIC with ID_LIC. This is the form
                    // used here, unlike GetDocNode's LICENSE_DOC.
                    orgNode.AppendChild(XmlDoc.ImportNode(GetLicDocNode(doc), true));
                    docCount++;
                }
                foreach (DocEntity doc in DB.Docs.Include("RecOrg").Where(t => t.Organization.Id == _orgId && t.IcType=="20084"))
                {
                    worker.ReportProgress(0, new InitializerEventArgs("Договор, на передачу отходов № " + doc.Number + " от " + doc.Date.ToString("dd.MM.yyyy"), 0, true, string.Empty));
                    // GetAgrDocNode writes agreements as WASTE_DOG with ID_DOG.
                    orgNode.AppendChild(XmlDoc.ImportNode(GetAgrDocNode(doc), true));
                    docCount++;
                }
                RptMspWasteEntity rpt = DB.RptMspWastes
                    .Include("RPN")
                    .Include("Okveds")
                    .Include("Doc")
                    .Include("Okato")
                    .Include("CObject.Okato")
                    .Include("RptMspTrOrgs.Organization")
                    .Include("RptMspTrOrgs.Okato")
                    .Include("RptMspTrOrgs.Doc")
                    .Include("RptMspWasteFacts.RptMspTrFacts")
                    .Single(t => t.Id == ExpId);
                worker.ReportProgress(0, new InitializerEventArgs("МСП отчет № " + rpt.RptRegNum + " от " + rpt.DOC_DATE + Environment.NewLine +
                    "Наименование организации: " + rpt.SName + Environment.NewLine + "ИНН: " + rpt.Inn + ", КПП: " + rpt.Kpp +
                    ", год: " + rpt.DocYear.ToString(), 0, true, string.Empty));
                if (rpt.CObject != null)
                {
                    worker.ReportProgress(0, new InitializerEventArgs(rpt.CObject.Name + ", местонахождение: " + rpt.CObject.Location, 0, true, string.Empty));
                    orgNode.AppendChild(XmlDoc.ImportNode(GetObjNode(rpt.CObject, false), true));
                    objCount++;
                }
                orgNode.AppendChild(XmlDoc.ImportNode(GetRptNode<RptMspWasteEntity>(rpt), true));
                docNode.AppendChild(orgNode);
                // Each transport organization row yields its own organization node with its
                // licenses and agreements, and each one raises orgCount.
                List<String> lnkOrgsList = rpt.RptMspTrOrgs.Select(t => t.OrganizationId).ToList();
                foreach (string lnkOrgId in lnkOrgsList)
                {
                    orgNode = GetOrgNodeById(lnkOrgId);
                    foreach (DocEntity doc in DB.Docs.Where(t => t.Organization.Id == lnkOrgId && t.IcType=="20170"))    
                    {
                        worker.ReportProgress(0, new InitializerEventArgs("Лицензия на деятельность с отходами № " + doc.Number + " от " + doc.Date.ToString("dd.MM.yyyy"), 0, true, string.Empty));
                        orgNode.AppendChild(XmlDoc.ImportNode(GetLicDocNode(doc), true));
                        docCount++;
                    }
                    foreach (DocEntity doc in DB.Docs.Where(t => t.Organization.Id == lnkOrgId && t.IcType=="20084"))
                    {
                        worker.ReportProgress(0, new InitializerEventArgs("Договор, на передачу отходов № " + doc.Number + " от " + doc.Date.ToString("dd.MM.yyyy"), 0, true, string.Empty));
                        orgNode.AppendChild(XmlDoc.ImportNode(GetAgrDocNode(doc), true));
                        docCount++;
                    }
                    docNode.AppendChild(orgNode);
                    orgCount++;
                }
                // Parent and union are added here rather than through AppendLnkOrgs. They are
                // skipped only when they appear among the transport organizations.
                OrganizationEntity org = DB.Organizations.Single(t => t.Id == _orgId);
                if ((org.ParentId != null) && (!lnkOrgsList.Contains(org.ParentId)))
                {
                    docNode.AppendChild(GetOrgNodeById(org.ParentId));
                    orgCount++;
                }
                if ((org.UnionId != null) && (!lnkOrgsList.Contains(org.UnionId)))
                {
                    docNode.AppendChild(GetOrgNodeById(org.UnionId));
                    orgCount++;
                }
            }
        }
        /// <summary>
        /// Goods declaration export: the main organization with the report node, then parent and
        /// union. No documents or objects are added.
        /// </summary>
        public void ExportGoods()
        {
            XmlNode docNode = XmlDoc.SelectSingleNode("DATA_PACKET_NI");
            using (var DB = new MainContext())
            {
                DB.Configuration.AutoDetectChangesEnabled = false;
                DB.Configuration.ProxyCreationEnabled = false;
                XmlNode orgNode = GetOrgNodeById(_orgId);
                RptGoodsEntity rpt = DB.RptGoods
                    .Include("RPN")
                    .Include("RptOkato")
                    .Include("Okveds")
                    .Include("RptGoodsFacts.Okpd")
                    .Include("RptGoodsFacts.Tnvd")
                    .Include("RptGoodsFacts.UnitMeasure")
                    .Include("RptGoodsFacts.GrpGoodsPack")
                    .Include("RptGoodsFacts.PackMaterial")
                    .Single(t => t.Id == ExpId);
                worker.ReportProgress(0, new InitializerEventArgs("Отчет Декларация о количестве товаров." + Environment.NewLine +
                    "Наименование организации: " + rpt.SName + Environment.NewLine + "ИНН: " + rpt.Inn + ", КПП: " + rpt.Kpp +
                    ", год: " + rpt.DocYear.ToString(), 0, true, string.Empty));
                orgNode.AppendChild(XmlDoc.ImportNode(GetRptNode<RptGoodsEntity>(rpt), true));
                docNode.AppendChild(orgNode);
                AppendLnkOrgs(ref docNode, null, false);
            }
        }
        /// <summary>
        /// Goods utilization export. It collects every document referenced by the report facts,
        /// places each under its owner's organization node, and reduces each fact's document
        /// references to a typed Id element.
        /// </summary>
        public void ExportGoodsUtil()
        {
            XmlNode docNode = XmlDoc.SelectSingleNode("DATA_PACKET_NI");
            using (var DB = new MainContext())
            {
                DB.Configuration.AutoDetectChangesEnabled = false;
                DB.Configuration.ProxyCreationEnabled = false;
                XmlNode orgNode = GetOrgNodeById(_orgId);
                RptGoodsUtilEntity rpt = DB.RptGoodsUtils
                    .Include("RPN")
                    .Include("RptOkato")
                    .Include("Okveds")
                    .Include("RptGoodsUtilFacts.Okpd")
                    .Include("RptGoodsUtilFacts.Tnvd")
                    .Include("RptGoodsUtilFacts.UnitMeasure")
                    .Include("RptGoodsUtilFacts.Util")
                    .Include("RptGoodsUtilFacts.GrpGoodsPack")
                    .Include("RptGoodsUtilFacts.PackMaterial")
                    .Include("RptGoodsUtilFacts.Docs")
                    .Single(t => t.Id == ExpId);
                List<DocEntity> DocList = new List<DocEntity>();
                foreach (RptGoodsUtilFactEntity fact in rpt.RptGoodsUtilFacts)
                {
                    DocList.AddRange(fact.Docs);
                }
                // Docs shared by several facts are kept once, so each document node is written
                // only once.
                DocList = DocList.Distinct().ToList();
                List<string> lnkOrgsList = new List<string>();
                Dictionary<string, List<XmlNode>> lnkOrgDocsDict = new Dictionary<string, List<XmlNode>>();
                foreach (DocEntity doc in DocList)
                {
                    worker.ReportProgress(0, new InitializerEventArgs("Документ № " + doc.Number + " от " + doc.Date.ToString("dd.MM.yyyy"), 0, true, string.Empty));
                    // Docs of the main organization go under its node at once; docs of other
                    // organizations are held by organization Id and attached after AppendLnkOrgs
                    // has created their nodes.
                    XmlNode tmpXmlNode = XmlDoc.ImportNode(GetDocNode(doc, int.Parse(doc.IcType)), true);
                    if (doc.OrganizationId == _orgId)
                    {
                         orgNode.AppendChild(tmpXmlNode);
                    }
                    else
                    {
                        if (lnkOrgDocsDict.ContainsKey(doc.OrganizationId))
                        {
                            lnkOrgDocsDict[doc.OrganizationId].Add(tmpXmlNode);
                        }
                        else
                        {
                            lnkOrgDocsDict[doc.OrganizationId] = new List<XmlNode>() { tmpXmlNode };
                        }
                        lnkOrgsList.Add(doc.OrganizationId);
                    }
                    // An act (20085) whose linked agreement is not among the report's own docs
                    // pulls that agreement in under the main organization, and its receiving
                    // organization is linked.
                    if (doc.IcType == "20085" && !DocList.Any(t => t.Id == doc.LnkDocId))
                    {
                        DocEntity recDoc = DB.Docs.Find(doc.LnkDocId);
                        orgNode.AppendChild(XmlDoc.ImportNode(GetDocNode(recDoc, 20084), true));
                        lnkOrgsList.Add(recDoc.RecOrgId);
                    }
                    // Receiving organizations of documents are linked, so their nodes appear in
                    // the packet.
                    if (doc.RecOrgId != null) lnkOrgsList.Add(doc.RecOrgId);
                }
                worker.ReportProgress(0, new InitializerEventArgs("Отчет Сведения о количестве товаров." + Environment.NewLine +
                    "Наименование организации: " + rpt.SName + Environment.NewLine + "ИНН: " + rpt.Inn + ", КПП: " + rpt.Kpp +
                    ", год: " + rpt.DocYear.ToString(), 0, true, string.Empty));
                // The report node is still in its own serializer document, so its children can be
                // edited before it is imported.
                XmlNode rptNode = GetRptNode<RptGoodsUtilEntity>(rpt);
                foreach (XmlNode fact in rptNode.ChildNodes)
                {
                    if (fact.Name != "RPT_GOODS_UTIL_FACT")
                    {
                        continue;
                    }
                    foreach (XmlNode docid in fact.ChildNodes)
                    {
                        if (docid.Name != "RPT_GOODS_UTIL_DOC")
                        {
                            continue;
                        }
                        // Only the first child, the doc Id, is kept in each fact's doc reference;
                        // it is renamed by the type of the referenced doc.
                        while (docid.ChildNodes.Count > 1)
                        {
                            docid.RemoveChild(docid.ChildNodes[1]);
                        }
                        // The Id text is looked up among the collected documents. For example, a
                        // 20084 reference becomes ID_AGR, and a type outside 20170, 20084 and
                        // 20192 becomes ID_ACT.
                        string DocIcType = DocList.Find(t => t.Id == docid.ChildNodes[0].InnerText).IcType;
                        Common.XmlNodeRename(docid.ChildNodes[0], (DocIcType == "20170" ? "ID_LIC" : (DocIcType == "20084" ? "ID_AGR" : (DocIcType == "20192" ? "ID_GEE" : "ID_ACT"))));
                    }
                }
                orgNode.AppendChild(XmlDoc.ImportNode(rptNode, true));
                docNode.AppendChild(orgNode);
                // Every owner of a held document was added to lnkOrgsList, so each held document
                // finds its organization node in the loop below.
                AppendLnkOrgs(ref docNode, lnkOrgsList.Distinct().ToList(), false);
                foreach (XmlNode tmpOrgNode in docNode.ChildNodes)
                {
                    // Relies on every organization node having an ID_ORG child; the document
                    // indexer returns null otherwise and this throws.
                    if (lnkOrgDocsDict.ContainsKey(tmpOrgNode["ID_ORG"].InnerText))
                    {
                        foreach (XmlNode tmpDocNode in lnkOrgDocsDict[tmpOrgNode["ID_ORG"].InnerText])
                        {
                            tmpOrgNode.AppendChild(tmpDocNode);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Resource calculation export: the main organization, the report node with its facts and
        /// lookups, then parent and union.
        /// </summary>
        public void ExportCalcUtil()
        {
            XmlNode docNode = XmlDoc.SelectSingleNode("DATA_PACKET_NI");
            using (var DB = new MainContext())
            {
                DB.Configuration.AutoDetectChangesEnabled = false;
                DB.Configuration.ProxyCreationEnabled = false;
                XmlNode orgNode = GetOrgNodeById(_orgId);
                RptCalcUtilEntity rpt = DB.RptCalcUtils
                    .Include("RPN")
                    .Include("RptOkato")
                    .Include("Okveds")
                    .Include("RptCalcUtilFacts.Okpd")
                    .Include("RptCalcUtilFacts.Tnvd")
                    .Include("RptCalcUtilFacts.GrpGoodsPack")
                    .Include("RptCalcUtilFacts.PackMaterial")
                    .Include("RptCalcUtilFacts.UnitMeasure")
                    .Include("RptCalcUtilFacts.Util")
                    .Include("RptCalcUtilFacts.Rec")
                    .Single(t => t.Id == ExpId);
                worker.ReportProgress(0, new InitializerEventArgs("Отчет Сведения о количестве товаров." + Environment.NewLine +
                    "Наименование организации: " + rpt.SName + Environment.NewLine + "ИНН: " + rpt.Inn + ", КПП: " + rpt.Kpp +
                    ", год: " + rpt.DocYear.ToString(), 0, true, string.Empty));
                orgNode.AppendChild(XmlDoc.ImportNode(GetRptNode<RptCalcUtilEntity>(rpt), true));
                docNode.AppendChild(orgNode);
                AppendLnkOrgs(ref docNode, null, false);
            }
        }
        /// <summary>
        /// Waste object report export. The organization node carries up to two lists of report
        /// objects, each filtered by a StatCodes object type and limited to entries that have
        /// pollutants.
        /// </summary>
        public void ExportObjWaste()
        {
            XmlNode docNode = XmlDoc.SelectSingleNode("DATA_PACKET_NI");
            using (var DB = new MainContext())
            {
                DB.Configuration.AutoDetectChangesEnabled = false;
                DB.Configuration.ProxyCreationEnabled = false;
                OrganizationEntity org = DB.Organizations
                    .Include("Okveds.Okved")
                    .Include("OkatoJur")
                    .Include("Okopf")
                    .Single(t => t.Id == _orgId);
                List<RptObjWasteEntity> oroNode = DB.RptObjWastes
                    .Include("Okato")
                    .Include("OrgPollutants")
                    .Include("OrgPollutants.Waste")
                    .Where(t => t.OrganizationId == org.Id && t.Type == StatCodes.O_TBO && t.OrgPollutants.Any()).ToList();
                // An empty result leaves the property unset, so the serializer output has no
                // element for that list.
                if (oroNode.Any())
                {
                    org.RPT_UTIL_WASTE = oroNode;
                }
                oroNode = DB.RptObjWastes
                    .Include("Okato")
                    .Include("OrgPollutants")
                    .Include("OrgPollutants.Waste")
                    .Where(t => t.OrganizationId == org.Id && t.Type == StatCodes.O_INPUT && t.OrgPollutants.Any()).ToList();
                if (oroNode.Any())
                {
                    org.RPT_COLLECT_WASTE = oroNode;
                }
                worker.ReportProgress(0, new InitializerEventArgs(org.Sname + ", ОКАТО: " + org.OkatoJur.Code +
                    ", Адрес: " + org.AddjIndex + ", " + org.AddrJur + ", " + org.AddjStreet +
                    " , ИНН: " + org.Inn + (String.IsNullOrEmpty(org.Kpp) ? String.Empty : ", КПП: " + org.Kpp), 0, true, string.Empty));
                // GetOrgNode is called directly on an organization loaded here, so this method
                // writes the progress line itself instead of GetOrgNodeById doing it.
                docNode.AppendChild(XmlDoc.ImportNode(GetOrgNode(org), true));
                AppendLnkOrgs(ref docNode, null, false);
            }
        }
        /// <summary>
        /// Waste object export. The object node, including its ORO data, goes straight under the
        /// root with no organization node, and no parent or union organizations are added.
        /// </summary>
        public void ExportCObjWaste()
        {
            using (var DB = new MainContext())
            {
                DB.Configuration.AutoDetectChangesEnabled = false;
                DB.Configuration.ProxyCreationEnabled = false;
                XmlNode docNode = XmlDoc.SelectSingleNode("DATA_PACKET_NI");
                // FirstOrDefault gives null for an unknown Id, and reading Name then throws, which
                // ends the run with an error.
                WasteObjectEntity wasteObj = DB.WasteObjects.Include("Okato").Where(t1 => t1.Id == ExpId).FirstOrDefault();
                worker.ReportProgress(0, new InitializerEventArgs(wasteObj.Name + ", местонахождение: " + wasteObj.Location, 0, true, string.Empty));
                docNode.AppendChild(XmlDoc.ImportNode(GetObjNode(wasteObj, true), true));
                orgCount--;
                objCount++;
            }
        }
        /// <summary>
        /// Inventory export. It writes the emission (20074), discharge (20075) and waste limit
        /// (20107) documents of the main organization that are in force on _date, and the objects
        /// they cover. It then adds transfer-limit organizations with their named objects, followed
        /// by parent and union.
        /// </summary>
        private void ExportDoc()
        {
            List<string> LnkOrgIdList = new List<string>();
            List<string> ObjIdList = new List<string>();
            List<string> lnkObjIdList = new List<string>();
            using (var DB = new MainContext())
            {
                DB.Configuration.AutoDetectChangesEnabled = false;
                DB.Configuration.ProxyCreationEnabled = false;
                XmlNode docNode = XmlDoc.SelectSingleNode("DATA_PACKET_NI");
                XmlNode orgNode = GetOrgNodeById(_orgId);
                foreach (DocEntity doc in DB.Docs
                        .Include("DocObjs.EmissPollutants.OrgPollutant.AeroPollution")
                        .Include("EmissPollutants.OrgPollutant.AeroPollution")
                        .Include("DocObjs.EmissPollutants.EmissPDVYears")
                        .Include("EmissPollutants.EmissPDVYears")
                        .Include("DocObjs.CObject")
                        .Where(t => t.Organization.Id == _orgId && t.IcType == "20074"))
                {
                    // Only documents in force on the export date are included.
                    if (TheBusinessLayer.DocumentCtrlLogic.IsWrk(doc.BeginDate, doc.EndDate, doc.ExtBDate, doc.ExtEDate, doc.StopDate, _date))
                    {
                        worker.ReportProgress(0, new InitializerEventArgs("Разрешение на выброс № " + doc.Number + " от " + doc.Date.ToString("dd.MM.yyyy"), 0, true, string.Empty));
                        orgNode.AppendChild(XmlDoc.ImportNode(GetDocNode(doc, 20074), true));
                        // Union keeps ObjIdList free of repeats across documents.
                        ObjIdList = ObjIdList.Union(DB.DocObjs.Where(t1 => t1.Doc.Id == doc.Id).Select(t2 => t2.CObject.Id).Distinct()).ToList();
                        docCount++;
                    }
                }
                foreach (DocEntity doc in DB.Docs
                        .Include("DocObjs.CObject")
                        .Where(t => t.Organization.Id == _orgId && t.IcType == "20075"))
                {
                    // Discharge permits are checked by document Id and stop date instead of by the
                    // document's own date range.
                    if (TheBusinessLayer.DocumentCtrlLogic.IsWrkDocCobject(doc.Id, doc.StopDate, _date))
                    {
                        foreach (var docobj in doc.DocObjs)
                        {
                            docobj.WaterLimits = DB.WaterLimits.Include("OrgPollutant.AquaPollution").Where(t => t.DocObj.Id == docobj.Id).ToList();
                        }
                        worker.ReportProgress(0, new InitializerEventArgs("Разрешение на сброс № " + doc.Number + " от " + doc.Date.ToString("dd.MM.yyyy"), 0, true, string.Empty));
                        orgNode.AppendChild(XmlDoc.ImportNode(GetDocNode(doc, 20075), true));
                        ObjIdList = ObjIdList.Union(DB.DocObjs.Where(t1 => t1.Doc.Id == doc.Id).Select(t2 => t2.CObject.Id).Distinct()).ToList();
                        docCount++;
                    }
                }
                foreach (DocEntity doc in DB.Docs
                        .Include("DocObjs.WastePollutants.OrgPollutant.Waste")
                        .Include("WastePollutants.OrgPollutant.Waste")
                        .Include("DocObjs.WastePollutants.OrgPollutant.Waste2002")
                        .Include("WastePollutants.OrgPollutant.Waste2002")
                        .Include("DocObjs.WastePollutants.WasteTrLimitYears")
                        .Include("WastePollutants.WasteTrLimitYears")
                        .Include("DocObjs.WastePollutants.WasteLimitYears")
                        .Include("WastePollutants.WasteLimitYears")
                        .Include("DocObjs.WastePollutants.WasteNormies")
                        .Include("WastePollutants.WasteNormies")
                        .Where(t => t.Organization.Id == _orgId && t.IcType == "20107"))
                {
                    if (TheBusinessLayer.DocumentCtrlLogic.IsWrk(doc.BeginDate, doc.EndDate, doc.ExtBDate, doc.ExtEDate, doc.StopDate, _date))
                    {
                        worker.ReportProgress(0, new InitializerEventArgs("Лимит на размещение № " + doc.Number + " от " + doc.Date.ToString("dd.MM.yyyy"), 0, true, string.Empty));
                        orgNode.AppendChild(XmlDoc.ImportNode(GetDocNode(doc, 20107), true));
                        ObjIdList = ObjIdList.Union(DB.DocObjs.Where(t1 => t1.Doc.Id == doc.Id).Select(t2 => t2.CObject.Id).Distinct()).ToList();
                        // Objects named in waste placement limits are added to the main
                        // organization's objects; transfer limits add both the receiving
                        // organization and its object to the linked lists.
                        foreach (WastePollutantEntity wp in DB.WastePollutants.Where(t => t.Doc != null && t.Doc.Id==doc.Id || t.DocObj != null && t.DocObj.Doc.Id==doc.Id))
                        {
                            foreach (var wly in wp.WasteLimitYears)
                            {
                                ObjIdList.Add(wly.CObjectId);
                            }
                            foreach (var twly in wp.WasteTrLimitYears)
                            {                                
                                LnkOrgIdList.Add(twly.OrganizationId);
                                lnkObjIdList.Add(twly.CObjectId);
                            }
                        }
                        docCount++;
                    }
                }
                // The Contains on the Id list is translated into a database IN filter.
                foreach (CObjectEntity obj in DB.CObjects
                         .Include("Okato")
                         .Include("Watershed")
                         .Where(t => ObjIdList.Distinct().Contains(t.Id)))
                {
                    worker.ReportProgress(0, new InitializerEventArgs(obj.Name + ", местонахождение: " + obj.Location, 0, true, string.Empty));
                    orgNode.AppendChild(XmlDoc.ImportNode(GetObjNode(obj, false), true));
                    objCount++;
                }
                docNode.AppendChild(orgNode);
                lnkObjIdList = lnkObjIdList.Distinct().ToList();
                // A linked organization gets only the objects that its transfer limits named, not
                // all of its objects.
                foreach (string lnkOrgId in LnkOrgIdList.Distinct())
                {
                    orgNode = GetOrgNodeById(lnkOrgId);
                    foreach (CObjectEntity obj in DB.CObjects
                         .Include("Okato")
                         .Include("Watershed")
                         .Where(t => t.Organization.Id == lnkOrgId && lnkObjIdList.Contains(t.Id)))
                    {
                        worker.ReportProgress(0, new InitializerEventArgs(obj.Name + ", местонахождение: " + obj.Location, 0, true, string.Empty));
                        orgNode.AppendChild(XmlDoc.ImportNode(GetObjNode(obj, false), true));
                        objCount++;
                    }
                    docNode.AppendChild(orgNode);
                    orgCount++;
                }
                // Parent and union are skipped only when they were already linked through transfer
                // limits.
                OrganizationEntity org = DB.Organizations.Single(t => t.Id == _orgId);
                if (org.ParentId != null && (!LnkOrgIdList.Contains(org.ParentId)))
                {
                    docNode.AppendChild(GetOrgNodeById(org.ParentId));
                    orgCount++;
                }
                if (org.UnionId != null && (!LnkOrgIdList.Contains(org.UnionId)))
                {
                    docNode.AppendChild(GetOrgNodeById(org.UnionId));
                    orgCount++;
                }
            }
        }
        /// <summary>
        /// Emission source export. Objects of production type go directly under the organization,
        /// while other objects and the sources follow in a separate ordered list.
        /// </summary>
        private void ExportPoo()
        {
            using (var DB = new MainContext())
            {
                DB.Configuration.AutoDetectChangesEnabled = false;
                DB.Configuration.ProxyCreationEnabled = false;
                XmlNode docNode = XmlDoc.SelectSingleNode("DATA_PACKET_NI");
                OrganizationEntity org = DB.Organizations
                    .Include("Parent")
                    .Include("Okveds.Okved")
                    .Include("OkatoJur")
                    .Include("Okopf")
                    .Include("SpecificEmisses.OrgPollutant.AeroPollution")
                    .Include("SpecificEmisses.Okved")
                    .Include("ProductionValues.Okpd")
                    .Include("ProductionValues.UnitMeasure")
                    .Include("FuelSulfurs.Fuel")
                    .Single(t => t.Id == _orgId);
                worker.ReportProgress(0, new InitializerEventArgs(org.Sname + ", ОКАТО: " + org.OkatoJur.Code +
                    ", Адрес: " + org.AddjIndex + ", " + org.AddrJur + ", " + org.AddjStreet + ", ИНН: " + org.Inn +
                    (String.IsNullOrEmpty(org.Kpp) ? String.Empty : ", КПП: " + org.Kpp), 0, true, string.Empty));
                // orgNode is imported at once, so object and source nodes can be appended to it
                // during the loops.
                XmlNode orgNode = XmlDoc.ImportNode(GetOrgNode(org), true);       
                List<string> objIdList = new List<string>();
                List<XmlNode> objNodeList = new List<XmlNode>();
                foreach (PooEntity poo in DB.Poos
                    .Include("Okved")
                    .Include("Okato")
                    .Include("CObject.Okato")
                    .Include("GasClean")
                    .Include("PooEmisses.OrgPollutant.AeroPollution")
                    .Include("PooFuels.Fuel")
                    .Where(t => t.Organization.Id == _orgId))
                {
                    // objIdList stops an object from being written twice when several sources
                    // point to it.
                    if (poo.CObject != null && !objIdList.Contains(poo.CObject.Id))
                    {
                        worker.ReportProgress(0, new InitializerEventArgs(poo.CObject.Name + ", местонахождение: " + poo.CObject.Location, 0, true, string.Empty));
                        XmlNode cobjNode = GetObjNode(poo.CObject, false);
                        if (poo.CObject.Type == StatCodes.O_PROD)
                        {
                            orgNode.AppendChild(XmlDoc.ImportNode(cobjNode, true));
                        }
                        else
                        {
                            // Non-production objects are put at the front of the list and sources
                            // at the end, so after the production objects the output has all other
                            // objects before any source.
                            objNodeList.Insert(0, cobjNode); ;
                        }
                        objIdList.Add(poo.CObject.Id);
                        objCount++;
                    }
                    // Single throws unless exactly one kind-21 type matches the source type.
                    worker.ReportProgress(0, new InitializerEventArgs(DB.EnTypes.Single(t => t.Kind == 21 && t.Code == poo.Type).Name + " источник выбросов: " + poo.Note, 0, true, string.Empty));
                    objNodeList.Add(GetPooNode(poo));
                }
                foreach (PonEntity pon in DB.Pons.Include("CObject.Okato").Where(t => t.Organization.Id == _orgId))
                {
                    if (pon.CObject != null && !objIdList.Contains(pon.CObject.Id))
                    {
                        worker.ReportProgress(0, new InitializerEventArgs(pon.CObject.Name + ", местонахождение: " + pon.CObject.Location, 0, true, string.Empty));
                        XmlNode cobjNode = GetObjNode(pon.CObject, false);
                        if (pon.CObject.Type == StatCodes.O_PROD)
                        {
                            orgNode.AppendChild(XmlDoc.ImportNode(cobjNode, true));
                        }
                        else
                        {
                            objNodeList.Insert(0, cobjNode);
                        }
                        objIdList.Add(pon.CObject.Id);
                        objCount++;
                    }
                    worker.ReportProgress(0, new InitializerEventArgs("источник выбросов: " + pon.Note, 0, true, string.Empty));
                    objNodeList.Add(GetPonNode(pon));
                }
                // For example, non-production objects met in the order A then B, followed by
                // sources P1 and P2, are written as B, A, P1, P2.
                foreach (XmlNode obj in objNodeList)
                {
                    orgNode.AppendChild(XmlDoc.ImportNode(obj, true));
                }
                docNode.AppendChild(orgNode);
                AppendLnkOrgs(ref docNode, null, false);
            }
        }
        /// <summary>
        /// Object export. It writes the object with Id ExpId and its direct children, skipping
        /// those under conservation, together with their detail lists. It then adds the emission,
        /// discharge and limit documents that are valid in the current year and that are tied to
        /// those objects or to no object.
        /// </summary>
        private void ExportObjTerr()
        {
            using (var DB = new MainContext())
            {
                DB.Configuration.AutoDetectChangesEnabled = false;
                DB.Configuration.ProxyCreationEnabled = false;
                XmlNode docNode = XmlDoc.SelectSingleNode("DATA_PACKET_NI");
                XmlNode orgNode = GetOrgNodeById(_orgId);
                List<String> DocIdList = new List<string>();
                // The filter matches the object itself and its direct children, excluding those in
                // the conservation state.
                foreach (CObjectEntity obj in DB.CObjects
                        .Include("Okveds")
                        .Include("Okato")
                        .Include("Watershed")
                        .Include("ObjCatClassifCriteries")
                        .Include("Sea")
                        .Where(t => (t.Id == ExpId || t.ParentId == ExpId) && t.Exploitation != StatCodes.F_CONSERVE))
                {
                    worker.ReportProgress(0, new InitializerEventArgs(obj.Name + ", местонахождение: " + obj.Location, 0, true, string.Empty));
                    // Besides documents tied to each object, all documents of the organization
                    // that have no object links are collected.
                    DocIdList = DocIdList.Union(DB.DocObjs.Where(t => t.CObjectId == obj.Id).Select(t => t.DocId)).ToList();
                    DocIdList = DocIdList.Union(DB.Docs.Where(t => t.OrganizationId == obj.OrganizationId && !t.DocObjs.Any()).Select(t => t.Id)).ToList();

                    // These detail lists are loaded one by one because proxies are off and the
                    // objects were loaded without them.
                    obj.Coords = DB.ObjCoords.Where(t => t.CObjectId == obj.Id).ToList();
                    obj.ProductionValues = DB.ProductionValues
                        .Include("Okpd")
                        .Include("UnitMeasure")
                        .Include("ProjUnitMeasure")
                        .Where(t => t.CObjectId == obj.Id)
                        .ToList();
                    obj.TechUses = DB.ObjTechUses.Where(t => t.CObjectId == obj.Id).ToList();
                    obj.ReduceActions = DB.ObjReduceActions.Where(t => t.CObjectId == obj.Id).ToList();
                    obj.DispMeanses = DB.ObjDispMeanses.Include("UnitMeasure").Where(t => t.CObjectId == obj.Id).ToList();
                    obj.ObjMeasurings = DB.ObjMeasurings.Where(t => t.CObjectId == obj.Id).ToList();
                    // Only water, waste and emission-deposit objects get extra typed detail lists;
                    // other types keep the common ones.
                    switch (obj.Type)
                    {
                        case StatCodes.O_WATER:
                            if (obj.WatershedId != null)
                            {
                                obj.Watershed = DB.Watersheds.Find(obj.WatershedId);
                            }
                            (obj as WaterObjectEntity).ORegWaterFacts = DB.ORegWaterFacts.Include("OrgPollutant.AquaPollution").Where(t => t.WaterObjectId == obj.Id).ToList();
                            (obj as WaterObjectEntity).ORegWaterFacts = DB.ORegWaterFacts.Where(t => t.WaterObjectId == obj.Id).ToList();
                            if ((obj as WaterObjectEntity).WaterPurposeId != null)
                            {
                                (obj as WaterObjectEntity).WaterPurpose = DB.WaterPurposes.Single(t => t.Id == (obj as WaterObjectEntity).WaterPurposeId);
                            }
                            if ((obj as WaterObjectEntity).WaterSpeciesId != null)
                            {
                                (obj as WaterObjectEntity).WaterSpecies = DB.WaterSpecieses.Single(t => t.Id == (obj as WaterObjectEntity).WaterSpeciesId);
                            }
                            break;
                        case StatCodes.O_WASTE:
                            (obj as WasteObjectEntity).ORegWasteFacts = DB.ORegWasteFacts.Include("OrgPollutant.Waste").Where(t => t.WasteObjectId == obj.Id).ToList();
                            break;
                        case StatCodes.O_EMISS_DEP:
                            (obj as EmissObjectEntity).ORegEmissFacts = DB.ORegEmissFacts.Include("OrgPollutant.AeroPollution").Where(t => t.EmissObjectId == obj.Id).ToList();
                            break;
                    }
                    orgNode.AppendChild(XmlDoc.ImportNode(GetObjNode(obj, false), true));
                    objCount++;
                }
                List<XmlNode> docNodeList = new List<XmlNode>();
                // The validity window is the current calendar year, not the export date used by
                // ExportDoc.
                DateTime start = new DateTime(DateTime.Now.Year, 1, 1), end = new DateTime(DateTime.Now.Year, 12, 31);
                foreach (DocEntity doc in DB.Docs
                        .Where(t => (t.IcType == "20074" || t.IcType == "20075" || t.IcType == "20107") && DocIdList.Contains(t.Id)))
                {
                    // Discharge permits are judged by their object links, and the other two types
                    // by their own begin, end, extension and stop dates.
                    if (
                        (doc.IcType == "20075" ?
                        TheBusinessLayer.DocumentCtrlLogic.IsWrkDocObjInCalculatePeriod(doc.Id, doc.StopDate, start, end)
                        : TheBusinessLayer.DocumentCtrlLogic.IsWrkInCalculatePeriod(doc.BeginDate, doc.EndDate, doc.ExtBDate, doc.ExtEDate, doc.StopDate, start, end)))
                    {
                        switch (doc.IcType)
                        {
                            case "20074":
                                worker.ReportProgress(0, new InitializerEventArgs("Разрешение на выброс № " + doc.Number + " от " + doc.Date.ToString("dd.MM.yyyy"), 0, true, string.Empty));
                                orgNode.AppendChild(XmlDoc.ImportNode(GetDocNode(doc, 20074), true));
                                break;
                            case "20075":
                                worker.ReportProgress(0, new InitializerEventArgs("Разрешение на сброс № " + doc.Number + " от " + doc.Date.ToString("dd.MM.yyyy"), 0, true, string.Empty));
                                // Discharge permits are inserted at index 0 so the date elements
                                // below can be appended to docNodeList[0]; limits go to the end,
                                // so discharge permits precede limits, while emission permits are
                                // appended directly.
                                docNodeList.Insert(0, XmlDoc.ImportNode(GetDocNode(doc, 20075), true));
                                var docObjs = DB.DocObjs.Where(t => t.DocId == doc.Id);
                                // Discharge permits without object links get no date elements.
                                if (!docObjs.Any())
                                    break;
                                // The earliest DateBeginWO over the permit's objects becomes
                                // DATE_BEGIN; null dates are ignored by Min.
                                DateTime? date = docObjs.Min(t => t.DateBeginWO);
                                if (date != null)
                                {
                                    XmlNode date_begin = XmlDoc.CreateElement("DATE_BEGIN");
                                    date_begin.InnerText = ((DateTime)date).ToString(CommonHelper.XMLDateFormat);
                                    docNodeList[0].AppendChild(date_begin);
                                }
                                // The latest DateEndWO over the permit's objects becomes DATE_END.
                                date = docObjs.Max(t => t.DateEndWO);
                                if (date != null)
                                {
                                    XmlNode date_end = XmlDoc.CreateElement("DATE_END");
                                    date_end.InnerText = ((DateTime)date).ToString(CommonHelper.XMLDateFormat);
                                    docNodeList[0].AppendChild(date_end);
                                }
                                date = docObjs.Min(t => t.ExtBDate);
                                if (date != null)
                                {
                                    XmlNode doc_ext_bdate = XmlDoc.CreateElement("DOC_EXT_BDATE");
                                    doc_ext_bdate.InnerText = ((DateTime)date).ToString(CommonHelper.XMLDateFormat);
                                    docNodeList[0].AppendChild(doc_ext_bdate);
                                }
                                date = docObjs.Max(t => t.ExtEDate);
                                // A missing extension end date leaves the switch here, so
                                // DOC_EXT_EDATE is written only when one exists.
                                if (date == null)
                                    break;
                                XmlNode doc_ext_edate = XmlDoc.CreateElement("DOC_EXT_EDATE");
                                doc_ext_edate.InnerText = ((DateTime)date).ToString(CommonHelper.XMLDateFormat);
                                docNodeList[0].AppendChild(doc_ext_edate);
                                break;
                            case "20107":
                                worker.ReportProgress(0, new InitializerEventArgs("Лимит на размещение № " + doc.Number + " от " + doc.Date.ToString("dd.MM.yyyy"), 0, true, string.Empty));
                                docNodeList.Add(XmlDoc.ImportNode(GetDocNode(doc, 20107), true));
                                break;
                        }
                        // All three document types are counted, whichever list holds their node.
                        docCount++;
                    }
                }
                // These nodes already belong to XmlDoc; ImportNode still makes deep copies, and
                // the copies are what get appended.
                foreach (XmlNode docNode1 in docNodeList)
                {
                    orgNode.AppendChild(XmlDoc.ImportNode(docNode1, true));
                }
                docNode.AppendChild(orgNode);
                AppendLnkOrgs(ref docNode, null, false);
            }
        }
        /// <summary>
        /// Claim export: the main organization holding one claim node built from leading
        /// AttachedFiles values, then parent and union.
        /// </summary>
        private void ExportClaim()
        {
            using (var DB = new MainContext())
            {
                DB.Configuration.AutoDetectChangesEnabled = false;
                DB.Configuration.ProxyCreationEnabled = false;
                XmlNode docNode = XmlDoc.SelectSingleNode("DATA_PACKET_NI");
                XmlNode orgNode = GetOrgNodeById(_orgId);
                // CreateClaimNode removes the value entries, so the packet-level ATTACH in doWork
                // zips only the remaining files.
                XmlNode claimNode = CreateClaimNode(); 
                orgNode.AppendChild(XmlDoc.ImportNode(claimNode, true));
                docNode.AppendChild(orgNode);
                AppendLnkOrgs(ref docNode, null, false);
            }
        }
        /// <summary>
        /// Appends a node for each listed organization, with objects of types 1 to 4 when
        /// includeObjs is true, and then the main organization's parent and union if they are not
        /// yet present. A null list is treated as empty.
        /// </summary>
        private void AppendLnkOrgs(ref XmlNode rootNode, List<string> lnkOrgsList, bool includeObjs)
        {
            if (lnkOrgsList == null)
            {
                lnkOrgsList = new List<string>();
            }
            using (var DB = new MainContext())
            {
                DB.Configuration.AutoDetectChangesEnabled = false; 
                DB.Configuration.ProxyCreationEnabled = false; 
                foreach (string lnkOrgId in lnkOrgsList)
                {
                    XmlNode lnkOrgNode = GetOrgNodeById(lnkOrgId);
                    if (includeObjs == true)
                    {
                        // Object types 1 through 4 are added in type order.
                        for (int i = 1; i < 5; i++)
                        {
                            // The query is run during the foreach, so the captured i has the
                            // current loop value.
                            foreach (CObjectEntity obj in DB.CObjects
                                 .Include("Okato")
                                 .Include("Watershed")
                                 .Where(t => t.Organization.Id == lnkOrgId && t.Type == i))
                            {
                                worker.ReportProgress(0, new InitializerEventArgs(obj.Name + ", местонахождение: " + obj.Location, 0, true, string.Empty));
                                lnkOrgNode.AppendChild(XmlDoc.ImportNode(GetObjNode(obj, false), true));
                                objCount++;
                            }
                        }
                    }
                    // Each listed Id is appended even if it repeats; callers pass lists they have
                    // already passed through Distinct.
                    rootNode.AppendChild(lnkOrgNode);
                    orgCount++;
                }
                List<String> lnkAllOrgsIdList = new List<string>();
                // Parent and union organizations are appended only if no node for them exists yet,
                // checked against all organization nodes already in the packet.
                foreach (XmlNode orgNode in rootNode.ChildNodes)
                {
                    // The Ids come from the ID_ORG child of every root node, including nodes
                    // appended just above.
                    lnkAllOrgsIdList.Add(orgNode["ID_ORG"].InnerText);
                }
                // Find throws nothing for an unknown Id but returns null, and reading ParentId
                // then throws.
                OrganizationEntity org = DB.Organizations.Find(_orgId);
                if (org.ParentId != null && (!lnkAllOrgsIdList.Contains(org.ParentId)))
                {
                    rootNode.AppendChild(GetOrgNodeById(org.ParentId));
                    orgCount++;
                }
                if (org.UnionId != null && (!lnkAllOrgsIdList.Contains(org.UnionId)))
                {
                    rootNode.AppendChild(GetOrgNodeById(org.UnionId));
                    orgCount++;
                }
            }
        }
        #endregion

        #region Приватные методы
        /// <summary>
        /// Creates the packet root with header attributes taken from the fields set by Export. It
        /// must run before any export routine, because they all look up DATA_PACKET_NI.
        /// </summary>
        private void CreateXMLDoc()
        {
            // With PreserveWhitespace true, Save writes the document without adding indentation.
            XmlDoc = new XmlDocument { PreserveWhitespace = true };
            XmlDeclaration xmldecl = XmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement elem = XmlDoc.CreateElement("DATA_PACKET_NI");
            elem.SetAttribute("Version", "1.8");
            // The Program attribute carries the executing assembly's version in three parts.
            elem.SetAttribute("Program", "PelveRel " + Assembly.GetExecutingAssembly().GetName().Version.ToString(3));
            // ExpDate is the current UTC time with a trailing Z, and it feeds into the checksum
            // through the root attributes.
            elem.SetAttribute("ExpDate", DateTime.Now.ToUniversalTime().ToString(CommonHelper.XMLDateFormat + "THH:mm:ssZ"));
            elem.SetAttribute("DocType", _type.ToString());
            // A null agency code is written as an empty string.
            elem.SetAttribute("RPN_TO", _rpnCode.ToString());
            // Types with no year (T_OBJTERR, claims) fall back to the current calendar year in the
            // header.
            elem.SetAttribute("YEAR", (_year == null ? DateTime.Now.Year : (int)_year).ToString());
            // A null period is written as 0; T_INVEST keeps the stored period and report types use
            // 0 explicitly.
            elem.SetAttribute("RPT_PERIOD", ((byte)(_period == null ? 0 : _period)).ToString());
            // For T_OBJTERR the first entry of AttachedFiles is a value for CALC_TYPE, not a file;
            // it is removed right after so the rest can be zipped as attachments. The list passed
            // by the caller is mutated.
            elem.SetAttribute("CALC_TYPE", _type == StatCodes.T_INVEST ? (_isCorrectCalc ? "2" : "1") : (_type == StatCodes.T_OBJTERR ? AttachedFiles[0] : "0"));
            if (_type == StatCodes.T_OBJTERR)
            {
                AttachedFiles.RemoveRange(0, 1);
            }
            // Only calculations have a correction number; every other type writes an empty value.
            elem.SetAttribute("NUMB_COR_RPT", _numbcorrpt.ToString());
            using (var DB = new MainContext())
            {
                DB.Configuration.AutoDetectChangesEnabled = false;
                // Find returns null for an unknown organization, and reading Inn then throws.
                OrganizationEntity org = DB.Organizations.Find(_orgId);
                elem.SetAttribute("INN", org.Inn);
                elem.SetAttribute("KPP", org.Kpp);
                elem.SetAttribute("OGRN", org.Ogrn);
            }
            // The declaration is inserted before a null DocumentElement, which places it first;
            // the root is appended after it, so LastChild of XmlDoc is always DATA_PACKET_NI.
            XmlDoc.InsertBefore(xmldecl, XmlDoc.DocumentElement);
            XmlDoc.AppendChild(elem);
        }
        /// <summary>
        /// Получить узел Организация по Id
        /// </summary>
        /// <param name="id">Id организации</param>
        /// <returns>Xml-узел Organization</returns>
        private XmlNode GetOrgNodeById(string id)
        {
            using (var DB = new MainContext())
            {
                DB.Configuration.AutoDetectChangesEnabled = false;
                DB.Configuration.ProxyCreationEnabled = false;
                OrganizationEntity org = DB.Organizations
                    .Include("Okveds.Okved")
                    .Include("OkatoJur")
                    .Include("OkatoPhis")
                    .Include("Okopf")
                    .Single(t => t.Id == id);
                worker.ReportProgress(0, new InitializerEventArgs(org.Sname + ", ОКАТО: " + org.OkatoJur.Code +
                    ", Адрес: " + org.AddjIndex + ", " + org.AddrJur + ", " + org.AddjStreet + " , ИНН: " + org.Inn +
                    (String.IsNullOrEmpty(org.Kpp) ? String.Empty : ", КПП: " + org.Kpp), 0, true, string.Empty));
                return XmlDoc.ImportNode(GetOrgNode(org), true);
            }
        }
        /// <summary>
        /// Serializes an organization into its own document and adds its stored zip as ATTACH when
        /// one exists. The empty namespace mapping keeps xmlns declarations out of the output.
        /// </summary>
        private XmlNode GetOrgNode(OrganizationEntity org)
        {
            XmlSerializer xs = GetSerializer(typeof(OrganizationEntity));
            StringWriter sww = new StringWriter();
            xs.Serialize(sww, org, new XmlSerializerNamespaces(new[] { new XmlQualifiedName(string.Empty) }));
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.InnerXml = sww.ToString();
            // Organization and document attachments are skipped for T_OBJTERR packets.
            if (_type != StatCodes.T_OBJTERR)
            {
                // The stored attachment is found by the organization Id under AttachPath; when no
                // file exists, no ATTACH is added.
                string fName = CommonHelper.AttachPath + org.Id + ".zip";
                if (File.Exists(fName))
                {
                    AddAttach(xmlDoc, new List<string>() { fName }, false);
                }
            }
            // LastChild is the serialized root element; attachments were appended to it by
            // AddAttach.
            return xmlDoc.LastChild;
        }
        /// <summary>
        /// Builds a full organization node for calculations: emission and discharge documents,
        /// waste licenses, waste limits, technical reports and objects. When IsMainCp is true, the
        /// organizations of transfer limits are also collected into lnkOrgsList, and per-item
        /// progress lines are written.
        /// </summary>
        private XmlNode GetOrgNodeFull(string orgId, ref List<string> lnkOrgsList, bool IsMainCp)
        {
            using (var DB = new MainContext())
            {
                DB.Configuration.AutoDetectChangesEnabled = false;
                DB.Configuration.ProxyCreationEnabled = false;
                OrganizationEntity org = DB.Organizations
                    .Include("Okveds.Okved")
                    .Include("OkatoJur")
                    .Include("OkatoPhis")
                    .Include("Okopf")
                    .Single(t => t.Id == orgId);
                worker.ReportProgress(0, new InitializerEventArgs((IsMainCp ? org.Sname + ", ОКАТО: " + org.OkatoJur.Code +
                                    ", Адрес: " + org.AddjIndex + ", " + org.AddrJur + ", " + org.AddjStreet : "Расчет по филиалу " + org.Sname) +
                    ", ИНН: " + org.Inn + (String.IsNullOrEmpty(org.Kpp) ? String.Empty : ", КПП: " + org.Kpp), 0, true, string.Empty));
                XmlNode orgNode = XmlDoc.ImportNode(GetOrgNode(org), true);
                foreach (DocEntity doc in DB.Docs.Where(t => t.Organization.Id == org.Id && t.IcType == "20074"))
                {
                    // Pollutants at document level and at object level are loaded separately,
                    // because lazy loading is off in this context.
                    doc.EmissPollutants = DB.EmissPollutants.Include("OrgPollutant.AeroPollution").Include("EmissPDVYears").Where(t => t.DocId == doc.Id).ToList();
                    doc.DocObjs = DB.DocObjs.Include("EmissPollutants.OrgPollutant.AeroPollution").Include("EmissPollutants.EmissPDVYears").Where(t => t.DocId == doc.Id).ToList();
                    if (IsMainCp)
                    {
                        worker.ReportProgress(0, new InitializerEventArgs("Разрешение на выброс № " + doc.Number + " от " + doc.Date.ToString("dd.MM.yyyy"), 0, true, string.Empty));
                    }
                    orgNode.AppendChild(XmlDoc.ImportNode(GetDocNode(doc, 20074), true));
                    docCount++;
                }
                foreach (DocEntity doc in DB.Docs.Include("DocObjs.CObject").Where(t => t.Organization.Id == org.Id && t.IcType == "20075"))
                {
                    foreach (var docobj in doc.DocObjs)
                    {
                        docobj.WaterLimits = DB.WaterLimits.Include("OrgPollutant.AquaPollution").Where(t => t.DocObj.Id == docobj.Id).ToList();
                    }
                    if (IsMainCp)
                    {
                        worker.ReportProgress(0, new InitializerEventArgs("Разрешение на сброс № " + doc.Number + " от " + doc.Date.ToString("dd.MM.yyyy"), 0, true, string.Empty));
                    }
                    orgNode.AppendChild(XmlDoc.ImportNode(GetDocNode(doc, 20075), true));
                    docCount++;
                }
                // Licenses are selected by _orgId, not by the orgId argument, so for a branch call
                // they still come from the main organization.
                foreach (DocEntity doc in DB.Docs.Where(t => t.Organization.Id == _orgId && t.IcType == "20170"))
                {
                    worker.ReportProgress(0, new InitializerEventArgs("Лицензия на деятельность с отходами № " + doc.Number + " от " + doc.Date.ToString("dd.MM.yyyy"), 0, true, string.Empty));
                    orgNode.AppendChild(XmlDoc.ImportNode(GetLicDocNode(doc), true));
                    docCount++;
                }
                if (IsMainCp)
                {
                    // Transfer limit years are gathered from pollutants tied to the document
                    // directly and from those tied through document objects, and Union joins them.
                    List<WasteTrLimitYearEntity> twlyList = DB.WasteTrLimitYears.Include("CObject").Where(w => w.WastePollutant.Doc.Organization.Id == org.Id && w.WastePollutant.Doc.IcType == "20107").ToList();
                    twlyList = twlyList.Union(DB.WasteTrLimitYears.Include("CObject").Where(w => w.WastePollutant.DocObj.Doc.Organization.Id == org.Id && w.WastePollutant.DocObj.Doc.IcType == "20107").ToList()).ToList();
                    lnkOrgsList = lnkOrgsList.Union(twlyList.Select(sel => sel.OrganizationId).ToList()).ToList();
                    // Both the receiving organization and the organization owning the named object
                    // are linked.
                    lnkOrgsList = lnkOrgsList.Union(twlyList.Select(sel => sel.CObject.OrganizationId).ToList()).ToList();
                }
                foreach (DocEntity doc in DB.Docs
                       .Include("DocObjs.WastePollutants.OrgPollutant.Waste")
                       .Include("WastePollutants.OrgPollutant.Waste")
                       .Include("DocObjs.WastePollutants.OrgPollutant.Waste2002")
                       .Include("WastePollutants.OrgPollutant.Waste2002")
                       .Include("DocObjs.WastePollutants.WasteTrLimitYears")
                       .Include("WastePollutants.WasteTrLimitYears")
                       .Include("DocObjs.WastePollutants.WasteLimitYears")
                       .Include("WastePollutants.WasteLimitYears")
                       .Include("DocObjs.WastePollutants.WasteNormies")
                       .Include("WastePollutants.WasteNormies")
                       .Where(t => t.Organization.Id == org.Id && t.IcType == "20107"))
                {
                    // The result is discarded; this only walks the loaded graph.
                    doc.DocObjs.Select(t => t.WastePollutants.Select(t1 => t1.WasteTrLimitYears.Select(t2 => t2.Organization.Id))).ToList();
                    if (IsMainCp)
                    {
                        worker.ReportProgress(0, new InitializerEventArgs("Лимит на размещение № " + doc.Number + " от " + doc.Date.ToString("dd.MM.yyyy"), 0, true, string.Empty));
                    }
                    orgNode.AppendChild(XmlDoc.ImportNode(GetDocNode(doc, 20107), true));
                    docCount++;
                }
                foreach (RptTechWasteEntity rpt in DB.RptTechWastes.Include("Okveds").Include("RptTechWasteDocs.Doc").Where(t => t.Organization.Id == org.Id))
                {
                    if (IsMainCp)
                    {
                        worker.ReportProgress(0, new InitializerEventArgs("Технический отчет № " + rpt.RptRegNum + " от " + rpt.DOC_DATE, 0, true, string.Empty));
                    }
                    // Each technical report is serialized as its own node and counted as a
                    // document.
                    orgNode.AppendChild(XmlDoc.ImportNode(GetRptNode<RptTechWasteEntity>(rpt), true));
                    docCount++;
                }
                // Objects are added by type from O_PROD up to 4 in type order.
                for (byte i = StatCodes.O_PROD; i < 5; i++)
                {
                    foreach (CObjectEntity obj in DB.CObjects
                       .Include("Okato")
                       .Include("Watershed")
                       .Where(t => t.Organization.Id == org.Id && t.Type == i))
                    {
                        if (IsMainCp)
                        {
                            worker.ReportProgress(0, new InitializerEventArgs(obj.Name + ", местонахождение: " + obj.Location, 0, true, string.Empty));
                        }
                        orgNode.AppendChild(XmlDoc.ImportNode(GetObjNode(obj, false), true));
                        objCount++;
                    }
                }
                return orgNode;
            }
        }
        /// <summary>
        /// Serializes a document and renames the root, the Id and every DOC_OBJ child to the names
        /// for the given type code. Types 20074 and unlisted codes keep the emission names.
        /// </summary>
        private XmlNode GetDocNode(DocEntity doc, int type)
        {
            XmlSerializer xs = GetSerializer(typeof(DocEntity));
            StringWriter sw = new StringWriter();
            xs.Serialize(sw, doc, new XmlSerializerNamespaces(new[] { new XmlQualifiedName(string.Empty) }));
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.InnerXml = sw.ToString();
            string docNodeName = "EMISSION_DOC";
            string idDocNodeName = "ID_ED";
            string objDocNodeName = "OBJ_EMISS_DOC";
            string idObjDocNodeName = "ID_EO";
            switch (type)
            {
                case 20075:
                    docNodeName = "WATER_DOC";
                    idDocNodeName = "ID_WD";
                    objDocNodeName = "OBJ_WATER_DOC";
                    idObjDocNodeName = "ID_WO";
                    break;
                case 20107:
                    docNodeName = "WASTE_DOC";
                    idDocNodeName = "ID_WSD";
                    // Waste documents keep the object Id element name from the default, ID_EO.
                    objDocNodeName = "OBJ_WASTE_DOC";
                    break;
                case 20170:
                    docNodeName = "LICENSE_DOC";
                    idDocNodeName = "ID_LIC";
                    break;
                case 20084:
                    docNodeName = "AGR_DOC";
                    idDocNodeName = "ID_AGR";
                    break;
                case 20085:
                case 20191:
                    docNodeName = "ACT_DOC";
                    idDocNodeName = "ID_ACT";
                    break;
                case 20192:
                    docNodeName = "GEE_DOC";
                    idDocNodeName = "ID_GEE";
                    break;
            }
            XmlNode rootDoc = xmlDoc.SelectSingleNode("DocEntity");
            if (rootDoc != null)
            {
                // The root is renamed first, and its Id child is then found and renamed on the
                // node that is returned.
                Common.XmlNodeRename(Common.XmlNodeRename(rootDoc, docNodeName).SelectSingleNode("Id"), idDocNodeName);
            }
            // Each DOC_OBJ is renamed in turn; the loop re-queries because a renamed node no
            // longer matches, ending when none remain.
            rootDoc = xmlDoc.SelectSingleNode(docNodeName).SelectSingleNode("DOC_OBJ");
            while (rootDoc != null)
            {
                Common.XmlNodeRename(Common.XmlNodeRename(rootDoc, objDocNodeName).SelectSingleNode("ObjId"), idObjDocNodeName);
                rootDoc = xmlDoc.SelectSingleNode(docNodeName).SelectSingleNode("DOC_OBJ");
            }
            // Stored document zips, named by document Id, are attached only outside T_OBJTERR.
            if (_type != StatCodes.T_OBJTERR)
            {
                string fName = CommonHelper.AttachPath + doc.Id + ".zip";
                if (File.Exists(fName))
                {
                    AddAttach(xmlDoc, new List<string>() { fName }, false);
                }

            }
            return xmlDoc.LastChild;
        }
        /// <summary>
        /// Writes a license as WASTE_LIC with ID_LIC; MSP export and GetOrgNodeFull use this form.
        /// </summary>
        private XmlNode GetLicDocNode(DocEntity doc)
        {
            XmlSerializer xs = GetSerializer(typeof(DocEntity));
            StringWriter sw = new StringWriter();
            xs.Serialize(sw, doc, new XmlSerializerNamespaces(new[] { new XmlQualifiedName(string.Empty) }));
            XmlDocument xmlDoc = new XmlDocument { InnerXml = sw.ToString() };
            XmlNode rootDoc = xmlDoc.SelectSingleNode("DocEntity");
            if (rootDoc != null)
            {
                Common.XmlNodeRename(Common.XmlNodeRename(rootDoc, "WASTE_LIC").SelectSingleNode("Id"), "ID_LIC");
            }
            return xmlDoc.LastChild;
        }
        /// <summary>
        /// Writes an agreement as WASTE_DOG with ID_DOG, which differs from GetDocNode's AGR_DOC
        /// naming for 20084.
        /// </summary>
        private XmlNode GetAgrDocNode(DocEntity doc)
        {
            XmlSerializer xs = GetSerializer(typeof(DocEntity));
            StringWriter sw = new StringWriter();
            xs.Serialize(sw, doc, new XmlSerializerNamespaces(new[] { new XmlQualifiedName(string.Empty) }));
            XmlDocument xmlDoc = new XmlDocument {InnerXml = sw.ToString()};
            XmlNode rootDoc = xmlDoc.SelectSingleNode("DocEntity");
            if (rootDoc != null)
            {
                Common.XmlNodeRename(Common.XmlNodeRename(rootDoc, "WASTE_DOG").SelectSingleNode("Id"), "ID_DOG");
            }
            return xmlDoc.LastChild;
        }
        /// <summary>
        /// Serializes an object with a serializer for its runtime type, then renames the root, Id,
        /// Name and Location to the names for obj.Type. Type 3 objects may also carry ORO data.
        /// </summary>
        private XmlNode GetObjNode(CObjectEntity obj, bool includeORO)
        {
            XmlSerializer xs = GetSerializer(obj.GetType());
            StringWriter sw = new StringWriter();
            xs.Serialize(sw, obj, new XmlSerializerNamespaces(new[] { new XmlQualifiedName(string.Empty) }));
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.InnerXml = sw.ToString();
            string objNodeName = "CObjectEntity";
            string vObjNodeName = "EMISS_OBJECT";
            string idObjNodeName = "ID_EO";
            string nameObjNodeName = "NAME_EO";
            string adrObjNodeName = "ADDR_EO";
            // Types 2, 3 and 4 have their own names; any other type keeps the defaults, written as
            // EMISS_OBJECT with ID_EO, NAME_EO and ADDR_EO.
            switch (obj.Type)
            {
                case 2:
                    objNodeName = "WaterObjectEntity";
                    vObjNodeName = "WATER_OBJECT";
                    idObjNodeName = "ID_WO";
                    nameObjNodeName = "NAME_WO";
                    adrObjNodeName = "ADDR_WO";
                    break;
                case 3:
                    objNodeName = "WasteObjectEntity";
                    vObjNodeName = "WASTE_OBJECT";
                    idObjNodeName = "ID_WSO";
                    nameObjNodeName = "NAME_WSO";
                    adrObjNodeName = "ADDR_WSO";
                    if (includeORO == true)
                    {
                        // The ORO node is appended to the serialized root before the renaming
                        // below.
                        xmlDoc.LastChild.AppendChild(xmlDoc.ImportNode(GetObjWasteNode(obj.Id), true));
                    }
                    break;
                case 4:
                    objNodeName = "EmissObjectEntity";
                    vObjNodeName = "EMISS_DEP_OBJECT";
                    idObjNodeName = "ID_EDO";
                    nameObjNodeName = "NAME_EDO";
                    adrObjNodeName = "ADDR_EDO";
                    break;
            }
            // The serializer root name is the runtime type name, selected here by obj.Type; a type
            // value outside 1..4 that is not a plain CObjectEntity makes the select return null
            // and this throws.
            Common.XmlNodeRename(Common.XmlNodeRename(xmlDoc.SelectSingleNode(objNodeName), vObjNodeName).SelectSingleNode("Id"), idObjNodeName);
            // Name and Location are found under the renamed root.
            Common.XmlNodeRename(xmlDoc.SelectSingleNode(vObjNodeName).SelectSingleNode("Name"), nameObjNodeName);
            Common.XmlNodeRename(xmlDoc.SelectSingleNode(vObjNodeName).SelectSingleNode("Location"), adrObjNodeName);
            return xmlDoc.LastChild;
        }
        /// <summary>
        /// Serializes the ORO data of one object. OroData.GetData loads it by object Id before
        /// serialization.
        /// </summary>
        private XmlNode GetObjWasteNode(string objId)
        {
            XmlSerializer xs = GetSerializer(typeof(OroData));
            StringWriter sw = new StringWriter();
            OroData OroData = new OroData();
            OroData.GetData(objId);
            xs.Serialize(sw, OroData, new XmlSerializerNamespaces(new[] { new XmlQualifiedName(string.Empty) }));
            XmlDocument xmlDoc = new XmlDocument { InnerXml = sw.ToString() };
            return xmlDoc.LastChild;
        }
        /// <summary>
        /// Serializes any report with the serializer for the static type T and returns the root
        /// element of that separate document.
        /// </summary>
        private XmlNode GetRptNode<T>(T rpt)
        {
            XmlSerializer xs = GetSerializer(typeof(T));
            StringWriter sw = new StringWriter();
            xs.Serialize(sw, rpt, new XmlSerializerNamespaces(new[] { new XmlQualifiedName(string.Empty) }));
            XmlDocument xmlDoc = new XmlDocument { InnerXml = sw.ToString() };
            return xmlDoc.LastChild;
        }
        /// <summary>
        /// Serializes the calculation together with every collection prepared by ExportCP.
        /// </summary>
        private XmlNode GetCalcNode(CalcPaymentEntity cp)
        {
            XmlSerializer xs = GetSerializer(typeof(CalcPaymentEntity));
            StringWriter sw = new StringWriter();
            xs.Serialize(sw, cp, new XmlSerializerNamespaces(new[] { new XmlQualifiedName(string.Empty) }));
            XmlDocument xmlDoc = new XmlDocument { InnerXml = sw.ToString() };
            return xmlDoc.LastChild;
        }
        /// <summary>
        /// Serializes one emission source. The node stays in its own document until ExportPoo
        /// imports it.
        /// </summary>
        private XmlNode GetPooNode(PooEntity poo)
        {
            XmlSerializer xs = GetSerializer(typeof(PooEntity));
            StringWriter sw = new StringWriter();
            xs.Serialize(sw, poo, new XmlSerializerNamespaces(new[] { new XmlQualifiedName(string.Empty) }));
            XmlDocument xmlDoc = new XmlDocument { InnerXml = sw.ToString() };
            return xmlDoc.LastChild;
        }
        /// <summary>
        /// Serializes one source of the Pon kind. Its node is imported later in the same way as Poo
        /// nodes.
        /// </summary>
        private XmlNode GetPonNode(PonEntity pon)
        {
            XmlSerializer xs = GetSerializer(typeof(PonEntity));
            StringWriter sw = new StringWriter();
            xs.Serialize(sw, pon, new XmlSerializerNamespaces(new[] { new XmlQualifiedName(string.Empty) }));
            XmlDocument xmlDoc = new XmlDocument { InnerXml = sw.ToString() };
            return xmlDoc.LastChild;
        }
        /// <summary>
        /// Builds the claim element for the claim types in a separate document; ExportClaim imports
        /// it. Other types return null.
        /// </summary>
        private XmlNode CreateClaimNode()
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement claimNode = null;
            switch (_type)
            {
                case StatCodes.T_RECCOMPLAINTCLAIM:
                    claimNode = xmlDoc.CreateElement("DOC_INVEST");
                    claimNode.AppendChild(xmlDoc.CreateElement("ACT_NO"));
                    // For claim types the leading entries of AttachedFiles carry field values (2,
                    // 5 or 1 of them) and are removed here before AddAttach runs on the remainder;
                    // the caller must supply at least that many entries or indexing throws.
                    claimNode.ChildNodes[0].InnerText = AttachedFiles[0];
                    claimNode.AppendChild(xmlDoc.CreateElement("ACT_DATE"));
                    // ACT_DATE is the export date in the packet date format.
                    claimNode.ChildNodes[1].InnerText = _date.ToString(CommonHelper.XMLDateFormat);
                    claimNode.AppendChild(xmlDoc.CreateElement("CALC_SUMM"));
                    claimNode.ChildNodes[2].InnerText = AttachedFiles[1];
                    AttachedFiles.RemoveRange(0, 2);
                    break;
                case StatCodes.T_RECCONFLICTCLAIM:
                    claimNode = xmlDoc.CreateElement("DOC_RECLAIM");
                    claimNode.AppendChild(xmlDoc.CreateElement("PAYMENT_NO"));
                    claimNode.AppendChild(xmlDoc.CreateElement("CALC_NO"));
                    claimNode.AppendChild(xmlDoc.CreateElement("REASON"));
                    claimNode.AppendChild(xmlDoc.CreateElement("ATTACH_Q"));
                    claimNode.AppendChild(xmlDoc.CreateElement("CLAIM_SUMM"));
                    // The five values fill PAYMENT_NO, CALC_NO, REASON, ATTACH_Q and CLAIM_SUMM in
                    // that order, matching the order of the elements appended above.
                    for (int i = 0; i < 5; i++)
                    {
                        claimNode.ChildNodes[i].InnerText = AttachedFiles[i];
                    }
                    AttachedFiles.RemoveRange(0, 5);
                    break;
                case StatCodes.T_RECACTIVEMETHOD:
                    claimNode = xmlDoc.CreateElement("DOC_ACTME");
                    claimNode.AppendChild(xmlDoc.CreateElement("ACT_METH"));
                    claimNode.ChildNodes[0].InnerText = AttachedFiles[0];
                    AttachedFiles.RemoveRange(0, 1);
                    break;
            }
            return claimNode;
        }
        /// <summary>
        /// Returns the cached serializer for a type, creating it on first use. Only the worker
        /// thread calls it.
        /// </summary>
        private XmlSerializer GetSerializer(Type t)
        {
            // Serializers are cached by type name because building an XmlSerializer is expensive
            // and the same types are serialized many times per export.
            if (!SerializerDict.ContainsKey(t.ToString()))
            {
                XmlSerializer xs = new XmlSerializer(t);
                SerializerDict.Add(t.ToString(), xs);
            }
            return SerializerDict[t.ToString()];
        }
        /// <summary>
        /// Base64-encodes either a new zip of several files or one existing file, and appends it as
        /// ATTACH to the given document's last child, which is the root element in every caller.
        /// </summary>
        private void AddAttach(XmlDocument xmlDoc, List<string> fNames, bool compress)
        {
            // Empty or null lists add no ATTACH node at all.
            if (fNames == null || fNames.Count == 0) return;
            XmlNode attachNode = xmlDoc.CreateNode(XmlNodeType.Element, "ATTACH", "");
            MemoryStream readMemoryStream = new MemoryStream();
            if (compress == true)
            {
                // Packet attachments are zipped at maximum level with each entry named by file
                // name only; files with the same name in different folders produce duplicate
                // entries.
                ICSharpCode.SharpZipLib.Zip.ZipOutputStream ZipStream = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(readMemoryStream);
                ZipStream.SetLevel(9);
                foreach (string fName in fNames)
                {
                    // OpenRead throws for a missing path, which ends the whole run with an error.
                    using (System.IO.FileStream fStream = System.IO.File.OpenRead(fName))
                    {
                        ZipStream.PutNextEntry(new ICSharpCode.SharpZipLib.Zip.ZipEntry(Path.GetFileName(fName)));
                        fStream.CopyTo(ZipStream);
                        ZipStream.CloseEntry();
                    }
                }
                // Closing the zip stream writes the central directory. ToArray below still works
                // even if the memory stream was closed with it.
                ZipStream.Close();
            }
            else
            {
                // Without compression only the first file is used; callers pass a single ready
                // zip.
                System.IO.File.OpenRead(fNames[0]).CopyTo(readMemoryStream);
            }
            // The whole attachment is held in memory and as a Base64 string inside the packet.
            attachNode.InnerText = Convert.ToBase64String(readMemoryStream.ToArray());
            readMemoryStream.Close();
            xmlDoc.LastChild.AppendChild(attachNode);
        }
        /// <summary>
        /// Composes the file name from parts in this order: OKATO prefix, type code, short
        /// organization name, year, period name, correction mark, timestamp and extension. For
        /// example, codes 45 and 46 for a corrective calculation of "A/B" give
        /// "45-46_рсч_AB_&lt;year&gt;_&lt;period&gt;_кор_&lt;timestamp&gt;.xms".
        /// </summary>
        private string GetFileName()
        {
            FileName = String.Empty;

            using (var DB = new MainContext())
            {
                DB.Configuration.AutoDetectChangesEnabled = false;
                // GetOkatosByRPN receives a selector that projects the agency's OKATO entries to
                // their codes.
                foreach (string code in TheBusinessLayer.GeneralLogic.GetOkatosByRPN(_rpnId, t => t.Select(a => a.Code)))
                {
                    // Each OKATO code of the agency contributes its first two characters, e.g.
                    // codes 45..., 46... give "45-46_".
                    FileName += code.Substring(0, 2) + "-";
                }
                // When the agency has no OKATO codes, the name starts directly with the type part.
                if (!String.IsNullOrEmpty(FileName))
                {
                    FileName = FileName.TrimEnd(new char[] { '-' }) + "_";
                }
                switch (_type)
                {
                    case StatCodes.T_INVEST:
                        FileName += "рсч_";
                        break;
                    case StatCodes.T_WASTE:
                        FileName += "оро_";
                        break;
                    case StatCodes.T_1TP:
                        FileName += "2тпо_";
                        break;
                    case StatCodes.T_MSP:
                        FileName += "мсп_";
                        break;
                    case StatCodes.T_DOCUMENT:
                        FileName += "инв_";
                        break;
                    case StatCodes.T_POO:
                        FileName += "ист_";
                        break;
                    case StatCodes.T_RESOURCE:
                        FileName += "рэс_";
                        break;
                    case StatCodes.T_VOLUME:
                        FileName += "дкт_";
                        break;
                    case StatCodes.T_VOLUTIL:
                        FileName += "утл_";
                        break;
                    case StatCodes.T_MTO:
                        FileName += "мто_";
                        break;
                    case StatCodes.T_OBJTERR:
                        FileName += "онв_";
                        break;
                    case StatCodes.T_RECCOMPLAINTCLAIM:
                        FileName += "звз_";
                        break;
                    case StatCodes.T_RECCONFLICTCLAIM:
                        FileName += "звв_";
                        break;
                    case StatCodes.T_RECACTIVEMETHOD:
                        FileName += "звс_";
                        break;
                    case StatCodes.T_2TPR:
                        FileName += "2тпр_";
                        break;
                }
                // Characters invalid in Windows file names are removed and the name is cut to 25
                // characters.
                string orgShortName = Regex.Replace(DB.Organizations.Find(_orgId).Sname.Trim(), @"[/?\\:*""><|]", string.Empty, RegexOptions.Compiled);
                FileName += orgShortName.Length > 25 ? orgShortName.Substring(0, 25) : orgShortName;
                FileName += "_";
                // _year is a nullable short, so ToString gives the plain number.
                if (_year != null)
                {
                    FileName += _year.ToString() + "_";
                }
                if (_period != null)
                {
                    // Period name is looked up in the kind-7 type list; a missing entry throws on
                    // FirstOrDefault().Name.
                    FileName += TheBusinessLayer.GeneralLogic.GetEntypes(
                        list => list
                        .Where(a => a.Code == (_period)), 7).FirstOrDefault().Name + "_";
                }
            }
            // Only calculations get the correction mark, even though T_OBJTERR can also set
            // _isCorrectCalc.
            if (_isCorrectCalc == true && _type == StatCodes.T_INVEST)
            {
                FileName += "кор_";
            }

            // The extension records whether the packet was signed and encrypted: .xms with a
            // certificate, .xml without.
            FileName += DateTime.Now.ToString("dd-MM-yyyy_HH-mm-ss") + (UserCert == null ? ".xml" : ".xms");

            return FileName;
        }
        /// <summary>
        /// Builds the start text from the organization name, the year and the period name. Each
        /// part is included only when its field is set.
        /// </summary>
        private string GetParametersStr()
        {
            string str = string.Empty;
            using (var DB = new MainContext())
            {
                DB.Configuration.AutoDetectChangesEnabled = false;
                if (_orgId != null)
                {
                    str = "Организация: " + DB.Organizations.Find(_orgId).Sname + Environment.NewLine;
                }
                if (_year != null)
                {
                    str += "Год: " + _year.ToString() + Environment.NewLine;
                }
                if (_period != null)
                {
                    // FirstOrDefault().Name throws when no kind-7 type matches the period code,
                    // which ends the run before any packet is built.
                    str += "Период: " + DB.EnTypes.Where(t => t.Kind == 7 && t.Code == _period).FirstOrDefault().Name + Environment.NewLine;
                }
            }
            return str;
        }
        #endregion
    }
}
