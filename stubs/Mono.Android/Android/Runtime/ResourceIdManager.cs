// Stand-in for Mono.Android's Android.Runtime.ResourceIdManager: library resource ids need no update,
// as the stand-in device has no app package that renumbers them.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
