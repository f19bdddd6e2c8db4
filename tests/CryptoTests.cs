using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using DalsaZo;
using DraroRo;
using Xunit;

namespace PelveRel.Tests
{
	/// <summary>
	/// Установка сертификатов (RennoRio, CryptoLogic), подпись и шифрование выгружаемого XML.
	/// </summary>
	public class CryptoTests
	{
		const string RootSerial = "34681e40cb41ef33a9a0b7c876929a29";
		// Папка программы со слешем в конце, как AppPath у запущенного RennoRio.exe.
		static readonly string Dir = Path.GetDirectoryName(typeof(CryptoTests).Assembly.Location) + Path.DirectorySeparatorChar;
		// Каталог доверия, по которому проверяет цепочку X509Certificate2.Verify в Mono (BoringSSL).
		static readonly string MonoTrust = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "new-certs", "Trust");

		// Подготовка хоста, как в README: хранилища, которые в Windows есть всегда, и доверие Mono к корню и УЦ.
		public CryptoTests()
		{
			foreach (StoreLocation location in new[] { StoreLocation.CurrentUser, StoreLocation.LocalMachine })
				foreach (StoreName name in new[] { StoreName.Root, StoreName.CertificateAuthority, StoreName.My })
					new X509Store(name, location).Open(OpenFlags.ReadWrite);
			Directory.CreateDirectory(CommonHelper.DesktopPath);
			Directory.CreateDirectory(MonoTrust);
			foreach (string file in Directory.GetFiles(Path.Combine(Dir, "mono-trust")))
				File.Copy(file, Path.Combine(MonoTrust, Path.GetFileName(file)), true);
		}

		// RennoRio.exe запускается, как его запускает PelveRel, отдельным процессом (здесь под Mono).
		static int RunRennoRio()
		{
			using (Process process = Process.Start(new ProcessStartInfo("mono", "\"" + Dir + "RennoRio.exe\"") { UseShellExecute = false }))
			{
				process.WaitForExit();
				return process.ExitCode;
			}
		}

		static X509Certificate2Collection Find(StoreName name, StoreLocation location, X509FindType type, string value)
		{
			X509Store store = new X509Store(name, location);
			store.Open(OpenFlags.ReadOnly);
			X509Certificate2Collection found = store.Certificates.Find(type, value, false);
			store.Close();
			return found;
		}

		static void RemoveRoot()
		{
			X509Store store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
			store.Open(OpenFlags.ReadWrite);
			store.RemoveRange(store.Certificates.Find(X509FindType.FindBySerialNumber, RootSerial, false));
			store.Close();
		}

		static X509Certificate2 Regulator()
		{
			return new X509Certificate2(Path.Combine(Dir, "rpn.pfx"), "");
		}

		static XmlDocument Report()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<DATA_PACKET_NI><ORG INN=\"7701234567\">ООО Ромашка</ORG><CHECKSUM>0CC175B9C0F1B6A831C399E269772661</CHECKSUM></DATA_PACKET_NI>");
			return doc;
		}

		// RennoRio ставит корень в доверенные машины, УЦ в промежуточные, сертификат ФС в личные и выходит с 0.
		[Fact]
		public void RennoRio_InstallsTheThreeCertificates()
		{
			RemoveRoot();

			Assert.Equal(0, RunRennoRio());

			Assert.Single(Find(StoreName.Root, StoreLocation.LocalMachine, X509FindType.FindBySerialNumber, RootSerial));
			Assert.Single(Find(StoreName.CertificateAuthority, StoreLocation.LocalMachine, X509FindType.FindBySubjectName, CryptoLogic.CertSignIssuerName));
			Assert.Equal(new X509Certificate2(Path.Combine(Dir, "rpn.cer")).Thumbprint, CryptoLogic.GetRPNCertificate().Thumbprint);
		}

		// Код выхода называет первую неудавшуюся установку; ошибка пишется в лог на рабочем столе.
		[Theory]
		[InlineData("root.cer", 1)]
		[InlineData("raldaren.cer", 2)]
		[InlineData("rpn.cer", 3)]
		public void RennoRio_ExitCodeNamesTheFirstFailedInstall(string missingFile, int exitCode)
		{
			RemoveRoot();
			long logged = File.Exists(CryptoLogic.LogFileName) ? new FileInfo(CryptoLogic.LogFileName).Length : 0;
			string file = Path.Combine(Dir, missingFile);
			File.Move(file, file + ".hidden");
			try
			{
				Assert.Equal(exitCode, RunRennoRio());
			}
			finally
			{
				File.Move(file + ".hidden", file);
			}
			Assert.Contains(missingFile, Encoding.UTF8.GetString(File.ReadAllBytes(CryptoLogic.LogFileName).Skip((int)logged).ToArray()));
		}

		// Корень, уже найденный по серийному номеру, файла root.cer не требует.
		[Fact]
		public void InstallCertRoot_InstalledRootNeedsNoFile()
		{
			Assert.True(CryptoLogic.InstallCertRoot(Dir));
			string file = Path.Combine(Dir, "root.cer");
			File.Move(file, file + ".hidden");
			try
			{
				Assert.True(CryptoLogic.InstallCertRoot(Dir));
			}
			finally
			{
				File.Move(file + ".hidden", file);
			}
		}

		// Сертификат ФС ставится, только когда его цепочка до корня через УЦ проверяется.
		[Fact]
		public void InstallCertFc_AddsRegulatorOnlyWhenItsChainVerifies()
		{
			Assert.True(CryptoLogic.InstallCertRoot(Dir));
			Assert.True(CryptoLogic.InstallCertUc(Dir));
			string[] trust = Directory.GetFiles(Path.Combine(Dir, "mono-trust")).Select(f => Path.Combine(MonoTrust, Path.GetFileName(f))).ToArray();
			foreach (string file in trust)
				File.Delete(file);

			Assert.False(CryptoLogic.InstallCertFc(Dir));
			Assert.Null(CryptoLogic.GetRPNCertificate());

			foreach (string file in trust)
				File.Copy(Path.Combine(Dir, "mono-trust", Path.GetFileName(file)), file);
			Assert.True(CryptoLogic.InstallCertFc(Dir));
			Assert.NotNull(CryptoLogic.GetRPNCertificate());
		}

		// Выгрузка ищет криптопровайдер: тип 75 отвечает как установленный КриптоПро.
		[Fact]
		public void GetCryptoProviderType_FindsCryptoPro()
		{
			Assert.Equal(CryptoLogic.CRYPTO_CRYPTO_PRO, CryptoLogic.GetCryptoProviderType());
		}

		// Подпись охватывает весь документ и проверяется открытым ключом сертификата; правка после подписи её ломает.
		[Fact]
		public void SignXML_SignatureVerifiesWithCertificate()
		{
			XmlDocument doc = Report();
			CryptoLogic.SignXML(CryptoLogic.CRYPTO_CRYPTO_PRO, Regulator(), doc);

			XmlElement signature = (XmlElement)doc.DocumentElement.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0];
			SignedXml check = new SignedXml(doc);
			check.LoadXml(signature);
			Assert.True(check.CheckSignature(new X509Certificate2(Path.Combine(Dir, "rpn.cer")), true));

			doc.DocumentElement["ORG"].InnerText = "ООО Лютик";
			check = new SignedXml(doc);
			check.LoadXml(signature);
			Assert.False(check.CheckSignature(new X509Certificate2(Path.Combine(Dir, "rpn.cer")), true));
		}

		// Весь корневой элемент заменяется шифровкой, которую открывает закрытый ключ ФС.
		[Fact]
		public void EncryptXML_DecryptsWithRegulatorKey()
		{
			XmlDocument doc = Report();
			string plain = doc.OuterXml;
			CryptoLogic.EncryptXML(new X509Certificate2(Path.Combine(Dir, "rpn.cer")), doc);

			Assert.Equal("EncryptedData", doc.DocumentElement.LocalName);
			Assert.DoesNotContain("Ромашка", doc.OuterXml);

			EncryptedData data = new EncryptedData();
			data.LoadXml(doc.DocumentElement);
			EncryptedKey key = data.KeyInfo.OfType<KeyInfoEncryptedKey>().Single().EncryptedKey;
			RijndaelManaged aes = new RijndaelManaged();
			aes.Key = EncryptedXml.DecryptKey(key.CipherData.CipherValue, Regulator().GetRSAPrivateKey(), false);
			EncryptedXml exml = new EncryptedXml(doc);
			exml.ReplaceData(doc.DocumentElement, exml.DecryptData(data, aes));
			Assert.Equal(plain, doc.OuterXml);
		}
	}
}
