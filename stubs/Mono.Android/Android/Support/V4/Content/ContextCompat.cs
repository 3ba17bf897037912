// Stand-in for the Android Support Library v4's ContextCompat: a colour resource as ARGB.
using Android.Content;

namespace Android.Support.V4.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        public static int GetColor(Context context, int id)
        {
            return context.Resources.GetColor(id);
        }
    }
}
