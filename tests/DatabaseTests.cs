using System.IO;
using System.Linq;
using System.Text;
using Torritix.SeltaRen.DBKeyProtection;
using Torritix.SeltaRen.PortableLib;
using Torritix.SeltaRen.SecureDatabase;
using Xunit;
using DBKeyProt = Torritix.SeltaRen.DBKeyProtection.DBKeyProtection;

namespace Tests
{
    /// <summary>The SQLCipher store of the PCs' OTP seeds, at the obfuscation level (no PIN).</summary>
    public class DatabaseTests
    {
        /// <summary>
        /// Clearing comes first so that the level is set on empty data; the assert stops the test
        /// here if the level cannot be set, rather than at some later database call.
        /// </summary>
        static void ClearAtObfuscationLevel()
        {
            TestData.Clear();
            Assert.True(DBKeyProt.Instance().SetSecurityObfuscation());
        }

        /// <summary>
        /// The 20-byte seed runs from 1+counter to 20+counter (counter 10 gives 11..30), so records
        /// with different counters get different seeds, and rebuilding the same record reproduces
        /// its seed for comparison.
        /// </summary>
        static PcRecord Pc(string name, int counter, byte step)
        {
            return new PcRecord
            {
                OtpSeedArray = Enumerable.Range(1, 20).Select(i => (byte)(i + counter)).ToArray(),
                OtpStep = step, OtpCounter = counter, OtpLen = 6, PinPolicy = false, ProvType = 1,
                PcModelName = "model-" + name, PCfriendlyName = name,
            };
        }

        [Fact]
        public void EnrollRetrieveUpdateAndList()
        {
            ClearAtObfuscationLevel();
            // The first record creates the file and always gets index 1.
            Assert.True(SecureDatabaseAccess.EnrollNewPCdata(Pc("alpha", 10, 1), 5));
            // Beta is asked for index 2, which is free, so this enroll succeeds.
            Assert.True(SecureDatabaseAccess.EnrollNewPCdata(Pc("beta", 20, 2), 2));
            // The version check passes once enrolling has created the file.
            Assert.True(SecureDatabaseAccess.CheckCurrentDBversion());
            // Index 2 is already held by beta, so enrolling gamma there fails and sets
            // EnrollDbException.
            Assert.False(SecureDatabaseAccess.EnrollNewPCdata(Pc("gamma", 30, 3), 2));
            Assert.Equal(ErrorCodes.EnrollDbException, SeltaRenSingleton.Instance.AppGlobalError);

            UserPcInfo info;
            Assert.True(SecureDatabaseAccess.RetrievePCdata(2, out info));
            Assert.Equal(("beta", "model-beta", 1, false), (info.PCfriendlyName, info.PcModelName, info.ProvType, info.PinPolicy));
            info.PCfriendlyName = "office";
            info.PinPolicy = true;
            // The same object that retrieval filled is written back with two fields changed; the
            // re-read below shows that both changes were stored.
            Assert.True(SecureDatabaseAccess.UpdatePCdata(info));
            Assert.True(SecureDatabaseAccess.RetrievePCdata(2, out info));
            Assert.Equal(("office", true), (info.PCfriendlyName, info.PinPolicy));

            PcCache[] cache;
            Assert.True(SecureDatabaseAccess.RetrievePcCacheInfo(out cache));
            // The cache lists records in index order: alpha sits at 1 even though it was enrolled
            // with index 5.
            Assert.Equal(new[] { (1, "alpha"), (2, "office") }, cache.Select(c => (c.RecIdx, c.PcFriendlyName)));
            string[] names;
            Assert.True(SecureDatabaseAccess.RetriveAllPcFriendlyNames(out names));
            Assert.Equal(new[] { "alpha", "office" }, names);

            // The file on disk is encrypted: no plain SQLite header, no names in the clear.
            byte[] file = File.ReadAllBytes(SecureDatabaseAccess.DDPMA_DatabaseFilePath);
            // A plain SQLite file begins with the 16-byte header "SQLite format 3" followed by a
            // zero byte, so its absence shows that the page data is encrypted.
            Assert.False(Encoding.ASCII.GetString(file, 0, 16).StartsWith("SQLite format 3"));
            Assert.DoesNotContain("office", Encoding.ASCII.GetString(file));
        }

        [Fact]
        public void ProcessOtpAdvancesTheStoredCounterByTheStep()
        {
            ClearAtObfuscationLevel();
            Assert.True(SecureDatabaseAccess.EnrollNewPCdata(Pc("alpha", 10, 3), 1));
            UserOtpInfo otp;
            // Counter 10 with step 3 comes back as 13, so the returned counter has already been
            // advanced by one step; the second call then gives 16.
            Assert.True(SecureDatabaseAccess.ProcessOTPdata(1, out otp));
            Assert.Equal((13, (byte)3, 6), (otp.OtpCounter, otp.OtpStep, otp.OtpLen));
            Assert.Equal(Pc("alpha", 10, 3).OtpSeedArray, otp.OtpSeedArray);
            Assert.True(SecureDatabaseAccess.ProcessOTPdata(1, out otp));
            Assert.Equal(16, otp.OtpCounter);
            // Index 7 was never enrolled, which is reported as a normal-operation exception and
            // not as a missing database.
            Assert.False(SecureDatabaseAccess.ProcessOTPdata(7, out otp));
            Assert.Equal(ErrorCodes.GeneralDbExceptionNormalOp, SeltaRenSingleton.Instance.AppGlobalError);
        }

        [Fact]
        public void DeleteOneAllAndInitialize()
        {
            ClearAtObfuscationLevel();
            string[] names;
            Assert.True(SecureDatabaseAccess.EnrollNewPCdata(Pc("alpha", 10, 1), 1));
            Assert.True(SecureDatabaseAccess.EnrollNewPCdata(Pc("beta", 20, 1), 2));
            Assert.True(SecureDatabaseAccess.DeleteOneSecureRecord(1));
            Assert.True(SecureDatabaseAccess.RetriveAllPcFriendlyNames(out names));
            Assert.Equal(new[] { "beta" }, names);

            // Deleting every record leaves a readable file with the current schema, as the version
            // check after it shows.
            Assert.True(SecureDatabaseAccess.DeleteAllSecureRecords());
            Assert.True(SecureDatabaseAccess.RetriveAllPcFriendlyNames(out names));
            Assert.Empty(names);
            Assert.True(SecureDatabaseAccess.CheckCurrentDBversion());

            Assert.True(SecureDatabaseAccess.EnrollNewPCdata(Pc("gamma", 20, 1), 4));
            // Initializing also empties the table, here removing gamma at index 4, and keeps the
            // schema valid.
            Assert.True(SecureDatabaseAccess.InitializeDatabase());
            Assert.True(SecureDatabaseAccess.RetriveAllPcFriendlyNames(out names));
            Assert.Empty(names);
            Assert.True(SecureDatabaseAccess.CheckCurrentDBversion());
        }

        [Fact]
        public void MissingFileAndLostKeyAreReported()
        {
            ClearAtObfuscationLevel();
            UserPcInfo info;
            // Nothing has been enrolled yet, so there is no database file and the error is
            // GeneralDbNoExist.
            Assert.False(SecureDatabaseAccess.RetrievePCdata(1, out info));
            Assert.Equal(ErrorCodes.GeneralDbNoExist, SeltaRenSingleton.Instance.AppGlobalError);

            Assert.True(SecureDatabaseAccess.EnrollNewPCdata(Pc("alpha", 10, 1), 1));
            // FactoryReset drops the key; the level is set again and a new key made.
            DBKeyProt.Instance().FactoryReset();
            Assert.True(DBKeyProt.Instance().SetSecurityObfuscation());
            PcCache[] cache;
            // The file enrolled under the old key cannot be opened with the new key, so the read
            // fails and the version check reports a schema error.
            Assert.False(SecureDatabaseAccess.RetrievePcCacheInfo(out cache));
            Assert.Equal(ErrorCodes.GeneralDbExceptionNormalOp, SeltaRenSingleton.Instance.AppGlobalError);
            Assert.False(SecureDatabaseAccess.CheckCurrentDBversion());
            Assert.Equal(ErrorCodes.GeneralDbSchemaVersionError, SeltaRenSingleton.Instance.AppGlobalError);
        }
    }
}
