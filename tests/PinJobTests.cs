using System.IO;
using Android.Host;
using Torritix.Client.SecurityTools.OTP;
using Torritix.SeltaRen.DroidApp;
using Xunit;
using static Tests.Phone;
using KeyProtection = Torritix.SeltaRen.DBKeyProtection.DBKeyProtection;

namespace Tests
{
    /// <summary>First-run PIN, PIN change, PIN entry and the idle timeout (J2, J12, J15, J16).</summary>
    public class PinJobTests
    {
        /// <summary>J2: a PIN too short, then two that differ, are refused; a good one leads to the home screen without computers.</summary>
        [Fact]
        public void FirstRunPinIsCheckedThenHomeHasNoComputers()
        {
            TestData.Clear();
            Device.Start(typeof(SplashActivity).Assembly);
            Act("tap welcome_next_btn", "tap enroll_done_btn", "type etbPin 12", "type etbConfirmPin 12", "tap doneBtn");
            Assert.Contains("The PIN is too short.", Screen);
            Act("type etbPin 34", "type etbConfirmPin 35", "tap doneBtn");
            string screen = Screen;
            Assert.Contains("The PINs do not match.", screen);
            Assert.Contains("EditText etbPin: \"\"", screen);
            Act("type etbPin 1234", "type etbConfirmPin 1234", "tap doneBtn");
            Assert.Contains("EnrollActivity: ", WaitFor("Button enrollPg1entry"));
            Act("back", "menu home");
            screen = Screen;
            Assert.Contains("TextView noEnrollComp", screen);
            Assert.Contains("[0]* \"Enroll a computer\"", screen);
        }

        /// <summary>J12: a wrong current PIN counts as a failed attempt; the new PIN, typed twice, replaces the old one.</summary>
        [Fact]
        public void ChangePinReplacesTheOldPin()
        {
            TestData.Clear();
            FirstRun();
            EnrollByQr(true);
            Act("menu managechangeAppPin", "type etCurrentPin 9999", "tap verifyBtn");
            Assert.Contains("The PIN is not correct.", Screen);
            Assert.True(KeyProtection.Instance().GetCurrentFailedAttempts(out uint failed));
            Assert.Equal(1u, failed);
            Act("type etCurrentPin 1234", "tap verifyBtn", "type etbPin 5678", "type etbConfirmPin 5678", "tap doneBtn");
            WaitFor("Your PIN has been changed.");
            Act("tap doneBtn");
            Relaunch();
            Act("type etCurrentPin 1234", "tap verifyBtn");
            Assert.Contains("The PIN is not correct.", Screen);
            Act("type etCurrentPin 5678", "tap verifyBtn");
            Assert.Contains("TextView home_page_pc_name: \"Computer1\"", Screen);
        }

        /// <summary>J12: the lock dialog after the last wrong current PIN stays on back; its OK locks the entry.</summary>
        [Fact]
        public void ChangePinLockDialogLocksEntry()
        {
            TestData.Clear();
            FirstRun();
            Act("back", "menu managechangeAppPin", "type etCurrentPin 1111", "tap verifyBtn", "type etCurrentPin 2222", "tap verifyBtn", "type etCurrentPin 3333", "tap verifyBtn");
            Act("back", "dialog negative");
            Assert.Contains("EditText etCurrentPin: \"\" (disabled)", Screen);
        }

        /// <summary>J12: a PIN change that fails (the key file is gone) shows the error, not the success message.</summary>
        [Fact]
        public void ChangePinFailureIsShown()
        {
            TestData.Clear();
            FirstRun();
            Act("back", "menu managechangeAppPin", "type etCurrentPin 1234", "tap verifyBtn", "type etbPin 5678", "type etbConfirmPin 5678");
            File.Delete(Path.Combine(Device.DataFolder, "DBFile.bin"));
            Act("tap doneBtn");
            string screen = WaitFor("Error: 402");
            Assert.DoesNotContain("Your PIN has been changed.", screen);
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
            WaitFor("Button enrollPg1entry");
            Act("tap enrollPg1entry", "scan " + PairingFor(ProvisioningType.DigitalProvisioning, OTPLengths.SixDigits, true).Code);
            Act("tap btn_enroll_verification_done", "dialog positive");
            WaitFor("PINEntryActivity: ");
            Act("type etCurrentPin 1111", "tap verifyBtn");
            Assert.Contains("The PIN is not correct.", Screen);
            Act("type etCurrentPin 1234", "tap verifyBtn");
            WaitFor("Button enroll_done_button");
            Act("tap enroll_done_button");
            WaitFor("Button pg2OTPvalue");
            Relaunch();
            Act("type etCurrentPin 1111", "tap verifyBtn", "type etCurrentPin 2222", "tap verifyBtn", "type etCurrentPin 3333", "tap verifyBtn");
            string screen = Screen;
            Assert.Contains("PIN entry is locked.", screen);
            Assert.Contains("Too many wrong PINs.", screen);
            Act("dialog negative", "type etCurrentPin 1234", "tap verifyBtn", "dialog positive");
            AssertRestored();
        }

        /// <summary>J16: after five idle minutes at the app-PIN level a touch asks for the PIN (and does nothing else); the right PIN goes on.</summary>
        [Fact]
        public void IdleTimeoutAsksForPinAgain()
        {
            TestData.Clear();
            FirstRun();
            EnrollByQr(true);
            Act("later 6", "tap pg2OTPvalue");
            Assert.Contains("You were signed out after five minutes without use.", Screen);
            Act("type etCurrentPin 1234", "tap verifyBtn");
            Assert.DoesNotContain("Dialog", Screen);
            Act("tap pg2OTPvalue");
            Assert.Matches("Button pg2OTPvalue: \"\\d{6}\"", Screen);
        }
    }
}
