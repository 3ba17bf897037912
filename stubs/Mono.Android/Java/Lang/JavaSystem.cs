// Stand-in for Mono.Android's Java.Lang.JavaSystem (java.lang.System): the device clock.
namespace Java.Lang
{
    public static class JavaSystem
    {
        public static long CurrentTimeMillis()
        {
            return Android.Host.Device.Now.ToUnixTimeMilliseconds();
        }
    }
}
