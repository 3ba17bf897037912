/*
 * Checks through raw JNI calls that, after PRNGFixes.Apply, a java.security.SecureRandom built
 * with its no-argument constructor names its provider LinuxPRNG and fills a 32-byte array with at
 * least one nonzero byte.
 */
using System;
using Android.Runtime;
using Dbkeyprot.Droid.Specific;
using Xunit;

namespace Tests
{
    /// <summary>001's PRNGFixes, reached through the binding and the JVM bridge as 003 reaches Java.</summary>
    public class PrngFixesTests
    {
        [Fact]
        public void ApplyMakesNewSecureRandomDrawFromTheLinuxProvider()
        {
            PRNGFixes.Apply();
            PRNGFixes.Apply();

            IntPtr secureRandom = JNIEnv.FindClass("java/security/SecureRandom");
            IntPtr ctor = JNIEnv.GetMethodID(secureRandom, "<init>", "()V");
            // Construction takes two steps: allocate the object, then run the "()V" constructor on
            // it.
            IntPtr random = JNIEnv.StartCreateInstance(secureRandom, ctor);
            JNIEnv.FinishCreateInstance(random, secureRandom, ctor);
            IntPtr provider = JNIEnv.CallObjectMethod(random, JNIEnv.GetMethodID(secureRandom, "getProvider", "()Ljava/security/Provider;"));
            IntPtr providerClass = JNIEnv.FindClass("java/security/Provider");
            Assert.Equal("LinuxPRNG", JNIEnv.GetString(JNIEnv.CallObjectMethod(provider, JNIEnv.GetMethodID(providerClass, "getName", "()Ljava/lang/String;")), JniHandleOwnership.TransferGlobalRef));

            byte[] bytes = new byte[32];
            IntPtr array = JNIEnv.NewArray(bytes);
            // nextBytes fills only the Java array; without CopyArray the managed bytes would stay
            // all zero.
            JNIEnv.CallVoidMethod(random, JNIEnv.GetMethodID(secureRandom, "nextBytes", "([B)V"), new JValue(array));
            JNIEnv.CopyArray(array, bytes);
            // Thirty-two random bytes are all zero with odds of 2^-256.
            Assert.Contains(bytes, b => b != 0);
        }
    }
}
