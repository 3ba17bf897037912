/*
 * Backs RSA operations with the AndroidKeyStore. PKIGenerateKeys creates a key pair inside the
 * store under a fixed alias and returns the alias as UTF-8 bytes instead of key material.
 * PKIEncrypt and PKIDecrypt take those bytes back as their key argument and decode them to the
 * alias. They fetch the entry through GetPrivateKeyEntry and run the RSA/ECB/PKCS1Padding cipher
 * with the certificate's public key or the stored private key. Each crypto method first requires
 * API level 18 (JellyBeanMr2) and fails early below it. The remaining members report device facts:
 * key store support, whether a screen lock is set, and the SDK level.
 */
using System;
using System.Text;
using System.Linq;
using Java.Util;
using Java.Math;
using Android.Security;
using Android.Content;
using Android.OS;
using Android.App;
using Android.Runtime;
using Javax.Security.Auth.X500;
using Java.Security;
using Android.Util;
using Javax.Crypto;


using Dbkeyprot.Droid.Specific;


namespace Torritix.SeltaRen.DBKeyProtection
{
    public class AndroidCryptoKeyStore : IPKICrypto, ISecurityStorage
    {
        /// <summary>
        /// Alias of the one key pair this class creates and looks up; its UTF-8 bytes are the key
        /// handle callers later pass to PKIEncrypt and PKIDecrypt.
        /// </summary>
        private readonly string _keyAlias = "DBProtPrKey";// Android Key Store name, Case Senstive
       /// <summary>
       /// Full Cipher transformation used for both directions; GetAlgorithm maps this string back
       /// to an AlgorithmPKI value.
       /// </summary>
       string _algorithm = "RSA/ECB/PKCS1Padding";// Alogo transformation type to be pursued for reauest
        /// <summary>
        /// Log tag for the Info messages written on key store and padding failures.
        /// </summary>
        public static string TAG = "BasicAndroidKeyStore";

        public AndroidCryptoKeyStore()
        {

        }

        public bool PKIGenerateKeys(uint keySize, out byte[] publicKey, out byte[] privateKey)
        {
            privateKey = null;
            publicKey = null;

            if (Build.VERSION.SdkInt < BuildVersionCodes.JellyBeanMr2)
            {
                return false; // Not supported
            }
            Context context = Android.App.Application.Context;

            Calendar timeNow = new GregorianCalendar();
            Calendar validitymax = new GregorianCalendar();
            // The certificate validity runs from the moment of generation to the same moment one
            // year later.
            validitymax.Add(CalendarField.Year, 1);

            
            // set the current Date and the validity upto to one year
            KeyPairGeneratorSpec spec = new KeyPairGeneratorSpec.Builder(context)
                .SetAlias(_keyAlias)
                .SetSubject(new X500Principal("CN=" + _keyAlias))
                .SetSerialNumber(Java.Math.BigInteger.ValueOf(1337))
                .SetStartDate(timeNow.Time)
                .SetEndDate(validitymax.Time)
                .Build();

             // Bound to the AndroidKeyStore provider, so GenerateKeyPair saves the pair under the
             // spec's alias and its returned KeyPair does not need to be kept.
             KeyPairGenerator generator = KeyPairGenerator.GetInstance("RSA", "AndroidKeyStore"); // Only support for RSA as Asymetric

                    generator.Initialize(spec);
                    generator.GenerateKeyPair();

                UTF8Encoding encoder = new UTF8Encoding();
                // publicKey carries only the alias bytes while privateKey stays null; the private
                // key stays inside the store and is reached later by alias.
                publicKey = encoder.GetBytes(_keyAlias);


            return true;
        }
        
        public bool PKIEncrypt(byte[] plainText, byte[] key, out byte[] encryptedRecord)
        {
            encryptedRecord = null;
            if (Build.VERSION.SdkInt < BuildVersionCodes.JellyBeanMr2)
            {
                return false; // Not supported
            }

            // Check Method to validate and check the keystrongbox is existing

            string alias =System.Text.Encoding.UTF8.GetString(key);

            KeyStore.PrivateKeyEntry privateKeyEntry = null;
            GetPrivateKeyEntry(alias, out privateKeyEntry);

            // GetPrivateKeyEntry can succeed while still leaving the entry null when the alias is
            // absent, so the entry itself is checked and not the bool result.
            if (privateKeyEntry == null)
            {
                return false;
            }

            // Get the pub Key from the ketEnty Pair Pr
            IPublicKey pub = privateKeyEntry.Certificate.PublicKey;

            encryptedRecord = null;
            // The public key comes from the stored certificate; a null plainText returns false
            // with no output.
            if (pub != null && plainText != null)
            {
                Cipher cipher = Cipher.GetInstance(_algorithm);
                cipher.Init(CipherMode.EncryptMode, pub);
                // With PKCS#1 v1.5 padding the input can be at most the modulus length in bytes
                // minus 11; longer input makes DoFinal throw, and that exception is not caught
                // here.
                encryptedRecord = cipher.DoFinal(plainText);

                return true;
            }

            return false;
        }



        public bool PKIDecrypt(byte[] encryptedRecord, byte[] key, out byte[] plainText)
        {
            plainText = null;

            if (Build.VERSION.SdkInt < BuildVersionCodes.JellyBeanMr2)
            {
                return false; // Not supported
            }

            // key holds the alias bytes from PKIGenerateKeys, decoded back to the alias text.
            string alias = System.Text.Encoding.UTF8.GetString(key);
            plainText = null;
            // Check Method to validate and check the keystrongbox is existing

            KeyStore.PrivateKeyEntry privateKeyEntry = null;
            GetPrivateKeyEntry(alias, out privateKeyEntry);

            // Unlike PKIEncrypt, a missing alias here throws EmptyKeyStoreException instead of
            // returning false, so callers must be ready to catch it.
            if (privateKeyEntry == null)
            {
                throw new EmptyKeyStoreException();
            }

            // Get key KeyEntry
            IPrivateKey privKey = privateKeyEntry.PrivateKey;

            if (privKey != null && encryptedRecord != null)
            {
                try
                {
                    Cipher cipher = Cipher.GetInstance(_algorithm);
                    cipher.Init(CipherMode.DecryptMode, privKey);
                    // Ciphertext made under a different key pair, such as one generated before the
                    // alias was recreated, typically fails the padding check and lands in the
                    // catch below.
                    plainText = cipher.DoFinal(encryptedRecord);
                }
                catch (Javax.Crypto.BadPaddingException)
                {
                    // Only a padding failure becomes false; other cipher exceptions propagate to
                    // the caller.
                    Log.Info(TAG, "Bad Padding Exception ");
                    return false;
                }
                return true;
            }
            return false;
        }



        /// <summary>
        /// Opens the AndroidKeyStore and fetches the entry for the alias. It returns false only
        /// when the store throws KeyStoreException, so true with a null entry means the alias is
        /// absent.
        /// </summary>
        public bool GetPrivateKeyEntry(String myAlias , out KeyStore.PrivateKeyEntry keyEntry )
        {
            keyEntry = null;
            try
            {

                KeyStore keyStore = KeyStore.GetInstance("AndroidKeyStore");
                // A KeyStore must be loaded before any lookup; the Android key store takes no
                // stream or password, hence null.
                keyStore.Load(null);
                keyEntry = (KeyStore.PrivateKeyEntry)keyStore.GetEntry(myAlias, null);

            }
            catch (KeyStoreException)
            {
                Log.Info(TAG, "Key Store Exception");
                return false;
            }

            return true;
        }


        
        /// <summary>
        /// Uses the same API 18 threshold that gates the crypto methods, so true here means they
        /// will not return early on the version check.
        /// </summary>
        public bool IsPhoneSecuritySupported()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr2)
            {
                return true; // jellybeanMR2 and above support in class
            }
            else
            {
                return false;  // Do Not support in Class Andriod KeyStore 
            }
        }

        public bool IsPhonePasscodeSet()
        {
            try
            {
                // Any exception from the lock check is reported as no passcode, so false can mean
                // either no screen lock or a failed check.
                PasswordCheck passwordCheck = new PasswordCheck();
            Context context = Android.App.Application.Context;
                return passwordCheck.IsPhoneLockSet(context);
            }
            catch (Exception)
            {

                return false;

            }
            
        }

        public int GetOSVersion()
        {
            // Returns the numeric API level, for example 18 on JellyBeanMr2.
            return (int)Build.VERSION.SdkInt;
        }

        public void SetAlgorithm(AlgorithmPKI algorithm)
        {
           
        }

        public AlgorithmPKI GetAlgorithm()
        {
            // With the transformation fixed at its declaration this yields PKCS1; any other string
            // would map to OaepSha256.
            switch (_algorithm)
            {
                case "RSA/ECB/PKCS1Padding":

                    return AlgorithmPKI.PKCS1;
                default:
                    return AlgorithmPKI.OaepSha256;
            }
        }
    }

}
