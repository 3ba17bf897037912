/*
 * Calls the database key's protection singleton (Kp) and the static SecureKpAccess methods the way
 * the app does. Each test checks the security level in force, whether GetDBKey hands out the key,
 * and the last error code. Most tests start from SetUpWithPinPolicy, whose lockScreen argument
 * decides whether enrolling a PC that needs a passcode leaves the key at the phone level or the
 * app level. The key bytes read at setup are compared with those read after each change, to show
 * that the same key survives it.
 */
using System.Threading;
using Android.Host;
using Torritix.SeltaRen.DBKeyProtection;
using Xunit;
using static Torritix.SeltaRen.Core.MMMLib.SecureKpAccess;
using KeyProtection = Torritix.SeltaRen.DBKeyProtection.DBKeyProtection;

namespace Tests
{
    /// <summary>The database key's protection levels, called as the app calls them (J2, J15, J17).</summary>
    public class KeyProtectionTests
    {
        const string Pin = "135790";

        static KeyProtection Kp => KeyProtection.Instance();

        /// <summary>First run (PIN creation), then enrolling a PC whose policy needs a passcode.</summary>
        static byte[] SetUpWithPinPolicy(bool lockScreen)
        {
            Device.LockScreen = lockScreen;
            Assert.True(SettingSecurityatOOBE(Pin, 3, 2));
            Assert.True(Kp.GetDBKey(out byte[] key));
            Assert.True(IsDBAccessPossibleEnrollment(true, out SecResultCode rc));
            Assert.Equal(SecResultCode.AUTH_NOT_REQUIRED, rc);
            // Logging out drops any cached PIN, so callers start unauthenticated at the new level.
            Kp.Logout();
            return key;
        }

        [Fact]
        public void FirstRunKeyIsKeptAcrossRestart()
        {
            TestData.Clear();
            Assert.True(SettingSecurityatOOBE(Pin, 3, 2));
            Assert.Equal(SecurityLevel.SecLevelObfuscation, Kp.GetCurrentSecurity());
            Assert.True(Kp.GetDBKey(out byte[] key));
            // A separate DBKeyProtInternal instance reads the stored key back the way a restarted
            // app would.
            Assert.True(new DBKeyProtInternal().GetDBKey(out byte[] afterRestart));
            Assert.Equal(key, afterRestart);
        }

        [Fact]
        public void AppPinLevelNeedsPinCountsWrongOnesAndLocksOut()
        {
            TestData.Clear();
            byte[] key = SetUpWithPinPolicy(false);
            Assert.Equal(SecurityLevel.SecLevelApp, Kp.GetCurrentSecurity());
            Assert.False(Kp.GetDBKey(out _));
            Assert.Equal(ErrorCode.ErrAuthenticationRequired, Kp.GetLastErrorCode());
            Assert.False(IsDBAccessPossibleNormalOp(out SecResultCode rc));
            Assert.Equal(SecResultCode.AUTH_REQUIRED, rc);

            // Each wrong PIN is counted; after one failure the count is 1.
            Assert.False(Kp.Authenticate("000000", PinCache.PinCacheUntilLogout));
            Assert.Equal(ErrorCode.ErrAuthenticationFailed, Kp.GetLastErrorCode());
            Assert.True(Kp.GetCurrentFailedAttempts(out uint failed));
            Assert.Equal(1u, failed);
            Assert.True(Kp.Authenticate(Pin, PinCache.PinCacheUntilLogout));
            Assert.True(Kp.GetDBKey(out byte[] again));
            Assert.Equal(key, again);

            Kp.Logout();
            // After logout, three wrong PINs lead to lockout, and from then on even the correct
            // PIN is refused with ErrLockout.
            for (int i = 0; i < 3; i++)
                Assert.False(Kp.Authenticate("000000", PinCache.PinCacheUntilLogout));
            Assert.False(Kp.Authenticate(Pin, PinCache.PinCacheUntilLogout));
            Assert.Equal(ErrorCode.ErrLockout, Kp.GetLastErrorCode());
        }

        [Fact]
        public void ChangedPinReplacesOldOne()
        {
            TestData.Clear();
            byte[] key = SetUpWithPinPolicy(false);
            Assert.True(Kp.Authenticate(Pin, PinCache.PinCacheUntilLogout));
            Assert.True(ChangePIN("246802"));
            Kp.Logout();
            Assert.False(Kp.Authenticate(Pin, PinCache.PinCacheUntilLogout));
            Assert.True(Kp.Authenticate("246802", PinCache.PinCacheUntilLogout));
            Assert.True(Kp.GetDBKey(out byte[] again));
            Assert.Equal(key, again);
        }

        [Fact]
        public void PhoneLevelUsesKeyStoreAndIsRepairedWithAppPin()
        {
            TestData.Clear();
            byte[] key = SetUpWithPinPolicy(true);
            Assert.Equal(SecurityLevel.SecLevelPhone, Kp.GetCurrentSecurity());
            Assert.True(Kp.GetDBKey(out byte[] again));
            Assert.Equal(key, again);

            // Changing the lock screen empties the phone key store; the switch check reports a
            // repair, and recreating the phone level with the app PIN brings back the same key.
            Device.ChangeLockScreen();
            Assert.False(Kp.GetDBKey(out _));
            Assert.Equal(ErrorCode.ErrPhoneKeyStoreEmpty, Kp.GetLastErrorCode());
            Assert.True(IsAppPhoneSecSwitchRequired(out SecModeSwitchCode code));
            Assert.Equal(SecModeSwitchCode.PHONE_REPAIR, code);
            Assert.True(Kp.ReCreateSecurityPhone(Pin, PinCache.PinCacheUntilLogout));
            Kp.Logout();
            Assert.True(Kp.GetDBKey(out again));
            Assert.Equal(key, again);
        }

        [Fact]
        public void RemovedLockMovesKeyToAppPin()
        {
            TestData.Clear();
            byte[] key = SetUpWithPinPolicy(true);
            // With the lock screen removed, the check asks to move from phone to app level; after
            // the switch, the key needs the PIN again.
            Device.LockScreen = false;
            Assert.True(IsAppPhoneSecSwitchRequired(out SecModeSwitchCode code));
            Assert.Equal(SecModeSwitchCode.PHONE_TO_APP_SWITCH, code);
            Assert.True(SetAppPhoneSecModeSwitch(code));
            Assert.Equal(SecurityLevel.SecLevelApp, Kp.GetCurrentSecurity());
            Assert.False(Kp.GetDBKey(out _));
            Assert.True(Kp.Authenticate(Pin, PinCache.PinCacheUntilLogout));
            Assert.True(Kp.GetDBKey(out byte[] again));
            Assert.Equal(key, again);
        }

        [Fact]
        public void PinProtectionThatFailsKeepsStoredKey()
        {
            TestData.Clear();
            byte[] key = SetUpWithPinPolicy(false);
            var app = new ProtectionApplication();
            app.SetPin(Pin);
            // EncryptAndSave on a 300-byte zero buffer returns ErrCryptoError, and the key stored
            // at setup can still be read with the PIN.
            Assert.Equal(ErrorCode.ErrCryptoError, app.EncryptAndSave(new byte[300]));
            Assert.True(Kp.Authenticate(Pin, PinCache.PinCacheUntilLogout));
            Assert.True(Kp.GetDBKey(out byte[] again));
            Assert.Equal(key, again);
        }

        [Fact]
        public void PhoneObfLevelCreatesKey()
        {
            TestData.Clear();
            Device.LockScreen = false;
            Assert.True(new DBKeyProtInternal().kpSetSecurityObfuscation(true));
            Assert.True(Kp.GetDBKey(out byte[] key));
            // Two reads at this level return the same key, so the key created by the call above is
            // stored, not made anew on each read.
            Assert.True(Kp.GetDBKey(out byte[] again));
            Assert.Equal(key, again);
        }

        [Fact]
        public void LockoutOfHoursIsKeptWhole()
        {
            TestData.Clear();
            Device.LockScreen = false;
            // One wrong PIN is enough here; the test expects a lockout of about 300 × 60 = 18000
            // seconds.
            Assert.True(Kp.SetSecurityApp(Pin, 1, 300));
            Assert.False(Kp.Authenticate("000000", PinCache.PinCacheUntilLogout));
            uint secRemaining = 0;
            // The loop polls up to 50 times at 100 ms (about 5 s) until ResumeLockout returns
            // true, then requires the remaining time to lie within one minute of the full lockout,
            // 17940 to 18000 s.
            for (int i = 0; i < 50 && !Kp.ResumeLockout(out secRemaining); i++)
                Thread.Sleep(100);
            Assert.InRange(secRemaining, 300u * 60 - 60, 300u * 60);
        }

        [Fact]
        public void FactoryResetForgetsKey()
        {
            TestData.Clear();
            byte[] key = SetUpWithPinPolicy(false);
            Kp.FactoryReset();
            Assert.Equal(SecurityLevel.SecLevelObfuscation, Kp.GetCurrentSecurity());
            Assert.True(Kp.GetDBKey(out byte[] fresh));
            Assert.NotEqual(key, fresh);
        }
    }
}
