// Stand-in for Mono.Android's Java.Security.KeyStore and KeyPairGenerator with the device's
// "AndroidKeyStore": RSA key pairs per alias, kept by the device (Android.Host.Device).
using System.Security.Cryptography;
using Android.Security;
using Java.Security.Spec;

namespace Java.Security
{
    public class KeyStore : Java.Lang.Object
    {
        bool loaded;

        KeyStore()
        {
        }

        public static KeyStore GetInstance(string type)
        {
            if (type != "AndroidKeyStore")
                throw new KeyStoreException(type + " not found");
            return new KeyStore();
        }

        public void Load(ILoadStoreParameter param)
        {
            loaded = true;
        }

        /// <summary>The entry under the alias, or null when the device has none.</summary>
        public IEntry GetEntry(string alias, IProtectionParameter protParam)
        {
            if (!loaded)
                throw new KeyStoreException("Uninitialized keystore");
            RSA rsa = Android.Host.Device.KeyStoreEntry(alias);
            if (rsa == null)
                return null;
            return new PrivateKeyEntry(new DeviceKey(rsa, true), new Cert.Certificate(new DeviceKey(rsa, false)));
        }

        public interface IEntry
        {
        }

        public interface ILoadStoreParameter
        {
        }

        public interface IProtectionParameter
        {
        }

        public sealed class PrivateKeyEntry : Java.Lang.Object, IEntry
        {
            internal PrivateKeyEntry(IPrivateKey privateKey, Cert.Certificate certificate)
            {
                PrivateKey = privateKey;
                Certificate = certificate;
            }

            public IPrivateKey PrivateKey { get; }

            public Cert.Certificate Certificate { get; }
        }
    }

    public class KeyPairGenerator : Java.Lang.Object
    {
        KeyPairGeneratorSpec spec;

        KeyPairGenerator()
        {
        }

        public static KeyPairGenerator GetInstance(string algorithm, string provider)
        {
            // Java throws NoSuchAlgorithmException or NoSuchProviderException here, while this
            // stub throws the base GeneralSecurityException.
            if (algorithm != "RSA" || provider != "AndroidKeyStore")
                throw new GeneralSecurityException(algorithm + " from " + provider + " not available");
            return new KeyPairGenerator();
        }

        public void Initialize(IAlgorithmParameterSpec @params)
        {
            // A spec of any other type throws InvalidCastException here rather than Java's
            // InvalidAlgorithmParameterException.
            spec = (KeyPairGeneratorSpec)@params;
        }

        /// <summary>Makes a new RSA key pair and stores it in the device key store under the spec's alias.</summary>
        public KeyPair GenerateKeyPair()
        {
            // Only the spec's alias and key size are used; its subject, serial number and validity
            // dates are ignored.
            using (RSA rsa = RSA.Create(spec.KeySize))
            {
                Android.Host.Device.SetKeyStoreEntry(spec.KeystoreAlias, rsa);
                return new KeyPair(new DeviceKey(rsa, false), new DeviceKey(rsa, true));
            }
        }
    }
}
