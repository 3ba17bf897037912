using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Android.App;
using Android.Host;
using Torritix.Client.SecurityTools.OTP;
using Torritix.SeltaRen.Core.MMMLib;
using Torritix.SeltaRen.DBKeyProtection;
using Torritix.SeltaRen.DroidApp;
using Xunit;

namespace Tests
{
    /// <summary>
    /// J13 restore defaults, J14 About, J17 phone lock security, J18 rooted phone, driven through the
    /// stand-in device as examples/Phone drives it; the PC's side is played with 002's public calls.
    /// </summary>
    public class MiscJobTests
    {
        static string Screen => Device.Screen();

        static void Act(params string[] commands)
        {
            foreach (string command in commands)
                Device.Act(command);
        }

        /// <summary>Waits for the app's background work to show the text.</summary>
        static void Until(string text)
        {
            for (int i = 0; i < 100 && !Screen.Contains(text); i++)
                Device.Act("wait 0.1");
            Assert.Contains(text, Screen);
        }

        /// <summary>First launch: walkthrough and PIN 1234; the app then opens enrollment.</summary>
        static void FirstRun(bool lockScreen = false)
        {
            TestData.Clear();
            Device.LockScreen = lockScreen;
            Device.Start(typeof(SplashActivity).Assembly);
            Act("tap welcome_next_btn", "tap enroll_done_btn", "type etbPin 1234", "type etbConfirmPin 1234", "ime etbConfirmPin");
            Assert.Contains("Button enrollPg1entry", Screen);
        }

        /// <summary>Enrolls a PC by QR scan and goes home; gives the seed, the counter of the verification code and the step.</summary>
        static (byte[] Seed, int Counter, int Step) Enroll(bool pinPolicy)
        {
            Act("tap enrollPg1entry");
            string secret = Regex.Match(Screen, "enrollPg1PairValue: \"(\\w{5})\"").Groups[1].Value;
            string code;
            using (IProvisioningData data = ProvisioningDataFactory.GenerateProvisioningData(ProvisioningType.DigitalProvisioning, PhoneSecretFactory.DecodePhoneSecret(PhoneSecretSize.FiveCharacters, secret), pinPolicy, OTPLengths.SixDigits))
            using (IModelData model = ProvisioningDataFactory.GenerateModelData())
                code = data.PairingCode + ";" + model.ModelBase32;
            (byte[], int, int) pairing;
            using (IProvisioningData data = ProvisioningDataFactory.DecodeProvisioningData(ProvisioningType.DigitalProvisioning, PhoneSecretFactory.DecodePhoneSecret(PhoneSecretSize.FiveCharacters, secret), code.Split(';')[0]))
                pairing = (data.SeedByteArray.ToArray(), data.InitialCounter, data.Step);
            Act("scan " + code, "tap btn_enroll_verification_done", "dialog positive");
            Until("EditText pc_name_edittext");
            Act("tap enroll_done_button");
            Assert.Contains("Button pg2OTPvalue", Screen);
            return pairing;
        }

        /// <summary>RFC 4226 with HMAC-SHA1, six digits.</summary>
        static string Hotp(byte[] seed, long counter)
        {
            byte[] hash = new HMACSHA1(seed).ComputeHash(BitConverter.GetBytes(counter).Reverse().ToArray());
            int offset = hash[19] & 0x0F;
            long code = (hash[offset] & 0x7F) << 24 | hash[offset + 1] << 16 | hash[offset + 2] << 8 | hash[offset + 3];
            return (code % 1000000).ToString("D6");
        }

        /// <summary>The PIN level entered after the switch or repair: PIN entry with the app PIN, then home.</summary>
        static void EnterPin(string pin)
        {
            Assert.Contains("PINEntryActivity: ", Screen);
            Act("type etCurrentPin " + pin, "tap verifyBtn");
        }

        /// <summary>Key file, database and persistent data wiped; the walkthrough of a first run shows.</summary>
        static void AssertRestored()
        {
            Assert.Contains("SplashViewPagerActivity: ", Screen);
            Assert.False(File.Exists(Path.Combine(Device.DataFolder, "ddp-ma.db")));
            Assert.True(PersistentDataInitializations.Instance.IsAppFirstTime());
            DBKeyProtection.Instance().Logout();
            Assert.False(DBKeyProtection.Instance().Authenticate("1234", PinCache.PinCacheOnce));
        }

        /// <summary>J13: Restore defaults from the menu wipes everything; the next start is a first run.</summary>
        [Fact]
        public void J13RestoreDefaultsFromMenu()
        {
            FirstRun();
            Act("back", "menu managerestoredefault");
            Assert.Contains("Dialog \"Restore defaults\"", Screen);
            Act("dialog positive");
            Until("SplashViewPagerActivity: ");
            AssertRestored();
        }

        /// <summary>J13: the Retry of a database error dialog restores the defaults.</summary>
        [Fact]
        public void RestoreDefaultsFromErrorDialogRetry()
        {
            FirstRun();
            Enroll(false);
            File.Delete(Path.Combine(Device.DataFolder, "ddp-ma.db"));
            Act("tap pg2OTPvalue");
            Assert.Contains("Button positive: \"Retry\"", Screen);
            Act("dialog positive");
            AssertRestored();
        }

        /// <summary>J13: after the PIN attempts run out, Yes in MaxPinRestoreAlert restores the defaults.</summary>
        [Fact]
        public void RestoreDefaultsAfterMaxPinAttempts()
        {
            FirstRun();
            Enroll(true);
            Act("later 6", "tap pg2OTPvalue");
            foreach (string pin in new[] { "1111", "2222", "3333" })
                EnterPin(pin);
            Assert.Contains("Button positive: \"Yes\"", Screen);
            Act("dialog positive");
            AssertRestored();
        }

        /// <summary>J14: About shows the manifest's version and the copyright; Terms and Legal open their texts.</summary>
        [Fact]
        public void J14About()
        {
            FirstRun();
            Act("back", "menu managehelp");
            string manifest = File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(SplashActivity).Assembly.Location), "Properties", "AndroidManifest.xml"));
            string version = Regex.Match(manifest, "android:versionName=\"([^\"]+)\"").Groups[1].Value;
            Assert.Contains("VersionString: \"Version " + version + "\\n" + Application.Context.GetString(Resource.String.AboutDDPCopyrightMessage) + "\"", Screen);
            Act("tap TermsTV");
            Assert.Contains("TermsOfServiceActivity: ", Screen);
            Assert.Contains(Application.Context.GetString(Resource.String.TermsD34), Screen);
            Act("back", "tap LegalTV");
            Assert.Contains("LegalNoticeActivity: ", Screen);
            Assert.Contains(Application.Context.GetString(Resource.String.gpolLegal3), Screen);
        }

        /// <summary>
        /// J17: with a lock screen a passcode policy puts the key under the key store without a PIN;
        /// removing and adding the lock screen switch the level through PIN entry, a changed lock screen
        /// is repaired with the app PIN; the OTPs follow RFC 4226 throughout.
        /// </summary>
        [Fact]
        public void J17PhoneLockSecurity()
        {
            FirstRun(true);
            var (seed, counter, step) = Enroll(true);
            DBKeyProtection keyProtection = DBKeyProtection.Instance();
            Assert.Equal(SecurityLevel.SecLevelPhone, keyProtection.GetCurrentSecurity());
            Act("tap pg2OTPvalue");
            Assert.Contains("pg2OTPvalue: \"" + Hotp(seed, counter + step) + "\"", Screen);
            string[] changes = { "lock off", "lock on", "lock change" };
            SecurityLevel[] levels = { SecurityLevel.SecLevelApp, SecurityLevel.SecLevelPhone, SecurityLevel.SecLevelPhone };
            for (int i = 0; i < changes.Length; i++)
            {
                Act(changes[i]);
                EnterPin("1234");
                Assert.Equal(levels[i], keyProtection.GetCurrentSecurity());
                Act("tap pg2OTPvalue");
                Assert.Contains("pg2OTPvalue: \"" + Hotp(seed, counter + (2 + i) * step) + "\"", Screen);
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
