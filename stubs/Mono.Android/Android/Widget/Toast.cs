// Stand-in for Mono.Android's Android.Widget.Toast: a short message the device shows.
using Android.Content;
using Android.Host;

namespace Android.Widget
{
    public class Toast : Java.Lang.Object
    {
        readonly string text;

        Toast(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// The context and duration are ignored here; only the text is kept.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(text);
        }

        public void Show()
        {
            Device.RunOnUiThread(() => Device.Toasts.Add(text));
        }
    }

    public enum ToastLength
    {
        Long = 1,
    }
}
