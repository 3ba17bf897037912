// Stand-in for Mono.Android's Android.OS.Build and BuildVersionCodes: the device's OS version.
namespace Android.OS
{
    public enum BuildVersionCodes
    {
        JellyBeanMr2 = 18,
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)Android.Host.Device.SdkInt;
        }
    }
}
