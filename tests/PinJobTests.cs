using System.Text.RegularExpressions;
using Android.Host;
using Torritix.Client.SecurityTools.OTP;
using Torritix.SeltaRen.DroidApp;
using Xunit;
using KeyProtection = Torritix.SeltaRen.DBKeyProtection.DBKeyProtection;

namespace Tests
{
    /// <summary>First-run PIN, later launch, PIN change, PIN entry and the idle timeout (J2, J3, J12, J15, J16).</summary>
    public class PinJobTests
    {
        static void Act(params string[] commands)
        {
            foreach (string command in commands)
                Device.Act(command);
        }

        /// <summary>The screen once it shows the text and no HUD, waiting for what the app does off the UI thread.</summary>
        static string WaitFor(string text)
        {
            for (int i = 0; i < 300 && (!Device.Screen().Contains(text) || Device.Screen().Contains("HUD: ")); i++)
                Device.Act("wait 0.1");
            string screen = Device.Screen();
            Assert.Contains(text, screen);
            return screen;
        }

        /// <summary>The app starts again in a new process: the PIN that key protection kept in memory is gone.</summary>
        static void Relaunch()
        {
            KeyProtection.Instance().Logout();
            Device.Start(typeof(SplashActivity).Assembly);
        }

        /// <summary>First run with PIN 1234; enrollment opens.</summary>
        static void FirstRun()
        {
            Device.Start(typeof(SplashActivity).Assembly);
            Act("tap welcome_next_btn", "tap enroll_done_btn", "type etbPin 1234", "type etbConfirmPin 1234", "tap doneBtn");
            WaitFor("Button enrollPg1entry");
        }

        /// <summary>On the enrollment screen: the pairing code of the PC is typed in and the verification code confirmed.</summary>
        static void EnterPairingCode(bool pinPolicy)
        {
            Act("tap enrollPg1entry", "link scanbarcodeClickHere");
            string secret = Regex.Match(WaitFor("TextView pairing_code: "), "pairing_code: \"(\\w+)\"").Groups[1].Value;
            IPhoneSecret phoneSecret = PhoneSecretFactory.DecodePhoneSecret(PhoneSecretSize.FiveCharacters, secret);
            using (IProvisioningData pc = ProvisioningDataFactory.GenerateProvisioningData(ProvisioningType.ManualProvisioning, phoneSecret, pinPolicy, OTPLengths.SixDigits))
                for (int i = 0; i < 6; i++)
                    Device.Act("type pairing_code_0" + "abcdef"[i] + " " + pc.PairingCode.Substring(4 * i, 4));
            Act("tap pair_devices_button", "tap btn_enroll_verification_done", "dialog positive");
        }

        /// <summary>First run, then the PC "Computer1" enrolled, back home.</summary>
        static void FirstRunAndEnroll(bool pinPolicy)
        {
            FirstRun();
            EnterPairingCode(pinPolicy);
            WaitFor("Button enroll_done_button");
            Act("tap enroll_done_button");
            WaitFor("TextView home_page_pc_name: \"Computer1\"");
        }

        /// <summary>J2: a PIN too short, then two that differ, are refused; a good one leads to the home screen without computers.</summary>
        [Fact]
        public void FirstRunPinIsCheckedThenHomeHasNoComputers()
        {
            TestData.Clear();
            Device.Start(typeof(SplashActivity).Assembly);
            Act("tap welcome_next_btn", "tap enroll_done_btn", "type etbPin 12", "type etbConfirmPin 12", "tap doneBtn");
            Assert.Contains("The PIN is too short.", Device.Screen());
            Act("type etbPin 34", "type etbConfirmPin 35", "tap doneBtn");
            string screen = Device.Screen();
            Assert.Contains("The PINs do not match.", screen);
            Assert.Contains("EditText etbPin: \"\"", screen);
            Act("type etbPin 1234", "type etbConfirmPin 1234", "tap doneBtn");
            Assert.Contains("EnrollActivity: ", WaitFor("Button enrollPg1entry"));
            Act("back", "menu home");
            screen = Device.Screen();
            Assert.Contains("TextView noEnrollComp", screen);
            Assert.Contains("[0]* \"Enroll a computer\"", screen);
        }

        /// <summary>J3: the next launch goes straight to the home screen with the enrolled PC in the drawer.</summary>
        [Fact]
        public void LaterLaunchGoesStraightHome()
        {
            TestData.Clear();
            FirstRunAndEnroll(false);
            Relaunch();
            Act("menu home");
            string screen = Device.Screen();
            Assert.Contains("Activities: SplashActivity > HomeScreenWithMenuActivity\n", screen);
            Assert.Contains("[0]* \"Computer1\"", screen);
            Assert.Contains("[1] \"Enroll a computer\"", screen);
        }

        /// <summary>J12: a wrong current PIN counts as a failed attempt; the new PIN, typed twice, replaces the old one.</summary>
        [Fact]
        public void ChangePinReplacesTheOldPin()
        {
            TestData.Clear();
            FirstRunAndEnroll(true);
            Act("menu managechangeAppPin", "type etCurrentPin 9999", "tap verifyBtn");
            Assert.Contains("The PIN is not correct.", Device.Screen());
            Assert.True(KeyProtection.Instance().GetCurrentFailedAttempts(out uint failed));
            Assert.Equal(1u, failed);
            Act("type etCurrentPin 1234", "tap verifyBtn", "type etbPin 5678", "type etbConfirmPin 5678", "tap doneBtn");
            WaitFor("Your PIN has been changed.");
            Act("tap doneBtn");
            Relaunch();
            Act("type etCurrentPin 1234", "tap verifyBtn");
            Assert.Contains("The PIN is not correct.", Device.Screen());
            Act("type etCurrentPin 5678", "tap verifyBtn");
            Assert.Contains("TextView home_page_pc_name: \"Computer1\"", Device.Screen());
        }

        /// <summary>
        /// J15: enrolling a PC whose policy needs a passcode asks for the PIN, a wrong one is shown, the right one lets
        /// enrollment go on; at a later launch the last wrong attempt locks even the right PIN out, and restoring the
        /// defaults starts the first run again.
        /// </summary>
        [Fact]
        public void PinEntryChecksThePinLocksOutAndOffersRestoreDefaults()
        {
            TestData.Clear();
            FirstRun();
            Relaunch();
            Act("tap tryAgain");
            EnterPairingCode(true);
            WaitFor("PINEntryActivity: ");
            Act("type etCurrentPin 1111", "tap verifyBtn");
            Assert.Contains("The PIN is not correct.", Device.Screen());
            Act("type etCurrentPin 1234", "tap verifyBtn");
            WaitFor("Button enroll_done_button");
            Act("tap enroll_done_button");
            Relaunch();
            Act("type etCurrentPin 1111", "tap verifyBtn", "type etCurrentPin 2222", "tap verifyBtn", "type etCurrentPin 3333", "tap verifyBtn");
            string screen = Device.Screen();
            Assert.Contains("PIN entry is locked.", screen);
            Assert.Contains("Too many wrong PINs.", screen);
            Act("dialog negative", "type etCurrentPin 1234", "tap verifyBtn", "dialog positive");
            Assert.Contains("SplashViewPagerActivity: ", WaitFor("Button welcome_next_btn"));
        }

        /// <summary>J16: after five idle minutes at the app-PIN level a touch asks for the PIN (and does nothing else); the right PIN goes on.</summary>
        [Fact]
        public void IdleTimeoutAsksForPinAgain()
        {
            TestData.Clear();
            FirstRunAndEnroll(true);
            Act("later 6", "tap pg2OTPvalue");
            Assert.Contains("You were signed out after five minutes without use.", Device.Screen());
            Act("type etCurrentPin 1234", "tap verifyBtn");
            Assert.DoesNotContain("Dialog", Device.Screen());
            Act("tap pg2OTPvalue");
            Assert.Matches("Button pg2OTPvalue: \"\\d{6}\"", Device.Screen());
        }
    }
}
