using System;

namespace Torritix.Client.SecurityTools.OTP
{
    /// <summary>
    /// Length of a One Time Password
    /// </summary>
    public enum OTPLengths
    {
        /// <summary>
        /// One time password is 6 digits long
        /// </summary>
        SixDigits = 6,

        /// <summary>
        /// One time password is 8 digits long
        /// </summary>
        EightDigits = 8,

        /// <summary>
        /// One time password is 10 digits long
        /// </summary>
        TenDigits = 10,
    }

    /// <summary>
    /// Provisioning Type. Either manual or digital.
    /// </summary>
    public enum ProvisioningType 
    {
        /// <summary>
        /// Manual Provisioning. Using manual provisioning, the appliation would directly display
        /// the pairing secret which can be entered on the web site.
        /// </summary>
        ManualProvisioning,

        /// <summary>
        /// The counterpart of manual provisioning.
        /// </summary>
        DigitalProvisioning,
    }

    /// <summary>
    /// The length of a phone secret
    /// </summary>
    public enum PhoneSecretSize
    {
        /// <summary>
        /// On average, This is 40 bits, and the required string size is therefore 8 characters.
        /// </summary>
        FiveCharacters,
    }

    /// <summary>
    /// Encapsulates the data that will be returned as a result of provisioning the mobile
    /// device for security
    /// </summary>
    public interface IProvisioningData : IDisposable
    {
        /// <summary>
        /// If true, a password would be required by the end-system
        /// to protect the seed.
        /// </summary>
        bool RequireMobilePasscode { get; }

        /// <summary>
        /// Length of the token that will be generated
        /// </summary>
        OTPLengths OTPLength { get; }

        /// <summary>
        /// Seed
        /// </summary>
        string Seed { get; }

        /// <summary>
        /// Seed as byte array
        /// </summary>
        byte[] SeedByteArray { get; }

        /// <summary>
        /// Seed as Base64 Encoded
        /// </summary>
        string SeedBase64 { get; }

        /// <summary>
        /// Initial Counter. Always set to zero.
        /// </summary>
        int InitialCounter { get; }

        /// <summary>
        /// Specifies the interval of the One-Time Password, in case if the time based algorithm
        /// is used. Otherwise, it should be zero.
        /// </summary>
        Byte Step { get; }

        /// <summary>
        /// User Friendly Pairing Secret using which the mobile device
        /// can be paired to the end-system.
        /// </summary>
        string PairingCode { get; }
    }

    /// <summary>
    /// Encapsulates phone secret information. For simply enhanced security one time password,
    /// the model is the name of the mobile device, and the phone secret can be visually displayed
    /// to the user in order to enter on the end-device for change password, etc. This menthod works
    /// like a coupon.
    /// </summary>
    public interface IModelData : IDisposable
    {
        /// <summary>
        /// Returns the model of the mobile device, etc.
        /// </summary>
        string Model { get; }

        /// <summary>
        /// returns the base32 representation of the Model, for NFC
        /// </summary>
        string ModelBase32 { get;}
    }

    /// <summary>
    /// Encapsules the phone secret, and NFC vs manual capability
    /// </summary>
    public interface IPhoneSecret : IDisposable
    {
        /// <summary>
        /// Returns true if NFC Capability is available for sending phone secret,
        /// used simply for enhanced security one-time password.
        /// </summary>
        bool NFCCapability { get; }

        /// <summary>
        /// Returns the size of the generated phone secret.
        /// </summary>
        PhoneSecretSize SecretSize { get; }

        /// <summary>
        /// Returns the string characters that were generated
        /// </summary>
        string PhoneSecret { get; }
    }
}
