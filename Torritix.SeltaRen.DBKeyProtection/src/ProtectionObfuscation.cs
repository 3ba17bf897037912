namespace Torritix.SeltaRen.DBKeyProtection
{
	public class ProtectionObfuscation : IProtectionLevel
	{
		// Crypto class
		private DNetCrypto _dnetCrypto;

		// Access class
		private DBAccess _dbAccess;

		public ProtectionObfuscation()
		{
			// Create DNet Crypto object
			_dnetCrypto = new DNetCrypto();

			// Create DB Access
			_dbAccess = new DBAccess();
		}

		// Encrypt
		public ErrorCode EncryptAndSave(byte[] dbKey)
		{
			// encrypt the database key with obfuscation and save it to the database

			// Params
			byte[] encDBKey = null;

			// Rejects null before anything is written, so the stored key and level stay unchanged.
			if (dbKey == null)
			{
				return ErrorCode.ErrInvalidParameter;
			}

			// Encrypt database key
			if (!_dnetCrypto.ObfuscateKey(dbKey, out encDBKey))
			{
				return ErrorCode.ErrCryptoError;
			}

			// Save database key
			if (!_dbAccess.SetEncryptedDbkey(encDBKey))
			{
				return ErrorCode.ErrDBOperationFailed;
			}

			// Save level in database
			if(!_dbAccess.SetSecurityLevel((uint) SecurityLevel.SecLevelObfuscation))
			{
				return ErrorCode.ErrDBOperationFailed;
			}
			return ErrorCode.ErrSuccess;
		}

		// Decrypt
		public ErrorCode Decrypt(out byte[] dbKey)
		{
			// read database key from DB and return it clear

			// Get encrypted Db Key
			byte[] encDbKey = null;
			// Stays null on every failure return, so callers must check the error code.
			dbKey = null;

			if (!_dbAccess.GetEncryptedDbkey(out encDbKey))
			{
				return ErrorCode.ErrDBOperationFailed;
			}

			// Decrypt key
			if (!_dnetCrypto.DeObfuscateKey(encDbKey, out dbKey))
			{
				return ErrorCode.ErrCryptoError;
			}

			return ErrorCode.ErrSuccess;
		}
	}
}
