// Stand-in for the Android Support Library v7's Android.Support.V7.View.ActionMode; the product only
// imports the namespace (using Android.Support.V7.View).
namespace Android.Support.V7.View
{
    public abstract class ActionMode : Java.Lang.Object
    {
    }
}
