/*
 * Compares the version listed in an XML file on the update server with the running assembly's
 * version, and when the server has a newer build, shows a modal update dialog whose model starts
 * the download. The download runs on a BackgroundWorker. It streams the archive for the current
 * architecture into a temp folder, extracts it, deletes the archive, and reports progress and
 * completion through two events. One log writer is opened in the constructor, shared by every
 * step, and closed by End. GetInfoAboutAutoUpdate calls End in its finally block only after the
 * dialog returns. GetInfoAboutAutoUpdate must set setupFile before GetSetupFileSize or
 * DownloadSetupFiles use it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Reflection;
using System.Xml;

using BelleVex.Properties;
using BelleVex.PresentationLayer.Model;
using BelleVex.PresentationLayer.View;

using DalsaZo;
using DalsaZo.ApplicationFacade;

using ICSharpCode.SharpZipLib.Zip;

namespace BelleVex.BusinessLayer.BusinessLogic
{
    /// <summary>
    /// Класс, содержит бизнес-логику автоматического обновления приложения.
    /// </summary>
    public class AutoUpdaterLogic
    {
        /// <summary>
        /// Имя файла обновления.
        /// </summary>
        public const string InfoFileName = "info_.xml";
        /// <summary>
        /// Имя каталога с установочными файлами.
        /// </summary>
        private const string TempDirectoryName = "PelveRelSetup";
        /// <summary>
        /// Путь к установочным файлам.
        /// </summary>
        public string SetupPath;
        /// <summary>
        /// Поток записи лога.
        /// </summary>
        private StreamWriter logWriter;
        /// <summary>
        /// Имя файла лога.
        /// </summary>
        private string logFileName = CommonHelper.DesktopPath + "PelveRelAutoUpdate.log";
        /// <summary>
        /// Объект работы с прокси-сервером.
        /// </summary>
        private WebProxy Proxy;
        /// <summary>
        /// Имя файла установки.
        /// </summary>
        private string setupFile;
        /// <summary>
        /// Путь загрузки установочных файлов.
        /// </summary>
        private string downloadToPath;
        /// <summary>
        /// Фоновый обработчик событий.
        /// </summary>
        private BackgroundWorker worker;

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="proxy">Объект работы с прокси-сервером</param>
        public AutoUpdaterLogic(WebProxy proxy)
        {
            Proxy = proxy;
           
            // Resets attributes such as read-only on an existing log so CreateText can overwrite
            // it; each run starts a fresh, truncated log.
            if (File.Exists(logFileName))
            {
                File.SetAttributes(logFileName, FileAttributes.Normal);
            }
            logWriter = File.CreateText(String.Format(logFileName));
            // AutoFlush writes each entry to disk immediately, so the log keeps everything up to a
            // crash.
            logWriter.AutoFlush = true;

            WriteLog(DateTime.Now + ": начато автообновление модуля.");
        }

        /// <summary>
        /// Получает информацию об актуальной версии на сервере.
        /// </summary>
        /// <returns>True - автообновление продолжается,            
        /// False - автообновление закончено</returns>
        public bool GetInfoAboutAutoUpdate()
        {
            try
            {
                HttpWebRequest request = CreateHttpWebRequest(CommonHelper.UpdatePath + InfoFileName);
                var response = (HttpWebResponse)request.GetResponse();
                var responseStream = response.GetResponseStream();
                var xmlDoc = new XmlDocument();
                xmlDoc.Load(responseStream);
                // Expects a root element Info with ClientVersion, MinClientVersion and the link
                // elements as children; a missing element throws, which the catch below turns into
                // the continue-anyway exception.
                var serverVersion = xmlDoc.SelectSingleNode("Info")["ClientVersion"].InnerText;
                WriteLog("Версия на сервере " + serverVersion);
                var minVersion = xmlDoc.SelectSingleNode("Info")["MinClientVersion"].InnerText;
                WriteLog("Минимальная версия, на которую возможна установка обновления " + minVersion);
                var currentVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                currentVersion = currentVersion.Remove(currentVersion.LastIndexOf("."));
                var clientVersion = new Version(currentVersion);
                WriteLog(String.Format("Текущая версия на локальном компьютере {0}", currentVersion));
                // With MinClientVersion "1.2.0" and local "1.2.3" the check passes; with "1.3.0"
                // it throws, and the catch rewraps the message.
                if (new Version(minVersion) > clientVersion)
                {
                    throw new Exception("Это обновление можно установить только на версию " + minVersion
                                        + " или более позднюю!");
                }
                else
                {
                    // Example: server "1.3.0" against local "1.2.3" selects a link and opens the
                    // dialog; an equal or older server version returns true without showing
                    // anything.
                    if (new Version(serverVersion) > clientVersion)
                    {
                        // Only an X86-built assembly gets x86Link; any other architecture value,
                        // including MSIL, gets x64Link.
                        setupFile =
                            xmlDoc.SelectSingleNode("Info")[
                                Assembly.GetExecutingAssembly().GetName().ProcessorArchitecture
                                == ProcessorArchitecture.X86 ? "x86Link" : "x64Link"].InnerText;
                        // setupFile is assigned first because the dialog's model constructor calls
                        // GetSetupFileSize. ShowDialog blocks, so the whole download happens here,
                        // before finally runs End.
                        ShowAutoUpdateWindow(xmlDoc, serverVersion, currentVersion);
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now + ": " + CommonHelper.ExceptionToString(ex));
                // Every failure is logged with its full text and then rethrown with a note that
                // the application continues, so the caller only sees the message.
                throw new Exception(ex.Message + Environment.NewLine + Environment.NewLine +
                    "Несмотря на ошибку автообновления, приложение продолжит работу.");
            }
            finally
            {
                End();
            }
            // Reached after the dialog closes, whatever the dialog's result; true is returned only
            // when no newer version exists.
            return false;
        }

        /// <summary>
        /// Показывает окно автоматического обновления (отдельный метод: под Mono, где нет WPF,
        /// остальная логика обновления компилируется и работает без него).
        /// </summary>
        private void ShowAutoUpdateWindow(XmlDocument xmlDoc, string serverVersion, string currentVersion)
        {
            var autoUpdateWindow = new AutoUpdateWindow();
            autoUpdateWindow.DataContext = new AutoUpdateModel(this)
            {
                NewVersion = serverVersion,
                CurrentVersion = currentVersion,
                ChangeLog =
                    new StreamReader(
                    ((HttpWebResponse)CreateHttpWebRequest(CommonHelper.UpdatePath + "changes.txt").
                    GetResponse()).
                    GetResponseStream(), System.Text.Encoding.GetEncoding(1251)).ReadToEnd(),
                Window = autoUpdateWindow,
            };
            // The Message element is optional; when it is absent, the model's Message stays null.
            var messageNode = xmlDoc.SelectSingleNode("Info")["Message"];
            if (messageNode != null)
            {
                ((AutoUpdateModel)autoUpdateWindow.DataContext).Message =
                    messageNode.InnerText;
            }
            autoUpdateWindow.ShowDialog();
        }

        /// <summary>
        /// Завершает работу логики автоматического обновления.
        /// </summary>
        public void End()
        {
            WriteLog(DateTime.Now + ": окончено автообновление модуля.");
            if (logWriter != null)
            {
                // The writer is closed but not set to null, so this must be the last use of the
                // log for this instance.
                logWriter.Close();
            }
        }

        /// <summary>
        /// Создает веб-клиент, используя прокси с учетными данными.
        /// </summary>
        /// <param name="remoteFileName">Url удаленного ресурса</param>
        /// <returns>объект HttpWebRequest</returns>
        private HttpWebRequest CreateHttpWebRequest(string remoteFileName)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(remoteFileName);
                // Without a proxy, the request keeps whatever default proxy WebRequest assigns.
                if (Proxy != null)
                {
                    request.Proxy = Proxy;
                }
                // KeepAlive false closes the connection after each response, because each request
                // here is a one-off.
                request.KeepAlive = false;

                return request;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Получает размер файла установки обновления.
        /// </summary>
        /// <returns>размер файла установки обновления</returns>
        public long GetSetupFileSize()
        {
            // Sends a full GET request and reads only the Content-Length header; HttpWebResponse
            // reports -1 when the server omits it.
            var response = (HttpWebResponse)CreateHttpWebRequest(setupFile).GetResponse();
            var size = response.ContentLength;
            if (response != null)
            {
                response.Close();
            }

            return size;
        }

        /// <summary>
        /// Создает временный каталог установочных файлов.
        /// </summary>
        /// <returns>полный путь к каталогу установочных файлов</returns>
        private string CreateTargetLocation()
        {
            // GetTempPath ends with a separator, so plain concatenation gives a folder directly
            // under the user temp directory; an existing folder is reused.
            var targetLocation = Path.GetTempPath() + TempDirectoryName;
            var dir = new DirectoryInfo(targetLocation);
            if (!dir.Exists)
            {
                dir.Create();
            }
            return targetLocation;
        }

        /// <summary>
        /// Загружает архив с установочными файлами.
        /// </summary>
        public void DownloadSetupFiles()
        {
            WriteLog("Начато копирование установочных файлов с сервера на локальный компьютер.");
            downloadToPath = CreateTargetLocation();
            WriteLog("Путь к временной папке на локальном компьютере: " + downloadToPath);
            worker = new BackgroundWorker();
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += doWork;
            worker.WorkerReportsProgress = true;
            worker.ProgressChanged += progressChanged;
            worker.RunWorkerCompleted += workCompleted;
            // The worker's events are raised through the synchronization context captured here, so
            // when this is called from the dialog's command, progressChanged and workCompleted run
            // on the UI thread.
            worker.RunWorkerAsync(false);
        }

        /// <summary>
        /// Отмена копирования файлов.
        /// </summary>
        public void Cancel()
        {
            // Only sets CancellationPending; doWork checks it once per chunk and stops after the
            // next read.
            worker.CancelAsync();
        }

        /// <summary>
        /// Обработка прогресса копирования файла с сервера.
        /// </summary>
        /// <param name="sender">объект, инициировавший событие</param>
        /// <param name="e">аргументы события прогресса копирования файла</param>
        private void progressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (ProgressReported != null)
            {
                // UserState is the InitializerEventArgs that doWork passes to ReportProgress.
                ProgressReported(this, e.UserState as InitializerEventArgs);
            }
        }

        /// <summary>
        /// Обработка окончания процесса копирования файла с сервера.
        /// </summary>
        /// <param name="sender">объект, инициировавший событие</param>
        /// <param name="e">аргументы события копирования файла</param>
        private void workCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var result = new InitializerEventArgs(String.Empty, 0, false, String.Empty);
            // e.Error holds the exception rethrown by doWork, whose message was already logged
            // there.
            if (e.Error != null)
            {
                result.ErrorInfo = e.Error.Message;
                result.Successful = false;
            }
            else if (e.Cancelled)
            {
                WriteLog("Отменео " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + ".");
                result.Successful = false;
            }
            else
            {
                result.Progress = 100;
                result.Successful = true;
            }
            // Completed fires for error, cancellation and success alike; subscribers must inspect
            // Successful to tell them apart.
            if (Completed != null)
            {
                Completed(this, result);
            }
        }

        /// <summary>
        /// Основной метод копирования файла.
        /// </summary>
        /// <param name="sender">объект, инициировавший событие</param>
        /// <param name="e">аргументы события копирования файла</param>
        private void doWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                HttpWebResponse response = null;
                Stream responseStream = null;
                FileStream fileStream = null;

                var fileName = Path.GetFileName(setupFile.Substring(setupFile.LastIndexOf("/") + 1));

                try
                {
                    response = (HttpWebResponse)CreateHttpWebRequest(setupFile).GetResponse();
                    responseStream = response.GetResponseStream();
                    fileStream = new FileStream(downloadToPath + Path.DirectorySeparatorChar
                        + fileName, FileMode.Create);
                    // The custom format groups digits with spaces: 1048576 becomes "1 048 576".
                    var fileSizeStr = " / " + response.ContentLength.ToString("### ### ###") + " Байт";
                    // Percent per byte. For a 1,048,576-byte file the step is about 0.0000954, so
                    // each full 10240-byte chunk adds about 0.98 percent.
                    var progresStep = 100.0 / response.ContentLength;
                    var result = new InitializerEventArgs("0" + fileSizeStr, 0, false, String.Empty);
                    var bufferSize = 10240;
                    long bytesReceived = 0;
                    var buffer = new byte[bufferSize];
                    int bytes;
                    while ((bytes = responseStream.Read(buffer, 0, bufferSize)) > 0)
                    {
                        // Cancellation is checked after a chunk is read but before it is written.
                        // Returning here skips extraction and leaves the partial archive in the
                        // temp folder.
                        if (worker.CancellationPending)
                        {
                            e.Cancel = true;
                            return;
                        }
                        fileStream.Write(buffer, 0, bytes);
                        bytesReceived += bytes;
                        result.Progress += progresStep * bytes;
                        result.Stage = bytesReceived.ToString("### ### ###") + fileSizeStr;
                        // ReportProgress takes an int, so the fractional total is rounded; the
                        // same result object is reused for every report.
                        worker.ReportProgress(Convert.ToInt32(result.Progress), result);
                    }
                    WriteLog("Окончено копирование установочных файлов с сервера на локальный компьютер.");
                }
                finally
                {
                    // The streams are closed before UnZipFiles reopens the archive for reading and
                    // later deletes it.
                    if (fileStream != null)
                    {
                        fileStream.Close();
                    }
                    if (responseStream != null)
                    {
                        responseStream.Close();
                    }
                    if (response != null)                                              
                    {
                        response.Close();
                    }
                }

                UnZipFiles(downloadToPath, fileName);
            }
            catch (System.Net.WebException ex)
            {
                var message = String.Format("Ошибка при копировании установочных файлов: {0}\n{1}",
                    ex.Message, ex.InnerException != null ? ex.InnerException.Message : String.Empty);
                WriteLog(message);
                throw new Exception(message);
            }
            catch (ZipException ex)
            {
                var message = String.Format("Ошибка при извлечении установочных файлов: {0}\n{1}",
                    ex.Message, ex.InnerException != null ? ex.InnerException.Message : String.Empty);
                WriteLog(message);
                throw new Exception(message);
            }
            catch (Exception ex)
            {
                var message = String.Format("Ошибка: {0}\n{1}",
                    ex.Message, ex.InnerException != null ? ex.InnerException.Message : String.Empty);
                WriteLog(message);
                throw new Exception(message);
            }
        }

        private void UnZipFiles(string dirPath, string zipFileName)
        {
            WriteLog("Начато извлечение установочных файлов.");

            FileStream fileStreamIn = null;
            ZipInputStream zipInStream = null;
            FileStream fileStreamOut = null;

            var archivePath = dirPath + Path.DirectorySeparatorChar + zipFileName;

            try
            {
                WriteLog("Обрабатывается архив: " + archivePath);

                fileStreamIn = new FileStream(archivePath, FileMode.Open, FileAccess.Read);
                zipInStream = new ZipInputStream(fileStreamIn);

                var entry = zipInStream.GetNextEntry();
                // SetupPath is taken from the first entry in the archive, resolved under the
                // download folder.
                SetupPath = GetEntryPath(downloadToPath, entry.Name);

                while (entry != null)
                {
                    // Each entry name goes through GetEntryPath, so names such as "../x.exe" that
                    // resolve outside dirPath raise a ZipException instead of being written.
                    var entryPath = GetEntryPath(dirPath, entry.Name);
                    try
                    {
                        //Создаем выходной поток
                        fileStreamOut = new FileStream(entryPath, FileMode.Create, FileAccess.Write);

                        int size = (int)entry.Size;

                        // The buffer is sized to the entry's declared uncompressed size, and
                        // reading repeats until the stream returns 0 for that entry.
                        byte[] buffer = new byte[size];
                        do
                        {
                            // Читаем данные из архива
                            size = zipInStream.Read(buffer, 0, buffer.Length);
                            // Пишем данные в выходной поток
                            fileStreamOut.Write(buffer, 0, size);
                        } while (size > 0);
                    }
                    finally
                    {
                        fileStreamOut.Close();
                    }

                    entry = zipInStream.GetNextEntry();
                }

            }
            catch (ZipException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
            finally
            {
                // Runs on success and on failure alike, so the "finished" log line and the archive
                // deletion happen either way.
                WriteLog("Окончено извлечение установочных файлов.");

                if (zipInStream != null)
                {
                    zipInStream.Close();
                }
                if (fileStreamIn != null)
                {
                    fileStreamIn.Close();
                }                
                // The downloaded archive is removed once the streams are closed; only the
                // extracted files stay in the temp folder.
                File.Delete(archivePath);
            }

        }

        /// <summary>
        /// Возвращает полный путь элемента архива внутри каталога извлечения.
        /// </summary>
        /// <param name="dirPath">каталог извлечения</param>
        /// <param name="entryName">имя элемента архива</param>
        /// <returns>полный путь к файлу элемента</returns>
        private static string GetEntryPath(string dirPath, string entryName)
        {
            var basePath = Path.GetFullPath(dirPath);
            // The trailing separator keeps the prefix check strict; otherwise "…\PelveRelSetup2\a"
            // would pass a check against "…\PelveRelSetup".
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            // GetFullPath collapses ".." segments before comparing, so "sub/../a.exe" resolves to
            // "…\PelveRelSetup\a.exe" and passes.
            var fullPath = Path.GetFullPath(Path.Combine(basePath, entryName));
            // The comparison ignores case, matching how Windows paths compare.
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new ZipException("Недопустимый путь элемента архива: " + entryName);
            }
            return fullPath;
        }

        /// <summary>
        /// Записывает данные в лог-файл.
        /// </summary>
        /// <param name="logText">текст записи</param>
        public void WriteLog(string logText)
        {
            // Writing is skipped when there is no writer; after End the writer is closed but still
            // non-null.
            if (logWriter != null)
            {
                logWriter.WriteLine(logText);
            }
        }

        /// <summary>
        /// Событие сообщающее о прогрессе процесса завершения работы операций.
        /// </summary>
        public event InitializerEventHandler ProgressReported;

        /// <summary>
        /// Событие сообщающее окончании процесса завершения работы операций.
        /// </summary>
        public event InitializerEventHandler Completed;
       
    }

}
