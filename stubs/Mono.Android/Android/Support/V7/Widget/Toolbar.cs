// Stand-in for the Android Support Library v7's Android.Support.V7.Widget.Toolbar; the product only
// imports the namespace (using Android.Support.V7.Widget).
using Android.Content;
using Android.Util;

namespace Android.Support.V7.Widget
{
    public class Toolbar : Android.Views.ViewGroup
    {
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
