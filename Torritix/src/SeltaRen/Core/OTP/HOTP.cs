using System;
using Torritix.Client.SecurityTools.OTP;

namespace Torritix.SeltaRen.Core.OTP
{
    public class HOTP : OTP
    {
        public HOTP(byte[] buffer20) : base(buffer20, (int)OTPLengths.TenDigits, HashAlgorithm.SHA1) { }

        public int at(int count)
        {
            return generateOTP(count);
        }

        /// <summary>
        /// Only the exact counter is compared, with no look-ahead window, so the caller must keep
        /// the stored counter in step with the token.
        /// </summary>
        public bool verify(int otp, int counter)
        {
            return otp == at(counter);
        }

        //Return the HOTP URI
        //https://github.com/google/google-authenticator/wiki/Key-Uri-Format
        /*
        The Key URI Format aims at making it easier for users to add new OTP
        devices to soft or hardware tokens with this key.
        otpauth://TYPE/LABEL?PARAMETERS
        */
        public string provisioning_uri(string name, int initial_count)
        {
            // The label is percent-escaped because it sits in the URI path. The secret is appended
            // as the base class gives it, with no escaping.
            return "otpauth://hotp/" + Uri.EscapeDataString(name) + "?secret=" + secret + "&counter=" + initial_count;
        }
    }
}
