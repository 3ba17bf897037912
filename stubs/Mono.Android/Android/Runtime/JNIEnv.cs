// Stand-in for Mono.Android's Android.Runtime.JNIEnv: calls into the machine's JVM (OpenJDK), which
// is created once in the process through the JNI invocation API with the class path of the Java
// classes beside the program (folder "java"). Every reference it hands out is a global reference.
// A thread attaches to the JVM for each call and detaches when its outermost call ends.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Android.Runtime
{
    /// <summary>
    /// Each public call brackets its JNI work between Enter and Leave, so nested calls on one
    /// thread share one attachment and one env pointer. Inside, JNI functions are reached by their
    /// index in the env's function table. Check then turns any pending Java exception into a
    /// managed throw. Global turns each local result into a global reference and drops the local
    /// one. The VM itself is created lazily, under a lock, on the first call that needs it.
    /// </summary>
    public static unsafe class JNIEnv
    {
        [StructLayout(LayoutKind.Sequential)]
        struct InitArgs
        {
            public int Version;
            public int NOptions;
            public IntPtr* Options;
            public byte IgnoreUnrecognized;
        }

        static readonly object gate = new object();
        static IntPtr vm;

        [ThreadStatic] static int depth;
        [ThreadStatic] static bool attachedHere;
        [ThreadStatic] static IntPtr env;

        [DllImport("libc.so.6")]
        static extern int sigaction(int signum, byte* act, byte* oldact);

        static IntPtr Vm
        {
            get
            {
                lock (gate)
                {
                    if (vm == IntPtr.Zero)
                        vm = CreateVm();
                    return vm;
                }
            }
        }

        static string LibJvm()
        {
            string home = Environment.GetEnvironmentVariable("JAVA_HOME");
            if (!string.IsNullOrEmpty(home))
                return Path.Combine(home, "lib/server/libjvm.so");
            var java = new FileInfo("/usr/bin/java").ResolveLinkTarget(true);
            if (java != null)
                return Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(java.FullName)), "lib/server/libjvm.so");
            return Directory.GetDirectories("/usr/lib/jvm").Select(d => Path.Combine(d, "lib/server/libjvm.so")).First(File.Exists);
        }

        static IntPtr CreateVm()
        {
            var create = (delegate* unmanaged<IntPtr*, IntPtr*, InitArgs*, int>)NativeLibrary.GetExport(NativeLibrary.Load(LibJvm()), "JNI_CreateJavaVM");
            string[] options = { "-Djava.class.path=" + Path.Combine(AppContext.BaseDirectory, "java"), "-Xrs", "-XX:-UsePerfData" };
            IntPtr* opts = stackalloc IntPtr[options.Length * 2];
            for (int i = 0; i < options.Length; i++)
            {
                opts[2 * i] = Marshal.StringToCoTaskMemUTF8(options[i]);
                opts[2 * i + 1] = IntPtr.Zero;
            }
            var args = new InitArgs { Version = 0x00010008, NOptions = options.Length, Options = opts };
            IntPtr newVm, newEnv;
            int rc = create(&newVm, &newEnv, &args);
            if (rc != 0)
                throw new InvalidOperationException("JNI_CreateJavaVM failed: " + rc);
            // The JVM's SIGSEGV handler must run on the alternate stack, as .NET's did, or the first
            // managed NullReferenceException kills the process.
            byte* action = stackalloc byte[256];
            sigaction(11, null, action);
            *(int*)(action + 136) |= 0x08000000;
            sigaction(11, action, null);
            // The creating thread was attached by JNI_CreateJavaVM: detach it like any other.
            ((delegate* unmanaged<IntPtr, int>)(*(IntPtr**)newVm)[5])(newVm);
            return newVm;
        }

        static IntPtr Enter()
        {
            if (depth == 0)
            {
                IntPtr v = Vm, e;
                attachedHere = ((delegate* unmanaged<IntPtr, IntPtr*, int, int>)(*(IntPtr**)v)[6])(v, &e, 0x00010008) != 0;
                if (attachedHere && ((delegate* unmanaged<IntPtr, IntPtr*, IntPtr, int>)(*(IntPtr**)v)[4])(v, &e, IntPtr.Zero) != 0)
                    throw new InvalidOperationException("AttachCurrentThread failed");
                env = e;
            }
            depth++;
            return env;
        }

        static void Leave()
        {
            if (--depth == 0 && attachedHere)
                ((delegate* unmanaged<IntPtr, int>)(*(IntPtr**)vm)[5])(vm);
        }

        static IntPtr Fn(IntPtr e, int index)
        {
            return (*(IntPtr**)e)[index];
        }

        /// <summary>Turns a pending Java exception into the managed Java.Lang.Throwable subclass of its class.</summary>
        static void Check(IntPtr e)
        {
            if (((delegate* unmanaged<IntPtr, byte>)Fn(e, 228))(e) == 0)
                return;
            IntPtr t = ((delegate* unmanaged<IntPtr, IntPtr>)Fn(e, 15))(e);
            ((delegate* unmanaged<IntPtr, void>)Fn(e, 17))(e);
            string message = JavaString(e, Call(e, t, "java/lang/Object", "toString"));
            Type type = null;
            for (IntPtr c = ((delegate* unmanaged<IntPtr, IntPtr, IntPtr>)Fn(e, 31))(e, t); type == null; c = ((delegate* unmanaged<IntPtr, IntPtr, IntPtr>)Fn(e, 10))(e, c))
                type = typeof(JNIEnv).Assembly.GetType(ManagedName(JavaString(e, Call(e, c, "java/lang/Class", "getName"))));
            throw (Exception)Activator.CreateInstance(type, message);
        }

        static IntPtr Call(IntPtr e, IntPtr obj, string className, string method)
        {
            IntPtr c, m;
            fixed (byte* n = Utf8(className))
                c = ((delegate* unmanaged<IntPtr, byte*, IntPtr>)Fn(e, 6))(e, n);
            fixed (byte* n = Utf8(method), s = Utf8("()Ljava/lang/String;"))
                m = ((delegate* unmanaged<IntPtr, IntPtr, byte*, byte*, IntPtr>)Fn(e, 33))(e, c, n, s);
            return ((delegate* unmanaged<IntPtr, IntPtr, IntPtr, JValue*, IntPtr>)Fn(e, 36))(e, obj, m, null);
        }

        static string JavaString(IntPtr e, IntPtr s)
        {
            byte* chars = ((delegate* unmanaged<IntPtr, IntPtr, byte*, byte*>)Fn(e, 169))(e, s, null);
            string value = Marshal.PtrToStringUTF8((IntPtr)chars);
            ((delegate* unmanaged<IntPtr, IntPtr, byte*, void>)Fn(e, 170))(e, s, chars);
            return value;
        }

        /// <summary>"javax.crypto.BadPaddingException" is Javax.Crypto.BadPaddingException.</summary>
        static string ManagedName(string javaName)
        {
            return string.Join(".", javaName.Split('.').Select(p => char.ToUpperInvariant(p[0]) + p.Substring(1))).Replace('$', '+');
        }

        static byte[] Utf8(string s)
        {
            return System.Text.Encoding.UTF8.GetBytes(s + "\0");
        }

        static IntPtr Global(IntPtr e, IntPtr local)
        {
            if (local == IntPtr.Zero)
                return IntPtr.Zero;
            IntPtr g = ((delegate* unmanaged<IntPtr, IntPtr, IntPtr>)Fn(e, 21))(e, local);
            ((delegate* unmanaged<IntPtr, IntPtr, void>)Fn(e, 23))(e, local);
            return g;
        }

        /// <summary>The reference a peer keeps: a global reference, taking over the passed one if transferred.</summary>
        internal static IntPtr Keep(IntPtr reference, JniHandleOwnership transfer)
        {
            if (reference == IntPtr.Zero)
                return IntPtr.Zero;
            IntPtr e = Enter();
            try
            {
                if (transfer != JniHandleOwnership.DoNotTransfer && ((delegate* unmanaged<IntPtr, IntPtr, int>)Fn(e, 232))(e, reference) == 2)
                    return reference;
                IntPtr g = ((delegate* unmanaged<IntPtr, IntPtr, IntPtr>)Fn(e, 21))(e, reference);
                Release(reference, transfer);
                return g;
            }
            finally
            {
                Leave();
            }
        }

        internal static void Release(IntPtr reference, JniHandleOwnership transfer)
        {
            if (reference == IntPtr.Zero || transfer == JniHandleOwnership.DoNotTransfer)
                return;
            IntPtr e = Enter();
            try
            {
                bool global = ((delegate* unmanaged<IntPtr, IntPtr, int>)Fn(e, 232))(e, reference) == 2;
                ((delegate* unmanaged<IntPtr, IntPtr, void>)Fn(e, global ? 22 : 23))(e, reference);
            }
            finally
            {
                Leave();
            }
        }

        internal static bool IsSameObject(IntPtr a, IntPtr b)
        {
            IntPtr e = Enter();
            try
            {
                return ((delegate* unmanaged<IntPtr, IntPtr, IntPtr, byte>)Fn(e, 24))(e, a, b) != 0;
            }
            finally
            {
                Leave();
            }
        }

        /// <summary>Registers a Java class's native method with a managed function.</summary>
        internal static void RegisterNative(IntPtr jclass, string name, string signature, IntPtr function)
        {
            IntPtr e = Enter();
            try
            {
                fixed (byte* n = Utf8(name), s = Utf8(signature))
                {
                    IntPtr* method = stackalloc IntPtr[] { (IntPtr)n, (IntPtr)s, function };
                    ((delegate* unmanaged<IntPtr, IntPtr, IntPtr*, int, int>)Fn(e, 215))(e, jclass, method, 1);
                }
                Check(e);
            }
            finally
            {
                Leave();
            }
        }

        public static IntPtr FindClass(string classname)
        {
            IntPtr e = Enter();
            try
            {
                IntPtr c;
                fixed (byte* n = Utf8(classname))
                    c = ((delegate* unmanaged<IntPtr, byte*, IntPtr>)Fn(e, 6))(e, n);
                Check(e);
                return Global(e, c);
            }
            finally
            {
                Leave();
            }
        }

        public static IntPtr FindClass(string classname, ref IntPtr cachedJniClassHandle)
        {
            if (cachedJniClassHandle == IntPtr.Zero)
                cachedJniClassHandle = FindClass(classname);
            return cachedJniClassHandle;
        }

        static IntPtr MethodID(int index, IntPtr kls, string name, string signature)
        {
            IntPtr e = Enter();
            try
            {
                IntPtr m;
                fixed (byte* n = Utf8(name), s = Utf8(signature))
                    m = ((delegate* unmanaged<IntPtr, IntPtr, byte*, byte*, IntPtr>)Fn(e, index))(e, kls, n, s);
                Check(e);
                return m;
            }
            finally
            {
                Leave();
            }
        }

        public static IntPtr GetMethodID(IntPtr kls, string name, string signature)
        {
            return MethodID(33, kls, name, signature);
        }

        public static IntPtr GetStaticMethodID(IntPtr kls, string name, string signature)
        {
            return MethodID(113, kls, name, signature);
        }

        public static IntPtr StartCreateInstance(IntPtr jclass, IntPtr constructorId, params JValue[] constructorParameters)
        {
            IntPtr e = Enter();
            try
            {
                IntPtr o = ((delegate* unmanaged<IntPtr, IntPtr, IntPtr>)Fn(e, 27))(e, jclass);
                Check(e);
                return Global(e, o);
            }
            finally
            {
                Leave();
            }
        }

        public static void FinishCreateInstance(IntPtr instance, IntPtr jclass, IntPtr constructorId, params JValue[] constructorParameters)
        {
            CallNonvirtualVoidMethod(instance, jclass, constructorId, constructorParameters);
        }

        /// <summary>A managed subclass has no Java class of its own here: its Java object is of the nearest registered class.</summary>
        static IntPtr RegisteredClass(Type type)
        {
            while (type.GetCustomAttributes(typeof(RegisterAttribute), false).Length == 0)
                type = type.BaseType;
            return FindClass(((RegisterAttribute)type.GetCustomAttributes(typeof(RegisterAttribute), false)[0]).Name);
        }

        public static IntPtr StartCreateInstance(Type type, string jniCtorSignature, params JValue[] constructorParameters)
        {
            return StartCreateInstance(RegisteredClass(type), IntPtr.Zero, constructorParameters);
        }

        public static void FinishCreateInstance(IntPtr instance, string jniCtorSignature, params JValue[] constructorParameters)
        {
            IntPtr e = Enter();
            try
            {
                IntPtr c = Global(e, ((delegate* unmanaged<IntPtr, IntPtr, IntPtr>)Fn(e, 31))(e, instance));
                FinishCreateInstance(instance, c, GetMethodID(c, "<init>", jniCtorSignature), constructorParameters);
            }
            finally
            {
                Leave();
            }
        }

        /// <summary>
        /// Unlike Mono.Android, where this call and CallNonvirtualObjectMethod give a local
        /// reference, both give a global one in this stub. Callers that pass the result on with
        /// TransferLocalRef still work, because Release asks JNI for the reference's kind and
        /// deletes a global reference as such.
        /// </summary>
        public static IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms)
        {
            IntPtr e = Enter();
            try
            {
                fixed (JValue* p = parms)
                {
                    IntPtr r = ((delegate* unmanaged<IntPtr, IntPtr, IntPtr, JValue*, IntPtr>)Fn(e, 36))(e, jobject, jmethod, p);
                    Check(e);
                    return Global(e, r);
                }
            }
            finally
            {
                Leave();
            }
        }

        public static IntPtr CallNonvirtualObjectMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms)
        {
            IntPtr e = Enter();
            try
            {
                fixed (JValue* p = parms)
                {
                    IntPtr r = ((delegate* unmanaged<IntPtr, IntPtr, IntPtr, IntPtr, JValue*, IntPtr>)Fn(e, 66))(e, jobject, jclass, jmethod, p);
                    Check(e);
                    return Global(e, r);
                }
            }
            finally
            {
                Leave();
            }
        }

        public static bool CallBooleanMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms)
        {
            IntPtr e = Enter();
            try
            {
                fixed (JValue* p = parms)
                {
                    byte r = ((delegate* unmanaged<IntPtr, IntPtr, IntPtr, JValue*, byte>)Fn(e, 39))(e, jobject, jmethod, p);
                    Check(e);
                    return r != 0;
                }
            }
            finally
            {
                Leave();
            }
        }

        public static bool CallNonvirtualBooleanMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms)
        {
            IntPtr e = Enter();
            try
            {
                fixed (JValue* p = parms)
                {
                    byte r = ((delegate* unmanaged<IntPtr, IntPtr, IntPtr, IntPtr, JValue*, byte>)Fn(e, 69))(e, jobject, jclass, jmethod, p);
                    Check(e);
                    return r != 0;
                }
            }
            finally
            {
                Leave();
            }
        }

        public static long CallLongMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms)
        {
            IntPtr e = Enter();
            try
            {
                fixed (JValue* p = parms)
                {
                    long r = ((delegate* unmanaged<IntPtr, IntPtr, IntPtr, JValue*, long>)Fn(e, 54))(e, jobject, jmethod, p);
                    Check(e);
                    return r;
                }
            }
            finally
            {
                Leave();
            }
        }

        public static long CallNonvirtualLongMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms)
        {
            IntPtr e = Enter();
            try
            {
                fixed (JValue* p = parms)
                {
                    long r = ((delegate* unmanaged<IntPtr, IntPtr, IntPtr, IntPtr, JValue*, long>)Fn(e, 84))(e, jobject, jclass, jmethod, p);
                    Check(e);
                    return r;
                }
            }
            finally
            {
                Leave();
            }
        }

        public static void CallVoidMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms)
        {
            IntPtr e = Enter();
            try
            {
                fixed (JValue* p = parms)
                {
                    ((delegate* unmanaged<IntPtr, IntPtr, IntPtr, JValue*, void>)Fn(e, 63))(e, jobject, jmethod, p);
                    Check(e);
                }
            }
            finally
            {
                Leave();
            }
        }

        public static void CallNonvirtualVoidMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms)
        {
            IntPtr e = Enter();
            try
            {
                fixed (JValue* p = parms)
                {
                    ((delegate* unmanaged<IntPtr, IntPtr, IntPtr, IntPtr, JValue*, void>)Fn(e, 93))(e, jobject, jclass, jmethod, p);
                    Check(e);
                }
            }
            finally
            {
                Leave();
            }
        }

        public static void CallStaticVoidMethod(IntPtr jclass, IntPtr jmethod, params JValue[] parms)
        {
            IntPtr e = Enter();
            try
            {
                fixed (JValue* p = parms)
                {
                    ((delegate* unmanaged<IntPtr, IntPtr, IntPtr, JValue*, void>)Fn(e, 143))(e, jclass, jmethod, p);
                    Check(e);
                }
            }
            finally
            {
                Leave();
            }
        }

        public static string GetString(IntPtr value, JniHandleOwnership transfer)
        {
            if (value == IntPtr.Zero)
                return null;
            IntPtr e = Enter();
            try
            {
                string s = JavaString(e, value);
                Release(value, transfer);
                return s;
            }
            finally
            {
                Leave();
            }
        }

        /// <summary>Copies a Java byte[] into a managed one (the only element type the product passes).</summary>
        public static Array GetArray(IntPtr array_ptr, JniHandleOwnership transfer, Type element_type)
        {
            if (array_ptr == IntPtr.Zero)
                return null;
            if (element_type != typeof(byte))
                throw new NotSupportedException("arrays of " + element_type);
            IntPtr e = Enter();
            try
            {
                int length = ((delegate* unmanaged<IntPtr, IntPtr, int>)Fn(e, 171))(e, array_ptr);
                byte[] array = new byte[length];
                fixed (byte* p = array)
                    ((delegate* unmanaged<IntPtr, IntPtr, int, int, byte*, void>)Fn(e, 200))(e, array_ptr, 0, length, p);
                Check(e);
                Release(array_ptr, transfer);
                return array;
            }
            finally
            {
                Leave();
            }
        }

        public static IntPtr NewArray(byte[] array)
        {
            if (array == null)
                return IntPtr.Zero;
            IntPtr e = Enter();
            try
            {
                IntPtr a = Global(e, ((delegate* unmanaged<IntPtr, int, IntPtr>)Fn(e, 176))(e, array.Length));
                Check(e);
                CopyArray(array, a);
                return a;
            }
            finally
            {
                Leave();
            }
        }

        public static void CopyArray(byte[] src, IntPtr dest)
        {
            IntPtr e = Enter();
            try
            {
                fixed (byte* p = src)
                    ((delegate* unmanaged<IntPtr, IntPtr, int, int, byte*, void>)Fn(e, 208))(e, dest, 0, src.Length, p);
                Check(e);
            }
            finally
            {
                Leave();
            }
        }

        public static void CopyArray(IntPtr src, byte[] dest)
        {
            IntPtr e = Enter();
            try
            {
                fixed (byte* p = dest)
                    ((delegate* unmanaged<IntPtr, IntPtr, int, int, byte*, void>)Fn(e, 200))(e, src, 0, dest.Length, p);
                Check(e);
            }
            finally
            {
                Leave();
            }
        }

        /// <summary>
        /// Because Release deletes whatever kind of reference it is handed, this stub frees a
        /// global reference passed here too, unlike Mono.Android, whose DeleteLocalRef deletes only
        /// a local reference.
        /// </summary>
        public static void DeleteLocalRef(IntPtr jobject)
        {
            Release(jobject, JniHandleOwnership.TransferLocalRef);
        }
    }
}
