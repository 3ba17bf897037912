using System;
using System.Linq;
using System.Text;

namespace Torritix.SeltaRen.DBKeyProtection
{
	public class ProtectionApplication
	{

		// Salt size for app security
		// Not configurable, 64 bit salt should not be changed
		private const uint _saltSize = 8;

		// Iterations
		// previously (old version)
		private const uint _iterationsV0 = 10;
		// since (applying patch) 5000
		private const uint _iterationsV1 = 5000;

		// Size for AES Key
		private const uint _symKeySize = 32;

		// Size of PKI Key
		// Not configurable, 2048 bit not should be changed
		private const uint _pkiKeySize = 2048;

		private byte[] _obfPIN;

		// Members
		private uint _iterations = _iterationsV1; // if not sepcified than default is latest version
		private bool _isPinSet;

		// Crypto class
		private DNetCrypto _dnetCrypto;

		// Cryptography for PKI is platform specific

        private IPKICrypto _pkiCrypto;

		// Access class
		private DBAccess _dbAccess;

		public ProtectionApplication()
		{
#if __ANDROID__ || __IOS__
            _pkiCrypto = new AndroidCryptoPKI();
#endif
            // Create DB Access
            _dbAccess = new DBAccess();

			_isPinSet = false;
			_obfPIN = null;

			// Create DNet Crypto object
			_dnetCrypto = new DNetCrypto();
		}

		// Global function for MDB SDKs
		public void SetPin(string pin)
		{
			// clear old pin if is not disabled
			if ( _obfPIN != null &&  _isPinSet )
				Array.Clear(_obfPIN, 0, _obfPIN.Length);

			var enc = new UTF8Encoding();
			byte[] userPin = enc.GetBytes(pin);

			if (userPin != null)
			{
				_dnetCrypto.ObfuscateKey(userPin, out _obfPIN);
				_isPinSet = true;
			}
		}

		public byte[] GetPin()
		{
			byte[] pin = null;

			if (_obfPIN != null)
			{
				_dnetCrypto.DeObfuscateKey(_obfPIN, out pin);
			}

			return pin;
		}

		public string GetPinString()
		{
			byte[] pin = GetPin();

			if (pin != null)
			{
				return Encoding.UTF8.GetString(pin, 0, pin.Length);
			}
			else
			{
				return String.Empty;
			}
		}

		public void ClearPin()
		{
			if (_obfPIN != null)
				Array.Clear(_obfPIN, 0, _obfPIN.Length);

			_isPinSet = false;
		}

		public bool IsPinSet()
		{
			return _isPinSet;
		}

		// Encrypt Key
		public ErrorCode EncryptAndSave(byte[] dbKey)
		{
			// write database key to database in encrypted form  

			if ( _isPinSet && dbKey != null )
			{
				// Encrypt key with pin and PKI
				byte[] encDBKey;
				var err = ProtectDBKeyWithPin(dbKey, out encDBKey);
				if(err != ErrorCode.ErrSuccess)
				{
					return err;
				}

				// Save database key
				if (!_dbAccess.SetEncryptedDbkey(encDBKey))
				{
					return ErrorCode.ErrDBOperationFailed;
				}

				// mk: Save level in database
				if (!_dbAccess.SetSecurityLevel((uint)SecurityLevel.SecLevelApp))
				{
					return ErrorCode.ErrDBOperationFailed;
				}

				// mk: Save as backup for reset
				if (!_dbAccess.SetEncryptedDbkeyPin(encDBKey))
				{
					return ErrorCode.ErrDBOperationFailed;
				}

				return ErrorCode.ErrSuccess;
			}

			return ErrorCode.ErrInvalidParameter;
		}

		public ErrorCode Decrypt(out byte[] dbKey, bool decryptDbKeyPin = false)
		{
			dbKey = null;
			var userPin = GetPinString();
			
			if (_isPinSet && userPin != String.Empty)
			{
				byte[] pbkdfKey = null;
				byte[] privK = null;
				try
				{
					// Get salt
					byte[] saltPin;
					if (!_dbAccess.GetSaltPin(out saltPin))
					{
						return ErrorCode.ErrDBOperationFailed;
					}

					// Calc Key
					pbkdfKey = _dnetCrypto.Pbkdf2(userPin, saltPin, _iterations, _symKeySize);

					// Get Encrypted private key
					byte[] encPrivK;
					if (!_dbAccess.GetEncryptedPrivKey(out encPrivK))
					{
						return ErrorCode.ErrDBOperationFailed;
					}

					// Decrypt PKI key pair external key with Pin
					if (!_dnetCrypto.AESDecrypt(encPrivK, pbkdfKey, out privK))
					{
						return ErrorCode.ErrCryptoError;
					}

					// Get encrypted DB key
					byte[] encDbKey;
					if (decryptDbKeyPin)
					{
						if (!_dbAccess.GetEncryptedDbkeyPin(out encDbKey))
						{
							return ErrorCode.ErrDBOperationFailed;
						}
					}
					else
					{
						if (!_dbAccess.GetEncryptedDbkey(out encDbKey))
						{
							return ErrorCode.ErrDBOperationFailed;
						}
					}

					// Decrypt DB key with DB privat key, equals Pin
					if (!_pkiCrypto.PKIDecrypt(encDbKey, privK, out dbKey))
					{
						return ErrorCode.ErrCryptoError;
					}

					return ErrorCode.ErrSuccess;
				}
				finally
				{
					// Clear
					if (privK != null)
						Array.Clear(privK, 0, privK.Length);

					if (pbkdfKey != null)
						Array.Clear(pbkdfKey, 0, pbkdfKey.Length);
				}
			}

			return ErrorCode.ErrInvalidParameter;
		}

		// only change needed pin level
		public ErrorCode ReEncryptChangePinLevel(string newPin)
		{
			// copy Key 
			byte[] dbKey;
			ErrorCode err = Decrypt(out dbKey);
			if(err != ErrorCode.ErrSuccess)
			{
				return err;
			}

			// ReEncrypt Key
			SetPin(newPin);
			err = EncryptAndSave(dbKey);
			if(err != ErrorCode.ErrSuccess)
			{
				return err;
			}

			return ErrorCode.ErrSuccess;
		}

		// Reencrypt Key
		// only change Pin and backup pin level, not security level
		public ErrorCode ReEncryptChangePin(SecurityLevel currSecLevel, byte[] dbKey, string newPin)
		{
			if (dbKey != null)
			{
				// new pin
				SetPin(newPin);

				// Reencrypt database key
				byte[] encDBKey;
				ErrorCode err = ProtectDBKeyWithPin(dbKey, out encDBKey);
				if(err != ErrorCode.ErrSuccess)
				{
					return err;
				}

				// save backup pin
				if (!_dbAccess.SetEncryptedDbkeyPin(encDBKey))
				{
					return ErrorCode.ErrDBOperationFailed;
				}

				// save encrypted for current level
				if (currSecLevel == SecurityLevel.SecLevelApp)
				{
					if (!_dbAccess.SetEncryptedDbkey(encDBKey))
					{
						return ErrorCode.ErrDBOperationFailed;
					}
				}

				return ErrorCode.ErrSuccess;
			}

			return ErrorCode.ErrInvalidParameter;
		}

		public ErrorCode SetAppSecurityNoPin()
		{
			// mk: Copy backup database key to current key position
			// underlying function reencrypts in new DB Schema
			byte[] encDbKeyPin;
			if (!_dbAccess.GetEncryptedDbkeyPin(out encDbKeyPin))
			{
				return ErrorCode.ErrDBOperationFailed;
			}

			if (!_dbAccess.SetEncryptedDbkey(encDbKeyPin))
			{
				return ErrorCode.ErrDBOperationFailed;
			}

			// mk: Save in database new level
			if (!_dbAccess.SetSecurityLevel((uint)SecurityLevel.SecLevelApp))
			{
				return ErrorCode.ErrDBOperationFailed;
			}

			return ErrorCode.ErrSuccess;
		}

		// Local functions
		private ErrorCode ProtectDBKeyWithPin(byte[] dbKey, out byte[] encDBKey)
		{
			encDBKey = null;

			if (_isPinSet && dbKey != null)
			{
				byte[] pbkdfKey = null;
				byte[] privK = null;
				try
				{
					var userPin = GetPinString();
					if (userPin == String.Empty)
					{
						return ErrorCode.ErrInvalidParameter;
					}

					// PKI RSA 2048 Encryption
					byte[] publicK;
					if (!_pkiCrypto.PKIGenerateKeys(_pkiKeySize, out publicK, out privK))
					{
						return ErrorCode.ErrCryptoError;
					}

					// Create Salt for external key calc
					byte[] saltPin;
					if (!_dnetCrypto.RandomGenerator(_saltSize, out saltPin))
					{
						return ErrorCode.ErrDBOperationFailed;
					}

					// Create crypto key from pbkdf and store
					pbkdfKey = _dnetCrypto.Pbkdf2(userPin, saltPin, _iterations, _symKeySize);

					// Encrypt private key with pdf result
					byte[] encPrivK;
					if (!_dnetCrypto.AESEncrypt(privK, pbkdfKey, out encPrivK))
					{
						return ErrorCode.ErrCryptoError;
					}

					// Encrypt key database
					if (!_pkiCrypto.PKIEncrypt(dbKey, publicK, out encDBKey))
					{
						return ErrorCode.ErrCryptoError;
					}

					// Hash Pin
					if (!CalcAndSetPinHash(userPin))
					{
						return ErrorCode.ErrCryptoError;
					}

					// Store Public Key as plain; the key pair and salt are stored last, so that a failure
					// above leaves the stored ones as they were
					if (!_dbAccess.SetPublicKey(publicK))
					{
						return ErrorCode.ErrDBOperationFailed;
					}

					if (!_dbAccess.SetSaltPin(saltPin))
					{
						return ErrorCode.ErrDBOperationFailed;
					}

					// Store Encrypted private key
					if (!_dbAccess.SetEncryptedPrivKey(encPrivK))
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

					if (pbkdfKey != null)
						Array.Clear(pbkdfKey, 0, pbkdfKey.Length);
				}
			}

			return ErrorCode.ErrInvalidParameter;
		}

		public bool Authenticate(string pin, PinCache cacheThePin)
		{
			// Get Pin Hash
			byte[] dbPinHash;
			if (!_dbAccess.GetPinHash(out dbPinHash))
			{
				return false;
			}

			// Get Salt
			byte[] saltHashPin;
			if (!_dbAccess.GetSaltHashPin(out saltHashPin))
			{
				return false;
			}

			// Check if hash is correct
			byte[] hashPin = _dnetCrypto.Pbkdf2(pin, saltHashPin, _iterations, _symKeySize);

			if (dbPinHash.SequenceEqual(hashPin))
			{
				// Cache Pin
				if (cacheThePin > PinCache.PinCacheDisabled)
				{
					SetPin(pin);
				}

				return true;
			}

			return false;
		}

		private bool CalcAndSetPinHash(string pin)
		{
			// Create Salt for PIN hash calc
			byte[] saltHashPin = null;
			if (!_dnetCrypto.RandomGenerator(_saltSize, out saltHashPin) || !_dbAccess.SetSaltHashPin(saltHashPin))
			{
				return false;
			}

			// Calc hash from pin to check
			byte[] hashPin = _dnetCrypto.Pbkdf2(pin, saltHashPin, _iterations, _symKeySize);

			// Store hash
			if (!_dbAccess.SetPinHash(hashPin))
			{
				return false;
			}

			return true;
		}

		// Crypto Version
		public void SetCrypto(uint version)
		{
			// adjust crypto capabilities to needed
			if (version == DBAccess._versionDBOldCrypto)
			{ // old version previous V2.2
				_pkiCrypto.SetAlgorithm(AlgorithmPKI.PKCS1);
				_iterations = _iterationsV0;
			}
			else // new version since V2.2
			{
				_pkiCrypto.SetAlgorithm(AlgorithmPKI.OaepSha256);
				_iterations = _iterationsV1;
			}
		}

		// mk: 1. new Upgrade for inapp Upgrade without new pin 
		public bool Upgrade(string pin, out byte[] dbKey)
		{
			dbKey = null;
			uint numLevel = 0;

			if (!_dbAccess.GetSecurityLevel(out numLevel))
			{
				return false;
			}

			var cacheThePin = ((numLevel == (uint) SecurityLevel.SecLevelApp) ? 
				PinCache.PinCacheDisabled : PinCache.PinCacheUntilLogout);

			// decrypt
			SetCrypto(DBAccess._versionDBOldCrypto);
			if (Decrypt(out dbKey, cacheThePin != PinCache.PinCacheDisabled) != ErrorCode.ErrSuccess || dbKey == null)
			{
				return false;
			}

			// re-encrypt
			SetCrypto(DBAccess._versionDBNewCrypto);
			if (ReEncryptChangePin((SecurityLevel)numLevel, dbKey, pin) == ErrorCode.ErrSuccess)
			{
				Console.WriteLine("DB key is re-encrypted (application security)");
				return true;
			}

			return false;
		}
	}
}
