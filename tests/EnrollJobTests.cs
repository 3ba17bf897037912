/*
 * Drives the app screen by screen through Phone's Act, Screen and WaitFor, matching lines of the
 * rendered screen text such as "Button pg2OTPvalue: ..." and "home_page_pc_name: ...". The PC side
 * comes from PairingFor: its Code is scanned or typed into the six manual boxes, and its Seed,
 * Counter and Step let Hotp compute the one-time password expected on screen. Each test clears the
 * data and goes through FirstRun, directly or through TwoPcs, then moves on with EnrollByQr, the
 * drawer ("menu home", "item n"), the manage menu and dialogs. Some tests also read
 * SecureDatabaseAccess to check what was stored.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Android.Host;
using Torritix.Client.SecurityTools.OTP;
using Torritix.SeltaRen.SecureDatabase;
using Xunit;
using static Tests.Phone;

namespace Tests
{
    /// <summary>
    /// J3-J11: enrolling PCs (QR scan, manual entry), one-time passwords, and managing the PCs, driven
    /// through the stand-in device as examples/Phone drives it; the PC's side is played with 002's
    /// public calls as examples/PairingCode does. The PCs need no passcode, so no PIN entry comes up
    /// but where a test times the session out.
    /// </summary>
    public class EnrollJobTests
    {
        /// <summary>Two PCs, Computer1 and Computer2 (shown); the second is enrolled through the drawer.</summary>
        static void TwoPcs()
        {
            FirstRun();
            EnrollByQr();
            // With one PC enrolled, drawer item 1 comes right after it; the second EnrollByQr
            // starts from the page that this item opens.
            Act("menu home", "item 1");
            EnrollByQr();
            // Default names count PCs in enrollment order, and the new PC becomes the one shown,
            // so the home page names Computer2.
            Assert.Contains("home_page_pc_name: \"Computer2\"", Screen);
        }

        [Fact]
        public void J4EnrollByQrScan()
        {
            TestData.Clear();
            FirstRun();
            // The value on the enroll page has the phone-secret shape of five characters from a-z
            // and 2-7; pairing codes are only valid for the phone secret they were made with (see
            // J6).
            Assert.Matches("enrollPg1PairValue: \"[a-z2-7]{5}\"", Screen);
            Act("tap enrollPg1entry");
            Assert.Contains("Scanner (camera)", Screen);
            Pairing pairing = PairingFor(ProvisioningType.DigitalProvisioning, OTPLengths.SixDigits);
            Act("scan " + pairing.Code);
            // The verification code shown after scanning is the HOTP of the seed at the pairing's
            // initial counter, with six digits.
            Assert.Contains("oneTimePassword: \"" + Hotp(pairing.Seed, pairing.Counter) + "\"", Screen);
            Confirm();
            Act("type pc_name_edittext _Office", "tap enroll_done_button");
            // The typed text is appended to the default name Computer1; WaitFor returns the screen
            // on which the expected text appears.
            string screen = WaitFor("home_page_pc_name: \"Computer1_Office\"");
            Assert.Contains("HomeScreenWithMenuActivity: ", screen);
            // The second part of the QR code carries the PC's model, which the pairing example
            // fills with the machine name (see LibraryTests).
            Assert.Contains("home_page_pc_value: \"" + Environment.MachineName + "\"", screen);
        }

        /// <summary>A QR code without the model part enrolls too; the PC has no model.</summary>
        [Fact]
        public void QrCodeWithoutTheModelEnrolls()
        {
            TestData.Clear();
            FirstRun();
            Act("tap enrollPg1entry");
            Pairing pairing = PairingFor(ProvisioningType.DigitalProvisioning, OTPLengths.SixDigits);
            // Only the part before the ';' is scanned, so no model is given, and the home page
            // later shows an empty PC value.
            Act("scan " + pairing.Code.Split(';')[0]);
            Assert.Contains("oneTimePassword: \"" + Hotp(pairing.Seed, pairing.Counter) + "\"", Screen);
            Confirm();
            Act("tap enroll_done_button");
            Assert.Contains("home_page_pc_value: \"\"", WaitFor("home_page_pc_name: \"Computer1\""));
        }

        /// <summary>A PC that needs a passcode: the session times out on the naming page and its PIN prompt is left with Back; Done asks for the PIN, then saves the name.</summary>
        [Fact]
        public void NamingAfterATimeoutAsksForThePinThenSaves()
        {
            TestData.Clear();
            FirstRun();
            Act("tap enrollPg1entry", "scan " + PairingFor(ProvisioningType.DigitalProvisioning, OTPLengths.SixDigits, true).Code);
            Confirm();
            // The screen steps are: type the name, let time pass, press Done (which brings up the
            // PIN prompt), leave the prompt with Back, and press Done again.
            Act("type pc_name_edittext _Lab", "later 6", "tap enroll_done_button", "back", "tap enroll_done_button");
            WaitFor("PINEntryActivity: ");
            Act("type etCurrentPin 1234", "tap verifyBtn");
            WaitFor("home_page_pc_name: \"Computer1_Lab\"");
        }

        /// <summary>A new PC cannot take the name of one already enrolled; the name goes back.</summary>
        [Fact]
        public void NamingANewPcRefusesAnotherPcsName()
        {
            TestData.Clear();
            FirstRun();
            EnrollByQr();
            Act("menu home", "item 1");
            WaitFor("Button enrollPg1entry");
            Act("tap enrollPg1entry", "scan " + PairingFor(ProvisioningType.DigitalProvisioning, OTPLengths.SixDigits).Code);
            Confirm();
            // Typing nothing and deleting one character turns the default "Computer2" into
            // "Computer"; typing "1" then makes "Computer1", the first PC's name.
            Act("type pc_name_edittext", "key pc_name_edittext del", "type pc_name_edittext 1", "tap enroll_done_button");
            string screen = Screen;
            Assert.Contains("Toast: \"Another computer already has this name.\"", screen);
            // After the refusal the field goes back to the default name, so pressing Done again
            // saves "Computer2".
            Assert.Contains("pc_name_edittext: \"Computer2\"", screen);
            Act("tap enroll_done_button");
            Assert.Contains("home_page_pc_name: \"Computer2\"", Screen);
        }

        [Fact]
        public void J5EnrollByManualEntryAfterAWrongCode()
        {
            TestData.Clear();
            FirstRun();
            Act("tap enrollPg1entry", "link scanbarcodeClickHere");
            // Six boxes, a to f, take four characters each, 24 in all, which is the length of a
            // manual pairing code; "abcd" in every box is not a valid code.
            for (char box = 'a'; box <= 'f'; box++)
                Act("type pairing_code_0" + box + " abcd");
            Act("tap pair_devices_button");
            Assert.Contains("The pairing code is not valid", Screen);
            Act("dialog positive");

            // Back leaves manual entry, and the enroll page is opened again to reach a fresh set
            // of empty boxes.
            Act("back", "tap enrollPg1entry", "link scanbarcodeClickHere");
            Pairing pairing = PairingFor(ProvisioningType.ManualProvisioning, OTPLengths.EightDigits);
            for (int box = 0; box < 6; box++)
                Act("type pairing_code_0" + (char)('a' + box) + " " + pairing.Code.Substring(box * 4, 4));
            Act("tap pair_devices_button");
            // The manual pairing was made for eight digits, so the verification code is HOTP with
            // length 8.
            Assert.Contains("oneTimePassword: \"" + Hotp(pairing.Seed, pairing.Counter, 8) + "\"", Screen);
            Confirm();
            Act("tap enroll_done_button");
            WaitFor("home_page_pc_name: \"Computer1\"");
        }

        [Fact]
        public void J6BadQrCodeGivesTheScanErrorWithRetryAndManualEntry()
        {
            TestData.Clear();
            FirstRun();
            Act("tap enrollPg1entry");
            Act("scan not-a-pairing-code");
            Assert.Contains("Dialog \"This QR code is not valid\"", Screen);
            // The dialog's positive button goes back to the camera so that another code can be
            // scanned.
            Act("dialog positive");
            Assert.Contains("Scanner (camera)", Screen);
            // A pairing code made for another phone secret.
            Act("scan aeanoujyxxfemlrmgppsw4yi5fczknz2f2bcwdez3epl6d2sf2mg4ja;ozwq");
            Assert.Contains("Dialog \"This QR code is not valid\"", Screen);
            // The link in the error dialog closes it and opens manual entry, so no dialog line is
            // left and the first pairing box is shown.
            Act("link scanErrorMessage");
            string screen = Screen;
            Assert.DoesNotContain("\nDialog", screen);
            Assert.Contains("ManualEditText pairing_code_0a", screen);
        }

        [Fact]
        public void J7OtpForTheStoredCounterAdvancesItAndCoolsDown()
        {
            TestData.Clear();
            FirstRun();
            Pairing pairing = EnrollByQr();
            // The verification code used the initial counter; the record starts one step on.
            int counter = pairing.Counter + pairing.Step;
            Act("tap pg2OTPvalue");
            // The trailing newline shows that the button has no "(disabled)" mark after the first
            // press.
            Assert.Contains("Button pg2OTPvalue: \"" + Hotp(pairing.Seed, counter) + "\"\n", Screen);
            Act("tap pg2OTPvalue");
            // The second press shows the next step and disables the button; a third press while it
            // is disabled changes nothing.
            Assert.Contains("Button pg2OTPvalue: \"" + Hotp(pairing.Seed, counter + pairing.Step) + "\" (disabled)", Screen);
            Act("tap pg2OTPvalue");
            Assert.Contains("Button pg2OTPvalue: \"" + Hotp(pairing.Seed, counter + pairing.Step) + "\" (disabled)", Screen);

            // Back on the PC's page, the next press goes on from the stored counter.
            Act("menu home", "item 0");
            Act("tap pg2OTPvalue");
            // Reopening the PC's page enables the button again, and the value is counter + 2
            // steps, so the press made while the button was disabled did not advance the stored
            // counter.
            Assert.Contains("Button pg2OTPvalue: \"" + Hotp(pairing.Seed, counter + 2 * pairing.Step) + "\"\n", Screen);
        }

        [Fact]
        public void J8SwitchPcInTheDrawer()
        {
            TestData.Clear();
            TwoPcs();
            Act("menu home");
            // The star marks the selected PC; after TwoPcs this is Computer2, the PC enrolled
            // last.
            Assert.Contains("[0] \"Computer1\"", Screen);
            Assert.Contains("[1]* \"Computer2\"", Screen);
            Act("item 0");
            Assert.Contains("home_page_pc_name: \"Computer1\"", Screen);
        }

        [Fact]
        public void J9RenameRefusesADuplicateName()
        {
            TestData.Clear();
            TwoPcs();
            Act("menu managechangepcname");
            // The field starts as the selected name, Computer2; deleting a character and typing
            // "1" gives Computer1, which is taken, so the dialog stays open with the error.
            Act("type computer_name", "key computer_name del", "type computer_name 1", "dialog positive");
            Assert.Contains("errorTV: \"This name is already used. Give another name.\"", Screen);
            // Typing again clears the error, and the name becomes Computer1_Lab; the second PC is
            // renamed while the first keeps Computer1.
            Act("type computer_name _Lab");
            Assert.DoesNotContain("errorTV", Screen);
            Act("dialog positive");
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
            TestData.Clear();
            TwoPcs();
            // The selected PC, Computer2, is removed after confirmation, and the drawer then shows
            // the home page for the remaining PC.
            Act("menu managedeletepc", "dialog positive", "menu home");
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
            TestData.Clear();
            FirstRun();
            EnrollByQr();
            Act("menu managereenrollpc", "tap enrollPg1entry");
            Pairing pairing = PairingFor(ProvisioningType.DigitalProvisioning, OTPLengths.SixDigits);
            Act("scan " + pairing.Code);
            Confirm();
            // Re-enrolling starts the naming page with the existing PC's name.
            Assert.Contains("pc_name_edittext: \"Computer1\"", Screen);
            Act("tap enroll_done_button", "tap pg2OTPvalue");
            // As in J7, the first press after enrolling uses the initial counter plus one step.
            Assert.Contains("Button pg2OTPvalue: \"" + Hotp(pairing.Seed, pairing.Counter + pairing.Step) + "\"", Screen);
            PcCache[] records;
            Assert.True(SecureDatabaseAccess.RetrievePcCacheInfo(out records));
            // The new record takes index 2 and the old one at index 1 is gone, so only one record
            // named Computer1 is left.
            Assert.Equal(new[] { (2, "Computer1") }, records.Select(r => (r.RecIdx, r.PcFriendlyName)));
        }

        /// <summary>J3: a new start of the app (the phone example, in its own process) goes straight home, to the PC last selected, with the PCs in the drawer.</summary>
        [Fact]
        public void J3NextLaunchShowsTheLastSelectedPc()
        {
            TestData.Clear();
            TwoPcs();
            Act("menu home", "item 0");
            // The device is stopped before another process is started on the same data folder.
            Device.Stop();
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
            foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "Phone.dll"), "--data", Device.DataFolder })
                start.ArgumentList.Add(arg);
            using (Process phone = Process.Start(start))
            {
                // The commands go in on standard input; "quit" ends the process so that ReadToEnd
                // can return.
                phone.StandardInput.WriteLine("menu home");
                phone.StandardInput.WriteLine("quit");
                // Output is read to its end before WaitForExit, so a full output pipe cannot block
                // the child while the test waits on it.
                string output = phone.StandardOutput.ReadToEnd();
                phone.WaitForExit();
                // The activity chain goes from splash straight to home, with no walkthrough or PIN
                // creation in between.
                Assert.Contains("Activities: SplashActivity > HomeScreenWithMenuActivity\n", output);
                Assert.Contains("home_page_pc_name: \"Computer1\"", output);
                // Computer1 is starred because "item 0" selected it just before the device was
                // stopped.
                Assert.Contains("[0]* \"Computer1\"", output);
                Assert.Contains("[1] \"Computer2\"", output);
                Assert.Contains("[2] \"Enroll a computer\"", output);
            }
        }
    }
}
