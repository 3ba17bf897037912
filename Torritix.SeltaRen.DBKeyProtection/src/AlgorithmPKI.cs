namespace Torritix.SeltaRen.DBKeyProtection
{
	public enum AlgorithmPKI
	{
		/// <summary>
		/// Zero value and the default; SetCrypto never selects it.
		/// </summary>
		None,
		PKCS1,			// RSA1
		OaepSha256		// OAEP Sha 256
	}
}
