// Stand-in for Mono.Android's Android.Text.Method movement methods: how a TextView answers touches on
// its text. LinkMovementMethod passes a tap on the text to its ClickableSpan.
namespace Android.Text.Method
{
    public interface IMovementMethod
    {
    }

    public class ScrollingMovementMethod : Java.Lang.Object, IMovementMethod
    {
    }

    public class LinkMovementMethod : ScrollingMovementMethod
    {
        public static IMovementMethod Instance { get; } = new LinkMovementMethod();
    }
}
