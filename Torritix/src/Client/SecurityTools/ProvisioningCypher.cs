using System;
using System.Security.Cryptography;
using System.IO;

namespace Torritix.Client.SecurityTools
{
    public static class ProvisioningCypher
    {
        private static byte[] _iv = new byte[] { 0x01, 0xAA, 0xF7, 0x80, 0x23, 0xEC, 0x12, 0x59, 0x20, 0xA3, 0x3E, 0x66, 0x10, 0x34, 0xFA, 0xBC };
        private static byte[] _salt = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        private static int _expansionInterations = 2089;

        /// <summary>
        /// Encrypt or decrypt plain text with secret.
        /// </summary>
        /// <param name="secret">secret - either the expanded 128 bit AES key or something that must be expanded before use.</param>
        /// <param name="plainText">the plainText input</param>
        /// <returns>cipherText</returns>
        public static byte[] Convert(byte[] secret, byte[] plainText)
        {
            using (AesManaged aesManaged = new AesManaged())
            {
                if (!aesManaged.ValidKeySize(secret.Length * 8))
                {
                    aesManaged.Key = ExpandSecret(secret);
                }
                else
                {
                    aesManaged.Key = secret;
                }
                aesManaged.IV = _iv;

                // Keystream for the whole input, 16 bytes a block: the IV and then zero blocks go
                // through CBC, so each block after the first is the encryption of the one before it.
                byte[] ctr = new byte[(plainText.Length / 16 + 1) * 16];
                byte[] ctrInput = new byte[ctr.Length];
                Array.Copy(_iv, ctrInput, _iv.Length);
                byte[] crypt = new byte[plainText.Length];
                ICryptoTransform xForm = aesManaged.CreateEncryptor(aesManaged.Key, aesManaged.IV);
                xForm.TransformBlock(ctrInput, 0, ctrInput.Length, ctr, 0);

                for (int i = 0; i < plainText.Length; i++)
                {
                    crypt[i] = (byte)(plainText[i] ^ ctr[i]);
                }
                return crypt;
            }
        }

        /// <summary>
        /// Expand secret using PBKDF2 with realy static salt.
        /// See RFC 2898 for specifics.
        /// </summary>
        /// <param name="secret">the seed to expand</param>
        /// <returns>the PBKDF2 derived shared key</returns>
        public static byte[] ExpandSecret(byte[] secret)
        {
            Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(secret, _salt, _expansionInterations);
            return key.GetBytes(16);
        }

        /// <summary>
        /// Expand secret using PBKDF2.
        /// See RFC 2898 for specifics.
        /// </summary>
        /// <param name="secret">the password to expand</param>
        /// <param name="salt">a unique salt to use</param>
        /// <param name="expansionIterations">how many iterations to use</param>
        /// <returns>the PBKDF2 derived shared key</returns>
        public static byte[] ExpandSecret(byte[] secret, byte[] salt, int expansionIterations)
        {

            if (secret == null || secret.Length <= 0)
                throw new ArgumentNullException();
            if (salt == null || salt.Length <= 0)
                throw new ArgumentNullException();
            if (expansionIterations <= 1000)
                throw new ArgumentOutOfRangeException();

            Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(secret, salt, expansionIterations);
            return key.GetBytes(16);
        }

        /// <summary>
        /// A static method to encrypt using AES
        /// </summary>
        /// <param name="input">the array of bytes to encrypt</param>
        /// <param name="key">the key to use for the encryption process</param>
        public static byte[] EncryptBytes_Aes(byte[] input, byte[] key)
        {
            if (input == null || input.Length <= 0)
                throw new ArgumentNullException();
            if (key == null || key.Length <= 0)
                throw new ArgumentNullException();

            // Declare the string used to hold the encrypted text.
            byte[] encrypted;

            // Create an AesManaged object
            // with the specified key and IV.
            using (AesManaged aesAlg = new AesManaged())
            {
                aesAlg.Key = ExpandSecret(key);
                aesAlg.IV = _iv;

                // Create a decrytor to perform the stream transform.
                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for encryption.
                using (var memoryStream = new MemoryStream())
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(input, 0, input.Length);
                        cryptoStream.FlushFinalBlock();
                        encrypted = memoryStream.ToArray();
                        cryptoStream.Clear();
                    }
                }
                aesAlg.Clear();
            }

            // Return the encrypted bytes from the memory stream.
            return encrypted;
        }


        /// <summary>
        /// A static method to decrypt using AES
        /// </summary>
        /// <param name="cipherText">the array of bytes to encrypt</param>
        /// <param name="key">the key to use for the encryption process</param>
        public static byte[] DecryptBytes_Aes(byte[] cipherText, byte[] key)
        {
            if (cipherText == null || cipherText.Length <= 0)
                throw new ArgumentNullException();
            if (key == null || key.Length <= 0)
                throw new ArgumentNullException();

            // Declare the string used to hold the decrypted text.
            byte[] decrypted;

            // Create an AesManaged object
            // with the specified key and IV.
            using (AesManaged aesAlg = new AesManaged())
            {
                aesAlg.Key = ExpandSecret(key);
                aesAlg.IV = _iv;

                // Create a decrytor to perform the stream transform.
                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for decryption.
                using (var memoryStream = new MemoryStream())
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(cipherText, 0, cipherText.Length);
                        cryptoStream.FlushFinalBlock();
                        decrypted = memoryStream.ToArray(); // output holds our result
                        cryptoStream.Clear();
                    }
                }
                aesAlg.Clear();
            }
            return decrypted;
        }
    }
}
