// Stand-in for Mono.Android's Android.Text.Style spans: ClickableSpan (tapped through a TextView
// whose movement method is LinkMovementMethod) and ForegroundColorSpan.
using Android.Graphics;
using Android.Views;

namespace Android.Text.Style
{
    public abstract class ClickableSpan : Java.Lang.Object
    {
        public abstract void OnClick(View widget);
    }

    public class ForegroundColorSpan : Java.Lang.Object
    {
        public ForegroundColorSpan(Color color)
        {
            ForegroundColor = color;
        }

        internal Color ForegroundColor { get; }
    }
}
