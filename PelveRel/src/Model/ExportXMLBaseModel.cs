/*
 * Backs the XML export window. It collects what to export (Type, ExpId, RPNId, DocDate and
 * AttachedFiles), the target folder FilePath and an optional signing certificate, and passes them
 * to the business layer's ExportXMLLogic. ExportBase attaches handlers to the logic's
 * ProgressReported and Completed events before starting, and ExportCompleted removes them and
 * re-enables the button. Progress text builds up in Log, and a progress value of 99 pauses the run
 * for an HTML preview and a confirmation. Choosing a certificate also switches on encryption and
 * stores the certificate's serial number in user settings.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DalsaZo;
using DalsaZo.ApplicationFacade;
using DevExpress.Xpf.Core;
using DraroRo;
using FenbeZa.BusinessLayer.ApplicationFacade;
using PelveRel.Properties;
using PelveRel.View;

namespace PelveRel.Model
{
    /// <summary>
    /// База моделей окна выгрузки в XML (frmExportXML): что выгружается (Type, ExpId), куда (FilePath),
    /// сертификат подписи и ход выгрузки (Log). Выгрузку выполняет ExportXMLLogic.
    /// </summary>
    public class ExportXMLBaseModel : ModelBase
    {
        private string _Title, _Inn, _Descr, _RPNId, _CertInfo, _Log, _FilePath;
        private string _ExpId;
        private DateTime _DocDate;
        private X509Certificate2 _Cert;
        private bool _IsEnableExport, _IsEncrypt;
        private List<string> _AttachedFiles;
        private ICommand _Export;

        /// <param name="type">Вид выгрузки (StatCodes)</param>
        public ExportXMLBaseModel(byte type)
        {
            // The window opens with today's date (time cut off), the desktop folder and an enabled
            // export button. The Export command is not created here and stays null until it is
            // assigned.
            Type = type;
            DocDate = DateTime.Now.Date;
            FilePath = CommonHelper.DesktopPath;
            IsEnableExport = true;
            SelectCert = new RelayCommand(selectCert);
            SelectPath = new RelayCommand(selectPath);
        }

        /// <summary>Вид выгрузки (StatCodes)</summary>
        public byte Type { get; private set; }

        /// <summary>Идентификатор выгружаемого расчета, отчета, объекта или организации</summary>
        public string ExpId { get { return _ExpId; } set { if (_ExpId != value) { _ExpId = value; RaisePropertyChanged("ExpId"); } } }
        public string Title { get { return _Title; } set { if (_Title != value) { _Title = value; RaisePropertyChanged("Title"); } } }
        /// <summary>ИНН плательщика: по нему отбираются сертификаты подписи</summary>
        public string Inn { get { return _Inn; } set { if (_Inn != value) { _Inn = value; RaisePropertyChanged("Inn"); } } }
        public string Descr { get { return _Descr; } set { if (_Descr != value) { _Descr = value; RaisePropertyChanged("Descr"); } } }
        public DateTime DocDate { get { return _DocDate; } set { if (_DocDate != value) { _DocDate = value; RaisePropertyChanged("DocDate"); } } }
        public string RPNId { get { return _RPNId; } set { if (_RPNId != value) { _RPNId = value; RaisePropertyChanged("RPNId"); } } }
        public string CertInfo { get { return _CertInfo; } set { if (_CertInfo != value) { _CertInfo = value; RaisePropertyChanged("CertInfo"); } } }
        /// <summary>Папка выгрузки (с разделителем в конце)</summary>
        public string FilePath { get { return _FilePath; } set { if (_FilePath != value) { _FilePath = value; RaisePropertyChanged("FilePath"); } } }
        /// <summary>Ход выгрузки</summary>
        public string Log { get { return _Log; } set { if (_Log != value) { _Log = value; RaisePropertyChanged("Log"); } } }
        public bool IsEnableExport { get { return _IsEnableExport; } set { if (_IsEnableExport != value) { _IsEnableExport = value; RaisePropertyChanged("IsEnableExport"); } } }
        /// <summary>Подписать и зашифровать файл (нужен сертификат Cert)</summary>
        public bool IsEncrypt { get { return _IsEncrypt; } set { if (_IsEncrypt != value) { _IsEncrypt = value; RaisePropertyChanged("IsEncrypt"); } } }
        /// <summary>Вложения; виды 20-23 ставят в начало списка значения формы</summary>
        public List<string> AttachedFiles { get { return _AttachedFiles; } set { if (_AttachedFiles != value) { _AttachedFiles = value; RaisePropertyChanged("AttachedFiles"); } } }

        /// <summary>Сертификат подписи; с ним файл подписывается и шифруется</summary>
        public X509Certificate2 Cert
        {
            get { return _Cert; }
            set
            {
                // IsEncrypt follows the certificate: setting one turns encryption on, and clearing
                // it turns encryption off. IsEncrypt changes and raises its own notification
                // before Cert is announced.
                if (_Cert != value)
                {
                    _Cert = value;
                    IsEncrypt = value != null;
                    RaisePropertyChanged("Cert");
                }
            }
        }

        public ICommand Export { get { return _Export; } set { if (_Export != value) { _Export = value; RaisePropertyChanged("Export"); } } }
        public ICommand SelectCert { get; private set; }
        public ICommand SelectPath { get; private set; }

        /// <summary>
        /// Выбор сертификата подписи из действующих сертификатов с ИНН плательщика; серийный номер запоминается в настройках.
        /// </summary>
        private void selectCert(object param)
        {
            // The dialog offers only the certificates that GetCertificates returns for Inn, and it
            // allows a single choice. Cancelling it gives an empty collection, which leaves Cert,
            // CertInfo and the saved serial unchanged.
            var certs = X509Certificate2UI.SelectFromCollection(CryptoLogic.GetCertificates(Inn), "Сертификаты", "Выберите сертификат для подписи", X509SelectionFlag.SingleSelection);
            if (certs.Count == 0) return;
            Cert = certs[0];
            CertInfo = CryptoLogic.GetCertInfo(Cert);
            Settings.Default.CertificateSerial = Cert.SerialNumber;
            Settings.Default.Save();
        }

        private void selectPath(object param)
        {
            var dialog = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = FilePath };
            // Trailing separators are trimmed and exactly one is added, so "C:\Out" and "C:\Out\"
            // both become "C:\Out\", as FilePath requires.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                FilePath = dialog.SelectedPath.TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Запускает выгрузку. Перед подписью показывается просмотр выгружаемых данных; выгрузка продолжается после подтверждения.
        /// </summary>
        public void ExportBase()
        {
            // IsEncrypt can be ticked by hand without a certificate, so this is checked before
            // anything changes. The run stops with an error box and the button stays enabled.
            if (IsEncrypt && Cert == null)
            {
                DXMessageBox.Show("Не выбран сертификат для подписи.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // The button is disabled and the log cleared before the run. ExportCompleted is the
            // place that enables the button again.
            IsEnableExport = false;
            Log = string.Empty;
            var logic = TheBusinessLayer.ExportXMLLogic;
            // Handlers are attached before Export is called, so progress or completion raised
            // during the call is not missed.
            logic.ProgressReported += ExportProgressReported;
            logic.Completed += ExportCompleted;
            try
            {
                // The certificate is passed only when IsEncrypt is on; a chosen certificate with
                // encryption unticked passes null.
                logic.Export(Type, ExpId, RPNId, DocDate, FilePath, IsEncrypt ? Cert : null, AttachedFiles);
            }
            catch (Exception ex)
            {
                // A thrown exception is routed through ExportCompleted with its message, so the
                // same cleanup runs: the handlers are detached and the button is enabled again.
                ExportCompleted(logic, new InitializerEventArgs(null, 0, false, ex.Message));
            }
        }

        private void ExportProgressReported(object sender, InitializerEventArgs e)
        {
            // Ход 99 - просмотр выгружаемых данных (HTML); выгрузка ждет Resume.
            if (e.Progress != 99)
            {
                // Ordinary progress steps append their text to Log exactly as given, with no
                // separator added.
                Log += e.Stage;
                return;
            }
            var logic = (IExportXMLLogic)sender;
            // At progress 99 the stage text is shown in a WebBrowser inside a modal preview window
            // owned by the main window.
            var browser = new WebBrowser();
            browser.NavigateToString(e.Stage);
            new frmExportPreview { DataContext = browser, Title = Title, Owner = Application.Current.MainWindow }.ShowDialog();
            // Any answer other than Yes calls Cancel first. Resume is then called in both cases,
            // so the paused export continues.
            if (DXMessageBox.Show("Подписать и выгрузить данные?", Title, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                logic.Cancel();
            logic.Resume();
        }

        private void ExportCompleted(object sender, InitializerEventArgs e)
        {
            var logic = (IExportXMLLogic)sender;
            // Detaching here stops the handlers from piling up when the same logic object is used
            // for another export.
            logic.ProgressReported -= ExportProgressReported;
            logic.Completed -= ExportCompleted;
            // The stage text is appended, followed by the error text on a new line when there is
            // one.
            Log += e.Stage + (string.IsNullOrEmpty(e.ErrorInfo) ? string.Empty : Environment.NewLine + e.ErrorInfo);
            IsEnableExport = true;
        }
    }
}
