using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Android.Host;
using Torritix.Client.SecurityTools.OTP;
using Torritix.SeltaRen.Core.MMMLib;
using Torritix.SeltaRen.DBKeyProtection;
using Torritix.SeltaRen.DroidApp;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The app tests' steps on the stand-in device, as examples/Phone drives it; the PC's side is played
    /// with 002's public calls as examples/PairingCode does. The app PIN is always 1234.
    /// </summary>
    static class Phone
    {
        /// <summary>What the PC keeps of a pairing: the code it shows, its seed, initial counter and step.</summary>
        public sealed class Pairing
        {
            public string Code;
            public byte[] Seed;
            public int Counter;
            public int Step;
        }

        public static string Screen => Device.Screen();

        public static void Act(params string[] commands)
        {
            foreach (string command in commands)
                Device.Act(command);
        }

        /// <summary>The screen once it shows the text and no HUD, waiting for what the app does off the UI thread.</summary>
        public static string WaitFor(string text)
        {
            string screen = Screen;
            for (int i = 0; i < 300 && (!screen.Contains(text) || screen.Contains("\nHUD: ")); i++)
            {
                Device.Act("wait 0.1");
                screen = Screen;
            }
            Assert.Contains(text, screen);
            Assert.DoesNotContain("\nHUD: ", screen);
            return screen;
        }

        /// <summary>The app starts again in a new process: the PIN that key protection kept in memory is gone.</summary>
        public static void Relaunch()
        {
            DBKeyProtection.Instance().Logout();
            Device.Start(typeof(SplashActivity).Assembly);
        }

        /// <summary>First launch: walkthrough and PIN 1234; the app then opens enrollment.</summary>
        public static void FirstRun()
        {
            Device.Start(typeof(SplashActivity).Assembly);
            Act("tap welcome_next_btn", "tap enroll_done_btn", "type etbPin 1234", "type etbConfirmPin 1234", "ime etbConfirmPin");
            WaitFor("Button enrollPg1entry");
        }

        /// <summary>The PC's side: the pairing code for the phone secret on screen, and what it decodes to.</summary>
        public static Pairing PairingFor(ProvisioningType type, OTPLengths length, bool passcode = false)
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
        public static string Hotp(byte[] seed, long counter, int digits = 6)
        {
            byte[] message = BitConverter.GetBytes(counter).Reverse().ToArray();
            byte[] hash = new HMACSHA1(seed).ComputeHash(message);
            int offset = hash[19] & 0x0F;
            long code = (hash[offset] & 0x7F) << 24 | hash[offset + 1] << 16 | hash[offset + 2] << 8 | hash[offset + 3];
            return (code % (long)Math.Pow(10, digits)).ToString().PadLeft(digits, '0');
        }

        /// <summary>From the verification page: confirm; the save's thread done, the naming page.</summary>
        public static void Confirm()
        {
            Act("tap btn_enroll_verification_done");
            Assert.Contains("Dialog \"Verify enrollment\"", Screen);
            Act("dialog positive");
            WaitFor("EditText pc_name_edittext");
        }

        /// <summary>Enrolls by QR scan from the enrollment page, keeping the proposed name; home shows the PC.</summary>
        public static Pairing EnrollByQr(bool passcode = false)
        {
            WaitFor("Button enrollPg1entry");
            Act("tap enrollPg1entry");
            Pairing pairing = PairingFor(ProvisioningType.DigitalProvisioning, OTPLengths.SixDigits, passcode);
            Act("scan " + pairing.Code);
            Confirm();
            Act("tap enroll_done_button");
            WaitFor("Button pg2OTPvalue");
            return pairing;
        }

        /// <summary>Key file, database and persistent data wiped; the walkthrough of a first run shows.</summary>
        public static void AssertRestored()
        {
            Assert.Contains("SplashViewPagerActivity: ", WaitFor("Button welcome_next_btn"));
            Assert.False(File.Exists(Path.Combine(Device.DataFolder, "ddp-ma.db")));
            Assert.True(PersistentDataInitializations.Instance.IsAppFirstTime());
            DBKeyProtection.Instance().Logout();
            Assert.False(DBKeyProtection.Instance().Authenticate("1234", PinCache.PinCacheOnce));
        }
    }
}
