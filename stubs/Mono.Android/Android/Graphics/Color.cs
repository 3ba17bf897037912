// Stand-in for Mono.Android's Android.Graphics.Color: an ARGB colour.
namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;

        public Color(int argb)
        {
            this.argb = argb;
        }

        public static Color White => new Color(unchecked((int)0xffffffff));

        /// <summary>
        /// Internal here, whereas in Mono.Android ToArgb is public.
        /// </summary>
        internal int ToArgb()
        {
            return argb;
        }

        public static int GetAlphaComponent(int color)
        {
            return (color >> 24) & 0xff;
        }

        public static int GetRedComponent(int color)
        {
            return (color >> 16) & 0xff;
        }

        public static int GetGreenComponent(int color)
        {
            return (color >> 8) & 0xff;
        }

        public static int GetBlueComponent(int color)
        {
            return color & 0xff;
        }

        public static Color Argb(int alpha, int red, int green, int blue)
        {
            return new Color(alpha << 24 | red << 16 | green << 8 | blue);
        }
    }
}
