// Stand-in for Mono.Android's Java.Security key types (IKey, IPublicKey, IPrivateKey, KeyPair,
// Java.Security.Cert.Certificate, Java.Security.Spec.IAlgorithmParameterSpec). The device key
// store's keys are RSA keys of .NET.
using System.Security.Cryptography;

namespace Java.Security
{
    public interface IKey
    {
    }

    public interface IPublicKey : IKey
    {
    }

    public interface IPrivateKey : IKey
    {
    }

    /// <summary>An RSA key of the device key store; the private one holds the private parameters.</summary>
    internal sealed class DeviceKey : Java.Lang.Object, IPublicKey, IPrivateKey
    {
        internal DeviceKey(RSA rsa, bool isPrivate)
        {
            Rsa = RSA.Create();
            Rsa.ImportParameters(rsa.ExportParameters(isPrivate));
        }

        internal RSA Rsa { get; }
    }

    public sealed class KeyPair : Java.Lang.Object
    {
        public KeyPair(IPublicKey publicKey, IPrivateKey privateKey)
        {
            Public = publicKey;
            Private = privateKey;
        }

        public IPublicKey Public { get; }

        public IPrivateKey Private { get; }
    }
}

namespace Java.Security.Cert
{
    public class Certificate : Java.Lang.Object
    {
        internal Certificate(IPublicKey publicKey)
        {
            PublicKey = publicKey;
        }

        public IPublicKey PublicKey { get; }
    }
}

namespace Java.Security.Spec
{
    public interface IAlgorithmParameterSpec
    {
    }
}
