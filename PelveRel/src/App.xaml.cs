/*
 * Starts the desktop application. Unless the first argument is "AllowOtherInstance", it first
 * hands control to an already running copy of the same executable. It then sets the culture,
 * theme, global error handler and optional auto-update, and uses the "MainContext" connection
 * string to choose between a compact .sdf database and the other kind. A missing database is
 * created behind a progress dialog; an existing one has its version compared with the executable's
 * file version, and a migration is offered when the database is older. Saved user settings are
 * then upgraded once and copied into static CommonHelper flags, and the main window is built and
 * shown. Any exception in the database or window phase is logged, shown to the user, and shuts the
 * application down.
 */
using System;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using DevExpress.Xpf.Core;
using DalsaZo;
using NordaVio;
using System.Diagnostics;
using NordaVio.PresentationLayer.View;


namespace PelveRel
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// ShowWindowAsync posts the request to the other process's window and returns at once, so
        /// a hung instance cannot block this one.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);


        /// <summary>
        /// Steps run in a fixed order: shutdown mode, culture and settings are set before any
        /// dialog opens, and the main window is created only after the database is known to be
        /// current.
        /// </summary>
        private void App_Startup(object sender, StartupEventArgs e)
        {
            // GetCommandLineArgs puts the executable path at index 0, so a length of 1 or less
            // means no arguments were passed and the single-instance check runs.
            if (Environment.GetCommandLineArgs().Length <= 1 || Environment.GetCommandLineArgs()[1] != "AllowOtherInstance")
            {
                // Pseudo singleton: look for already running processes with the same name and path.
                Process currentProcess = Process.GetCurrentProcess();
                // Matching by process name alone also finds copies started from other folders; the
                // full-path comparison below keeps only copies of this same executable.
                Process[] localByName = Process.GetProcessesByName("PelveRel");
                foreach (Process process in localByName)
                {
                    if (process.Id != currentProcess.Id)
                    {
                        // Reading MainModule of a process this one cannot inspect throws
                        // Win32Exception; such processes are skipped and the search continues.
                        try
                        {
                            if (process.MainModule.FileName == currentProcess.MainModule.FileName)
                            {
                                // Restore and focus the main window of that process
                                ShowWindowAsync(process.MainWindowHandle, 9 /* SW_RESTORE */);
                                // Shutdown does not stop this method, so the return is what
                                // prevents the rest of startup from running.
                                Current.Shutdown();
                                return;
                            }
                        }
                        catch (System.ComponentModel.Win32Exception)
                        {
                        }
                    }
                }
            }           

            // With explicit shutdown, closing the init, update or message dialogs does not end the
            // application before the main window exists.
            Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            // Catches unhandled exceptions on the UI thread after startup, logs them and keeps the
            // process alive.
            Current.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(AppDispatcherUnhandledException);
            CultureInfo ci = new CultureInfo("ru-RU");
            System.Threading.Thread.CurrentThread.CurrentCulture = ci;
            System.Threading.Thread.CurrentThread.CurrentUICulture = ci;
            // Dates and texts follow the Russian culture, but numbers use "." so that "250.5"
            // parses; the Double.Parse calls on the saved tree widths rely on this.
            System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator = ".";
            System.Threading.Thread.CurrentThread.CurrentUICulture.NumberFormat.NumberDecimalSeparator = ".";           
            ApplicationThemeHelper.ApplicationThemeName = Theme.Office2007Blue.Name;
            CommonHelper.UpdatePath = PelveRel.Properties.Settings.Default.UpdatePath;
            
            // A failed auto-update only shows a warning, and startup goes on with the installed
            // build.
            if (PelveRel.Properties.Settings.Default.IsAutoUpdate)
            {
                try
                {
                    FenbeZa.BusinessLayer.ApplicationFacade.TheBusinessLayer.UpdateLogic.AutoUpdate(Utils.AppHelper.GetProxy());
                }
                catch (Exception ex)
                {
                    DXMessageBox.Show(ex.Message, "Ошибка автообновления", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }

            string connectionString = ConfigurationManager.ConnectionStrings["MainContext"].ConnectionString;
            // The database file path is the text after the first '='; for example, "Data
            // Source=db.sdf" gives "db.sdf". It is used later to delete the file or to build the
            // backup hint.
            string fileString = connectionString.Split('=')[1].Trim();
            // The compact engine is chosen purely because ".sdf" appears somewhere in the
            // connection string.
            CommonHelper.IsCE = connectionString.Contains(".sdf");
            // Without the compact runtime the download page is opened and the app shuts down; the
            // else keeps the database block below from running.
            if (CommonHelper.IsCE && !CommonHelper.IsSQLServerCeInstalled())
            {
                DXMessageBox.Show("Microsoft SQL Server Compact не установлен." + Environment.NewLine + "Скачайте и установите: https://www.microsoft.com/ru-ru/download/details.aspx?id=30709", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                CommonHelper.OpenUrl("https://www.microsoft.com/ru-ru/download/details.aspx?id=30709");
                Application.Current.Shutdown();
            } 
            else
            try
            {
                // A null version means no usable database was found, so a new one is created.
                CommonHelper.DBVersion = CommonHelper.IsCE ? NordaVio.Common.GetCurrentVersionCE() : NordaVio.Common.GetCurrentVersion();               
                bool needCreateDB = CommonHelper.DBVersion == null;
                
                if (needCreateDB)
                {
                    // The attribute reset clears read-only, so Delete succeeds on a leftover file.
                    if (File.Exists(fileString))
                    {
                        File.SetAttributes(fileString, FileAttributes.Normal);
                        File.Delete(fileString);
                    }

                    // Progress events feed the frmInit model. Completed closes the form, which
                    // ends the modal ShowDialog and lets startup continue.
                    using (DalsaZo.ApplicationFacade.IInitializer initializationWorkflow = FenbeZa.BusinessLayer.ApplicationFacade.TheBusinessLayer.InitializationWorkflow.CreateInitializer())
                    {
                        View.frmInit InitForm = new View.frmInit();
                        Model.frmInitModel model = (Model.frmInitModel)InitForm.DataContext;
                        initializationWorkflow.ProgressReported += (object s, DalsaZo.ApplicationFacade.InitializerEventArgs a) =>
                        {
                            model.Label = a.Stage;
                            model.Progress = a.Progress;
                        };
                        initializationWorkflow.Completed += (object s, DalsaZo.ApplicationFacade.InitializerEventArgs a) =>
                        {
                            model.Label = a.Stage;
                            model.Progress = a.Progress;
                            InitForm.Close();
                        };
                        initializationWorkflow.Initialize(false);
                        InitForm.ShowDialog();
                        ((IDisposable)FenbeZa.BusinessLayer.ApplicationFacade.TheBusinessLayer.InitializationWorkflow).Dispose();
                        ((IDisposable)FenbeZa.BusinessLayer.ApplicationFacade.TheBusinessLayer.InitDictionarySerialization).Dispose();
                    }                    
                }
                else
                {
                    if (CommonHelper.DBVersion.Major == 0) // Только для CE, т.к. Firebird не дает записать в файл. Для CE используем пустое DBVersion для блокировки работы, дабы не запороть базу, т.к. нет реальной возможности определить версию при открытой базе
                    {
                        // For compact databases the message points to the Backup folder beside the
                        // database file. Otherwise the user is asked to retry later.
                        if (CommonHelper.IsCE) throw new Exception("Обновление базы данных было завершено некорректно." + Environment.NewLine + "Найдите первую резервную копию за последние дни в папке " + Path.GetDirectoryName(Path.GetFullPath(fileString)) + "\\Backup и скопируйте ее вместо файла " + Path.GetFullPath(fileString)); // Должно завершиться аварией
                        else throw new Exception("Идет обновление базы данных. Повторите попытку позже.");
                    }

                    FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PelveRel.exe"));
                    Version newDatabaseVersion = new Version(fileVersion.FileMajorPart, fileVersion.FileMinorPart);
                    if (CommonHelper.DBVersion > newDatabaseVersion) throw new Exception("Версия базы данных выше версии модуля, обновите модуль.");
                    if (CommonHelper.DBVersion < newDatabaseVersion)
                    {                        
                        // Databases older than 4.0 cannot be migrated from here, so startup stops
                        // with an error.
                        if (CommonHelper.DBVersion < new Version(4, 0)) throw new Exception("Невозможно обновить базу данных." + Environment.NewLine + "Текущая версия базы данных " + CommonHelper.DBVersion + Environment.NewLine + "Последовательность обновления со старых версий см. в таблице на https://lk.fsrpn.ru (раздел 'Модуль природопользователя')");

                        // Declining the update shuts the application down, because the main window
                        // must not open on an old schema.
                        if (DXMessageBox.Show(Application.Current.MainWindow, "Версия базы данных ниже версии модуля. Произвести обновление?", "Вопрос", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            // The migration history is dropped before the update window runs.
                            // Compact databases older than 3.2 also get an extra workaround step.
                            if (CommonHelper.IsCE) Common.DropMigrationHistoryCE(); else Common.DropMigrationHistory();
                            if (CommonHelper.IsCE && CommonHelper.DBVersion < new Version(3, 2)) Common.MigrationHistoryBugWorkaroundCE();
                            NordaVio.PresentationLayer.View.UpdateWindow UpdateForm = new NordaVio.PresentationLayer.View.UpdateWindow();
                            // The model carries the from and to versions. Its IsCompletedUpdate
                            // flag, read after the dialog closes, decides whether startup
                            // continues.
                            NordaVio.PresentationLayer.Model.UpdateModel UpdateModel = new NordaVio.PresentationLayer.Model.UpdateModel(CommonHelper.DBVersion, newDatabaseVersion);
                            UpdateForm.DataContext = new NordaVio.PresentationLayer.ViewModel.ViewModelUpdate(UpdateModel);
                            UpdateForm.ShowDialog();
                            if (!UpdateModel.IsCompletedUpdate)
                            {
                                Application.Current.Shutdown();
                                return;
                            }
                        }
                        else
                        {
                            Application.Current.Shutdown();
                            return;
                        }
                    }
                }

                if (string.IsNullOrEmpty(PelveRel.Properties.Settings.Default.Version)) //Если апдейт с 1.7
                {
                    PelveRel.Properties.Settings.Default.Upgrade();
                    if (!string.IsNullOrEmpty(PelveRel.Properties.Settings.Default.Version))
                    {
                        Version v_pred = new Version(PelveRel.Properties.Settings.Default.Version);
                        if (v_pred < new Version(2, 7, 0, 0)) PelveRel.Properties.Settings.Default.CalcUseHighCfFbProcessing = true;
                    }
                    PelveRel.Properties.Settings.Default.Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    PelveRel.Properties.Settings.Default.Save();
                }


                // The saved calculation options are copied into static CommonHelper fields, which
                // the rest of the code reads instead of the settings.
                CommonHelper.CalcUseMGFon = PelveRel.Properties.Settings.Default.CalcUseMGFon;
                CommonHelper.CalcUseLowCoeffOnForeignObjs = PelveRel.Properties.Settings.Default.CalcUseLowCoeffOnForeignObjs;
                CommonHelper.SignAllCalcPages = PelveRel.Properties.Settings.Default.SignAllCalcPages;
                CommonHelper.SeparateWastePollutions = PelveRel.Properties.Settings.Default.SeparateWastePollutions;
                CommonHelper.CalcCreateSeparateWthoutLimits = PelveRel.Properties.Settings.Default.CalcCreateSeparateWthoutLimits;
                CommonHelper.CalcConstLimit = PelveRel.Properties.Settings.Default.CalcConstLimit;
                CommonHelper.UseCommonOkatoMsk = PelveRel.Properties.Settings.Default.UseCommonOkatoMsk;
                CommonHelper.CommonOkatoMskId = PelveRel.Properties.Settings.Default.CommonOkatoMskId;
                CommonHelper.CalcUseHighCfFbMining = PelveRel.Properties.Settings.Default.CalcUseHighCfFbMining;
                CommonHelper.CalcUseHighCfFbProcessing = PelveRel.Properties.Settings.Default.CalcUseHighCfFbProcessing;
                CommonHelper.CalcUseHighCfFbOther = PelveRel.Properties.Settings.Default.CalcUseHighCfFbOther;
                CommonHelper.ClientVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(3) + " " + Assembly.GetExecutingAssembly().GetName().ProcessorArchitecture.ToString().ToLower().Replace("amd","x");

                View.FrmMain FormMain = new View.FrmMain(new View.PageReestr(), new View.PageCalculate(), new View.PageReport());
                // TreeWidth holds three numbers separated by '#', such as "250#300#200". They set
                // the first column width of the registry, calculation and report pages in that
                // order.
                var widthBase = PelveRel.Properties.Settings.Default.TreeWidth.Split('#');
                ((FormMain.DataContext as ViewModel.ViewModelFrmMain).InnerReestrFrame.FindName("grdReestr") as System.Windows.Controls.Grid).ColumnDefinitions[0].Width = new GridLength(Double.Parse(widthBase[0]));
                ((FormMain.DataContext as ViewModel.ViewModelFrmMain).InnerCalculateFrame.FindName("grdCalculate") as System.Windows.Controls.Grid).ColumnDefinitions[0].Width = new GridLength(Double.Parse(widthBase[1]));
                ((FormMain.DataContext as ViewModel.ViewModelFrmMain).InnerReportFrame.FindName("grdReport") as System.Windows.Controls.Grid).ColumnDefinitions[0].Width = new GridLength(Double.Parse(widthBase[2]));
                (FormMain.DataContext as ViewModel.ViewModelFrmMain).RaisePropertyChanged("IsOtherTabVisible");
                
                // MainWindow is assigned before the switch to OnMainWindowClose, so closing this
                // window ends the application.
                Application.Current.MainWindow = FormMain;
                Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
                FormMain.Show();
                // When the registry tree has no entries, help is opened automatically.
                if ((FormMain.DataContext as ViewModel.ViewModelFrmMain).InnerReestrFrame.ViewModel.Model.ReestrTreeView.Count == 0) (FormMain.DataContext as ViewModel.ViewModelFrmMain).Help.Execute(null);// Если тома нету - открываем справку
            }
            catch (Exception ex)
            {
                // The full exception goes to a log file on the desktop before the simplified text
                // is shown.
                CommonHelper.ExceptionToLog(ex, CommonHelper.DesktopPath + "PelveRelError.log", false);
                string errorText = ex.Message + (ex.InnerException != null ? Environment.NewLine + ex.InnerException.Message : "");
                // A DataException whose inner message mentions "Open" gets a hint about write
                // access to the application folder added in front.
                if (ex.GetType().ToString() == "System.Data.DataException" && ex.InnerException != null && ex.InnerException.Message.Contains("Open")) errorText = "Нет доступа к файлу базы данных. Для исправления ошибки добавьте права на запись для конечной директории приложения и повторите запуск." + Environment.NewLine + errorText;
                // A model/schema mismatch, detected by "context has changed" in the message,
                // replaces the whole text with a structure error.
                if (ex.Message.Contains("context has changed")) errorText = "Структура базы данных некорректна!";
                DXMessageBox.Show(errorText, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Application.Current.Shutdown();
            }
        }

        private void AppDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            CommonHelper.ExceptionToLog(e.Exception, CommonHelper.DesktopPath + "PelveRelError.log", false);
            DXMessageBox.Show(e.Exception.Message + Environment.NewLine + "Подробное описание ошибки см. в файле:" + Environment.NewLine + CommonHelper.DesktopPath + "PelveRelError.log", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            // Marking the exception handled keeps the application running after the message box.
            e.Handled = true;
        }

    }
}
