/*
 * Sets up a crypto provider and protects XML documents using the Windows registry, the X.509
 * certificate stores and external console tools. GetCryptoProviderType and GetCryptoProPath check
 * the machine for a usable provider and the csptest utility. IsFlashDriveInstalled finds a
 * removable drive root, which the Install methods then put in front of certificate file names.
 * InstallCertPersonal runs csptest twice in order, first to bind a certificate to a key container
 * and then to install that container for the machine. SignXML and EncryptXML start
 * cryptool1/cryptool2 from CommonHelper.CryptoolsPath and pass data through fixed temporary file
 * names in that folder; SaveEncryptedFileTo moves the result out and Cleanup deletes the files, so
 * the move must come first.
 */
namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    using FenbeZa.BusinessLayer.ApplicationFacade;
    using DalsaZo;
    using ICSharpCode.SharpZipLib.Zip;
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text.RegularExpressions;
    using System.Security.Cryptography.X509Certificates;
    using Microsoft.Win32;

    public class CryptoProLogic : ICryptoProLogic
    {

        /// <summary>
        /// Путь в реестре до корневой записи куда установлен КриптоПро
        /// </summary>
        private const string RegistrySubKeyPath = @"SOFTWARE\Crypto Pro\";
        /// <summary>
        /// Путь в реестре на данный момент до csptest
        /// </summary>
        private const string RegistrySubKeyPathCspTest = "SOFTWARE\\Crypto Pro\\Cryptography\\CurrentVersion\\AppPath\\csptest.exe";
        /// <summary>
        /// Путь в реестре до записи в которой хранятся типы криптопровайдеров Крипто Про
        /// </summary>
        private const string RegistrySubKeyPathProvider = @"SOFTWARE\Crypto Pro\Cryptography\CurrentVersion\Provider\Crypto-Pro %s KC1 CSP";

        /// <summary>
        /// Название параметра в записи с типами крипто провайдеров Крипто Про, 
        /// в котором записан Путь к папке с файлом Cryptogate.dll
        /// </summary>
        private const string CspProviderName = @"Image Path";

        /// <summary>
        /// Максимальное время ожидания выполнения функции
        /// </summary>
        private const int WaitingTime = 60000;

        /// <summary>
        /// Имя файла с сертификатом ФС
        /// </summary>
        private const string CertFC_Path = @"rpn.cer";
        /// <summary>
        /// Имя файла с сертификатом УЦ
        /// </summary>
        private const string CertUC_Path = @"raldaren.cer";

        /// <summary>
        /// Log file path set by the constructor; each Install method passes it to
        /// CommonHelper.ExceptionToLog when an exception is caught inside its try block.
        /// </summary>
        private string LogFileName;

        /// <summary>
        /// Проверяет возможность открытия криптопровайдера
        /// Можно не пользоваться Win32
        /// </summary>
        /// <param name="hProv">дескриптор провайдера</param>
        /// <param name="pszContainer">опред имя контейнера ключа,Если null, набор имен для текущего пользователя</param>
        /// <param name="pszProvider">определяет имя ISO CSP</param>
        /// <param name="dwProvType">определяет тип провайдера, СКЗИ =75, 2- микрософт</param>
        /// <param name="dwFlags">флаг типа CryptAcquireContext</param>
        [DllImport("advapi32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool CryptAcquireContext(ref IntPtr hProv, string pszContainer, string pszProvider, int dwProvType, int dwFlags);

        #region ICryptoProLogic
        /// <summary>
        /// Определяет тип установленного криптопровайдера
        /// </summary>
        /// <returns>1 - СКЗИ (75), 2 - провайдер типа 2, 0 - провайдер не найден</returns>
        public byte GetCryptoProviderType()
        {
            // This is the CRYPT_VERIFYCONTEXT flag: it asks for a context without any key
            // container, so the call succeeds whenever a provider of the given type is present,
            // even if no keys are installed.
            const int CryptVerifyContext = unchecked((int)0xF0000000);
            IntPtr hProv = IntPtr.Zero;
            // Order matters: type 75 is tried first, so a machine with both types reports 1. If 75
            // fails and 2 succeeds, the loop returns i+1 = 2; if both fail it falls through to 0.
            int[] providerTypes = new int[] { 75, 2 };
            for (byte i = 0; i < providerTypes.Length; i++)
            {
                if (CryptAcquireContext(ref hProv, null, null, providerTypes[i], CryptVerifyContext))
                    return (byte)(i + 1);
            }
            return 0;
        }

        /// <summary>
        /// В записи крипточасти, в реестре, ищется путь к csptest, проверяется его наличие
        /// </summary>
        /// <returns>пустую строку, если не найден csptest</returns>
        public string GetCryptoProPath()
        {
            // Stays empty unless both registry checks below succeed; an empty result is how a
            // missing installation shows up.
            string cspTestPath = string.Empty;
            RegistryKey key = null;
            object val = null;
            try
            {
                // HKCU is searched before HKLM. The Image Path value read from the provider key
                // only checks that it exists and is not returned.
                key = OpenProviderKey(Registry.CurrentUser) ?? OpenProviderKey(Registry.LocalMachine);
                if (key != null)
                    val = key.GetValue(CspProviderName); //проверяем в Current User, если нет, то Local Machine

                if ((key != null) && (val != null))
                {
                    // The same variable now holds the csptest AppPath key; its unnamed default
                    // value ("") is read as the executable path.
                    key = Registry.CurrentUser.OpenSubKey(RegistrySubKeyPathCspTest) ?? Registry.LocalMachine.OpenSubKey(RegistrySubKeyPathCspTest);
                    if (key != null)
                    {
                        val = key.GetValue("");
                        if (val != null)
                            cspTestPath = val.ToString();
                    }
                }
            }
            finally
            {
                if (key != null)
                    key.Close();
            }

            return cspTestPath;
        }

        /// <summary>
        /// Открывает запись провайдера, имя которой совпадает с шаблоном, где %s - любая часть имени
        /// </summary>
        private static RegistryKey OpenProviderKey(RegistryKey root)
        {
            // Splits the template at its last backslash: the text before it is the parent key path
            // and the text after it is the subkey name pattern.
            int sep = RegistrySubKeyPathProvider.LastIndexOf('\\');
            // Worked example: "Crypto-Pro %s KC1 CSP" split on %s gives "Crypto-Pro " and " KC1
            // CSP", so a subkey named "Crypto-Pro X KC1 CSP" matches because it starts with the
            // first piece and ends with the last.
            string[] parts = RegistrySubKeyPathProvider.Substring(sep + 1).Split(new string[] { "%s" }, StringSplitOptions.None);
            using (RegistryKey parent = root.OpenSubKey(RegistrySubKeyPathProvider.Substring(0, sep)))
            {
                if (parent == null)
                    return null;
                // The first match in enumeration order wins and case is ignored. The child is
                // opened before the parent is disposed, and the caller owns the returned key.
                foreach (string name in parent.GetSubKeyNames())
                    if (name.StartsWith(parts[0], StringComparison.OrdinalIgnoreCase) && name.EndsWith(parts[parts.Length - 1], StringComparison.OrdinalIgnoreCase))
                        return parent.OpenSubKey(name);
            }
            // Null both when the parent path is absent and when no subkey fits the pattern.
            return null;
        }

        /// <summary>
        ///  Проверяет наличие сертификата и закрытого ключа, на съемном носителе, в корне диска
        /// </summary>
        /// <param name="ContainerName">Путь к папке ключа, поступающее из вызывающего метода</param>
        /// <returns>
        /// Строку с путем диска, на котором найден сертификат и закрытый ключ.
        /// Null если ничего не найдено.
        /// </returns>
        public string IsFlashDriveInstalled(string ContainerName)
        {
            // Drives that are not ready are skipped before any file check, so empty card readers
            // raise no exceptions.
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                // drive.Name includes the trailing separator (e.g. "E:\"), so with ContainerName
                // "abc" the probe is E:\abc.cer. The returned root keeps that separator, which the
                // Install methods depend on because they append file names directly.
                if (drive.IsReady && drive.DriveType == DriveType.Removable && File.Exists(drive.Name + ContainerName + ".cer"))
                {
                    // Only the first drive that qualifies is reported.
                    return drive.Name;
                }
            }
            return null;
        }


        /// <summary>
        /// Устанавливает сертификат ФС в хранилище.
        /// </summary>
        /// <param name="DrivePath">путь к папке доступа к устройству</param>
        public bool InstallCertFc(string DrivePath)
        {
            // The CurrentUser cleanup has no inner try, so a failure opening or cleaning this
            // store aborts the whole install and returns false.
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            try
            {
                //удаляем неправильный сертификат
                store.Open(OpenFlags.ReadWrite | OpenFlags.OpenExistingOnly);
                // With validOnly false, expired or untrusted copies also match, so every
                // certificate with that subject text is cleared.
                store.RemoveRange(store.Certificates.Find(X509FindType.FindBySubjectName, "ФС по надзору в сфере природопользования", false));
                store.Close();

                //Сделаем для всех пользователей компьютера
                store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                // The new certificate goes only into the LocalMachine store; the CurrentUser
                // copies are just removed.
                store.Open(OpenFlags.ReadWrite | OpenFlags.OpenExistingOnly);
                try
                {
                    // Errors while removing from the machine store are ignored so that the add
                    // below still runs.
                    store.RemoveRange(store.Certificates.Find(X509FindType.FindBySubjectName, "ФС по надзору в сфере природопользования", false));
                }
                catch
                {
                }

                X509Certificate2 certFC = new X509Certificate2(DrivePath + CertFC_Path);
                // Verify builds and checks the chain under the default policy. If it returns
                // false, the exception below is logged and the method returns false without adding
                // anything.
                if (certFC.Verify())
                {
                    store.Add(certFC);
                }
                else
                {
                    throw new Exception("Сертификат недействителен. Обновите модуль и повторите операцию.");
                }
            }
            catch (Exception ex)
            {
                CommonHelper.ExceptionToLog(ex, LogFileName, true);
                return false;
            }
            finally
            {
                store.Close();
            }

            return true;
        }

        /// <summary>
        /// Устанавливает сертификат УЦ в хранилище.
        /// </summary>
        public bool InstallCertUc(string DrivePath)
        {
            // Both removals here sit in inner try blocks, so only a failure to open a store, load
            // the file or add the certificate leads to false.
            X509Store store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
            try
            {
                //удаление в любом случае старого сертификата, т.к. могут быть колизии с новым ключем.
                store.Open(OpenFlags.ReadWrite | OpenFlags.OpenExistingOnly);
                try
                {
                    store.RemoveRange(store.Certificates.Find(X509FindType.FindBySubjectName, "УЦ DORVOVO", false));
                }
                catch
                {
                }
                store.Close();

                //Сделаем для всех пользователей компьютера
                store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
                store.Open(OpenFlags.ReadWrite | OpenFlags.OpenExistingOnly);
                try
                {
                    store.RemoveRange(store.Certificates.Find(X509FindType.FindBySubjectName, "УЦ DORVOVO", false));
                }
                catch
                {
                }
                //Добавление нового сертефиката
                X509Certificate2 CertUC = new X509Certificate2(DrivePath + CertUC_Path);
                // There is no Verify step here: the file at DrivePath + "raldaren.cer" goes
                // straight into the LocalMachine Root store, which needs write access to the
                // machine store.
                store.Add(CertUC);
            }
            catch (Exception ex)
            {
                CommonHelper.ExceptionToLog(ex, LogFileName, true);
                return false;
            }
            finally
            {
                store.Close();
            }

            return true;
        }

        /// <summary>
        /// Устанавливает персональный сертификат и ключ в хранилище
        /// </summary>
        /// <param name="DrivePath">Путь сертификата</param>
        /// <param name="CspTestPath">Путь к утилите CSPTest</param>
        /// <param name="ContainerName">Путь к папке ключей</param>
        /// <returns>Была ли без ошибок установка хранилища</returns>
        public bool InstallCertPersonal(string DrivePath, string CspTestPath, string ContainerName)
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            // The certificate is loaded before the try block, so a missing or unreadable file
            // throws to the caller instead of being logged and returning false.
            X509Certificate2 CertUser = new X509Certificate2(DrivePath + ContainerName + ".cer");
            Process cspTest = null;
            try
            {
                //Добавляем в системное хранилище
                store.Open(OpenFlags.ReadWrite | OpenFlags.OpenExistingOnly);
                // The certificate is added to the CurrentUser store only for the length of the
                // call; the finally block removes it again.
                store.Add(CertUser);

                // Extracts the common name from Subject. For "CN=Name, C=RU" the first split finds
                // neither quoted marker and leaves the string whole, and the second split on "CN="
                // and ", C=" yields "Name". For a quoted CN, the first split removes the opening
                // CN=" and the closing ", C= first.
                string[] tmp = CertUser.Subject.Split(new string[2] { @"CN=""", @""", C=" }, StringSplitOptions.RemoveEmptyEntries);
                tmp = tmp[0].Split(new string[2] { "CN=", ", C=" }, StringSplitOptions.RemoveEmptyEntries);
                //замена ", * на "", а после дополнение имени кавычками "<ИмяПользователя>" 
                string CertName = Regex.Replace(tmp[0], "\"", "\"\"", RegexOptions.Compiled);
                // Inner double quotes were doubled just above (a"b becomes a""b) so the name
                // survives inside the quoted -cert argument; this line then drops / * > < |.
                CertName = Regex.Replace(CertName, @"[/\*><|]", string.Empty, RegexOptions.Compiled);

                //Устанавливаем интересующий сертификат через csptest
                ProcessStartInfo procInfo = new ProcessStartInfo(CspTestPath,
                        string.Format("-property -setcert -cont \"{0}\" -cert \"{1}\"", ContainerName, CertName));
                // Hidden window, no shell and redirected stdout, so the tool's report can be read
                // after it exits.
                procInfo.WindowStyle = ProcessWindowStyle.Hidden;
                procInfo.CreateNoWindow = true;
                procInfo.UseShellExecute = false;
                procInfo.RedirectStandardOutput = true;
                cspTest = Process.Start(procInfo);
                int curTickCount = Environment.TickCount;
                // Polls until the process exits. Once WaitingTime (60000 ms, one minute) has
                // passed, the process is killed and the loop ends when the kill takes effect.
                while (!cspTest.HasExited)
                {
                    if (Environment.TickCount - curTickCount > WaitingTime)
                        cspTest.Kill();
                }
                //проверка завершения процесса
                string reportMessage = cspTest.StandardOutput.ReadToEnd();
                // Success is recognised only by the text "ErrorCode: 0x00000000" in the output.
                // Anything else, including a killed run, throws with the command line and output
                // for the log.
                if (reportMessage.IndexOf("ErrorCode: 0x00000000") < 0)
                {
                    throw new Exception(CspTestPath + " " + cspTest.StartInfo.Arguments + Environment.NewLine + reportMessage);
                }
                cspTest.Close();

                //Устанавливаем для всех пользоватлей
                procInfo.Arguments = string.Format("-property -cinstall -machine -cont \"{0}\"", ContainerName);
                // Reuses procInfo with new arguments. This second csptest run happens only after
                // the setcert step reported success, and it installs the container for the
                // machine.
                cspTest = Process.Start(procInfo);
                curTickCount = Environment.TickCount;
                while (!cspTest.HasExited)
                {
                    if (Environment.TickCount - curTickCount > WaitingTime)
                        cspTest.Kill();
                }
                //проверка завершения процесса
                reportMessage = cspTest.StandardOutput.ReadToEnd();
                if (reportMessage.IndexOf("ErrorCode: 0x00000000") < 0)
                {
                    throw new Exception(CspTestPath + " " + cspTest.StartInfo.Arguments + Environment.NewLine + reportMessage);
                }
            }
            catch (Exception ex)
            {
                CommonHelper.ExceptionToLog(ex, LogFileName, true);
                return false;
            }
            finally
            {
                // Runs on success and failure alike, so the user store ends up without the
                // certificate added above.
                store.Remove(CertUser); // Освобождаем дескриптор файла
                store.Close();
                if (cspTest != null)
                    cspTest.Close(); // Освобождаем процесс
            }

            return true;
        }


        /// <summary>
        /// Подписывает хмл документ ЭП.
        /// </summary>
        /// <param name="CryptoProviderType">Тип провайдера КриптоПро </param>
        /// <param name="UserCert">Сертификат для подписи</param>
        /// <param name="XmlFileName">имя документа</param>
        public void SignXML(byte CryptoProviderType, X509Certificate2 UserCert, string XmlFileName)
        {
            // Подпись XML-файла
            Stopwatch stopWatch = new Stopwatch();
            Process crypton1 = new Process();
            try
            {

                // Prepares the name for the tool arguments: a doubled quote becomes one #, each
                // remaining quote becomes #, and / * > < | are removed; for example Org ""A"" and
                // Org "A" both become Org #A#.
                string UserCertSubjectName = Regex.Replace(UserCert.GetNameInfo(X509NameType.SimpleName, false).Replace("\"\"", "#"),
                @"\""", "#", RegexOptions.Compiled);//name
                UserCertSubjectName = UserCertSubjectName.Replace("\"", "#");
                UserCertSubjectName = Regex.Replace(UserCertSubjectName, @"[/\*><|]", string.Empty, RegexOptions.Compiled);

                // Same steps applied to the issuer's simple name (second argument true).
                string UserCertIssuerName = Regex.Replace(UserCert.GetNameInfo(X509NameType.SimpleName, true).Replace("\"\"", "#")
                    , @"\""", "#", RegexOptions.Compiled); //issuer
                UserCertIssuerName = UserCertIssuerName.Replace("\"", "#");
                UserCertIssuerName = Regex.Replace(UserCertIssuerName, @"[/\*><|]", string.Empty, RegexOptions.Compiled);

                // Arguments are the subject, issuer and XML path, each in quotes, followed by the
                // unquoted provider type, e.g. "Org #A#" "CA" "C:\t.xml" 1.
                ProcessStartInfo procInfo = new ProcessStartInfo(CommonHelper.CryptoolsPath + @"\cryptool1.exe", "\"" +
                    UserCertSubjectName + "\"" + " " + "\"" +
                  UserCertIssuerName + "\"" + " " + "\"" + XmlFileName + "\"" + " " + CryptoProviderType.ToString());
                procInfo.WindowStyle = ProcessWindowStyle.Hidden;
                procInfo.CreateNoWindow = true;
                procInfo.UseShellExecute = false;
                procInfo.RedirectStandardOutput = true;
                // Process.Start returns a new object that replaces the one created at the
                // declaration; that earlier instance only gives the finally block something to
                // close if Start throws.
                crypton1 = Process.Start(procInfo);
                stopWatch.Start();
                // Same one-minute poll-and-kill as in InstallCertPersonal, timed here with the
                // stopwatch.
                while (!crypton1.HasExited)
                {
                    if (stopWatch.ElapsedMilliseconds > WaitingTime)
                        crypton1.Kill();
                }
                string reportMessage = crypton1.StandardOutput.ReadToEnd();
                // Any text at all on stdout counts as failure. There is no catch, so the exception
                // reaches the caller with the call arguments appended.
                if (!String.IsNullOrEmpty(reportMessage))
                {
                    throw new Exception(reportMessage + "Параметры вызова:" + Environment.NewLine + crypton1.StartInfo.Arguments);
                }
            }
            finally
            {
                stopWatch.Stop();
                crypton1.Close();
            }
        }


        public void EncryptXML(X509Certificate2 cert)
        {
            // Зашифрование файла 
            Process crypton2 = new Process();
            Stopwatch stopWatch = new Stopwatch();
            try
            {
                // Unlike SignXML, doubled quotes are not collapsed first, so "" becomes ##.
                string Cert_Name = Regex.Replace(cert.GetNameInfo(X509NameType.SimpleName, false),
                @"\""", "#", RegexOptions.Compiled);//name
                Cert_Name = Regex.Replace(Cert_Name, @"[/\*><|]", string.Empty, RegexOptions.Compiled);

                string Cert_SubjectName = Regex.Replace(cert.GetNameInfo(X509NameType.SimpleName, true)
                    , @"\""", "#", RegexOptions.Compiled); //issuer
                Cert_SubjectName = Regex.Replace(Cert_SubjectName, @"[/\*><|]", string.Empty, RegexOptions.Compiled);

                // The method takes no file argument: the tool always gets
                // CryptoolsTemp_signed.xml, appended to CryptoolsPath without an added separator.
                ProcessStartInfo procInfo = new ProcessStartInfo(CommonHelper.CryptoolsPath + @"\cryptool2.exe", "\"" +
                    Cert_Name + "\"" + " " + "\"" + Cert_SubjectName + "\"" + " " + "\"" +
                    CommonHelper.CryptoolsPath + "CryptoolsTemp_signed.xml\" ");
                procInfo.WindowStyle = ProcessWindowStyle.Hidden;
                procInfo.CreateNoWindow = true;
                procInfo.UseShellExecute = false;
                procInfo.RedirectStandardOutput = true;
                crypton2 = Process.Start(procInfo);
                stopWatch.Start();
                while (!crypton2.HasExited)
                {
                    if (stopWatch.ElapsedMilliseconds > WaitingTime)
                        crypton2.Kill();
                }
                string reportMessage = crypton2.StandardOutput.ReadToEnd();
                // As in SignXML, any stdout text is treated as an error and thrown to the caller.
                if (!String.IsNullOrEmpty(reportMessage))
                {
                    throw new Exception(reportMessage);
                }
            }
            finally
            {
                stopWatch.Stop();
                crypton2.Close();
            }
        }

        /// <summary>
        /// Looks up the certificate by subject text, first in the CurrentUser personal store and
        /// then in the LocalMachine one. Exceptions from opening either store reach the caller.
        /// </summary>
        public X509Certificate2 GetRPNCertificate()
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            // OpenExistingOnly without ReadWrite opens the store read-only and fails if the store
            // does not exist.
            store.Open(OpenFlags.OpenExistingOnly);
            // validOnly is true here, unlike the removals in InstallCertFc, so only certificates
            // that pass chain validation are returned.
            X509Certificate2Collection certRefCol = store.Certificates.Find(X509FindType.FindBySubjectName, "ФС по надзору в сфере природопользования", true);
            // InstallCertFc adds this certificate only to the LocalMachine store, which this
            // fallback covers.
            if (certRefCol.Count < 1)
            {
                store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                store.Open(OpenFlags.OpenExistingOnly);
                certRefCol = store.Certificates.Find(X509FindType.FindBySubjectName, "ФС по надзору в сфере природопользования", true);
            }

            // Returns the first match, or null when neither store has a valid one.
            if (certRefCol.Count > 0)
                return certRefCol[0];
            else
                return null;
        }

        public void SaveEncryptedFileTo(string fName)
        {
            // Does nothing if no .enc file exists. File.Move throws if fName already exists. This
            // must run before Cleanup, which deletes the same file.
            if (File.Exists(CommonHelper.CryptoolsPath + "CryptoolsTemp_signed_crypted.enc"))
                File.Move(CommonHelper.CryptoolsPath + "CryptoolsTemp_signed_crypted.enc", fName);
        }

        /// <summary>
        /// Removes the encrypted, signed and plain temporary files from CryptoolsPath; any file
        /// that is missing is skipped.
        /// </summary>
        public void Cleanup()
        {
            // Удаление созданных файлов
            if (File.Exists(CommonHelper.CryptoolsPath + "CryptoolsTemp_signed_crypted.enc"))
                File.Delete(CommonHelper.CryptoolsPath + "CryptoolsTemp_signed_crypted.enc");
            if (File.Exists(CommonHelper.CryptoolsPath + "CryptoolsTemp_signed.xml"))
                File.Delete(CommonHelper.CryptoolsPath + "CryptoolsTemp_signed.xml");
            if (File.Exists(CommonHelper.CryptoolsPath + "CryptoolsTemp.xml"))
                File.Delete(CommonHelper.CryptoolsPath + "CryptoolsTemp.xml");
        }


        /// <summary>
        /// Создает экземпляр
        /// </summary>
        public CryptoProLogic()
            :base()
        {
            // DesktopPath is joined directly with the file name, so it must already end with a
            // separator for the log to land inside that folder.
            LogFileName = CommonHelper.DesktopPath + @"DraroRoSetup.log";
        }
        #endregion
    }
}
