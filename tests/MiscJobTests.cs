using System.IO;
using System.Text.RegularExpressions;
using Android.App;
using Android.Host;
using Torritix.SeltaRen.DBKeyProtection;
using Torritix.SeltaRen.DroidApp;
using Xunit;
using static Tests.Phone;

namespace Tests
{
    /// <summary>
    /// J13 restore defaults, J14 About, J17 phone lock security, J18 rooted phone, driven through the
    /// stand-in device as examples/Phone drives it; the PC's side is played with 002's public calls.
    /// </summary>
    public class MiscJobTests
    {
        /// <summary>J13: Restore defaults from the menu wipes everything; the next start is a first run.</summary>
        [Fact]
        public void J13RestoreDefaultsFromMenu()
        {
            TestData.Clear();
            FirstRun();
            Act("back", "menu managerestoredefault");
            Assert.Contains("Dialog \"Restore defaults\"", Screen);
            Act("dialog positive");
            AssertRestored();
        }

        /// <summary>A database error (the file is gone): the Retry of the error dialog restores the defaults.</summary>
        [Fact]
        public void RestoreDefaultsFromErrorDialogRetry()
        {
            TestData.Clear();
            FirstRun();
            EnrollByQr();
            File.Delete(Path.Combine(Device.DataFolder, "ddp-ma.db"));
            Act("tap pg2OTPvalue");
            Assert.Contains("Button positive: \"Retry\"", Screen);
            Act("dialog positive");
            AssertRestored();
        }

        /// <summary>A database error (the file is gone) while the second of two PCs is selected: home shows the error, not a crash.</summary>
        [Fact]
        public void DatabaseErrorWithSecondPcSelectedShowsError()
        {
            TestData.Clear();
            FirstRun();
            EnrollByQr();
            Act("menu home", "item 1");
            EnrollByQr();
            File.Delete(Path.Combine(Device.DataFolder, "ddp-ma.db"));
            Act("menu managechangeAppPin", "back");
            Assert.Contains("Button positive: \"Retry\"", Screen);
        }

        /// <summary>J14: About shows the manifest's version and the copyright; Terms and Legal open their texts, with no error dialog.</summary>
        [Fact]
        public void J14About()
        {
            TestData.Clear();
            FirstRun();
            Act("back", "menu managehelp");
            string manifest = File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(SplashActivity).Assembly.Location), "Properties", "AndroidManifest.xml"));
            string version = Regex.Match(manifest, "android:versionName=\"([^\"]+)\"").Groups[1].Value;
            Assert.Contains("VersionString: \"Version " + version + "\\n" + Application.Context.GetString(Resource.String.AboutDDPCopyrightMessage) + "\"", Screen);
            Act("tap TermsTV");
            Assert.Contains("TermsOfServiceActivity: ", Screen);
            Assert.Contains(Application.Context.GetString(Resource.String.TermsD34), Screen);
            Assert.DoesNotContain("Dialog", Screen);
            Act("back", "tap LegalTV");
            Assert.Contains("LegalNoticeActivity: ", Screen);
            Assert.Contains(Application.Context.GetString(Resource.String.gpolLegal3), Screen);
            Assert.DoesNotContain("Dialog", Screen);
        }

        /// <summary>
        /// J17: with a lock screen a passcode policy puts the key under the key store without a PIN;
        /// removing and adding the lock screen switch the level through PIN entry, a changed lock screen
        /// is repaired with the app PIN; the OTPs follow RFC 4226 throughout.
        /// </summary>
        [Fact]
        public void J17PhoneLockSecurity()
        {
            TestData.Clear();
            Device.LockScreen = true;
            FirstRun();
            Pairing pairing = EnrollByQr(true);
            DBKeyProtection keyProtection = DBKeyProtection.Instance();
            Assert.Equal(SecurityLevel.SecLevelPhone, keyProtection.GetCurrentSecurity());
            Act("tap pg2OTPvalue");
            Assert.Contains("pg2OTPvalue: \"" + Hotp(pairing.Seed, pairing.Counter + pairing.Step) + "\"", Screen);
            string[] changes = { "lock off", "lock on", "lock change" };
            SecurityLevel[] levels = { SecurityLevel.SecLevelApp, SecurityLevel.SecLevelPhone, SecurityLevel.SecLevelPhone };
            for (int i = 0; i < changes.Length; i++)
            {
                Act(changes[i]);
                Assert.Contains("PINEntryActivity: ", Screen);
                Act("type etCurrentPin 1234", "tap verifyBtn");
                Assert.Equal(levels[i], keyProtection.GetCurrentSecurity());
                Act("tap pg2OTPvalue");
                Assert.Contains("pg2OTPvalue: \"" + Hotp(pairing.Seed, pairing.Counter + (2 + i) * pairing.Step) + "\"", Screen);
            }
        }

        /// <summary>J18: with /system/xbin/su present, the app shows only the rooted-device screen.</summary>
        [Fact]
        public void J18RootedPhone()
        {
            TestData.Clear();
            // Only the file is removed again: another test run may be using the folder at the same time.
            Directory.CreateDirectory("/system/xbin");
            try
            {
                File.WriteAllBytes("/system/xbin/su", new byte[0]);
                Device.Start(typeof(SplashActivity).Assembly);
            }
            finally
            {
                File.Delete("/system/xbin/su");
            }
            Act("back");
            Assert.Contains("RootedPhoneDetectionActivity: ", Screen);
            Assert.Contains("TextView RootedDeviceMsg", Screen);
            Assert.DoesNotContain("Button", Screen);
            Assert.False(File.Exists(Path.Combine(Device.DataFolder, "PersistentData.bin")));
        }
    }
}
