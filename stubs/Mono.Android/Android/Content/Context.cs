// Stand-in for Mono.Android's Android.Content.Context: the base of the app context and of activities.
namespace Android.Content
{
    public abstract partial class Context : Java.Lang.Object
    {
    }
}
