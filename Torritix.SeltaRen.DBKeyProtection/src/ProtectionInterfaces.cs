/*
 * Declares the contracts behind key protection: IProtectionLevel writes and reads the encrypted
 * database key, ISecurityStorage reports device capabilities, and IPKICrypto and ICrypto supply
 * the asymmetric and symmetric primitives.
 */
namespace Torritix.SeltaRen.DBKeyProtection
{
	public interface IProtectionLevel
	{
        ErrorCode EncryptAndSave(byte[] dbKey);

		ErrorCode Decrypt(out byte[] dbKey);
	};

	public interface ISecurityStorage
	{
        bool IsPhoneSecuritySupported();
		bool IsPhonePasscodeSet();
        int GetOSVersion();
	};

    public interface IPhoneState
    {
        ErrorCode IsPhoneRooted(out bool isRooted);
    }

    public interface IPKICrypto
    {
        bool PKIGenerateKeys(uint keySize, out byte[] publicKey, out byte[] privateKey);
        bool PKIEncrypt(byte[] plainText, byte[] publicKey, out byte[] encryptedRecord);
        bool PKIDecrypt(byte[] encryptedRecord, byte[] privateKey, out byte[] plainText);
        /// <summary>
        /// Callers pick PKCS1 for the old database crypto version and OaepSha256 otherwise, so the
        /// algorithm must be set before decrypting a record written under that algorithm.
        /// </summary>
        void SetAlgorithm(AlgorithmPKI algorithm);
        AlgorithmPKI GetAlgorithm();
    }

    public interface ICrypto
    {
        bool RandomGenerator(uint size, out byte[] generateKey);
        byte[] Pbkdf2(string password, byte[] salt, uint iterations, uint keySize);
        bool AESEncrypt(byte[] plainText, byte[] key, out byte[] cipherText);
        bool AESDecrypt(byte[] cipherText, byte[] key, out byte[] plainText);
    }
}
