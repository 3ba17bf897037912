// Stand-in for Mono.Android's Android.Graphics.Typeface, TypefaceStyle and PaintFlags: a font loaded
// from the app's assets (the file must be there, as on Android).
using Android.Content.Res;

namespace Android.Graphics
{
    public class Typeface : Java.Lang.Object
    {
        public static Typeface CreateFromAsset(AssetManager mgr, string path)
        {
            if (!mgr.Exists(path))
                throw new Java.Lang.RuntimeException("Font asset not found " + path);
            return new Typeface();
        }
    }

    public enum TypefaceStyle
    {
        Normal = 0,
    }

    [System.Flags]
    public enum PaintFlags
    {
        UnderlineText = 8,
    }
}
