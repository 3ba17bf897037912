/*
 * Keeps an app passcode as its SHA-256 hash in a file under the user's personal folder, and the
 * file's presence alone means a passcode is set. StorePinHash and the string ValidatePin turn a
 * string into bytes the same way and hash them with GeneratePinHash. StorePinHash then writes the
 * hash bytes, while ValidatePin compares them with those RetrieveAppPinHash reads back. Callers
 * should check IsAppPasscodeSet before validating, because reading opens the file without creating
 * it.
 */
using System;
using System.Linq;

using System.Security;
using System.Security.Cryptography;
using Android.Util;
using System.IO;

namespace Torritix.SeltaRen.Core.MMMLib
{
    public class PasscodeHasher
    {
        protected string filename = "BinaryBlob.bin";
        /// <summary>
        /// Number of bytes RetrieveAppPinHash reads back; it matches the 32-byte SHA-256 output
        /// that StorePinHash writes.
        /// </summary>
        static int SHA256ByteLength;

        static PasscodeHasher()
        {
            SHA256ByteLength = 32; // the length of a SHA256-hashed passcode.
        }

        public PasscodeHasher()
        {
        }

        //returns a true if BinaryBlob.bin exists.
        public bool IsAppPasscodeSet()
        {
            string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            string filePath = Path.Combine(folder, filename);
            Log.Info("PasscodeHasher:", "file: " + filePath, "val" + File.Exists(filePath));
            return File.Exists(filePath);
        }
        //removes the bin
        public void RemovePasscode()
        {
            string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            string filePath = Path.Combine(folder, filename);
            if (File.Exists(filePath))
                File.Delete(filePath);
        }

        //this is for storing the pin himself
        public bool StorePinHash(String sDDPAppPin)
        {
            byte[] btemp = new byte[sDDPAppPin.Length * 2];
            // Copies the raw UTF-16 code units, two bytes per char, in the platform's byte order,
            // so on a little-endian device "12" becomes 31 00 32 00. The string ValidatePin uses
            // the same conversion, so both produce the same hash for the same text.
            System.Buffer.BlockCopy(sDDPAppPin.ToCharArray(), 0, btemp, 0, btemp.Length);
            byte[] InputBytes = GeneratePinHash(btemp);

            string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            string filePath = Path.Combine(folder, filename);
            if (File.Exists(filePath))
                File.Delete(filePath);

            FileStream fs = new FileStream(filePath, FileMode.Create);
            BinaryWriter bw = new BinaryWriter(fs);
            // BinaryWriter.Write(byte[]) emits the array with no length prefix, so the file holds
            // just the hash bytes that RetrieveAppPinHash reads from offset 0.
            bw.Write(InputBytes);
            bw.Close();
            fs.Close();
            return true;
        }



        // validatePin on a byte buffer
        public bool ValidatePin(byte[] InputPin)
        {
            bool returnValue = false;
            byte[] InputBytes = GeneratePinHash(InputPin);
            // Throws if the hash file is missing, since RetrieveAppPinHash opens it with
            // FileMode.Open.
            if (InputBytes.SequenceEqual(RetrieveAppPinHash()))
            {
                returnValue = true;
            }
            return returnValue;
        }

        // ValidatePin on a System.String
        public bool ValidatePin(String InputPin)
        {
            byte[] btemp = new byte[InputPin.Length * 2];
            System.Buffer.BlockCopy(InputPin.ToCharArray(), 0, btemp, 0, btemp.Length);
            return ValidatePin(btemp);
        }


        // perform a SHA256 hash on the DDP App Pin, no Salt.
        protected byte[] GeneratePinHash(byte[] DDPAppPin)
        {
            SHA256Managed SHA256Handler = new SHA256Managed();
            byte[] PinDataHash = SHA256Handler.ComputeHash(DDPAppPin, 0, DDPAppPin.Length);
            return PinDataHash;
        }

        // First we read data from the application secure memory (BinaryBlob.bin)
        protected byte[] RetrieveAppPinHash()
        {
            byte[] ReadPinDataHash = new byte[SHA256ByteLength];
            string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            string filePath = Path.Combine(folder, filename);
            FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            // The count Read returns is not checked, so if the file is shorter than 32 bytes the
            // unfilled tail of the array stays zero.
            fs.Read(ReadPinDataHash, 0, SHA256ByteLength);
            br.Close();
            fs.Close();

            return ReadPinDataHash;
        }
    }
}
