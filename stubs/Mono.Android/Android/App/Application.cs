// Stand-in for Mono.Android's Android.App.Application: the app context of the stand-in device.
namespace Android.App
{
    public partial class Application : Android.Content.Context
    {
        public static Android.Content.Context Context { get; } = new Application();
    }
}
