using System;

namespace Torritix.Client.SecurityTools.OTP
{
    /// <summary>
    /// Base for phone secrets. After Dispose only PhoneSecret refuses access; NFCCapability and
    /// SecretSize stay readable.
    /// </summary>
    internal abstract class OTPPhoneSecret : IPhoneSecret, IDisposable
    {
        public const string Base32LowerCaseAlphabet = "abcdefghijklmnopqrstuvwxyz234567";
        protected Base32Url phoneSecretBase32 = new Base32Url(false, false, true, Base32LowerCaseAlphabet);
        protected bool _nfcCapability;
        protected PhoneSecretSize _secretSize;
        protected string _phoneSecret;
        public static byte NFCTypeMask = 0x80;

        /// <summary>
        /// Used only when constructing a phone secret for the PC/Tablet so the PC/Tablet can get the
        /// data to show in the wizard.  Only contains the enum fields - the second constructor is used
        /// when a valid phone-secret blob is received during a parse.
        /// </summary>
        /// <param name="secretSize"></param>
        /// <param name="nfcCapability"></param>
        public OTPPhoneSecret(PhoneSecretSize secretSize, bool nfcCapability)
        {
            _secretSize = secretSize;
            _nfcCapability = nfcCapability;
            // Empty rather than null, so this form carries only the size and NFC flag until a
            // subclass sets PhoneSecret.
            _phoneSecret = string.Empty;
        }

        /// <summary>
        /// Used when a valid phone-secret blob is received during a parse.
        /// </summary>
        /// <param name="secretSize">Size of the phone-secret blob received</param>
        /// <param name="phoneSecret">Base32 encoded phone-secret blob received</param>
        public OTPPhoneSecret(PhoneSecretSize secretSize, string phoneSecret)
        {
            // A received blob must be non-empty. NFC capability always starts false in this form.
            if (string.IsNullOrEmpty(phoneSecret))
            {
                throw new ArgumentNullException("Phone secret cannot be null or empty!", "phoneSecret");
            }

            _secretSize = secretSize;
            _nfcCapability = false;
            _phoneSecret = phoneSecret;
        }

        /// <summary>
        /// Does this provisioning session support OTP over NFC
        /// </summary>
        public bool NFCCapability
        {
            get { return _nfcCapability; }
            protected set { _nfcCapability = value; }
        }

        /// <summary>
        /// Length of the shared secrets maintained by the mobile and PC/Tablet
        /// </summary>
        public PhoneSecretSize SecretSize
        {
            get { return _secretSize; }
            protected set { _secretSize = value; }
        }

        /// <summary>
        /// Can only get phone secret via sub-classed OTPPhoneSecret
        /// </summary>
        public string PhoneSecret
        {
            get { CheckClearData(); return _phoneSecret; }
            protected set { CheckClearData(); _phoneSecret = value; }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool disposed = false;
        /// <summary>
        /// With disposing false only the flag is set, and the secret field is left alone.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    _phoneSecret = string.Empty;
                }

                // Set on both paths so a second Dispose does nothing.
                disposed = true;
            }
        }

        /// <summary>
        /// Called first by both PhoneSecret accessors, so reads and writes after disposal throw
        /// ClearedDataException.
        /// </summary>
        private void CheckClearData()
        {
            if (disposed)
            {
                throw new ClearedDataException();
            }
        }
    }
}
