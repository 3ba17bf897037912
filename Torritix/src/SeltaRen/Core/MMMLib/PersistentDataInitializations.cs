/*
 * Lazily builds one shared object holding the last selected id, loaded from a four-byte file in
 * the personal folder; a missing file marks the app's first run and gives id 0. StoreInitData
 * writes the current id back. RemoveInitData deletes the file and drops the shared instance, so
 * the next Instance access rebuilds it from disk. Read, write and delete failures are recorded in
 * SeltaRenSingleton.AppGlobalError.
 */
using System;
using System.IO;

using Torritix.SeltaRen.PortableLib;

namespace Torritix.SeltaRen.Core.MMMLib
{
    public class PersistentDataInitializations
    {
        static PersistentDataInitializations sInstance = null;   // the instance of the singleton

        private PersistentDataInitializations()
        {
            // Fetched before the try so the catch block can record the error code.
            SeltaRenSingleton seltaRenSingleton = SeltaRenSingleton.Instance;

            string filePath = this.PersistentDataFilePath;

            try
            {
                this.AppOOBE = !File.Exists(filePath);

                if (this.AppOOBE == false)
                {
                    using FileStream fs = new FileStream(filePath, FileMode.Open);
                    BinaryReader br = new BinaryReader(fs);
                    // Reads only the first Int32, in the little-endian form BinaryWriter uses in
                    // StoreInitData.
                    this.LastSelectedId = br.ReadInt32();
                    br.Close();
                    fs.Close();
                }
                else
                {
                    this.LastSelectedId = 0;    // none selected
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine("PersistentDataInitializations exception:{0}", e.Message);
                seltaRenSingleton.AppGlobalError = ErrorCodes.GeneralReadIOException;
                // Rethrown after recording, so Instance never assigns sInstance and the next
                // access runs the constructor again.
                throw;
            }
        }

        /// <summary>
        /// Set once, from whether the file existed at construction; unlike IsAppFirstTime it does
        /// not change when StoreInitData later creates the file.
        /// </summary>
        public bool AppOOBE { get; set; }

        public Int32 LastSelectedId { get; set; }
        private string PersistentDataFilePath
        {
            get
            {
                string sFilename = "PersistentData.bin";
                string filePath = sFilename;

                string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                filePath = Path.Combine(folder, sFilename);
                if (File.Exists(filePath) == true)
                    Console.WriteLine("PersistentDataFilePath: {0} \nExists? {1}", filePath,  File.Exists(filePath));

                return filePath;
            }
        }

        public static PersistentDataInitializations Instance
        {
            get
            {
                if (sInstance == null)
                {
                    sInstance = new PersistentDataInitializations();
                }
                return sInstance;
            }
        }

        public bool RemoveInitData()
        {
            bool retStat = false;

            // Ensure the Wrapper
            SeltaRenSingleton seltaRenSingleton = SeltaRenSingleton.Instance;

            string filePath = this.PersistentDataFilePath;

            // Cleared before the delete, so even if deleting fails the next Instance access
            // constructs and re-reads; objects already held by callers keep their old values.
            sInstance = null;

            try
            {
                if (File.Exists(filePath) == true)
                {
                    File.Delete(filePath);
                }
                retStat = true;
            }
            catch (Exception e)
            {
                Console.WriteLine("RemoveInitData exception:{0}", e.Message);
                seltaRenSingleton.AppGlobalError = ErrorCodes.GeneralRemoveDataException;
            }

            return retStat;
        }

        public bool StoreInitData()
        {
            bool retStat = false;

            SeltaRenSingleton seltaRenSingleton = SeltaRenSingleton.Instance;

            string filePath = this.PersistentDataFilePath;

            try
            {
                // OpenOrCreate does not truncate, but every write is the same four bytes at offset
                // 0, so the file stays exactly one Int32.
                FileStream fs = new FileStream(filePath, FileMode.OpenOrCreate);
                BinaryWriter bw = new BinaryWriter(fs);
                bw.Write(this.LastSelectedId);
                bw.Close();
                fs.Close();
                retStat = true;
            }
            catch (Exception e)
            {
                Console.WriteLine("StoreInitData exception:{0}", e.Message);
                seltaRenSingleton.AppGlobalError = ErrorCodes.GeneralStoreDataException;
            }
            return retStat;
        }

        public bool IsAppFirstTime()
        {
            string filePath = this.PersistentDataFilePath;

            return !File.Exists(filePath);
        }

        /// <summary>
        /// Always returns true and touches no file or setting.
        /// </summary>
        public bool SetSkipBackup()
        {
            bool retStat = true;

            return retStat;
        }
    }
}
