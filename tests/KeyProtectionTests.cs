using Android.Host;
using Torritix.SeltaRen.DBKeyProtection;
using Xunit;

namespace Tests
{
    public class KeyProtectionTests
    {
        [Fact]
        public void AppPinLevel()
        {
            TestData.Clear();
            var kp = new DBKeyProtInternal();
            Assert.True(kp.SetSecurityApp("1234", 3, 1));
            kp.Logout();
            Assert.False(kp.GetDBKey(out byte[] key));
            Assert.True(kp.Authenticate("1234", PinCache.PinCacheUntilLogout));
            Assert.True(kp.GetDBKey(out key));
            Assert.Equal(32, key.Length);
            Device.LockScreen = true;
            Assert.True(kp.IsPhoneSecurityPossible());
        }
    }
}
