/*
 * Runs the three CryptoLogic install calls in order, each given the application path, and stops at
 * the first that returns false.
 */
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using DraroRo;
using DalsaZo;

namespace RennoRio
{
	internal class Program
	{
		/// <summary>
		/// The exit code names the failing step as 1, 2 or 3, and later steps are skipped; 0 means
		/// all three succeeded.
		/// </summary>
		private static int Main(string[] args)
		{
			if (!CryptoLogic.InstallCertRoot(CommonHelper.AppPath))
			{
				return 1;
			}

			if (!CryptoLogic.InstallCertUc(CommonHelper.AppPath))
			{
				return 2;
			}

			if (!CryptoLogic.InstallCertFc(CommonHelper.AppPath))
			{
				return 3;
			}

			return 0;
		}
	}
}
