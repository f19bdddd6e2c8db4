// Stand-in for GostCryptography's GostEncryptedXml (GOST XML-Enc over CryptoPro CSP): hands on to
// System.Security.Cryptography.Xml.EncryptedXml, whose Encrypt(element, certificate) wraps an AES-256 key
// with the recipient certificate's RSA public key.
using System.Security.Cryptography.Xml;
using System.Xml;

namespace GostCryptography.Xml
{
	public class GostEncryptedXml : EncryptedXml
	{
		public GostEncryptedXml(XmlDocument document) : base(document)
		{
		}
	}
}
