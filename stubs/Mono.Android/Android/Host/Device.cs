// The stand-in device itself (no Android type): the settings that the tester sets, as on a phone's
// settings screen, and that the stand-in Android types read.
namespace Android.Host
{
    public static partial class Device
    {
        /// <summary>The OS version that Build.VERSION.SdkInt reports.</summary>
        public static int SdkInt = 23;
    }
}
