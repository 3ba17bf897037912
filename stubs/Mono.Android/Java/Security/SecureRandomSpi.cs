// Stand-in for Mono.Android's Java.Security.SecureRandomSpi and Provider: bases of bound Java classes.
using System;
using Android.Runtime;

namespace Java.Security
{
    public abstract class SecureRandomSpi : Java.Lang.Object
    {
        protected SecureRandomSpi(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// No Java code calls these engine methods in this stub, while Mono.Android routes Java's
        /// calls to them.
        /// </summary>
        protected abstract byte[] EngineGenerateSeed(int numBytes);

        protected abstract void EngineNextBytes(byte[] bytes);

        protected abstract void EngineSetSeed(byte[] seed);
    }

    public abstract class Provider : Java.Lang.Object
    {
        protected Provider(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
