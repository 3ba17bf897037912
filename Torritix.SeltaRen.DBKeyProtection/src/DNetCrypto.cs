/*
 * Supplies the crypto primitives for key protection: random bytes, PBKDF2 derivation, RSA key
 * pairs with encryption and decryption, and AES-CBC with the IV stored ahead of the cipher text.
 * It also offers a reversible XOR split of a key into a random half and a masked half. The only
 * mutable setting is the RSA padding flag, which PKIEncrypt and PKIDecrypt pass to the provider.
 * Failures are reported as false returns, and several methods catch provider exceptions to do so.
 */
using System.IO;
using System.Security.Cryptography;

namespace Torritix.SeltaRen.DBKeyProtection
{
    internal class DNetCrypto: ICrypto, IPKICrypto
    {
        private const uint _keySize = 32;           // In bytes
        private const uint _publicKeySize = 128;    // In bytes

        /// <summary>
        /// In RSACryptoServiceProvider, true selects OAEP padding and false selects PKCS#1 v1.5.
        /// SetAlgorithm changes it.
        /// </summary>
        private bool _fOAEP = true;

        public DNetCrypto()
        {
        }
            
        /// <summary>
        /// Fills a new array of size bytes from the system cryptographic random generator. A size
        /// of 0 returns false with null output, and a provider exception also returns false.
        /// </summary>
        public bool RandomGenerator(uint size, out byte[] generateKey)
        {
            generateKey = null;
            if(size > 0)
            {
                try
                {
                    generateKey = new byte[size];
                    using(RNGCryptoServiceProvider rngCsp = new RNGCryptoServiceProvider())
                    {
                        rngCsp.GetBytes(generateKey);
                    }

                    return true;
                }
                catch
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Rfc2898DeriveBytes with this constructor uses HMAC-SHA1. Values above int.MaxValue turn
        /// negative after the cast, and the library rejects them with an exception that reaches the
        /// caller.
        /// </summary>
        public byte[] Pbkdf2(string password, byte[] salt, uint iterations, uint keySize)
        {
            using(var pbkdf2 = new Rfc2898DeriveBytes(password, salt, (int) iterations))
            {
                return pbkdf2.GetBytes((int) keySize);
            }
        }

        /// <summary>
        /// keySize is in bits for RSACryptoServiceProvider. ExportCspBlob(false) holds only the
        /// public part, while true also includes the private part.
        /// </summary>
        public bool PKIGenerateKeys(uint keySize, out byte[] publicKey, out byte[] privateKey)
        {
            publicKey = null;
            privateKey = null;
            try
            {
                using(RSACryptoServiceProvider RSA = new RSACryptoServiceProvider((int) keySize))
                {
                    publicKey = RSA.ExportCspBlob(false);
                    privateKey = RSA.ExportCspBlob(true);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool PKIEncrypt(byte[] plainText, byte[] publicKey, out byte[] encryptedRecord)
        {
            // A null key gives a one-byte record here, and the check below returns false.
            encryptedRecord = new byte[(publicKey?.Length ?? 0) + 1];
            if(publicKey != null && plainText != null)
            {
                try
                {
                    encryptedRecord[0] = (byte) plainText.Length;

                    // Imports a public CSP blob such as PKIGenerateKeys exports, and the record
                    // returned is the raw RSA cipher text.
                    using(RSACryptoServiceProvider RSA = new RSACryptoServiceProvider())
                    {
                        RSA.ImportCspBlob(publicKey);
                        encryptedRecord = RSA.Encrypt(plainText, _fOAEP);
                    }
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            return false;
        }

        public bool PKIDecrypt(byte[] encryptedRecord, byte[] privateKey, out byte[] plainText)
        {
            // The first byte of the record is read as the plaintext length; a null or empty record
            // gives 0, and the check or the decryption below returns false.
            uint plainTextLen = (encryptedRecord?.Length > 0) ? encryptedRecord[0] : 0u;
            plainText = new byte[plainTextLen];
            if(privateKey != null && encryptedRecord != null && plainTextLen <= privateKey.Length)
            {
                try
                {
                    // The padding flag must match the one used to encrypt; otherwise Decrypt
                    // throws and false is returned.
                    using(RSACryptoServiceProvider RSA = new RSACryptoServiceProvider())
                    {
                        RSA.ImportCspBlob(privateKey);
                        plainText = RSA.Decrypt(encryptedRecord, _fOAEP);
                    }

                    return true;
                }
                catch
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Other key lengths return false. For a 20-byte plaintext, PKCS7 pads to 32 bytes, so the
        /// output is 16 IV bytes plus 32 cipher bytes, 48 in all.
        /// </summary>
        public bool AESEncrypt(byte[] plainText, byte[] key, out byte[] cipherText)
        {
            cipherText = null;
            // Key value must be 128, 192 or 256 bits long
            if(key.Length == 16 || key.Length == 24 || key.Length == 32)
            {
                using(Aes aesAlg = Aes.Create())
                {
                    // The random IV this Aes instance generated goes in front of the cipher text,
                    // where AESDecrypt reads it.
                    aesAlg.Mode = CipherMode.CBC;
                    aesAlg.Padding = PaddingMode.PKCS7;
                    aesAlg.Key = key;
                    ICryptoTransform encryptor = aesAlg.CreateEncryptor();

                    using(MemoryStream ms = new MemoryStream())
                    {
                        ms.Write(aesAlg.IV, 0, aesAlg.IV.Length);
                        using(CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                        {
                            cs.Write(plainText, 0, plainText.Length);
                        }
                        cipherText = ms.ToArray();
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Takes the first 16 bytes as the IV, matching AESEncrypt's layout. A record shorter than
        /// 16 bytes, a wrong key or bad padding throws inside the try, so false is returned.
        /// </summary>
        public bool AESDecrypt(byte[] cipherText, byte[] key, out byte[] plainText)
        {
            plainText = null;
            if(key.Length == 16 || key.Length == 24 || key.Length == 32)
            {
                try
                {
                    using(Aes aesAlg = Aes.Create())
                    {
                        aesAlg.Mode = CipherMode.CBC;
                        aesAlg.Key = key;
                        aesAlg.Padding = PaddingMode.PKCS7;
                        aesAlg.IV = cipherText[..16];
                        ICryptoTransform decryptor = aesAlg.CreateDecryptor();

                        using(MemoryStream ms = new MemoryStream())
                        {
                            using(CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Write))
                            {
                                cs.Write(cipherText, 16, cipherText.Length - 16);
                            }
                            plainText = ms.ToArray();
                        }
                    }
                    return true;
                }
                catch
                {
                    return false;
                }
            }

            return false;
        }

        //
        // Obfuscate key with random byte vector. Result is 2x in size
        //
        public bool ObfuscateKey(byte[] key, out byte[] obfKey)
        {
            obfKey = null;

            if(key != null)
            {
                obfKey = new byte[2*key.Length];

                byte[] rvec = new byte[key.Length];
                using(RNGCryptoServiceProvider rngCsp = new RNGCryptoServiceProvider())
                {
                    rngCsp.GetBytes(rvec);
                }

                for(int i = 0; i <= key.Length - 1; i++)
                {
                    obfKey[i] = rvec[i];
                }

                int index = 0;
                for(int i = key.Length; i <= obfKey.Length - 1; i++)
                {
                    obfKey[i] = (byte) (rvec[index] ^ key[index]);
                    index++;
                }
                return true;
            }
            return false;
        }

        public bool DeObfuscateKey(byte[] obfKey, out byte[] key)
        {
            key = null;

            if(obfKey != null)
            {
                key = new byte[obfKey.Length/2];
                
                byte[] rvec = new byte[obfKey.Length/2];
                for(int i = 0; i < obfKey.Length/2; i++)
                {
                    rvec[i] = obfKey[i];
                }

                int index = 0;
                for(int i = obfKey.Length/2; i <= obfKey.Length - 1; i++)
                {
                    key[index] = (byte) (rvec[index] ^ obfKey[i]);
                    index++;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only PKCS1 turns OAEP off; any other value turns it on.
        /// </summary>
        public void SetAlgorithm(AlgorithmPKI algorithm)
        {
            if(algorithm == AlgorithmPKI.PKCS1)
            {
                _fOAEP = false;
            }
            else
            {
                _fOAEP = true;
            }
        }

        public AlgorithmPKI GetAlgorithm()
        {
            if(_fOAEP)
            {
                return AlgorithmPKI.OaepSha256;
            }
            else
            {
                return AlgorithmPKI.PKCS1;
            }
        }
    }
}
