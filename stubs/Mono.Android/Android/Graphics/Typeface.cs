// Stand-in for Mono.Android's Android.Graphics.Typeface, TypefaceStyle and PaintFlags: a font loaded
// from the app's assets (the file must be there, as on Android).
using Android.Content.Res;

namespace Android.Graphics
{
    public class Typeface : Java.Lang.Object
    {
        Typeface(string path)
        {
            Path = path;
        }

        internal string Path { get; }

        public static Typeface CreateFromAsset(AssetManager mgr, string path)
        {
            if (!mgr.Exists(path))
                throw new Java.Lang.RuntimeException("Font asset not found " + path);
            return new Typeface(path);
        }
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldItalic = 3,
    }

    [System.Flags]
    public enum PaintFlags
    {
        AntiAlias = 1,
        UnderlineText = 8,
    }
}
