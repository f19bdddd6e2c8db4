// Stand-in for GostCryptography's CertificateHelper extensions on X509Certificate2.
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace GostCryptography.Base
{
	public static class CertificateHelper
	{
		public static AsymmetricAlgorithm GetPublicKeyAlgorithm(this X509Certificate2 certificate)
		{
			// The certificate is ignored and a new keyless algorithm returned, unlike
			// GostCryptography, which builds it from the certificate's public key.
			return new GostAsymmetricAlgorithm();
		}
	}
}
