// Stand-in for Mono.Android's Android.Util.Log: the device log, written to the trace listeners.
using System.Diagnostics;

namespace Android.Util
{
    public static class Log
    {
        /// <summary>
        /// Writes to the trace listeners rather than to logcat as Android does, and returns this
        /// line's length in characters rather than logcat's byte count.
        /// </summary>
        static int Write(string priority, string tag, string msg)
        {
            string line = priority + "/" + tag + ": " + msg;
            Trace.WriteLine(line);
            return line.Length;
        }

        public static int Info(string tag, string msg)
        {
            return Write("I", tag, msg);
        }

        public static int Info(string tag, string format, params object[] args)
        {
            return Write("I", tag, string.Format(format, args));
        }

        public static int Debug(string tag, string msg)
        {
            return Write("D", tag, msg);
        }

        public static int Debug(string tag, string format, params object[] args)
        {
            return Write("D", tag, string.Format(format, args));
        }
    }
}
