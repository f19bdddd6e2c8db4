/* Stand-in for CryptAcquireContext of Windows' advapi32.dll (CryptoAPI), mapped in by DraroRo.dll.config
   under Mono: it answers as a machine with CryptoPro CSP installed, which opens provider type 75 only. */
#include <stdint.h>

int CryptAcquireContext(intptr_t *hProv, const char *pszContainer, const char *pszProvider, int dwProvType, int dwFlags)
{
	if (dwProvType != 75)
		return 0;
	*hProv = 75;
	return 1;
}
