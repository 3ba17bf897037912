using System;
using Torritix.Client.SecurityTools;

namespace Torritix.SeltaRen.Core.OTP
{
    /// <summary>
    /// One-time passwords of RFC 4226 over a 20-byte key: HMAC of the 8-byte big-endian counter,
    /// dynamic truncation, modulo 10^digits.
    /// </summary>
    public class OTP
    {
        /// <summary>
        /// The key in base32 (RFC 4648 alphabet, no padding), as otpauth URIs carry it.
        /// </summary>
        protected string secret;
        private byte[] key;
        private int digits;
        private HashAlgorithm digest;

        public OTP(byte[] secret20, int digits, HashAlgorithm digest)
        {
            this.key = secret20;
            this.digits = digits;
            this.digest = digest;
            this.secret = new Base32Url(false, false, true).Encode(secret20);
        }

        protected int generateOTP(int counter)
        {
            byte[] message = BitConverter.GetBytes((long)counter);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(message);
            }

            byte[] hash = null;
            switch (digest)
            {
                case HashAlgorithm.SHA1:
                    using (var hmac = new System.Security.Cryptography.HMACSHA1(key))
                    {
                        hash = hmac.ComputeHash(message);
                    }
                    break;
            }

            int offset = hash[hash.Length - 1] & 0x0F;
            long code = ((hash[offset] & 0x7F) << 24) | (hash[offset + 1] << 16) | (hash[offset + 2] << 8) | hash[offset + 3];

            // 10^10 does not fit an int, so the modulus is taken in long.
            long modulus = 1;
            for (int i = 0; i < digits; i++)
            {
                modulus *= 10;
            }
            return (int)(code % modulus);
        }
    }
}
