// Stand-in for Mono.Android's Android.Runtime.JValue: one JNI argument (jvalue).
using System;
using System.Runtime.InteropServices;

namespace Android.Runtime
{
    /// <summary>
    /// Unlike Mono.Android's, holds no bool, char, short, float or double.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct JValue
    {
        [FieldOffset(0)] int i;
        [FieldOffset(0)] long j;
        [FieldOffset(0)] IntPtr l;

        public JValue(int value) : this()
        {
            i = value;
        }

        public JValue(long value) : this()
        {
            j = value;
        }

        public JValue(IntPtr value) : this()
        {
            l = value;
        }

        public JValue(Java.Lang.Object value) : this()
        {
            l = value == null ? IntPtr.Zero : value.Handle;
        }
    }
}
