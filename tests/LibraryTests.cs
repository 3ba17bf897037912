/*
 * Tests the provisioning and encoding libraries through their public calls. Phone secrets come
 * from PhoneSecretFactory, pairing codes come from the PairingCode example (run in process) or
 * from ProvisioningDataFactory, and decoding them back must give the same OTP length, passcode
 * flag, seed, counter and step. The remaining tests check Base32Url, HOTP, Base64Url and the
 * passcode hasher against fixed known values, including the RFC 4648 and RFC 4226 test vectors.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Torritix.Client.SecurityTools;
using Torritix.Client.SecurityTools.OTP;
using Torritix.SeltaRen.Core.MMMLib;
using Torritix.SeltaRen.Core.OTP;
using Xunit;

namespace Tests
{
    /// <summary>J19 (provisioning library, through the library example) and J20 (the libraries'
    /// public calls that the app does not use).</summary>
    public class LibraryTests
    {
        /// <summary>
        /// The 32-symbol base32 alphabet in lower case (a-z, then 2-7), as used for phone secrets
        /// and manual pairing codes.
        /// </summary>
        const string OTPPhoneSecretAlphabet = "abcdefghijklmnopqrstuvwxyz234567";

        static IPhoneSecret Secret(string phoneSecret)
        {
            return PhoneSecretFactory.DecodePhoneSecret(PhoneSecretSize.FiveCharacters, phoneSecret);
        }

        /// <summary>
        /// Console output is redirected so that the example's printed code can be captured. The
        /// finally block restores the console even when the exit-code assert fails, and the
        /// trailing newline is trimmed from the result.
        /// </summary>
        static string RunExample(params string[] args)
        {
            TextWriter stdout = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Assert.Equal(0, Assembly.Load("PairingCode").EntryPoint.Invoke(null, new object[] { args }));
            }
            finally
            {
                Console.SetOut(stdout);
            }
            return output.ToString().TrimEnd('\n');
        }

        [Fact]
        public void ExamplePrintsPairingCodesThatDecodeWithThePhoneSecret()
        {
            TestData.Clear();
            // The second argument is false, so the secret has no NFC capability; test 688 passes
            // true and checks that NFCCapability is set.
            string phoneSecret = PhoneSecretFactory.GeneratePhoneSecret(PhoneSecretSize.FiveCharacters, false).PhoneSecret;
            Assert.Equal(5, phoneSecret.Length);

            // A manual, eight-digit code with the PIN option decodes to 24 characters, EightDigits
            // and RequireMobilePasscode.
            string manual = RunExample(phoneSecret, "manual", "8", "pin");
            Assert.Equal(24, manual.Length);
            using (IProvisioningData data = ProvisioningDataFactory.DecodeProvisioningData(ProvisioningType.ManualProvisioning, Secret(phoneSecret), manual))
            {
                Assert.Equal(OTPLengths.EightDigits, data.OTPLength);
                Assert.True(data.RequireMobilePasscode);
            }

            // The digital code has two parts split at ';': the provisioning data, which here
            // defaults to six digits with no passcode, and the model data, which holds the machine
            // name.
            string[] qr = RunExample(phoneSecret, "digital").Split(';');
            using (IProvisioningData data = ProvisioningDataFactory.DecodeProvisioningData(ProvisioningType.DigitalProvisioning, Secret(phoneSecret), qr[0]))
            {
                Assert.Equal(OTPLengths.SixDigits, data.OTPLength);
                Assert.False(data.RequireMobilePasscode);
            }
            Assert.Equal(Environment.MachineName, new MobileModelData(qr[1]).Model);
        }

        [Fact]
        public void ProvisioningDataDecodesToWhatWasGenerated()
        {
            TestData.Clear();
            string phoneSecret = PhoneSecretFactory.GeneratePhoneSecret(PhoneSecretSize.FiveCharacters, true).PhoneSecret;
            Assert.True(Secret(phoneSecret).NFCCapability);
            foreach (ProvisioningType type in new[] { ProvisioningType.ManualProvisioning, ProvisioningType.DigitalProvisioning })
            {
                // Both providers are disposed at the end of each pass; decoding what was generated
                // must give back every field, with a nonzero step.
                using (IProvisioningData made = ProvisioningDataFactory.GenerateProvisioningData(type, Secret(phoneSecret), true, OTPLengths.TenDigits))
                using (IProvisioningData read = ProvisioningDataFactory.DecodeProvisioningData(type, Secret(phoneSecret), made.PairingCode))
                {
                    Assert.Equal(made.Seed, read.Seed);
                    Assert.Equal(made.InitialCounter, read.InitialCounter);
                    Assert.NotEqual(0, read.Step);
                    Assert.Equal(made.Step, read.Step);
                    Assert.Equal(OTPLengths.TenDigits, read.OTPLength);
                    Assert.True(read.RequireMobilePasscode);
                }
            }
        }

        [Fact]
        public void ProvisioningCypherConvertsDataLongerThanABlock()
        {
            byte[] secret = Encoding.Unicode.GetBytes("i4uag");
            byte[] data = Enumerable.Range(1, 21).Select(i => (byte)i).ToArray();
            // The 21 input bytes are more than a single block. Converting the output again with
            // the same secret gives the input back.
            byte[] crypt = ProvisioningCypher.Convert(secret, data);
            Assert.Equal(data, ProvisioningCypher.Convert(secret, crypt));
            // The first 13 output bytes equal the output for the first 13 input bytes alone, so no
            // output byte depends on later input bytes.
            Assert.Equal(ProvisioningCypher.Convert(secret, data.Take(13).ToArray()), crypt.Take(13).ToArray());
        }

        [Fact]
        public void DecodingRefusesBadInput()
        {
            TestData.Clear();
            // A manual code made for phone secret i4uag; pnxg4 is another valid phone secret.
            const string code = "qgj4kqd7xsozlbatngjqrjem";
            // Phone secrets that are malformed are refused when they are decoded, before any
            // pairing code is read.
            Assert.Throws<PhoneSecretException>(() => Secret("i4ua"));
            Assert.Throws<PhoneSecretException>(() => Secret("i4uaq"));
            // A valid but different phone secret fails as a phone-secret error, and the right
            // secret with the wrong type fails as a type mismatch.
            Assert.Throws<PhoneSecretException>(() => ProvisioningDataFactory.DecodeProvisioningData(ProvisioningType.ManualProvisioning, Secret("pnxg4"), code));
            Assert.Throws<PairingCodeTypeMismatchException>(() => ProvisioningDataFactory.DecodeProvisioningData(ProvisioningType.DigitalProvisioning, Secret("i4uag"), code));
            // Changing one character group inside the code makes it fail as a pairing-code error.
            Assert.Throws<PairingCodeException>(() => ProvisioningDataFactory.DecodeProvisioningData(ProvisioningType.ManualProvisioning, Secret("i4uag"), code.Replace("ngjq", "ngjr")));

            Base32Url base32 = new Base32Url(false, false, true, OTPPhoneSecretAlphabet);
            byte[] blob = base32.Decode(code);
            // Byte 0 is overwritten and the CRC-8 over bytes 0-13 is recomputed into byte 14, so
            // the checksum still passes and a version mismatch is what gets reported.
            blob[0] = 0x82;
            blob[14] = Crc8.ComputeChecksum(blob.Take(14).ToArray());
            Assert.Throws<PairingCodeVersionMismatchException>(() => ProvisioningDataFactory.DecodeProvisioningData(ProvisioningType.ManualProvisioning, Secret("i4uag"), base32.Encode(blob)));
        }

        [Fact]
        public void Base32UrlMeetsRfc4648()
        {
            TestData.Clear();
            // This configuration encodes in upper case with '=' padding up to a multiple of 8
            // characters, and decodes lower-case input too.
            Base32Url base32 = new Base32Url(true, false, true);
            string[] plain = { "", "f", "fo", "foo", "foob", "fooba", "foobar" };
            string[] coded = { "", "MY======", "MZXQ====", "MZXW6===", "MZXW6YQ=", "MZXW6YTB", "MZXW6YTBOI======" };
            for (int i = 0; i < plain.Length; i++)
            {
                Assert.Equal(coded[i], base32.Encode(Encoding.ASCII.GetBytes(plain[i])));
                Assert.Equal(plain[i], Encoding.ASCII.GetString(base32.Decode(coded[i].ToLowerInvariant())));
            }
            // The phone-secret configuration gives lower case with no padding: "foo" becomes
            // "mzxw6" instead of "MZXW6===".
            Assert.Equal("mzxw6", new Base32Url(false, false, true, OTPPhoneSecretAlphabet).Encode(Encoding.ASCII.GetBytes("foo")));
        }

        [Fact]
        public void HotpMeetsRfc4226()
        {
            TestData.Clear();
            HOTP hotp = new HOTP(Encoding.ASCII.GetBytes("12345678901234567890"));
            // The six- and eight-digit values for counters 0-9 come from keeping the rightmost
            // digits of each HOTP value.
            string[] six = { "755224", "287082", "359152", "969429", "338314", "254676", "287922", "162583", "399871", "520489" };
            string[] eight = { "84755224", "94287082", "37359152", "26969429", "40338314", "68254676", "18287922", "82162583", "73399871", "45520489" };
            for (int counter = 0; counter < 10; counter++)
            {
                Assert.Equal(six[counter], hotp.at(counter).ToString().truncRight(6));
                Assert.Equal(eight[counter], hotp.at(counter).ToString().truncRight(8));
            }
            // 1284755224 is the full value for counter 0, so it verifies at counter 0 and not at
            // counter 1.
            Assert.True(hotp.verify(1284755224, 0));
            Assert.False(hotp.verify(1284755224, 1));
            // The secret in the URI is the upper-case base32 of the 20 ASCII key bytes.
            Assert.Equal("otpauth://hotp/pc?secret=GEZDGNBVGY3TQOJQGEZDGNBVGY3TQOJQ&counter=7", hotp.provisioning_uri("pc", 7));
        }

        [Fact]
        public void PasscodeHasherStoresValidatesAndRemoves()
        {
            TestData.Clear();
            PasscodeHasher hasher = new PasscodeHasher();
            Assert.False(hasher.IsAppPasscodeSet());
            // Storing a hash marks the passcode as set; validation accepts only the stored PIN,
            // and removing the passcode clears the setting.
            Assert.True(hasher.StorePinHash("2468"));
            Assert.True(hasher.IsAppPasscodeSet());
            Assert.True(hasher.ValidatePin("2468"));
            Assert.False(hasher.ValidatePin("2469"));
            hasher.RemovePasscode();
            Assert.False(hasher.IsAppPasscodeSet());
        }

        [Fact]
        public void Base64UrlRoundTrip()
        {
            TestData.Clear();
            byte[] data = { 0xFB, 0xFF, 0xBF, 0x01 };
            string text = Base64Url.ToBase64ForUrlString(data);
            // Standard Base64 of these bytes is "+/+/AQ=="; the URL form replaces '+' with '-' and
            // '/' with '_' and drops the padding.
            Assert.Equal("-_-_AQ", text);
            Assert.Equal(data, Base64Url.FromBase64ForUrlString(text));
        }
    }
}
