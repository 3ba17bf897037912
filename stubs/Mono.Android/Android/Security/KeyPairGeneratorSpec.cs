// Stand-in for Mono.Android's Android.Security.KeyPairGeneratorSpec: the alias and certificate data of
// a key pair made in the device key store (RSA 2048 bits).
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

        public X500Principal Subject { get; private set; }

        public BigInteger SerialNumber { get; private set; }

        public Date StartDate { get; private set; }

        public Date EndDate { get; private set; }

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
                spec.Subject = subject;
                return this;
            }

            public Builder SetSerialNumber(BigInteger serialNumber)
            {
                spec.SerialNumber = serialNumber;
                return this;
            }

            public Builder SetStartDate(Date startDate)
            {
                spec.StartDate = startDate;
                return this;
            }

            public Builder SetEndDate(Date endDate)
            {
                spec.EndDate = endDate;
                return this;
            }

            public KeyPairGeneratorSpec Build()
            {
                return spec;
            }
        }
    }
}
