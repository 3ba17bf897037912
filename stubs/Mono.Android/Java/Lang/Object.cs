// Stand-in for Mono.Android's Java.Lang.Object: the managed peer of a Java object in the machine's
// JVM. Handle is a global reference; a peer made with the parameterless constructor has no Java
// object (Handle is zero) until one is set or, for a class that makes its own, first needed.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Java.Lang
{
    public partial class Object : IDisposable
    {
        static readonly List<WeakReference<Object>> peers = new List<WeakReference<Object>>();

        IntPtr handle;

        public Object()
        {
        }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            SetHandle(handle, transfer);
        }

        public IntPtr Handle
        {
            get
            {
                if (handle == IntPtr.Zero)
                {
                    IntPtr peer = NewPeer();
                    if (peer != IntPtr.Zero)
                        SetHandle(peer, JniHandleOwnership.TransferLocalRef);
                }
                return handle;
            }
        }

        /// <summary>A class whose Java object is made on first need returns a new reference here.</summary>
        internal virtual IntPtr NewPeer()
        {
            return IntPtr.Zero;
        }

        protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
        {
            handle = JNIEnv.Keep(value, transfer);
            if (handle != IntPtr.Zero)
                lock (peers)
                    peers.Add(new WeakReference<Object>(this));
        }

        protected virtual IntPtr ThresholdClass => IntPtr.Zero;

        protected virtual Type ThresholdType => GetType();

        public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class
        {
            return GetObject<T>(handle, transfer);
        }

        /// <summary>The managed peer of a Java object: the existing one, else a new wrapper of type T.</summary>
        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class
        {
            if (handle == IntPtr.Zero)
                return null;
            lock (peers)
                foreach (var peer in peers)
                    if (peer.TryGetTarget(out Object o) && o.handle != IntPtr.Zero && JNIEnv.IsSameObject(o.handle, handle))
                    {
                        JNIEnv.Release(handle, transfer);
                        return o as T;
                    }
            return (T)Activator.CreateInstance(typeof(T), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                null, new object[] { handle, transfer }, null);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
