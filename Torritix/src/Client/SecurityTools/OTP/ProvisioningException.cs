/*
 * Defines a family of provisioning exceptions under one abstract base, so a caller can catch every
 * failure listed here with a single catch of BaseProvisioningException, or handle each kind
 * separately. No class adds state or behavior. Its three constructors only pass their arguments to
 * the matching Exception constructor, so the exception's type is what tells the cases apart.
 * ClearedDataException is the one that OTPPhoneSecret raises when its PhoneSecret is read or set
 * after Dispose has cleared it.
 */
using System;

namespace Torritix.Client.SecurityTools.OTP
{
    #region Base

    /// <summary>
    /// Abstract, so only a specific derived exception can be thrown; the base exists so callers can
    /// catch all provisioning failures together.
    /// </summary>
    [Serializable]
    public abstract class BaseProvisioningException : Exception
    {
        public BaseProvisioningException() : base() { }

        public BaseProvisioningException(string message) : base(message) { }

        /// <summary>
        /// Keeps the inner exception, so the original cause survives when a lower-level error is
        /// wrapped in a provisioning exception.
        /// </summary>
        public BaseProvisioningException(string message, Exception inner) : base(message, inner) { }
    }

    #endregion

    #region Derived Exceptions

    /// <summary>
    /// A separate type, so a handler can tell a pairing code of the wrong type apart from one of
    /// the wrong version below.
    /// </summary>
    [Serializable]
    public class PairingCodeTypeMismatchException : BaseProvisioningException
    {
        public PairingCodeTypeMismatchException() : base() { }

        public PairingCodeTypeMismatchException(string message) : base(message) { }

        public PairingCodeTypeMismatchException(string message, Exception inner) : base(message, inner) { }
    }

    [Serializable]
    public class PairingCodeVersionMismatchException : BaseProvisioningException
    {
        public PairingCodeVersionMismatchException() : base() { }

        public PairingCodeVersionMismatchException(string message) : base(message) { }

        public PairingCodeVersionMismatchException(string message, Exception inner) : base(message, inner) { }
    }
    
    /// <summary>
    /// Expecting decoded Base32 pairing code to be 21 bytes (20-byte seed, 16 bits for initial counter, 8 bits for step),
    /// but received pairing code has exceeded 21 bytes.
    /// </summary>
    [Serializable]
    public class PairingCodeException : BaseProvisioningException
    {
        public PairingCodeException() : base() { }

        public PairingCodeException(string message) : base(message) { }

        public PairingCodeException(string message, Exception inner) : base(message, inner) { }
    }

    [Serializable]
    public class PhoneSecretException : BaseProvisioningException
    {
        public PhoneSecretException() : base() { }

        public PhoneSecretException(string message) : base(message) { }

        public PhoneSecretException(string message, Exception inner) : base(message, inner) { }
    }

    /// <remarks>
    /// Can choose whether to convert the exception's representation from base32 to integer
    /// or utilize a string.  This may be important since Android uses Mono and a version of C#.
    /// </remarks>
    [Serializable]
    public class InternalEncodingError : BaseProvisioningException
    {
        public InternalEncodingError() : base() { }

        public InternalEncodingError(string message) : base(message) { }

        public InternalEncodingError(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Signals use after disposal. OTPPhoneSecret throws it through the parameterless constructor,
    /// so its message is the default Exception message.
    /// </summary>
    [Serializable]
    public class ClearedDataException : BaseProvisioningException
    {
        public ClearedDataException() : base() { }

        public ClearedDataException(string message) : base(message) { }

        public ClearedDataException(string message, Exception inner) : base(message, inner) { }
    }

    [Serializable]
    public class WMIException : BaseProvisioningException
    {
        public WMIException() : base() { }

        public WMIException(string message) : base(message) { }

        public WMIException(string message, Exception inner) : base(message, inner) { }
    }

    #endregion
}
