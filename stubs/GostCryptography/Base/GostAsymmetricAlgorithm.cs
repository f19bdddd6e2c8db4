// Stand-in for GostCryptography's GostAsymmetricAlgorithm (GOST R 34.10 keys in CryptoPro CSP): here the
// certificate's own RSA key pair does the work, and its hash is SHA-256.
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;

namespace GostCryptography.Base
{
	public class GostAsymmetricAlgorithm : AsymmetricAlgorithm
	{
		public GostHashAlgorithm CreateHashAlgorithm()
		{
			return new GostHashAlgorithm();
		}
	}

	public class GostHashAlgorithm
	{
		// SignedXml computes the digest itself from this URI.
		public string AlgorithmName { get { return SignedXml.XmlDsigSHA256Url; } }
	}
}
