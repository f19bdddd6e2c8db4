using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Microsoft.Win32;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using GostCryptography.Base;
using GostCryptography.Xml;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using DalsaZo;

namespace DraroRo
{
	/// <summary>
	/// Класс, который отвечает за обобщённую логику
	/// </summary>
	public static class CryptoLogic
	{
		#region Поля

		/// <summary>
		/// Имя корневого удостоверяющего центра
		/// </summary>
		public const string CertRootName = "Головной удостоверяющий центр";

		/// <summary>
		/// Имя подписывающего сертификата удостоверяющего центра
		/// </summary>
		public const string CertSignIssuerName = "УЦ DORVOVO";

		/// <summary>
		/// Имя шифрующего сертификата удостоверяющего центра
		/// </summary>
		public const string CertEncSubjName = "ФС по надзору в сфере природопользования";

		/// <summary>
		/// Путь каталога с файлами CMS и Telnet
		/// </summary>
		public static string CryptoolsPath = DalsaZo.CommonHelper.AppPath + @"cryptools\";

		/// <summary>
		/// Файл для лога системной ошибки
		/// </summary>
		public static string LogFileName = DalsaZo.CommonHelper.DesktopPath + @"DraroRoSetup.log";

		//таймаут для запуска csptest
		private const int WaitingTime = 60000;

		//путь до раздела реестра, где лежит путь к исполняемому файлу CSP
		private const string RegistrySubKeyPath = @"SOFTWARE\Crypto Pro\";
		//путь к cryptopro csptest именно эта утилита инсталлирует сертификат пользователя в хранилище
		//+ контейнер закрытого ключа
		//и закрывает этот контейнер на заданный алгоритм полным путем
		private const string RegistrySubKeyPathCspTest = @"SOFTWARE\Crypto Pro\Cryptography\CurrentVersion\AppPath\csptest.exe";
		//путь до раздела реестра, где указано имя библиотеки СКЗИ
		private const string RegistrySubKeyPathProvider = @"SOFTWARE\Crypto Pro\Cryptography\CurrentVersion\Provider\Crypto-Pro %s KC1 CSP";
		//ключ корневого раздела реестра, который содержит запись об инсталлированных модулях
		private const string CspProviderName = "Image Path";

		//путь до корневого сертификата закачки
		private const string CertROOT_Path = "root.cer";
		//путь до сертификата УЦ
		private const string CertUC_Path = "raldaren.cer";
		//путь до сертификата ФС
		private const string CertFC_Path = "rpn.cer";

		//типы криптопровайдера, которые возвращает GetCryptoProviderType
		public const byte CRYPTO_ERROR = 0;
		public const byte CRYPTO_CRYPTO_PRO = 1;
		public const byte CRYPTO_INFOTECS = 2;

		#endregion

		#region Импорты функций CSP

		[DllImport("advapi32.dll", EntryPoint = "CryptAcquireContext", SetLastError = true, CharSet = CharSet.Auto)]
		public static extern bool CryptAcquireContext(
			ref IntPtr hProv,
			string pszContainer,
			string pszProvider,
			int dwProvType,
			int dwFlags
		);

		#endregion


		#region Получение провайдера и его типа

		//получение сертификата доступа
		public static X509Certificate2 GetCertificate(string sn)
		{
			if (string.IsNullOrEmpty(sn))
				return null;

			//открываем на чтение текщего пользователя
			X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
			store.Open(OpenFlags.OpenExistingOnly);
			//получаем сертификаты текщего пользователя
			X509Certificate2Collection certs = store.Certificates;
			//открываем  на чтение сертификаты локальной машины
			store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
			store.Open(OpenFlags.OpenExistingOnly);
			//добавляем сертификаты локальной машины
			certs.AddRange(store.Certificates);

			//ищем по серийному номеру
			certs = certs.Find(X509FindType.FindBySerialNumber, sn, true);

			// Several matches are treated like none. A serial found in both the CurrentUser and
			// LocalMachine stores also counts twice and returns null.
			return certs.Count == 1 ? certs[0] : null;
		}

		//получение информации о выбранном сертификате
		public static string GetCertInfo(X509Certificate2 Cert)
		{
			string CertInfo = "Сертификат не выбран";

			if (Cert != null)
			{
				CertInfo = Cert.GetNameInfo(X509NameType.SimpleName, false);
				//вычисляем дни, если осталось меньше 90 дней - пишем восклицательные знаки
				int days = (Cert.NotAfter - DateTime.Now).Days;
				// TimeSpan.Days is truncated, so a certificate that expired a few hours ago still
				// gives 0 days and is reported as expiring, not expired.
				if (days < 0)
					CertInfo += " Истек " + Cert.NotAfter.ToString("dd.MM.yyyy") + "!!!";
				else if (days < 90)
					CertInfo += " Истекает " + Cert.NotAfter.ToString("dd.MM.yyyy") + "!!!";
			}

			return CertInfo;
		}

		//получение сертификатов пользователя
		public static X509Certificate2Collection GetCertificates(string Inn)
		{
			//открываем на чтение текщего пользователя
			X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
			store.Open(OpenFlags.OpenExistingOnly);
			//получаем сертификаты текщего пользователя
			X509Certificate2Collection certs = store.Certificates;
			//открываем  на чтение сертификаты локальной машины
			store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
			store.Open(OpenFlags.OpenExistingOnly);
			//добавляем сертификаты локальной машины
			certs.AddRange(store.Certificates);

			//только действующие
			X509Certificate2Collection certsvalid = certs.Find(X509FindType.FindByTimeValid, DateTime.Now, true);

			if (certsvalid.Count > 0)
				for (int i = 0; i < certsvalid.Count; i++)
				{
					//только содержащие закрытые ключи
					X509Certificate2 cert = certsvalid[i];
					if (!cert.HasPrivateKey)
					{
						// Removing from the collection shifts the later items down by one. The i--
						// makes the loop re-read the same index, so no certificate is skipped.
						certsvalid.Remove(cert);
						i--;
					}
					else if (Inn != null)
					{
						//проверка на ИНН
						string[] inn = cert.Subject.Split(new string[] { "ИНН=" }, StringSplitOptions.RemoveEmptyEntries);
						// A subject with no "ИНН=" splits into a single part, so fewer than two
						// parts means the INN is missing and the certificate is dropped.
						if (inn.Count()<2)
						{
							certsvalid.Remove(cert);
							i--;
						}
						else if (Inn != inn[1].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries)[0].TrimStart('0'))
						{
							certsvalid.Remove(cert);
							i--;
						}
					}
				}

			return certsvalid;
		}

		//получение сертификата РПН
		public static X509Certificate2 GetRPNCertificate()
		{
			//открываем на чтение
			X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
			store.Open(OpenFlags.OpenExistingOnly);

			//получаем необходимый  сертификат
			X509Certificate2Collection certs = store.Certificates.Find(X509FindType.FindBySubjectName, CertEncSubjName, true);

			//проверку на интервал действия делать не будем, т.к. сертификат долгоживущий

			//если нет, ищем в локальном хранилище
			if (certs.Count < 1)
			{
				//открываем на чтение
				store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
				store.Open(OpenFlags.OpenExistingOnly);

				//получаем необходимый  сертификат
				certs = store.Certificates.Find(X509FindType.FindBySubjectName, CertEncSubjName, true);
			}

			// If several certificates match the subject, the first one found is used. The user
			// store is checked before the machine store.
			return certs.Count > 0 ? certs[0] : null;
		}

		//тип провадйера
		//0 - ошибка получения типа провайдера
		//1 - КриптоПро
		//2 - VipNet
		public static byte GetCryptoProviderType()
		{
			IntPtr hProv = IntPtr.Zero;

			int[] NumberProvType = new int[] { 75, 2 };

			// The counter is a byte because the result is returned as a byte. The array has two
			// items, so it cannot overflow.
			for (byte i = 0; i < NumberProvType.Length; i++)
				//CRYPT_VERIFYCONTEXT
				if (CryptAcquireContext(ref hProv, null, null, NumberProvType[i], unchecked((int)0xF0000000)))
					return ++i;

			return 0;
		}

		#region Получение пути к исполняемому файлу CPS и его настройка

		//получение пути к исполняемому файлу CPS из реестра
		public static string GetCryptoProPath()
		{
			//возвращаемый путь
			string path = string.Empty;
			//используется для хранения параметров из реестра
			object regvalue = null;

			//здесь сначала проверяем в текущем пользователе
			RegistryKey key = OpenProviderKey(Registry.CurrentUser);
			//если нет, ищем в локальной машине
			if (key == null)
				key = OpenProviderKey(Registry.LocalMachine);

			try
			{
				if (key != null)
					regvalue = key.GetValue(CspProviderName);

				//получили путь к ядру СКЗИ
				if (key != null && regvalue != null)
				{

					//получаем путь к exe
					key = Registry.CurrentUser.OpenSubKey(RegistrySubKeyPathCspTest);
					//если нет, ищем в локальной машине
					if (key == null)
						key = Registry.LocalMachine.OpenSubKey(RegistrySubKeyPathCspTest);
					if (key != null)
					{
						//получили путь к exe
						regvalue = key.GetValue("");
						if (regvalue != null)	path = regvalue.ToString();//получили путь
					}
				}
			}
			finally
			{
				//закрываем
				if (key != null)
					key.Close();
			}

			//возвращаем путь до exe или String.Empty
			return path;
		}

		//открывает раздел провайдера, имя которого подходит под шаблон RegistrySubKeyPathProvider
		private static RegistryKey OpenProviderKey(RegistryKey root)
		{
			int sep = RegistrySubKeyPathProvider.LastIndexOf('\\');
			string[] parts = RegistrySubKeyPathProvider.Substring(sep + 1).Split(new string[] { "%s" }, StringSplitOptions.None);
			using (RegistryKey parent = root.OpenSubKey(RegistrySubKeyPathProvider.Substring(0, sep)))
			{
				if (parent == null)
					return null;
				foreach (string name in parent.GetSubKeyNames())
					if (name.Length >= parts[0].Length + parts[1].Length &&
						name.StartsWith(parts[0], StringComparison.OrdinalIgnoreCase) &&
						name.EndsWith(parts[1], StringComparison.OrdinalIgnoreCase))
						return parent.OpenSubKey(name);
			}
			return null;
		}

		#endregion
		#endregion

		#region Инсталляция

		//выявление вставленной флешки
		//возвращает имя буквы флешки
		public static string IsFlashDriveInstalled(string ContainerName)
		{
			DriveInfo[] driveInfo = DriveInfo.GetDrives(); //получаем все диски

			foreach (DriveInfo disk in driveInfo)
				if (disk.IsReady && disk.DriveType == DriveType.Removable&&
					File.Exists(disk.Name + ContainerName + ".cer"))
					return disk.Name;

			return null;
		}

		//установка корневого серификата в хранилище локальной машины
		public static bool InstallCertRoot(string DrivePath)
		{
			//открываем хранилище корневых сертификатов
			X509Store store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);

			try
			{
				// OpenExistingOnly makes Open fail instead of creating the store. Writing to
				// LocalMachine Root needs administrator rights, and if they are missing the method
				// logs the error and returns false.
				store.Open(OpenFlags.ReadWrite | OpenFlags.OpenExistingOnly);

				//ищем по серийному номеру
				if (store.Certificates.Find(X509FindType.FindBySerialNumber, "34681e40cb41ef33a9a0b7c876929a29", false).Count == 0)
					store.Add(new X509Certificate2(DrivePath + CertROOT_Path));
			}
			catch (Exception E)
			{
				CommonHelper.ExceptionToLog(E, LogFileName, true);
				return false;
			}
			finally
			{
				store.Close();
			}

			return true;
		}

		//установка сертификата УЦ в хранилище
		public static bool InstallCertUc(string DrivePath)
		{
			//открываем хранилище корневых сертификатов текущего пользователя
			X509Store CU_Root = new X509Store(StoreName.Root, StoreLocation.CurrentUser);

			try
			{
				CU_Root.Open(OpenFlags.ReadWrite | OpenFlags.OpenExistingOnly);

				//!!!ДА! Вот такая вот у нас традиция
				//удаляем УЦ из доверенных корневых центров CURRENT_USER
				try { CU_Root.RemoveRange(CU_Root.Certificates.Find(X509FindType.FindBySubjectName, CertSignIssuerName, false)); }
				catch { }

				CU_Root.Close();

				// The same CU_Root variable is reused for each store. The finally block only
				// closes whichever store was opened last.
				CU_Root = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
				CU_Root.Open(OpenFlags.ReadWrite | OpenFlags.OpenExistingOnly);

				//!!!ДА! Вот такая вот у нас традиция
				//удаляем УЦ из доверенных корневых центров LOCAL_MACHINE
				try { CU_Root.RemoveRange(CU_Root.Certificates.Find(X509FindType.FindBySubjectName, CertSignIssuerName, false)); }
				catch { }

				CU_Root.Close();

				CU_Root = new X509Store(StoreName.CertificateAuthority, StoreLocation.CurrentUser);
				CU_Root.Open(OpenFlags.ReadWrite | OpenFlags.OpenExistingOnly);

				//!!!ДА! Вот такая вот у нас традиция
				//удаляем УЦ из промежуточных центров CURRENT_USER
				try { CU_Root.RemoveRange(CU_Root.Certificates.Find(X509FindType.FindBySubjectName, CertSignIssuerName, false)); }
				catch { }

				CU_Root.Close();

				// Copies of CertSignIssuerName are cleared from both Root and CertificateAuthority
				// stores, for both the user and the machine. Only then is the file added, to the
				// machine's intermediate store only, so exactly one copy is left.
				CU_Root = new X509Store(StoreName.CertificateAuthority, StoreLocation.LocalMachine);
				CU_Root.Open(OpenFlags.ReadWrite | OpenFlags.OpenExistingOnly);

				//!!!ДА! Вот такая вот у нас традиция
				//удаляем УЦ из промежуточных центров LOCAL_MACHINE
				try { CU_Root.RemoveRange(CU_Root.Certificates.Find(X509FindType.FindBySubjectName, CertSignIssuerName, false)); }
				catch { }

				//теперь добавляем УЦ в надлежащее хранилище
				CU_Root.Add(new X509Certificate2(DrivePath + CertUC_Path));
			}
			catch (Exception E)
			{
				CommonHelper.ExceptionToLog(E, LogFileName, true);
				return false;
			}
			finally
			{
				CU_Root.Close();
			}

			return true;
		}

		//установка сертификата ФС (для шифрования) в хранилище приватных ключей
		public static bool InstallCertFc(string DrivePath)
		{
			//открываем хранилище приватных сертификатов текущего пользователя
			X509Store CU_My = new X509Store(StoreName.My, StoreLocation.CurrentUser);

			try
			{
				CU_My.Open(OpenFlags.ReadWrite | OpenFlags.OpenExistingOnly);

				// Unlike the machine store below, a failure here is not swallowed. It ends the
				// install with false before anything new is added.
				CU_My.RemoveRange(CU_My.Certificates.Find(X509FindType.FindBySubjectName, CertEncSubjName, false));

				CU_My.Close();

				CU_My = new X509Store(StoreName.My, StoreLocation.LocalMachine);
				CU_My.Open(OpenFlags.ReadWrite | OpenFlags.OpenExistingOnly);

				try { CU_My.RemoveRange(CU_My.Certificates.Find(X509FindType.FindBySubjectName, CertEncSubjName, false)); }
				catch { }

				//добавляем сертификат
				X509Certificate2 rpnCert = new X509Certificate2(DrivePath + CertFC_Path);
				// A certificate whose chain fails Verify is not added. That is why the root and CA
				// certificates must be installed before this one.
				if (rpnCert.Verify())
					CU_My.Add(rpnCert);
				else throw new Exception("Сертификат недействителен. Обновите модуль и повторите операцию.");
			}
			catch (Exception E)
			{
				CommonHelper.ExceptionToLog(E, LogFileName, true);
				return false;
			}
			finally
			{
				CU_My.Close();
			}

			return true;
		}

		//установка личного сертификата в хранилище сертификатов
		public static bool InstallCertPersonal(string DrivePath, string CspTestPath, string ContainerName)
		{
			//открываем хранилище приватных сертификатов текущего пользователя
			X509Store CU_My = new X509Store(StoreName.My, StoreLocation.CurrentUser);

			//получаем имя файла сертификата
			//по-умолчанию контейнер называется точно также
			X509Certificate2 Cert = new X509Certificate2(DrivePath + ContainerName + ".cer");

			//подготавливаем процесс инсталляции сертификата в контейнер (хранится в реестре) и инсталляции
			//в подготовленный контейнер личного сертификата пользователя
			ProcessStartInfo startInfo;

			Process process = null;

			try
			{
				CU_My.Open(OpenFlags.ReadWrite | OpenFlags.OpenExistingOnly);

				// The certificate sits in the user store only while csptest runs. The finally
				// block removes it again, on success and on failure.
				CU_My.Add(Cert);

				//получаем осмысленное имя пользователя
				string UserName = Cert.Subject.Split(new string[] { "CN=\"", "\", C=" }, StringSplitOptions.RemoveEmptyEntries)[0].
					Split(new string[] { "CN=", ", C=" }, StringSplitOptions.RemoveEmptyEntries)[0];

				//для англоязычной версии все указанные символы должны быть экранированы ")/\: или любым символом (возможно!)
				UserName = Regex.Replace(UserName, "\"", "\"\"", RegexOptions.Compiled);
				//остальные искусственно удаляем из имени контейнера, потому что RSA.Create() не видит имени,
				//если там присутствуют модификаторы - его не создать без них.
				UserName = Regex.Replace(UserName, @"[/\*><|]", string.Empty, RegexOptions.Compiled);

				//в командную строку нужно заносить еще и имя контейнера как локальной машины (иначе он не будет найден)
				//значение по-умолчанию (принятое в contacts) - имя пользователя
				startInfo = new ProcessStartInfo(CspTestPath, @"-property -setcert -cont " + QuoteArgument(ContainerName.Replace("\"", "\"\"")) + @" -cert " + QuoteArgument(UserName));

				startInfo.WindowStyle = ProcessWindowStyle.Hidden;
				startInfo.CreateNoWindow = true;
				startInfo.UseShellExecute = false;
				startInfo.RedirectStandardOutput = true;
				process = Process.Start(startInfo);
				//активно ожидаем завершения, но не больше WaitingTime
				string output;
				int StartTime = Environment.TickCount;
				// This loop polls without sleeping, so it keeps a core busy until csptest exits.
				// After Kill it keeps looping until the process has really ended, and the output
				// read afterwards may then lack the success code.
				while (!process.HasExited)
					if (Environment.TickCount - StartTime > WaitingTime)
						process.Kill();
				output = process.StandardOutput.ReadToEnd();
				// Success is judged only by the literal "ErrorCode: 0x00000000" in stdout. Any
				// other output, including an empty one after a kill, throws with the command line
				// and output so both reach the log.
				if (output.IndexOf("ErrorCode: 0x00000000") < 0)
					throw new Exception(CspTestPath+ " " + process.StartInfo.Arguments + Environment.NewLine + output);
				process.Close();

				//устанавливаем личный сертификат в хранилище закрытых ключей локальной машины
				startInfo.Arguments = "-property -cinstall -machine -cont " + QuoteArgument(ContainerName.Replace("\"", "\"\""));
				process = Process.Start(startInfo);
				//активно ожидаем завершения, но не больше WaitingTime
				int StartTime2 = Environment.TickCount;
				while (!process.HasExited)
					if (Environment.TickCount - StartTime2 > WaitingTime)
						process.Kill();
				output = process.StandardOutput.ReadToEnd();
				if (output.IndexOf("ErrorCode: 0x00000000") < 0)
					throw new Exception(CspTestPath+" " + process.StartInfo.Arguments + Environment.NewLine + output);
			}
			catch (Exception E)
			{
				CommonHelper.ExceptionToLog(E, LogFileName, true);
				return false;
			}
			finally
			{
				//закрываем процесс, если еще остался в памяти
				CU_My.Remove(Cert);
				CU_My.Close();
				if (process != null)
					process.Close();
			}

			return true;
		}

		//заключает значение в кавычки для командной строки, удваивая обратные слэши перед кавычками и в конце
		private static string QuoteArgument(string value)
		{
			// Backslashes directly before a quote or at the end are doubled, so the closing quote
			// is not read as escaped. Example: C:\dir\ becomes "C:\dir\\".
			return "\"" + Regex.Replace(value, @"(\\+)(?=""|$)", "$1$1") + "\"";
		}

		#endregion

		#region Шифрование

		// Подписывает XML-документ.
		public static void SignXML(byte CryptoProviderType, X509Certificate2 UserCert, XmlDocument xmlDoc)
		{
			GostSignedXml signedXml = new GostSignedXml(xmlDoc);
			signedXml.SetSigningCertificate(UserCert);
			Reference reference = new Reference();
			// An empty Uri signs the whole document. The enveloped transform leaves the Signature
			// element out of its own digest.
			reference.Uri = "";
			// The digest is taken from the hash algorithm of the certificate's own GOST key, so
			// the reference hash matches the key's algorithm family. The cast fails for a non-GOST
			// key.
			reference.DigestMethod = ((GostAsymmetricAlgorithm)UserCert.GetPublicKeyAlgorithm()).CreateHashAlgorithm().AlgorithmName;
			reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
			reference.AddTransform(new XmlDsigExcC14NTransform());
			signedXml.AddReference(reference);

			KeyInfo keyInfo = new KeyInfo();
			keyInfo.AddClause(new KeyInfoX509Data(UserCert));
			signedXml.KeyInfo = keyInfo;

			signedXml.ComputeSignature();

			// The signature is appended to the root element, matching the enveloped transform
			// above. To sign and then encrypt, call SignXML before EncryptXML.
			xmlDoc.DocumentElement.AppendChild(xmlDoc.ImportNode(signedXml.GetXml(), true));
		}

		// Шифрует XML-документ.
		public static void EncryptXML(X509Certificate2 cert, XmlDocument xmlDoc)
		{
			GostEncryptedXml eXml = new GostEncryptedXml(xmlDoc);

			XmlElement elementToEncrypt = xmlDoc.DocumentElement;
			// The whole root element is replaced by its EncryptedData, so only the holder of
			// cert's private key can read the report. The false argument means the element itself
			// is encrypted, not just its content.
			GostEncryptedXml.ReplaceElement(elementToEncrypt, eXml.Encrypt(elementToEncrypt, cert), false);
		}

		#endregion
}
}
