// Stand-in for Mono.Android's Android.Runtime.JNINativeWrapper: the delegate that Java calls for a
// managed override is used as it is.
using System;

namespace Android.Runtime
{
    public static class JNINativeWrapper
    {
        public static Delegate CreateDelegate(Delegate dlg)
        {
            return dlg;
        }
    }
}
