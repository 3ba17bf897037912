using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace Torritix.Client.SecurityTools.OTP
{
    internal sealed class OTPDigitalProvisioningData : OTPProvisioningData
    {
        #region Instance Variables

        private bool disposed = false;

        #endregion

        #region Constructors
        public OTPDigitalProvisioningData(IPhoneSecret phoneSecret, bool requireMobilePasscode, OTPLengths otpLength)
            : base(phoneSecret, requireMobilePasscode, otpLength)
        {
            try
            {
                GenerateValues();
                GeneratePairingCode();
            }
            catch (BaseProvisioningException)
            {
                throw;
            }
            catch (SystemException sysEx)
            {
                throw new InternalEncodingError("Error while attempting to generate or encode digital provisioning data!", sysEx);
            }
        }

        public OTPDigitalProvisioningData(IPhoneSecret phoneSecret, string pairingCode)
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
                throw new InternalEncodingError("Error while attempting to decode a digital pairing code!", sysEx);
            }
        }
        #endregion

        #region Private Methods
        private void GenerateValues()
        {
            fullSeed = new byte[_sizeOfLongSeed];
            using RNGCryptoServiceProvider rngCrypto = new RNGCryptoServiceProvider();
            rngCrypto.GetBytes(fullSeed);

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

        private void GeneratePairingCode()
        {
            // firstly create data blob with seed and counter and policy flags
            // Blob is 27 bytes long, secret + counter + step + flags + reserved (2 bytes) + CRC

            // output encrypted in AES-128 CBC mode with key equal to UTF-16 byte representation of phone secret
            // Entire encrypted blob is 32 bytes

            // The remaining leaves us a free byte at the start to add a version and type indicator
            // the final blob is CRC'd for validation

            byte[] encryptedBytes;
            MemoryStream memStream = new MemoryStream(_sizeOfDataBlob);

            memStream.Write(fullSeed, 0, _sizeOfLongSeed);
            memStream.Write(initialCounter, 0, 2);
            memStream.WriteByte(step[0]);
            memStream.WriteByte((byte)policyFlags);
            memStream.Write( new byte[] { 0x00, 0x01 }, 0, 2);
            memStream.WriteByte(Crc8.ComputeChecksum(memStream.ToArray()));

            // encrypt the thing
            encryptedBytes = ProvisioningCypher.EncryptBytes_Aes(memStream.ToArray(), UnicodeEncoding.Unicode.GetBytes(phoneSecret.PhoneSecret));

            // budget enough space for the blob plus a type/version indicator
            byte[] blobWithVersion = new byte[(_sizeOfFinalBlob - 1)];

            // Leave the first byte free for the version info.
            Array.Copy(encryptedBytes, 0, blobWithVersion, 1, _sizeOfEncryptedDataBlob);

            // Set type to Digital and set the version
            blobWithVersion[0] = _pairingCodeVersion;

            // Create blob to hold the encrypted payload + Checksum byte
            byte[] payloadWithCrc = new byte[_sizeOfFinalBlob];
            Array.Copy(blobWithVersion, payloadWithCrc, _sizeOfFinalBlob - 1);
            payloadWithCrc[_sizeOfFinalBlob - 1] = Crc8.ComputeChecksum(blobWithVersion);

            pairingCode = pairingCodeBase32.Encode(payloadWithCrc);
            
            // clean up
            memStream.SetLength(0);
            Array.Clear(encryptedBytes, 0, encryptedBytes.Length);
            Array.Clear(blobWithVersion, 0, blobWithVersion.Length);
            Array.Clear(payloadWithCrc, 0, payloadWithCrc.Length);
        }

        private void DecodePairingCode()
        {
            // Blob is crc'd as its own blob, which needs decoding first
            // then the inner blob needs decoding, its crc'd as well
            byte[] finalBlob = pairingCodeBase32.Decode(PairingCode);

            // Check pairing code type.
            if ((finalBlob[0] & 0x80) != _pairingCodeTypeMask)
            {
                throw new PairingCodeTypeMismatchException(
                    string.Format("Pairing code type mismatch. Expected: 0x00, received: 0x{0}.",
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
                byte[] encryptedDataBlob = new byte[_sizeOfEncryptedDataBlob];
                Array.Copy(finalBlob, 1, encryptedDataBlob, 0, _sizeOfEncryptedDataBlob);
                // this should decrypt cleanly

                byte[] decryptedData;
                try
                {
                    decryptedData = ProvisioningCypher.DecryptBytes_Aes(encryptedDataBlob, UnicodeEncoding.Unicode.GetBytes(phoneSecret.PhoneSecret));
                }
                catch
                {
                    // something is hosed up with the working key and got through the checksums
                    // because of the quality of the pairing string and phone secret generators
                    // this is highly improbable, but still possible
                    throw new PhoneSecretException("Payload failed to decrypt!");
                }

                // make sure the decrypted data checks out
                // this first checksum will be done against the decrypted data
                // p.s. its all been worth it so far, right?
                byte decryptedDataCrc = decryptedData[_sizeOfDataBlob - 1];

                // shrink it down a crc byte
                Array.Resize(ref decryptedData, _sizeOfDataBlob - 1);

                // compute checksum
                byte computedDecryptedDataCrc = Crc8.ComputeChecksum(decryptedData);

                if (decryptedDataCrc != computedDecryptedDataCrc)
                {
                    // something is hosed up with the working key and got through the checksums
                    // because of the quality of the pairing string and phone secret generators
                    // this is highly improbable, but still possible
                    throw new PhoneSecretException("Decrypted payload checksum failed!");
                }

                // grab the seed from the data blob
                fullSeed = new byte[_sizeOfLongSeed];
                Array.Copy(decryptedData, fullSeed, _sizeOfLongSeed);

                // Grab the initial counter
                initialCounter[0] = decryptedData[20];
                initialCounter[1] = decryptedData[21];

                // Grab the step
                step[0] = decryptedData[22];

                // Grab the policy flags
                policyFlags = (PolicyFlags)decryptedData[23];

                // clean up
                Array.Clear(finalBlob, 0, finalBlob.Length);
                finalBlobCrc = 0;
                Array.Clear(encryptedDataBlob, 0, encryptedDataBlob.Length);
                Array.Clear(decryptedData, 0, decryptedData.Length);
                decryptedDataCrc = 0;
                computedDecryptedDataCrc = 0;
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
            }
            base.Dispose(true);
            disposed = true;
        }

        #endregion

        #region Constants

        private static byte _pairingCodeTypeMask = 0x00;
        private static byte _pairingCodeVersion = 0x01;

        private static short _sizeOfDataBlob = 27;
        private static short _sizeOfEncryptedDataBlob = 32;
        private static short _sizeOfFinalBlob = (short)(_sizeOfEncryptedDataBlob + 2);

        #endregion

    }
}
