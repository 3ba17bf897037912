// Stand-in for Mono.Android's Android.Content.Context, its Java side: a context gets a Java peer of the
// stand-in's android.content.Context when its Handle is first needed. Its KeyguardManager asks the
// device whether a lock screen is set.
using System;
using System.Runtime.InteropServices;
using Android.Runtime;

namespace Android.Content
{
    public abstract partial class Context
    {
        static IntPtr java_class_handle;
        static IntPtr keyguard_class_handle;

        internal override IntPtr NewPeer()
        {
            IntPtr keyguard = JNIEnv.FindClass("android/app/KeyguardManager", ref keyguard_class_handle);
            unsafe
            {
                JNIEnv.RegisterNative(keyguard, "isKeyguardSecure", "()Z", (IntPtr)(delegate* unmanaged<IntPtr, IntPtr, byte>)&IsKeyguardSecure);
            }
            IntPtr jclass = JNIEnv.FindClass("android/content/Context", ref java_class_handle);
            IntPtr instance = JNIEnv.StartCreateInstance(jclass, IntPtr.Zero);
            JNIEnv.FinishCreateInstance(instance, jclass, JNIEnv.GetMethodID(jclass, "<init>", "()V"));
            return instance;
        }

        [UnmanagedCallersOnly]
        static byte IsKeyguardSecure(IntPtr jnienv, IntPtr native__this)
        {
            return Android.Host.Device.LockScreen ? (byte)1 : (byte)0;
        }
    }
}
