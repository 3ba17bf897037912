// Stand-in for Mono.Android's Android.Security.KeyPairGeneratorSpec: the alias of a key pair made in the
// device key store (RSA 2048 bits). The stand-in key store makes no certificate, so the subject, serial
// number and validity dates are not kept.
using Android.Content;
using Java.Math;
using Java.Security.Spec;
using Java.Util;
using Javax.Security.Auth.X500;

namespace Android.Security
{
    public sealed class KeyPairGeneratorSpec : Java.Lang.Object, IAlgorithmParameterSpec
    {
        KeyPairGeneratorSpec()
        {
        }

        public string KeystoreAlias { get; private set; }

        public int KeySize { get; private set; } = 2048;

        public sealed class Builder : Java.Lang.Object
        {
            readonly KeyPairGeneratorSpec spec = new KeyPairGeneratorSpec();

            public Builder(Context context)
            {
            }

            public Builder SetAlias(string alias)
            {
                spec.KeystoreAlias = alias;
                return this;
            }

            public Builder SetSubject(X500Principal subject)
            {
                return this;
            }

            public Builder SetSerialNumber(BigInteger serialNumber)
            {
                return this;
            }

            public Builder SetStartDate(Date startDate)
            {
                return this;
            }

            public Builder SetEndDate(Date endDate)
            {
                return this;
            }

            public KeyPairGeneratorSpec Build()
            {
                return spec;
            }
        }
    }
}
