namespace Torritix.SeltaRen.Core.OTP
{
    /// <summary>
    /// SHA1 is the only member, so any code switching over this enum has a single case.
    /// </summary>
    public enum HashAlgorithm
    { 
        /// <summary>
        /// Use SHA1 hash only
        /// </summary>
        SHA1
    }
}
