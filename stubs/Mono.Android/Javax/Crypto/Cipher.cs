// Stand-in for Mono.Android's Javax.Crypto.Cipher (the transformation the product uses with the device
// key store, "RSA/ECB/PKCS1Padding"), CipherMode and BadPaddingException.
using System.Security.Cryptography;
using Java.Security;

namespace Javax.Crypto
{
    public enum CipherMode
    {
        EncryptMode = 1,
        DecryptMode = 2,
    }

    public class BadPaddingException : GeneralSecurityException
    {
        public BadPaddingException(string message) : base(message)
        {
        }
    }

    public class Cipher : Java.Lang.Object
    {
        CipherMode mode;
        RSA rsa;

        Cipher()
        {
        }

        public static Cipher GetInstance(string transformation)
        {
            // Java throws NoSuchAlgorithmException, a subclass, where this stub throws the base
            // GeneralSecurityException.
            if (transformation != "RSA/ECB/PKCS1Padding")
                throw new GeneralSecurityException("Cannot find any provider supporting " + transformation);
            return new Cipher();
        }

        public void Init(CipherMode opmode, IKey key)
        {
            mode = opmode;
            // A key not made by this stub's key store throws InvalidCastException, not Java's
            // InvalidKeyException.
            rsa = ((DeviceKey)key).Rsa;
        }

        public byte[] DoFinal(byte[] input)
        {
            if (mode == CipherMode.EncryptMode)
                return rsa.Encrypt(input, RSAEncryptionPadding.Pkcs1);
            try
            {
                return rsa.Decrypt(input, RSAEncryptionPadding.Pkcs1);
            }
            catch (CryptographicException e)
            {
                throw new BadPaddingException(e.Message);
            }
        }
    }
}
