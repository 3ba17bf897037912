/*
 * Performs RSA in software through a new CryptoRSA instance per call, passing keys in and out as
 * exported byte arrays instead of holding them in this object. The only state kept is the padding
 * choice, OaepSha256 by default, which SetAlgorithm changes. That choice is applied to each
 * encrypt and decrypt call, so both sides of a record must use the same setting. Any exception or
 * null result is reported as false with a null output.
 */
using System;
using Dbkeyprot.Droid.Specific;

namespace Torritix.SeltaRen.DBKeyProtection
{
    public class AndroidCryptoPKI : IPKICrypto
    {

        private AlgorithmPKI _algorithm = AlgorithmPKI.OaepSha256;

        
        public AndroidCryptoPKI()
        {
        }

        public bool PKIGenerateKeys(uint keySize, out byte[] publicKey, out byte[] privateKey)
        {

            publicKey = null;
            privateKey = null;

            try
            {
                var rsaObj = new CryptoRSA();
                // Both halves are exported from the instance that generated them, and true
                // requires both exports to be non-null.
                rsaObj.PKIGenerateKeys((int)keySize);
                publicKey = rsaObj.ExportPublicKey();
                privateKey = rsaObj.ExportPrivateKey();
                if (publicKey != null && privateKey != null)
                {
                    return true;
                }

            }
            catch (Exception)
            {
               
            }

            return false;
        }

        public bool PKIEncrypt(byte[] plainText, byte[] key, out byte[] encryptedRecord)
        {



            encryptedRecord = null;

            try
            {
                var rsaObj = new CryptoRSA();
                // Passes the enum's numeric value; PKIDecrypt sets it the same way, so records
                // decrypt only under the setting they were encrypted with.
                rsaObj.Algorithm = (long)_algorithm;
                encryptedRecord = rsaObj.EncryptData(plainText, key);
                if (encryptedRecord != null)
                {
                    return true;
                }

            }
            catch (Exception)
            {
                
            }
            return false;


        }

        public bool PKIDecrypt(byte[] encryptedRecord, byte[] key, out byte[] plainText)
        {



            plainText = null;
            try
            {
                var rsaObj = new CryptoRSA();
                rsaObj.Algorithm = (long)_algorithm;
                plainText = rsaObj.DecryptData(encryptedRecord, key);
                if (plainText != null)
                {
                    return true;
                }


            }
            catch (Exception)
            {
                
            }
            return false;
        }

        public void SetAlgorithm(AlgorithmPKI algorithm)
        {
            _algorithm = algorithm;
        }

        public AlgorithmPKI GetAlgorithm()
        {
            return _algorithm;
        }
    }
}
