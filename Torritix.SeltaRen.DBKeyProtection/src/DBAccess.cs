/*
 * Stores protection settings and key blobs in one fixed-layout binary file in the Personal folder,
 * each field at a byte offset derived from the size constants. Setters go through WriteInFile,
 * which fills a new or empty file with a zeroed block of fileSize bytes stamped with the current
 * version before writing the field. Getters go through ReadFromFile, which also creates that blank
 * file when none exists, so reads before any write return zeros. Variable-length blobs carry a
 * 4-byte length prefix inside their slot, which the getter reads first to know how many bytes
 * follow. Each call opens and closes the file. The trailing version field separates files laid out
 * without it (fileSizeV0) from the current layout.
 */
using System;
using System.IO;
using System.Linq;

namespace Torritix.SeltaRen.DBKeyProtection
{
    public class DBAccess
    {
        /// <summary>
        /// Field widths in bytes; each offset below is the running sum of the widths before it.
        /// </summary>
        const uint secLevelSize = 4; //uint = 4bytes

        /// <summary>
        /// 32 bytes, the width of a 256-bit hash.
        /// </summary>
        const uint hashSize = (256 / 8); //Byte version of 256bit data


        const uint maxAttempSize = 4;

        const uint lockforMinSize = 4;

        /// <summary>
        /// 2048 bytes. Slots of this width hold a 4-byte length followed by the blob, so a blob of
        /// up to 2044 bytes stays inside its slot. The same holds for every 256 * 8 slot below.
        /// </summary>
        const uint enscrDBKeySize = 256 * 8;

        const uint currAttemptSize = 4;

        const uint enscrPrivKeySize = 256 * 8;

        const uint publicKeySize = 256 * 8;

        /// <summary>
        /// 8 bytes each for the salt and for its hash.
        /// </summary>
        const uint saltSize = 64 / 8;

        const uint saltHashSize = 64 / 8;


        const byte passcodePolicySize = 1;

        const uint enscrDBKeyPinSize = 256 * 8;


        const uint publicKeyPhoneSize = 256 * 8;

        const uint lockoutRemainingSize = 4;

        const uint rootCheckPolicySize = 1;

        const uint versionDBSize = 4;

        /// <summary>
        /// Version values: a file without the version field reads back as 0 (old crypto) through
        /// GetVersion, while new files are stamped 1.
        /// </summary>
        public const uint _versionDBOldCrypto = 0;

        public const uint _versionDBNewCrypto = 1;

        
        /// <summary>
        /// Version written into every freshly created blank file.
        /// </summary>
        const uint _versionDB = 1;

        /// <summary>
        /// File name only; the constructor joins it to the Personal folder.
        /// </summary>
        const string _DBName = "DBFile.bin";



      
        private string _filePath;

        /// <summary>
        /// Layout without the trailing version field: 10310 bytes, which is also the offset where
        /// the version field starts.
        /// </summary>
        const uint fileSizeV0 =
            secLevelSize
            + hashSize
            + maxAttempSize
            + lockforMinSize
            + enscrDBKeySize
            + currAttemptSize
            + enscrPrivKeySize
            + publicKeySize
            + saltSize
            + saltHashSize
            + passcodePolicySize
            + enscrDBKeyPinSize
            + publicKeyPhoneSize
            + lockoutRemainingSize
            +rootCheckPolicySize;

        /// <summary>
        /// Current layout size, 10314 bytes; this is the blank block written into a new or empty
        /// file.
        /// </summary>
        const uint fileSize =
            secLevelSize
            + hashSize
            + maxAttempSize
            + lockforMinSize
            + enscrDBKeySize
            + currAttemptSize
            + enscrPrivKeySize
            + publicKeySize
            + saltSize
            + saltHashSize
            + passcodePolicySize
            + enscrDBKeyPinSize
            + publicKeyPhoneSize
            + lockoutRemainingSize
            + rootCheckPolicySize
            + versionDBSize;

        /// <summary>
        /// Offset 10309, the single byte just before the version field.
        /// </summary>
        const uint offsetRootCheckPolicy =
            secLevelSize
            + hashSize
            + maxAttempSize
            + lockforMinSize
            + enscrDBKeySize
            + currAttemptSize
            + enscrPrivKeySize
            + publicKeySize
            + saltSize
            + saltHashSize
            + passcodePolicySize
            + enscrDBKeyPinSize
            + publicKeyPhoneSize
            + lockoutRemainingSize;

        /// <summary>
        /// Offset 10310. For a file in the older layout this equals the file length, so reads here
        /// return no bytes.
        /// </summary>
        const uint offsetVersionDB =
            secLevelSize
            + hashSize
            + maxAttempSize
            + lockforMinSize
            + enscrDBKeySize
            + currAttemptSize
            + enscrPrivKeySize
            + publicKeySize
            + saltSize
            + saltHashSize
            + passcodePolicySize
            + enscrDBKeyPinSize
            + publicKeyPhoneSize
            + lockoutRemainingSize
            + rootCheckPolicySize;


        /// <summary>
        /// Offsets of the remaining fields: maxAttempt 36, lockForMinutes 40, encrDbKey 44,
        /// currentAttempts 2092, encrPrivKey 2096, publicKey 4144, salt 6192, saltHash 6200,
        /// passcodePolicy 6208, encrDBKeyPin 6209, publicKeyPhone 8257, lockoutRemaining 10305.
        /// </summary>
        uint offsetMaxAttempt = secLevelSize + hashSize;
        uint offsetLockForMinutes = secLevelSize + hashSize + maxAttempSize;
        uint offsetEncrDbKey = secLevelSize + hashSize + maxAttempSize + lockforMinSize;
        uint offsetCurrentAttempts = secLevelSize + hashSize + maxAttempSize + lockforMinSize + enscrDBKeySize;
        uint offsetEncrPrivKey = secLevelSize + hashSize + maxAttempSize + lockforMinSize + enscrDBKeySize + currAttemptSize;
        uint offsetPublicKey = (secLevelSize + hashSize + maxAttempSize + lockforMinSize + enscrDBKeySize + currAttemptSize + enscrPrivKeySize);
        uint offsetSalt = secLevelSize + hashSize + maxAttempSize + lockforMinSize + enscrDBKeySize + currAttemptSize + enscrPrivKeySize + publicKeySize;
        uint offsetSaltHash = secLevelSize + hashSize + maxAttempSize + lockforMinSize + enscrDBKeySize + currAttemptSize + enscrPrivKeySize + publicKeySize + saltSize;
        uint offsetPasscodePolicy = secLevelSize + hashSize + maxAttempSize + lockforMinSize + enscrDBKeySize + currAttemptSize + enscrPrivKeySize + publicKeySize + saltSize + saltHashSize;
        uint offsetenscrDBKeyPin = secLevelSize + hashSize + maxAttempSize + lockforMinSize + enscrDBKeySize + currAttemptSize + enscrPrivKeySize + publicKeySize + saltSize + saltHashSize + passcodePolicySize;
        uint offsetpublicKeyPhone = secLevelSize + hashSize + maxAttempSize + lockforMinSize + enscrDBKeySize + currAttemptSize + enscrPrivKeySize + publicKeySize + saltSize + saltHashSize + passcodePolicySize + enscrDBKeyPinSize;
        uint offsetLockoutRemaining = secLevelSize + hashSize + maxAttempSize + lockforMinSize + enscrDBKeySize + currAttemptSize + enscrPrivKeySize + publicKeySize + saltSize + saltHashSize + passcodePolicySize + enscrDBKeyPinSize + publicKeyPhoneSize;






       


        public DBAccess()
        {

           _filePath = _DBName;

          
            // The database path is the per-user Personal special folder plus DBFile.bin.
            var folder = System.Environment.GetFolderPath (System.Environment.SpecialFolder.Personal);
            _filePath = System.IO.Path.Combine (folder, _DBName);
        			
        }



        #region private

        /// <summary>
        /// Writes the whole of aBuffer at aOffset, creating and padding the file first when needed;
        /// any exception gives false.
        /// </summary>
        bool WriteInFile(uint aOffset, byte[] aBuffer , uint aSize)
        {
            try
            {


                // Existence is checked before File.Open, because OpenOrCreate would otherwise hide
                // whether the file is new.
                bool fileExist = File.Exists(_filePath);
                // Disposing the writer at the end of the using also closes the file on the early
                // return below.
                using (BinaryWriter writer = new BinaryWriter(File.Open(_filePath, FileMode.OpenOrCreate)))
                {

                    if (!fileExist)
                    {
                        // A newly created file goes through SetSkipBackup before any data is
                        // written; a false result stops the write.
                        if (!SetSkipBackup())
                        {
                            return false; // if there is new file then set the backup 
                        }
                    }
                    // A zero-length file, whether just created or emptied, gets the full blank
                    // layout with its version set, so every offset lies inside the file before the
                    // field is written.
                    if (new FileInfo(_filePath).Length == 0)
                    {
                        byte[] blank = new byte[fileSize];
                        SetVersion(_versionDB, ref blank);
                        
                        writer.Write(blank);
                    }


                    // Writing the blank leaves the position at the end, so this seek back to the
                    // field offset must come after it.
                    writer.BaseStream.Seek(aOffset, SeekOrigin.Begin);// Postion from the Begining of the file.
                    writer.Write(aBuffer);
                    writer.Close();
                }
            }
            catch
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Reads up to aSize bytes at aOffset. ReadBytes returns fewer bytes when the file ends
        /// early, and an empty array when aOffset is at or past the end.
        /// </summary>
        bool ReadFromFile(uint aOffset, uint aSize, out byte[] aBuffer )
        {
            aBuffer = null;
            try
            {

                if (!File.Exists(_filePath))
                {
                    // CreateNew fits because existence was just checked; it builds the same blank,
                    // version-stamped layout that WriteInFile would.
                    using (FileStream dataFile = new FileStream(_filePath, FileMode.CreateNew))
                    {
                        using (BinaryWriter writer = new BinaryWriter(dataFile))
                        {
                            byte[] freshBlank = new byte[fileSize];
                            SetVersion(_versionDB, ref freshBlank);
                            
                            writer.Write(freshBlank);
                            writer.Close();
                            dataFile.Close();
                        }
                    }
                }

                // Opened read-only, so a getter leaves an existing file untouched.
                using (FileStream dataFile = new FileStream(_filePath, FileMode.Open, FileAccess.Read))
                {
                    using (BinaryReader reader = new BinaryReader(dataFile))
                    {
                        reader.BaseStream.Seek(aOffset, SeekOrigin.Begin);
                        // For the blob getters aSize is the stored length prefix, so a prefix of
                        // 256 reads exactly 256 bytes.
                        aBuffer = reader.ReadBytes((int)aSize);
                        reader.Close();
                        dataFile.Close();
                    }
                }
               
            }
            catch
            {
                return false;
            }

            return true;
        }

        #endregion

        #region public


        /// <summary>
        /// Only the low byte is written into the 4-byte slot, and the other three bytes keep their
        /// previous values; the getter reads all four. The same applies to SetMaxAttempts and
        /// SetCurrentAttempt below; SetLockForMinutes and SetLockoutRemaining write all four bytes.
        /// </summary>
        public bool SetSecurityLevel (uint aSecurityLevel)
        {

            // For example, (byte)300 is 44, so values above 255 lose their high bits.
            byte[] aSecurityLevelBytes = new[] {(byte) aSecurityLevel};

            return WriteInFile(0, aSecurityLevelBytes, secLevelSize);
        }


        public bool GetSecurityLevel(out uint aSecurityLevel)
        {
            aSecurityLevel = 0;

            byte[] BufSecurityLevel = null;
            
            if (!ReadFromFile(0, secLevelSize, out BufSecurityLevel))
            {
                return false;
            }

            
            // BitConverter uses the platform byte order; on a little-endian device the single byte
            // written by SetSecurityLevel is the low byte of this value.
            aSecurityLevel =  System.BitConverter.ToUInt32(BufSecurityLevel, 0);

            return true;
        }


        public bool SetPinHash(byte[] aPinHash)
        {
            // The array is written whole, so a 32-byte hash is expected; a longer one would run
            // into the max-attempts field at offset 36.
            return WriteInFile(secLevelSize, aPinHash, hashSize);
        }


        public bool GetPinHash(out byte[] aPinHash)
        {
            aPinHash = null;
            
            return (ReadFromFile(secLevelSize, hashSize, out aPinHash));
          
        }


        public bool SetMaxAttempts(uint aMaxAttempts)
        {

            byte[] aMaxAttemptsBytes = new[] { (byte)aMaxAttempts };

            return WriteInFile(offsetMaxAttempt, aMaxAttemptsBytes, maxAttempSize);
        }


        public bool GetMaxAttempts(out uint aMaxAttempts)
        {
            aMaxAttempts = 0;

            byte[] BufMaxAttempts = null;
            
            if (!ReadFromFile(offsetMaxAttempt, maxAttempSize, out BufMaxAttempts))
            {
                return false;
            }


            aMaxAttempts = System.BitConverter.ToUInt32(BufMaxAttempts, 0);

            return true;
        }


        public bool SetLockForMinutes(uint aLockForMinutes)
        {
            byte[] aLockForMinutesBytes = System.BitConverter.GetBytes(aLockForMinutes);

            return WriteInFile(offsetLockForMinutes, aLockForMinutesBytes, lockforMinSize);
        }


        public bool GetLockForMinutes(out uint aLockForMinutes)
        {
            aLockForMinutes = 0;

            byte[] BufLockForMinutes = null;
            
            if (!ReadFromFile(offsetLockForMinutes, lockforMinSize, out BufLockForMinutes))
            {
                return false;
            }

            
            aLockForMinutes = System.BitConverter.ToUInt32(BufLockForMinutes, 0);

            return true;
        }


        public bool SetEncryptedDbkey(byte[] aEncryptedDbkey)
        {
            // A null array throws here before anything is written.
            int bufferLength = aEncryptedDbkey.Length;

            // Need to write size because size will not be same for same key in different phone
            if (!WriteInFile(offsetEncrDbKey, System.BitConverter.GetBytes(bufferLength), 4))
            {
                return false;
            }


            // The blob follows its prefix at offset 48; a 256-byte blob ends at 304, well inside
            // the slot. Because these are two separate writes, a failure here leaves the new
            // length beside the old bytes.
            if (!WriteInFile(offsetEncrDbKey + 4, aEncryptedDbkey, (uint)bufferLength))
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Reads the 4-byte length at offset 44, then that many bytes starting at 48.
        /// </summary>
        public bool GetEncryptedDbkey(out byte[] aEncryptedDbkey)
        {
            aEncryptedDbkey = null;

            byte[] BufEncryptedSize;

            if (!ReadFromFile(offsetEncrDbKey, 4, out BufEncryptedSize))
            {
                return false;
            }

            // A fresh file yields a length of 0, so the second read returns an empty array and the
            // method still returns true.
            uint bufferLength = System.BitConverter.ToUInt32(BufEncryptedSize, 0);

            if (!ReadFromFile(offsetEncrDbKey + 4, bufferLength, out aEncryptedDbkey ))
            {
                return false;
            }

            return true;
        }


        public bool SetCurrentAttempt(uint aCurrentAttempts)
        {

            byte[] aCurrentAttemptsBytes = new[] { (byte)aCurrentAttempts };

            return WriteInFile(offsetCurrentAttempts, aCurrentAttemptsBytes, currAttemptSize);
        }


        public bool GetCurrentAttempt(out uint aCurrentAttempts)
        {
            aCurrentAttempts = 0;

            byte[] BufCurrentAttempts = null;
            
            if (!ReadFromFile(offsetCurrentAttempts, currAttemptSize, out BufCurrentAttempts))
            {
                return false;
            }


            aCurrentAttempts = System.BitConverter.ToUInt32(BufCurrentAttempts, 0);

            return true;
        }


        public bool SetEncryptedPrivKey(byte[] aEncryptedPrivKey)
        {
            int bufferLength = aEncryptedPrivKey.Length;

            if (!WriteInFile(offsetEncrPrivKey, System.BitConverter.GetBytes(bufferLength), 4))
            {
                return false;
            }

            // Prefix at 2096, blob from 2100.
            if (!WriteInFile(offsetEncrPrivKey + 4, aEncryptedPrivKey, (uint)bufferLength))
            {
                return false;
            }
            return true;
        }


        public bool GetEncryptedPrivKey(out byte[] aEncryptedPrivKey)
        {
            aEncryptedPrivKey = null;

            byte[] BufEncryptedSize;
            if (!ReadFromFile(offsetEncrPrivKey, 4, out BufEncryptedSize))
            {
                return false;
            }
            uint bufferLength = System.BitConverter.ToUInt32(BufEncryptedSize, 0);

            if (!ReadFromFile(offsetEncrPrivKey + 4, bufferLength, out aEncryptedPrivKey))
            {
                return false;
            }

            return true;
        }
        

        public bool SetPublicKey(byte[] aPublicKey)
        {
            int bufferLength = aPublicKey.Length;
            if (!WriteInFile(offsetPublicKey, System.BitConverter.GetBytes(bufferLength), 4))
            {
                return false;
            }

            // Same layout as the DB key slot: length at 4144, bytes from 4148.
            if (!WriteInFile(offsetPublicKey + 4, aPublicKey, (uint)bufferLength))
            {
                return false;
            }
            return true;
        }


        public bool GetPublicKey(out byte[] aPublicKey)
        {
            aPublicKey = null;

            byte[] BufPublicKeySize;
            if (!ReadFromFile(offsetPublicKey, 4, out BufPublicKeySize))
            {
                return false;
            }
            uint bufferLength = System.BitConverter.ToUInt32(BufPublicKeySize, 0);

            if (!ReadFromFile(offsetPublicKey + 4, (bufferLength), out aPublicKey))
            {
                return false;
            }

            return true;
        }

        
        public bool SetSaltPin(byte[] aSaltPin)
        {
            // Exactly 8 bytes are expected; a longer salt would overwrite the salt hash at 6200.
            return WriteInFile(offsetSalt, aSaltPin, saltSize);
        }


        public bool GetSaltPin(out byte[] aSaltPin)
        {
            aSaltPin = null;
             
             return ReadFromFile(offsetSalt, saltSize, out aSaltPin); 
           
        }


        public bool SetSaltHashPin(byte[] aSaltHashPin)
        {
            return WriteInFile(offsetSaltHash, aSaltHashPin, saltHashSize);
        }


        public bool GetSaltHashPin(out byte[] aSaltHashPin)
        {
            
           aSaltHashPin = null;
           return ReadFromFile(offsetSaltHash, saltHashSize, out aSaltHashPin); 
            
        }


        
        /// <summary>
        /// Takes one byte and stores it as-is at 6208, so unlike the uint setters no truncation
        /// occurs.
        /// </summary>
        public bool SetPasscodePolicy(byte aPasscodePolicy)
        {
            
            byte[] PasscodePolicyArr = new[] { aPasscodePolicy };

            return WriteInFile(offsetPasscodePolicy, PasscodePolicyArr, passcodePolicySize);
        }

        public bool GetPasscodePolicy(out byte aPasscodePolicy)
        {
            aPasscodePolicy = 0;
            
            
            byte[] BufPasscodePolicy = null;
            
            if (!ReadFromFile(offsetPasscodePolicy, passcodePolicySize, out BufPasscodePolicy))
            {
                return false;
            }

            
            aPasscodePolicy =  BufPasscodePolicy[0];            
            
            return true;
        }      

        
        public bool SetEncryptedDbkeyPin(byte[] aEncryptedDbkeyPin)
        {
            
            int bufferLength = aEncryptedDbkeyPin.Length;

            // Need to write size because size will not be same for same key in different phone
            if (!WriteInFile(offsetenscrDBKeyPin, System.BitConverter.GetBytes(bufferLength), 4))
            {
                return false;
            }


            // Prefix at 6209, blob from 6213.
            if (!WriteInFile(offsetenscrDBKeyPin + 4, aEncryptedDbkeyPin, (uint)bufferLength))
            {
                return false;
            }
            return true;
        }

        public bool GetEncryptedDbkeyPin(out byte[] aEncryptedDbkeyPin)
        {
            
            aEncryptedDbkeyPin = null;

            byte[] BufEncryptedSize;

            if (!ReadFromFile(offsetenscrDBKeyPin, 4, out BufEncryptedSize))
            {
                return false;
            }

            uint bufferLength = System.BitConverter.ToUInt32(BufEncryptedSize, 0);

            if (!ReadFromFile(offsetenscrDBKeyPin + 4, bufferLength, out aEncryptedDbkeyPin))
            {
                return false;
            }


           

            return true;
        }
        
        
        public bool SetPublicKeyPhone(byte[] aPublicKeyPhone)
        {
           
            int bufferLength = aPublicKeyPhone.Length;

            // Need to write size because size will not be same for same key in different phone
            if (!WriteInFile(offsetpublicKeyPhone, System.BitConverter.GetBytes(bufferLength), 4))
            {
                return false;
            }


            // Prefix at 8257, blob from 8261; keeping the blob within 2044 bytes stops it before
            // the lockout field at 10305.
            if (!WriteInFile(offsetpublicKeyPhone + 4, aPublicKeyPhone, (uint)bufferLength))
            {
                return false;
            }
            return true;
        }


        public bool GetPublicKeyPhone(out byte[] aPublicKeyPhone)
        {
            
            aPublicKeyPhone = null;

            byte[] BufEncryptedSize;

            if (!ReadFromFile(offsetpublicKeyPhone, 4, out BufEncryptedSize))
            {
                return false;
            }

            uint bufferLength = System.BitConverter.ToUInt32(BufEncryptedSize, 0);

            if (!ReadFromFile(offsetpublicKeyPhone + 4, bufferLength, out aPublicKeyPhone))
            {
                return false;
            }


            return true;
        }        

        
        public bool SetLockoutRemaining(uint aLockoutRemaining)
        {
            byte[] lockoutRemainingBytes = System.BitConverter.GetBytes(aLockoutRemaining);

            return WriteInFile(offsetLockoutRemaining, lockoutRemainingBytes, lockoutRemainingSize);
        }


        public bool GetLockoutRemaining(out uint aLockoutRemaining)
        {
            aLockoutRemaining = 0;

            byte[] BufLockoutRemaining = null;
            
            
            if (!ReadFromFile(offsetLockoutRemaining, lockoutRemainingSize, out BufLockoutRemaining))
            {
                return false;
            }

            aLockoutRemaining = System.BitConverter.ToUInt32(BufLockoutRemaining, 0);

            return true;
        }

		
        /// <summary>
        /// Reports whether an encrypted DB key is stored. A failed read or a zero length prefix,
        /// which is the state of a fresh file, gives false.
        /// </summary>
        public bool IsDBKeyInDB()
        {
            byte[] encryptedDBKey = null;

            byte[] checkNullDBKey = new byte[enscrDBKeySize];

            if (!GetEncryptedDbkey(out encryptedDBKey))
            {
                return false;
            }

            if (encryptedDBKey == null || encryptedDBKey.Length == 0)
                return false;

            if (encryptedDBKey.SequenceEqual(checkNullDBKey))
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Same test as IsDBKeyInDB, applied to the PIN-wrapped key slot at 6209.
        /// </summary>
        public bool IsEncDBKeyPinInDB()
        {
            byte[] checkEncDBKeyPin = new byte[enscrDBKeyPinSize];
            byte[] encryptedDBKeyPin = null;

            if (!GetEncryptedDbkeyPin(out encryptedDBKeyPin))
            {
                return false;
            }

            if (encryptedDBKeyPin == null || encryptedDBKeyPin.Length == 0)
                return false;

            if (encryptedDBKeyPin.SequenceEqual(checkEncDBKeyPin))
            {
                return false;
            }

            return true;
        }

        public bool SetRootCheckPolicy(byte aRootCheck)
        {

            byte[] rootCheckArr = new[] { aRootCheck };

            // Single byte at 10309, just before the version field.
            return WriteInFile(offsetRootCheckPolicy, rootCheckArr, rootCheckPolicySize);
        }

        public bool GetRootCheckPolicy(out byte aRootCheck)
        {
            aRootCheck = 0;


            byte[] BufRootCheckPolicy = null;

            if (!ReadFromFile(offsetRootCheckPolicy, rootCheckPolicySize, out BufRootCheckPolicy))
            {
                return false;
            }


            aRootCheck = BufRootCheckPolicy[0];

            return true;
        }

        /// <summary>
        /// Stamps the version into an in-memory blank before it is written. Only the low byte is
        /// copied, and since the rest of the blank is zero, a version of 1 reads back as 1.
        /// </summary>
        public void SetVersion(uint aVersion,ref byte[] aBytes)
        {


            byte[] BufVersion = new[] { (byte)aVersion };
            Buffer.BlockCopy(BufVersion,0,aBytes,(int)offsetVersionDB,BufVersion.Length);
        }


        /// <summary>
        /// Writes all four bytes at offset 10310; on an old-layout file this extends the file to
        /// the current size of 10314.
        /// </summary>
        public bool SetVersion(uint aVersion = _versionDB)
        {

            byte[] BufVersion = System.BitConverter.GetBytes(aVersion);
            return WriteInFile(offsetVersionDB, BufVersion, versionDBSize);
        }


        public bool GetVersion(out uint aVersion)
        {
            
            aVersion = 0;

            byte[] BufVersion = null;


            // For a 10310-byte old-layout file the read starts at the end and returns an empty
            // array.
            if (!ReadFromFile(offsetVersionDB, versionDBSize, out BufVersion))
            {
                return false;
            }

            // That empty read counts as success with aVersion 0, matching _versionDBOldCrypto.
            if ((BufVersion != null) && (BufVersion.Length == 0))
                return true;



            // A partial field of 1 to 3 bytes cannot be decoded as a uint and fails.
            if (BufVersion == null || BufVersion.Length < sizeof(uint))
            {
                return false;
            }

            aVersion = System.BitConverter.ToUInt32(BufVersion, 0);
            


            return true;
        }


        /// <summary>
        /// Returns false when there is no file. After a delete, the next read or write rebuilds a
        /// blank version-1 file; exceptions from File.Delete are not caught.
        /// </summary>
        public bool DeleteAllData()
        {
            if (!File.Exists(_filePath))
            {
                return false;
            }
            else
            {
                File.Delete(_filePath);
            }
            return true;
        }

        /// <summary>
        /// Returns true unconditionally, so the new-file step in WriteInFile always continues.
        /// </summary>
        public bool SetSkipBackup()
        {
            return true;
        }


        #endregion


    }
}
