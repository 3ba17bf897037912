using System;

namespace Torritix.SeltaRen.DBKeyProtection
{
	public class ProtectionPhone : IProtectionLevel, ISecurityStorage
	{
		private IPKICrypto _pkiCrypto;

		// Access class
		private DBAccess _dbAccess;

		// Size of PKI Key
		// Not configurable, 2048 bit not should be changed
		private readonly uint _pkiKeySize = 2048;

		public ProtectionPhone()
		{
			// Create DB Access
			_dbAccess = new DBAccess();

#if __ANDROID__
			_pkiCrypto = new AndroidCryptoKeyStore();
#endif
		}

		// Encrypt
		public ErrorCode EncryptAndSave(byte[] dbKey)
		{
			// write database key to database in encrypted form  

			if (dbKey != null)
			{
				// Encrypt key with phone PKI
				byte[] publicK = null;
				byte[] privK = null;

				try
				{
					try 
					{
						if (!_pkiCrypto.PKIGenerateKeys(_pkiKeySize, out publicK, out privK))
						{
							return ErrorCode.ErrCryptoError;
						}
					}
					catch (Java.Lang.IllegalStateException)
					{
						return ErrorCode.ErrKeyStoreIllegalState;
					}

					// Store Public Key as plain
					if (!_dbAccess.SetPublicKeyPhone(publicK))
					{
						return ErrorCode.ErrDBOperationFailed;
					}

					// Encrypt key database
					byte[] encDBKey;
					if (!_pkiCrypto.PKIEncrypt(dbKey, publicK, out encDBKey))
					{
						return ErrorCode.ErrCryptoError;
					}

					// Save database key
					if (!_dbAccess.SetEncryptedDbkey(encDBKey))
					{
						return ErrorCode.ErrDBOperationFailed;
					}

					// Save level in database
					if (!_dbAccess.SetSecurityLevel((uint)SecurityLevel.SecLevelPhone))
					{
						return ErrorCode.ErrDBOperationFailed;
					}

					return ErrorCode.ErrSuccess;
				}
				finally
				{
					// Clear
					if (privK != null)
						Array.Clear(privK, 0, privK.Length);
				}
			}

			return ErrorCode.ErrInvalidParameter;
		}

		// Decrypt
		public ErrorCode Decrypt(out byte[] dbKey)
		{
			// read database key from DB 

			dbKey = null;
			byte[] publicK = null;

			try {
				// Get public key to correct identify the SEK
				if (!_dbAccess.GetPublicKeyPhone(out publicK))
				{
					return ErrorCode.ErrDBOperationFailed;
				}

				// Get encrypted Db key
				byte[] encDbKey;
				if (!_dbAccess.GetEncryptedDbkey(out encDbKey))
				{
					return ErrorCode.ErrDBOperationFailed;
				}

				// Decrypt with phone PKI
				try 
				{
					if (!_pkiCrypto.PKIDecrypt(encDbKey, publicK, out dbKey))
					{
						return ErrorCode.ErrCryptoError;
					}
				}
				catch (EmptyKeyStoreException)
				{
					return ErrorCode.ErrPhoneKeyStoreEmpty;
				}

				return ErrorCode.ErrSuccess;
			}
			finally
			{
				// Clear
				if (publicK != null)
					Array.Clear(publicK, 0, publicK.Length);
			}
		}

		// mk: get interface methods if supported
		private ISecurityStorage GetSecStorage()
		{
			if (_pkiCrypto is ISecurityStorage)
			{
				return _pkiCrypto as ISecurityStorage;
			}
			return null;
		}

		// interface does not support platform independent coding
		public bool IsPhoneSecuritySupported()
		{
			var sec = GetSecStorage();
			return (sec == null) ? false : sec.IsPhoneSecuritySupported();
		}

		public bool IsPhonePasscodeSet()
		{
			var sec = GetSecStorage();
			return (sec == null) ? false : sec.IsPhonePasscodeSet();
		}

		public int GetOSVersion()
		{
			var sec = GetSecStorage();
			return (sec == null) ? 0 : sec.GetOSVersion();
		}

		// end interface does not support platform independent coding

		// Crytpo Version
		public void SetCrypto(uint version)
		{
			// adjust crypto capabilities to needed
			if (version == DBAccess._versionDBOldCrypto) // old version previous V2.2
			{ 
				_pkiCrypto.SetAlgorithm(AlgorithmPKI.PKCS1);
			}
			else // new version since V2.2
			{
				_pkiCrypto.SetAlgorithm(AlgorithmPKI.OaepSha256);
			}
		}

		// mk: new Upgrade for inapp Upgrade without new pin 
		public bool Upgrade(byte[] dbKey)
		{
			uint numLevel = 0;
			if (!_dbAccess.GetSecurityLevel(out numLevel))
			{
				return false;
			}

			if (numLevel != (uint)SecurityLevel.SecLevelPhone)
			{ // secpolicy change
				// set new capabilities
				SetCrypto(DBAccess._versionDBNewCrypto);
				return true;
			}

			if (dbKey == null)
			{ // database key was not read before
				if (IsPhonePasscodeSet())
				{ // passcode should be set

					// decrypt
					SetCrypto(DBAccess._versionDBOldCrypto);
					if (Decrypt(out dbKey) != ErrorCode.ErrSuccess || dbKey == null)
					{
						return false;
					}
				}
			}

			// encrypt
			SetCrypto(DBAccess._versionDBNewCrypto);
			if (EncryptAndSave(dbKey) != ErrorCode.ErrSuccess)
			{
				if (dbKey != null)
					Array.Clear(dbKey, 0, dbKey.Length);
				SetCrypto(DBAccess._versionDBOldCrypto);
				return false;
			}

			// all is well - clean
			Array.Clear(dbKey, 0, dbKey.Length);

			Console.WriteLine("DB key is re-encrypted (phone security)");
			return true;
		}
	}
}
