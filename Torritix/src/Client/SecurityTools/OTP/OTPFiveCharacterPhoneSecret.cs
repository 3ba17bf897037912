/*
 * Creates or checks a five-character phone secret built from two random bytes and a CRC-8 byte,
 * then turned into text with phoneSecretBase32. When generating, the top bits covered by
 * NFCTypeMask in the first random byte are set or cleared to match the NFC flag before the
 * checksum is taken, so the checksum also covers the flag. When decoding, the string is checked
 * for length and checksum, and then the NFC flag is read back from that first byte. Provisioning
 * exceptions pass through both constructors unchanged, and other system errors are wrapped in
 * InternalEncodingError.
 */
using System;
using System.Security.Cryptography;

namespace Torritix.Client.SecurityTools.OTP
{
    internal sealed class OTPFiveCharacterPhoneSecret : OTPPhoneSecret
    {
        /// <summary>
        /// Two random bytes plus one checksum byte make up the three-byte blob that is encoded.
        /// </summary>
        private const int _sizeOfRandomCharData = 2;
        private const int _sizeOfCheckedPhoneSecret = 3;
        #region Instance Variables

        private bool disposed = false;

        #endregion


        #region Constructors

        public OTPFiveCharacterPhoneSecret(bool nfcCapability)
            : base(PhoneSecretSize.FiveCharacters, nfcCapability)
        {
            try
            {
                GeneratePhoneSecret();
            }
            catch (BaseProvisioningException)
            {
                // Provisioning exceptions are rethrown as they are so callers see the specific
                // failure and not a wrapped encoding error.
                throw;
            }
            catch (SystemException sysEx)
            {
                throw new InternalEncodingError("Phone secret was not encoded correctly!", sysEx);
            }
        }

        public OTPFiveCharacterPhoneSecret(string phoneSecret)
            : base(PhoneSecretSize.FiveCharacters, phoneSecret)
        {
            try
            {
                // Validation must succeed before DecodePhoneSecret runs, because decoding trusts
                // the blob and reads its first byte without further checks.
                if (ValidatePhoneSecret())
                {
                    DecodePhoneSecret();
                }
                else
                {
                    throw new PhoneSecretException("Phone Secret is invalid");
                }
            }
            catch (BaseProvisioningException)
            {
                throw;
            }
            catch (SystemException sysEx)
            {
                throw new InternalEncodingError("Phone secret was not decoded correctly!", sysEx);
            }
        }
        #endregion

        #region Private Methods

        private void GeneratePhoneSecret()
        {
            byte[] phoneSecretBlob = new byte[_sizeOfRandomCharData];

            // using RNGCryptoService provider to generate a cryptographically sound random number
            using RNGCryptoServiceProvider rngCrypto = new RNGCryptoServiceProvider();
            rngCrypto.GetBytes(phoneSecretBlob);

            if (NFCCapability)
            {
                phoneSecretBlob[0] = (byte)(NFCTypeMask | phoneSecretBlob[0]);
            }
            else
            {
                // ANDing with the complement clears the mask bits so that decoding reports false;
                // the OR branch above forces them on so that it reports true.
                phoneSecretBlob[0] = (byte)(~(NFCTypeMask) & phoneSecretBlob[0]);
            }

            byte[] checkedPhoneSecretBlob = new byte[_sizeOfCheckedPhoneSecret];
            Array.Copy(phoneSecretBlob, 0, checkedPhoneSecretBlob, 0, _sizeOfRandomCharData);
            // The checksum is computed over the two random bytes after the NFC bit has been
            // adjusted.
            checkedPhoneSecretBlob[2] = Crc8.ComputeChecksum(phoneSecretBlob);

            PhoneSecret = phoneSecretBase32.Encode(checkedPhoneSecretBlob);
            Array.Clear(phoneSecretBlob, 0, _sizeOfRandomCharData);
            Array.Clear(checkedPhoneSecretBlob, 0, _sizeOfCheckedPhoneSecret);
        }

        private bool ValidatePhoneSecret()
        {
            // A string that is not five characters long is rejected before it is decoded.
            if (this.PhoneSecret.Length != 5)
            {
                return false;
            }

            byte[] phoneSecretBlob = this.phoneSecretBase32.Decode(this.PhoneSecret);

            // If the decoded blob has fewer than three bytes, this index throws, and the
            // constructor reports that as an InternalEncodingError.
            byte crc = phoneSecretBlob[2];
            // The blob is cut down to the random bytes so the recomputed CRC covers the same data
            // as when it was generated.
            Array.Resize(ref phoneSecretBlob, _sizeOfRandomCharData);
            byte computedCrc = Crc8.ComputeChecksum(phoneSecretBlob);

            bool validated = crc == computedCrc;
            crc = 0;
            computedCrc = 0;

            Array.Clear(phoneSecretBlob, 0, phoneSecretBlob.Length);

            return validated;
        }

        private void DecodePhoneSecret()
        {
            byte[] phoneSecretBlob = this.phoneSecretBase32.Decode(this.PhoneSecret);
            NFCCapability = ((phoneSecretBlob[0] & OTPPhoneSecret.NFCTypeMask) == OTPPhoneSecret.NFCTypeMask);

            Array.Clear(phoneSecretBlob, 0, phoneSecretBlob.Length);
        }

        #endregion

        #region Disposable

        protected override void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
            }
            // The disposed flag makes repeated calls do nothing; the base class is always passed
            // true.
            base.Dispose(true);
            disposed = true;
        }

        #endregion
    }
}
