// Stand-in for GostCryptography's GostSignedXml (GOST XML-DSig over CryptoPro CSP): hands on to
// System.Security.Cryptography.Xml.SignedXml and signs RSA-SHA256 with the certificate's own private key.
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace GostCryptography.Xml
{
	public class GostSignedXml : SignedXml
	{
		public GostSignedXml(XmlDocument document) : base(document)
		{
		}

		public void SetSigningCertificate(X509Certificate2 certificate)
		{
			SigningKey = certificate.GetRSAPrivateKey();
			SignedInfo.SignatureMethod = XmlDsigRSASHA256Url;
		}
	}
}
