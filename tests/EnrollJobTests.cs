using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Android.Host;
using Torritix.Client.SecurityTools.OTP;
using Torritix.SeltaRen.DBKeyProtection;
using Torritix.SeltaRen.DroidApp;
using Torritix.SeltaRen.SecureDatabase;
using Xunit;

namespace Tests
{
    /// <summary>
    /// J3-J11: enrolling PCs (QR scan, manual entry), one-time passwords, and managing the PCs, driven
    /// through the stand-in device as examples/Phone drives it; the PC's side is played with 002's
    /// public calls as examples/PairingCode does. The PCs need no passcode, so no PIN entry comes up.
    /// </summary>
    public class EnrollJobTests
    {
        /// <summary>What the PC keeps of a pairing: its seed, initial counter and step.</summary>
        sealed class Pairing
        {
            public string Code;
            public byte[] Seed;
            public int Counter;
            public int Step;
        }

        static string Screen => Device.Screen();

        /// <summary>The PC's side: the pairing code for the phone secret on screen, and what it decodes to.</summary>
        static Pairing PairingFor(ProvisioningType type, OTPLengths length, bool passcode = false)
        {
            string phoneSecret = Regex.Match(Screen, "(enrollPg1PairValue|pairing_code): \"(\\w{5})\"").Groups[2].Value;
            var pairing = new Pairing();
            using (IProvisioningData data = ProvisioningDataFactory.GenerateProvisioningData(type, PhoneSecretFactory.DecodePhoneSecret(PhoneSecretSize.FiveCharacters, phoneSecret), passcode, length))
            using (IModelData model = ProvisioningDataFactory.GenerateModelData())
                pairing.Code = type == ProvisioningType.DigitalProvisioning ? data.PairingCode + ";" + model.ModelBase32 : data.PairingCode;
            using (IProvisioningData data = ProvisioningDataFactory.DecodeProvisioningData(type, PhoneSecretFactory.DecodePhoneSecret(PhoneSecretSize.FiveCharacters, phoneSecret), pairing.Code.Split(';')[0]))
            {
                // Disposing the data clears its arrays.
                pairing.Seed = data.SeedByteArray.ToArray();
                pairing.Counter = data.InitialCounter;
                pairing.Step = data.Step;
            }
            return pairing;
        }

        /// <summary>RFC 4226: HMAC-SHA1 of the 8-byte big-endian counter, dynamic truncation, the last digits.</summary>
        static string Hotp(byte[] seed, long counter, int digits)
        {
            byte[] message = BitConverter.GetBytes(counter).Reverse().ToArray();
            byte[] hash = new HMACSHA1(seed).ComputeHash(message);
            int offset = hash[19] & 0x0F;
            long code = (hash[offset] & 0x7F) << 24 | hash[offset + 1] << 16 | hash[offset + 2] << 8 | hash[offset + 3];
            return (code % (long)Math.Pow(10, digits)).ToString().PadLeft(digits, '0');
        }

        /// <summary>Waits for the app's background work to show (or take away) the text.</summary>
        static void Until(string text, bool shown = true)
        {
            for (int i = 0; i < 100 && Screen.Contains(text) != shown; i++)
                Device.Act("wait 0.1");
            Assert.Equal(shown, Screen.Contains(text));
        }

        /// <summary>First launch: walkthrough, PIN creation, then the app opens enrollment.</summary>
        static void FirstRun()
        {
            TestData.Clear();
            Device.Start(typeof(SplashActivity).Assembly);
            foreach (string command in new[] { "tap welcome_next_btn", "tap enroll_done_btn", "type etbPin 123456", "type etbConfirmPin 123456", "ime etbConfirmPin" })
                Device.Act(command);
            Until("Button enrollPg1entry");
        }

        /// <summary>From the verification page: confirm, wait for the save, then the naming page.</summary>
        static void Confirm()
        {
            Device.Act("tap btn_enroll_verification_done");
            Assert.Contains("Dialog \"Verify enrollment\"", Screen);
            Device.Act("dialog positive");
            Until("EditText pc_name_edittext");
            // The save's thread ends by taking the HUD away.
            Until("HUD:", false);
        }

        /// <summary>Enrolls by QR scan from the enrollment page, keeping the proposed name.</summary>
        static Pairing EnrollByQr()
        {
            Device.Act("tap enrollPg1entry");
            Pairing pairing = PairingFor(ProvisioningType.DigitalProvisioning, OTPLengths.SixDigits);
            Device.Act("scan " + pairing.Code);
            Confirm();
            Device.Act("tap enroll_done_button");
            return pairing;
        }

        /// <summary>Two PCs, Computer1 and Computer2 (shown); the second is enrolled through the drawer.</summary>
        static void TwoPcs()
        {
            FirstRun();
            EnrollByQr();
            Device.Act("menu home");
            Device.Act("item 1");
            EnrollByQr();
            Assert.Contains("home_page_pc_name: \"Computer2\"", Screen);
        }

        [Fact]
        public void J4EnrollByQrScan()
        {
            FirstRun();
            Assert.Matches("enrollPg1PairValue: \"[a-z2-7]{5}\"", Screen);
            Device.Act("tap enrollPg1entry");
            Assert.Contains("Scanner (camera)", Screen);
            Pairing pairing = PairingFor(ProvisioningType.DigitalProvisioning, OTPLengths.SixDigits);
            Device.Act("scan " + pairing.Code);
            Assert.Contains("oneTimePassword: \"" + Hotp(pairing.Seed, pairing.Counter, 6) + "\"", Screen);
            Confirm();
            Device.Act("type pc_name_edittext _Office");
            Device.Act("tap enroll_done_button");
            string screen = Screen;
            Assert.Contains("HomeScreenWithMenuActivity: ", screen);
            Assert.Contains("home_page_pc_name: \"Computer1_Office\"", screen);
            Assert.Contains("home_page_pc_value: \"" + Environment.MachineName + "\"", screen);
        }

        /// <summary>J4 for a PC whose policy needs a passcode, on a phone without a lock screen, when the
        /// session is not authenticated (as after a new start): the app PIN is asked before the save.</summary>
        [Fact]
        public void J4PasscodePolicyAsksForTheAppPinBeforeSaving()
        {
            FirstRun();
            EnrollByQr();
            DBKeyProtection.Instance().Logout();
            Device.Act("menu home");
            Device.Act("item 1");
            Device.Act("tap enrollPg1entry");
            Device.Act("scan " + PairingFor(ProvisioningType.DigitalProvisioning, OTPLengths.SixDigits, true).Code);
            Device.Act("tap btn_enroll_verification_done");
            Device.Act("dialog positive");
            Until("PINEntryActivity: ");
            Device.Act("type etCurrentPin 123456");
            Device.Act("tap verifyBtn");
            Until("EditText pc_name_edittext");
            Device.Act("tap enroll_done_button");
            Assert.Contains("home_page_pc_name: \"Computer2\"", Screen);
            Assert.Equal(SecurityLevel.SecLevelApp, DBKeyProtection.Instance().GetCurrentSecurity());
        }

        /// <summary>A new PC cannot take the name of one already enrolled; the name goes back.</summary>
        [Fact]
        public void NamingANewPcRefusesAnotherPcsName()
        {
            FirstRun();
            EnrollByQr();
            Device.Act("menu home");
            Device.Act("item 1");
            Device.Act("tap enrollPg1entry");
            Device.Act("scan " + PairingFor(ProvisioningType.DigitalProvisioning, OTPLengths.SixDigits).Code);
            Confirm();
            Device.Act("type pc_name_edittext");
            Device.Act("key pc_name_edittext del");
            Device.Act("type pc_name_edittext 1");
            Device.Act("tap enroll_done_button");
            string screen = Screen;
            Assert.Contains("Toast: \"Another computer already has this name.\"", screen);
            Assert.Contains("pc_name_edittext: \"Computer2\"", screen);
            Device.Act("tap enroll_done_button");
            Assert.Contains("home_page_pc_name: \"Computer2\"", Screen);
        }

        [Fact]
        public void J5EnrollByManualEntryAfterAWrongCode()
        {
            FirstRun();
            Device.Act("tap enrollPg1entry");
            Device.Act("link scanbarcodeClickHere");
            for (char box = 'a'; box <= 'f'; box++)
                Device.Act("type pairing_code_0" + box + " abcd");
            Device.Act("tap pair_devices_button");
            Assert.Contains("The pairing code is not valid", Screen);
            Device.Act("dialog positive");

            Device.Act("back");
            Device.Act("tap enrollPg1entry");
            Device.Act("link scanbarcodeClickHere");
            Pairing pairing = PairingFor(ProvisioningType.ManualProvisioning, OTPLengths.EightDigits);
            for (int box = 0; box < 6; box++)
                Device.Act("type pairing_code_0" + (char)('a' + box) + " " + pairing.Code.Substring(box * 4, 4));
            Device.Act("tap pair_devices_button");
            Assert.Contains("oneTimePassword: \"" + Hotp(pairing.Seed, pairing.Counter, 8) + "\"", Screen);
            Confirm();
            Device.Act("tap enroll_done_button");
            Assert.Contains("home_page_pc_name: \"Computer1\"", Screen);
        }

        [Fact]
        public void J6BadQrCodeGivesTheScanErrorWithRetryAndManualEntry()
        {
            FirstRun();
            Device.Act("tap enrollPg1entry");
            Device.Act("scan not-a-pairing-code");
            Assert.Contains("Dialog \"This QR code is not valid\"", Screen);
            Device.Act("dialog positive");
            Assert.Contains("Scanner (camera)", Screen);
            // A pairing code made for another phone secret.
            Device.Act("scan aeanoujyxxfemlrmgppsw4yi5fczknz2f2bcwdez3epl6d2sf2mg4ja;ozwq");
            Assert.Contains("Dialog \"This QR code is not valid\"", Screen);
            Device.Act("link scanErrorMessage");
            string screen = Screen;
            Assert.DoesNotContain("\nDialog", screen);
            Assert.Contains("ManualEditText pairing_code_0a", screen);
        }

        [Fact]
        public void J7OtpForTheStoredCounterAdvancesItAndCoolsDown()
        {
            FirstRun();
            Pairing pairing = EnrollByQr();
            // The verification code used the initial counter; the record starts one step on.
            int counter = pairing.Counter + pairing.Step;
            Device.Act("tap pg2OTPvalue");
            Assert.Contains("Button pg2OTPvalue: \"" + Hotp(pairing.Seed, counter, 6) + "\"\n", Screen);
            Device.Act("tap pg2OTPvalue");
            Assert.Contains("Button pg2OTPvalue: \"" + Hotp(pairing.Seed, counter + pairing.Step, 6) + "\" (disabled)", Screen);
            Device.Act("tap pg2OTPvalue");
            Assert.Contains("Button pg2OTPvalue: \"" + Hotp(pairing.Seed, counter + pairing.Step, 6) + "\" (disabled)", Screen);

            // Back on the PC's page, the next press goes on from the stored counter.
            Device.Act("menu home");
            Device.Act("item 0");
            Device.Act("tap pg2OTPvalue");
            Assert.Contains("Button pg2OTPvalue: \"" + Hotp(pairing.Seed, counter + 2 * pairing.Step, 6) + "\"\n", Screen);
        }

        [Fact]
        public void J8SwitchPcInTheDrawer()
        {
            TwoPcs();
            Device.Act("menu home");
            Assert.Contains("[0] \"Computer1\"", Screen);
            Assert.Contains("[1]* \"Computer2\"", Screen);
            Device.Act("item 0");
            Assert.Contains("home_page_pc_name: \"Computer1\"", Screen);
        }

        [Fact]
        public void J9RenameRefusesADuplicateName()
        {
            TwoPcs();
            Device.Act("menu managechangepcname");
            Device.Act("type computer_name");
            Device.Act("key computer_name del");
            Device.Act("type computer_name 1");
            Device.Act("dialog positive");
            Assert.Contains("errorTV: \"This name is already used. Give another name.\"", Screen);
            Device.Act("type computer_name _Lab");
            Assert.DoesNotContain("errorTV", Screen);
            Device.Act("dialog positive");
            string screen = Screen;
            Assert.DoesNotContain("\nDialog", screen);
            Assert.Contains("home_page_pc_name: \"Computer1_Lab\"", screen);
            string[] names;
            Assert.True(SecureDatabaseAccess.RetriveAllPcFriendlyNames(out names));
            Assert.Equal(new[] { "Computer1", "Computer1_Lab" }, names);
        }

        [Fact]
        public void J10RemovePc()
        {
            TwoPcs();
            Device.Act("menu managedeletepc");
            Device.Act("dialog positive");
            Device.Act("menu home");
            string screen = Screen;
            Assert.Contains("home_page_pc_name: \"Computer1\"", screen);
            Assert.DoesNotContain("Computer2", screen);
            string[] names;
            Assert.True(SecureDatabaseAccess.RetriveAllPcFriendlyNames(out names));
            Assert.Equal(new[] { "Computer1" }, names);
        }

        [Fact]
        public void J11ReEnrollKeepsTheNameAndDropsTheOldRecord()
        {
            FirstRun();
            EnrollByQr();
            Device.Act("menu managereenrollpc");
            Device.Act("tap enrollPg1entry");
            Pairing pairing = PairingFor(ProvisioningType.DigitalProvisioning, OTPLengths.SixDigits);
            Device.Act("scan " + pairing.Code);
            Confirm();
            Assert.Contains("pc_name_edittext: \"Computer1\"", Screen);
            Device.Act("tap enroll_done_button");
            Device.Act("tap pg2OTPvalue");
            Assert.Contains("Button pg2OTPvalue: \"" + Hotp(pairing.Seed, pairing.Counter + pairing.Step, 6) + "\"", Screen);
            PcCache[] records;
            Assert.True(SecureDatabaseAccess.RetrievePcCacheInfo(out records));
            Assert.Equal(new[] { (2, "Computer1") }, records.Select(r => (r.RecIdx, r.PcFriendlyName)));
        }

        /// <summary>J3: a new start of the app (the phone example, in its own process) shows the PC last selected.</summary>
        [Fact]
        public void J3NextLaunchShowsTheLastSelectedPc()
        {
            TwoPcs();
            Device.Act("menu home");
            Device.Act("item 0");
            Device.Stop();
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
            foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "Phone.dll"), "--data", Device.DataFolder })
                start.ArgumentList.Add(arg);
            using (Process phone = Process.Start(start))
            {
                phone.StandardInput.WriteLine("menu home");
                phone.StandardInput.WriteLine("quit");
                string output = phone.StandardOutput.ReadToEnd();
                phone.WaitForExit();
                Assert.Contains("home_page_pc_name: \"Computer1\"", output);
                Assert.Contains("[0]* \"Computer1\"", output);
                Assert.Contains("[1] \"Computer2\"", output);
            }
        }
    }
}
