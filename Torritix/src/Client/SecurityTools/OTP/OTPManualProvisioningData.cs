using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace Torritix.Client.SecurityTools.OTP
{
    // simple data holder class that contains all the pertinent pieces of under-the-hood
    // information required for OTP; shared between client and security policy provisioning
    // handles encoding and decoding to and from string representations

    internal sealed class OTPManualProvisioningData : OTPProvisioningData
    {
        #region Instance Variables

        private bool disposed = false;

        byte[] shortSeed = new byte[_sizeOfShortSeed];

        #endregion

        #region Constructors
        public OTPManualProvisioningData(IPhoneSecret phoneSecret, bool requireMobilePasscode, OTPLengths otpLength)
            : base(phoneSecret, requireMobilePasscode, otpLength)
        {
            try
            {
                GenerateValues();
                ExpandShortSeed();
                GeneratePairingCode();
            }
            catch (BaseProvisioningException)
            {
                throw;
            }
            catch (SystemException sysEx)
            {
                throw new InternalEncodingError("Error while attempting to generate or encode manual provisioning data!", sysEx);
            }
        }

        public OTPManualProvisioningData(IPhoneSecret phoneSecret, string pairingCode)
            : base(phoneSecret, pairingCode)
        {
            try
            {
                DecodePairingCode();
            }
            catch (BaseProvisioningException)
            {
                throw;
            }
            catch (SystemException sysEx)
            {
                throw new InternalEncodingError("Error while attempting to decode a manual pairing code!", sysEx);
            }
        }
        #endregion

        #region Private Methods
        private void GenerateValues()
        {
            using RNGCryptoServiceProvider rngCrypto = new RNGCryptoServiceProvider();
            rngCrypto.GetBytes(shortSeed);

            //Generate initial counter
            byte[] rngBlob = new byte[4];
            rngCrypto.GetBytes(rngBlob);
            InitialCounter = BitConverter.ToInt32(rngBlob, 0);

            // don't get the zero!!!!
            do
            {
                rngCrypto.GetBytes(step);
            } while (step[0] == 0);

            Array.Clear(rngBlob, 0, rngBlob.Length);
        }

        private void ExpandShortSeed()
        {
            // generate data container for initial encode
            byte[] initialBlob = new byte[shortSeed.Length + initialCounter.Length + step.Length];

            // load it up with the shortSeed, counter and step
            Array.Copy(shortSeed, 0, initialBlob, 0, shortSeed.Length);
            Array.Copy(initialCounter, 0, initialBlob, shortSeed.Length, initialCounter.Length);
            Array.Copy(step, 0, initialBlob, shortSeed.Length + initialCounter.Length, step.Length);

            // generate initial string
            // use this initial blob string as the password 
            string initialSecret = pairingCodeBase32.Encode(initialBlob);

            // obtain phone secret as usable byte array
            byte[] phoneSecretBytes = UnicodeEncoding.Unicode.GetBytes(phoneSecret.PhoneSecret);

            // use PBKDF2 SHA-1 method to expand the small seed into one that
            // provides sufficient length for the GOOG-OTP generator and
            // provide the right timing characteristics for security

            Rfc2898DeriveBytes pbkDf2 = new Rfc2898DeriveBytes(initialSecret, phoneSecretBytes, _expansionIterations);

            // finally, get the full seed
            fullSeed = pbkDf2.GetBytes(_sizeOfLongSeed);

            // obscure the original initialSecret string so its not simply sitting in memory
            initialSecret = new string('x', initialSecret.Length);

            // clean up a little bit
            Array.Clear(initialBlob, 0, initialBlob.Length);
            Array.Clear(phoneSecretBytes, 0, phoneSecretBytes.Length);
            pbkDf2.Reset();
        }

        private void GeneratePairingCode()
        {
            // firstly create data blob with seed and counter and policy flags
            // Blob is 13 bytes long, seed, counter, step, policy flags and reserved bytes + CRC
            // provisioning blob is crc'd then encrypted via key generated from phone secret
            // encrypted blob is 13 bytes long
            // a free byte at the start holds a version and type indicator
            // the final blob is CRC'd for validation

            // generate data blob

            MemoryStream memStream = new MemoryStream(_sizeOfDataBlob);

            memStream.Write(shortSeed, 0, _sizeOfShortSeed);
            memStream.Write(initialCounter, 0, 2);
            memStream.WriteByte(step[0]);
            memStream.WriteByte((byte)policyFlags);
            memStream.Write(new byte[] { 0x00, 0x01 }, 0, 2);
            memStream.WriteByte(Crc8.ComputeChecksum(memStream.ToArray()));

            // encrypt the thing
            byte[] encryptedBytes = ProvisioningCypher.Convert(UnicodeEncoding.Unicode.GetBytes(phoneSecret.PhoneSecret), memStream.ToArray());

            // use 1 extra byte to store metadata with the package
            byte[] blobWithVersion = new byte[(_sizeOfFinalBlob - 1)];

            // keep a byte before the payload for versioning
            Array.Copy(encryptedBytes, 0, blobWithVersion, 1, _sizeOfDataBlob);

            // Indicate this is a manual pairing string using the first bit.
            blobWithVersion[0] = _pairingCodeVersion;

            byte[] payloadWithCrc = new byte[_sizeOfFinalBlob];
            Array.Copy(blobWithVersion, payloadWithCrc, _sizeOfFinalBlob - 1);
            payloadWithCrc[_sizeOfFinalBlob - 1] = Crc8.ComputeChecksum(blobWithVersion);

            pairingCode = pairingCodeBase32.Encode(payloadWithCrc);

            // clean up
            memStream.SetLength(0);
            Array.Clear(encryptedBytes, 0, encryptedBytes.Length);
            Array.Clear(blobWithVersion, 0, blobWithVersion.Length);
        }

        private void DecodePairingCode()
        {
            // Blob is crc'd as its own blob, which needs decoding first
            // then the inner blob needs decoding, its crc'd as well
            byte[] finalBlob = pairingCodeBase32.Decode(PairingCode);

            // Check pairing code type.
            if ((finalBlob[0] & _pairingCodeTypeMask) != _pairingCodeTypeMask)
            {
                throw new PairingCodeTypeMismatchException(
                    string.Format("Pairing code type mismatch. Expected: 0x80, received: 0x{0}.",
                         ((finalBlob[0] & _pairingCodeTypeMask).ToString("x"))));
            }
            else
            {
                // split apart the encrypted blob and crc
                // Confirm the finalBlob is the correct length.
                if (finalBlob.Length != _sizeOfFinalBlob)
                {
                    throw new InternalEncodingError(
                        string.Format("Encrypted payload was of incorrect size. Expected: {0}, received: {1}.",
                        _sizeOfFinalBlob, finalBlob.Length));
                }

                // Store the crc'd byte
                byte finalBlobCrc = finalBlob[_sizeOfFinalBlob - 1];

                // shrink it down a crc byte
                Array.Resize(ref finalBlob, _sizeOfFinalBlob - 1);

                // compute checksum
                byte computedFinalBlobCrc = Crc8.ComputeChecksum(finalBlob);

                // Check payload checksum.
                if (finalBlobCrc != computedFinalBlobCrc)
                {
                    throw new PairingCodeException("Pairing code checksum failed!");
                }

                // checksum was good, we got the right thing
                // check the version
                if (finalBlob[0] != _pairingCodeVersion)
                {
                    throw new PairingCodeVersionMismatchException(
                            string.Format("Pairing code version mismatch. Expected: 0x{0}, received: 0x{1}.",
                              _pairingCodeVersion.ToString("x"), finalBlob[0].ToString("x")));
                }

                // version is good, time to decrypt
                byte[] encryptedDataBlob = new byte[_sizeOfDataBlob];
                Array.Copy(finalBlob, 1, encryptedDataBlob, 0, _sizeOfDataBlob);
            
                // this should decrypt cleanly
                byte[] decryptedDataBlob = ProvisioningCypher.Convert(UnicodeEncoding.Unicode.GetBytes(phoneSecret.PhoneSecret), encryptedDataBlob);

                // make sure the decrypted data checks out
                // this first checksum will be done against the decrypted data

                byte decryptedDataBlobCrc = decryptedDataBlob[_sizeOfDataBlob - 1];

                // shrink it down a crc byte
                Array.Resize(ref decryptedDataBlob, _sizeOfDataBlob - 1);

                // compute checksum
                byte computedDecryptedDataPayloadCrc = Crc8.ComputeChecksum(decryptedDataBlob);

                if (decryptedDataBlobCrc != computedDecryptedDataPayloadCrc)
                {
                    // something is hosed up with the working key and got through the checksums
                    // because of the quality of the pairing string and phone secret generators
                    // this is highly improbable, but still possible
                    throw new PhoneSecretException("Decrypted payload checksum failed!");
                }

                // grab the shortSeed from the data blob
                Array.Copy(decryptedDataBlob, shortSeed, _sizeOfShortSeed);

                // Grab the initial counter
                initialCounter[0] = decryptedDataBlob[6];
                initialCounter[1] = decryptedDataBlob[7];

                // Grab the step
                step[0] = decryptedDataBlob[8];

                // Grab the policy flags
                policyFlags = (PolicyFlags)decryptedDataBlob[9];

                // reexpand the seed and store it
                ExpandShortSeed();

                // clean up
                Array.Clear(finalBlob, 0, finalBlob.Length);
                finalBlobCrc = 0;
                Array.Clear(encryptedDataBlob, 0, encryptedDataBlob.Length);
                Array.Clear(decryptedDataBlob, 0, decryptedDataBlob.Length);
                decryptedDataBlobCrc = 0;
                computedDecryptedDataPayloadCrc = 0;
            }
        }
        #endregion

        #region Disposable

        protected override void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                Array.Clear(this.shortSeed, 0, _sizeOfShortSeed);
            }
            base.Dispose(true);
            disposed = true;
        }

        #endregion

        #region Private Constants

        private static byte _pairingCodeTypeMask = 0x80;
        private static byte _pairingCodeVersion = 0x81;

        private static short _sizeOfDataBlob = 13;
        private static short _sizeOfFinalBlob = (short)(_sizeOfDataBlob + 2);


        private static short _sizeOfShortSeed = 6;
        private static int _expansionIterations = 3587;

        #endregion
    }
}
