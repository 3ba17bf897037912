/*
 * Plain data holders that split one stored PC entry into its OTP settings and its PC details, plus
 * a pair of record index and friendly name alone.
 */
using System;
using System.Data.Common;

namespace Torritix.SeltaRen.SecureDatabase
{
    public class UserOtpInfo
    {

        private byte[] _otpseedarray = new byte[20];
        public byte[] OtpSeedArray
        {
            get { return _otpseedarray; }
            // Copies into the fixed 20-byte buffer only when the value has exactly 20 bytes; other
            // lengths are ignored and keep the old seed, and null throws. The getter returns the
            // buffer itself.
            set
            {
                if (value.Length == 20)
                {
                    Array.Copy(value, 0, this._otpseedarray, 0, value.Length);
                }
            }
        }

        public byte OtpStep { get; set; }
        public int OtpCounter { get; set; }
        public int OtpLen { get; set; }
    }

    public class UserPcInfo
    {

        public bool PinPolicy { get; set; }
        public int ProvType { get; set; }
        public string PcModelName { get; set; }
        public string PCfriendlyName { get; set; }
        public int RecordIndex { get; set; }
    }

    public class PcCache
    {
        public int RecIdx { get; set; }
        public string PcFriendlyName { get; set; }
    }
}
