/*
 * Wraps Java classes from the dbkeyprot/droid/specific package so managed code can create them and
 * call their RSA, random-number and lock-check methods through JNI. Each wrapper resolves its Java
 * class once through class_ref and caches constructor and method IDs on first use. Managed calls
 * pack their arguments into JValue arrays and call into the Java object held in Handle. Calls from
 * Java into overridable methods go the other way: a static n_ function, reached through a delegate
 * that the matching Get...Handler builds, finds the managed wrapper for the Java object and calls
 * the virtual member. Byte arrays are copied across the boundary in both directions, so in-place
 * changes made on either side reach the caller.
 */
namespace Dbkeyprot.Droid.Specific {
	[global::Android.Runtime.Register ("dbkeyprot/droid/specific/CryptoRSA", DoNotGenerateAcw = true)]
	public partial class CryptoRSA : global::Java.Lang.Object {
		/// <summary>
		/// Filled in by FindClass on the first read of class_ref and reused afterwards, so the
		/// lookup of the class by name happens once and later reads only return the stored
		/// reference.
		/// </summary>
		internal static global::System.IntPtr java_class_handle;
		/// <summary>
		/// JNI method ID of the no-argument Java constructor, looked up on the first construction
		/// of a plain CryptoRSA and then reused.
		/// </summary>
		static global::System.IntPtr id_ctor;
		/// <summary>
		/// Each cb_ field holds the delegate Java uses to call into a managed override, built once
		/// by its Get...Handler. Each id_ field holds the matching Java method ID, resolved on the
		/// first managed call. A null or zero value means it has not been resolved yet.
		/// </summary>
		static global::System.Delegate cb_GetAlgorithm;
		static global::System.Delegate cb_SetAlgorithm_J;
		static global::System.IntPtr id_GetAlgorithm;
		static global::System.IntPtr id_SetAlgorithm_J;
		static global::System.Delegate cb_DecryptData_arrayBarrayB;
		static global::System.IntPtr id_DecryptData_arrayBarrayB;
		static global::System.Delegate cb_EncryptData_arrayBarrayB;
		static global::System.IntPtr id_EncryptData_arrayBarrayB;
		static global::System.Delegate cb_ExportPrivateKey;
		static global::System.IntPtr id_ExportPrivateKey;
		static global::System.Delegate cb_ExportPublicKey;
		static global::System.IntPtr id_ExportPublicKey;
		static global::System.Delegate cb_PKIGenerateKeys_I;
		static global::System.IntPtr id_PKIGenerateKeys_I;

		/// <summary>
		/// Wraps a Java object that already exists. The transfer value tells the runtime whether
		/// this wrapper takes over the JNI reference or leaves it with the caller. The runtime uses
		/// this form when a Java instance reaches managed code, for example through GetObject in
		/// the n_ callbacks.
		/// </summary>
		protected CryptoRSA (global::System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public CryptoRSA () : base (global::System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero Handle means the managed object is already bound to a Java instance, so
			// the constructor returns without creating a second one.
			if (Handle != global::System.IntPtr.Zero)
				return;

			try {
				// A managed subclass maps to its own Java type, so the instance is created from
				// GetType() and not from class_ref. Creating it from class_ref would give a plain
				// CryptoRSA Java object whose calls never reach the subclass's overrides.
				if (GetType () != typeof (CryptoRSA)) {
					SetHandle (
							global::Android.Runtime.JNIEnv.StartCreateInstance (GetType (), "()V", new global::Android.Runtime.JValue [0]),
							global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
					// The handle is set before the Java constructor runs here, so the wrapper can
					// already be found if that constructor calls back into managed code.
					global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "()V", new global::Android.Runtime.JValue [0]);
					return;
				}

				// Plain CryptoRSA path. The constructor ID is cached after the first construction,
				// and the Java object is then allocated and initialised in the same two steps as
				// above.
				if (id_ctor == global::System.IntPtr.Zero)
					id_ctor = global::Android.Runtime.JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				SetHandle (
						global::Android.Runtime.JNIEnv.StartCreateInstance (class_ref, id_ctor, new global::Android.Runtime.JValue [0]),
						global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor, new global::Android.Runtime.JValue [0]);
			} finally {
			}
		}

		/// <summary>
		/// Returns the Java class reference. It resolves the class by name only while
		/// java_class_handle is still zero.
		/// </summary>
		internal static global::System.IntPtr class_ref {
			get {
				return global::Android.Runtime.JNIEnv.FindClass ("dbkeyprot/droid/specific/CryptoRSA", ref java_class_handle);
			}
		}

		/// <summary>
		/// ThresholdClass and ThresholdType name the Java class and managed type this wrapper
		/// binds. The member calls below compare GetType() with them to tell a plain instance from
		/// a managed subclass.
		/// </summary>
		protected override global::System.IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (CryptoRSA); }
		}

		/// <summary>
		/// Connector named in the Register attribute of the Algorithm getter. It gives Java a
		/// native entry point when a managed subclass overrides the property, and it builds the
		/// delegate once and keeps it in cb_GetAlgorithm.
		/// </summary>
		static global::System.Delegate GetGetAlgorithmHandler ()
		{
			if (cb_GetAlgorithm == null)
				cb_GetAlgorithm = global::Android.Runtime.JNINativeWrapper.CreateDelegate ((global::System.Func<global::System.IntPtr, global::System.IntPtr, long>) n_GetAlgorithm);
			return cb_GetAlgorithm;
		}

		/// <summary>
		/// Java-to-managed entry for GetAlgorithm. GetObject finds the managed wrapper for
		/// native__this without taking its reference, and then the virtual getter runs, which may
		/// be a managed override.
		/// </summary>
		static long n_GetAlgorithm (global::System.IntPtr jnienv, global::System.IntPtr native__this)
		{
			CryptoRSA __this = global::Java.Lang.Object.GetObject<CryptoRSA> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return __this.Algorithm;
		}

		static global::System.Delegate GetSetAlgorithm_JHandler ()
		{
			if (cb_SetAlgorithm_J == null)
				cb_SetAlgorithm_J = global::Android.Runtime.JNINativeWrapper.CreateDelegate ((global::System.Action<global::System.IntPtr, global::System.IntPtr, long>) n_SetAlgorithm_J);
			return cb_SetAlgorithm_J;
		}

		/// <summary>
		/// Java-to-managed entry for SetAlgorithm. p0 is the Java long argument and is handed
		/// straight to the virtual setter.
		/// </summary>
		static void n_SetAlgorithm_J (global::System.IntPtr jnienv, global::System.IntPtr native__this, long p0)
		{
			CryptoRSA __this = global::Java.Lang.Object.GetObject<CryptoRSA> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.Algorithm = p0;
		}

		/// <summary>
		/// Maps the Java GetAlgorithm/SetAlgorithm pair onto one long property. J in the signatures
		/// is the JNI code for a 64-bit long.
		/// </summary>
		public virtual long Algorithm {
			[global::Android.Runtime.Register ("GetAlgorithm", "()J", "GetGetAlgorithmHandler")]
			get {
				if (id_GetAlgorithm == global::System.IntPtr.Zero)
					id_GetAlgorithm = global::Android.Runtime.JNIEnv.GetMethodID (class_ref, "GetAlgorithm", "()J");
				try {
					// An exact CryptoRSA gets a normal virtual call. A managed subclass gets a
					// nonvirtual call against CryptoRSA's Java class, so base.Algorithm inside an
					// override runs the Java code and does not dispatch back into the override in
					// a loop. This branch looks the method ID up again on every call.
					if (GetType () == ThresholdType)
						return global::Android.Runtime.JNIEnv.CallLongMethod (Handle, id_GetAlgorithm);
					else
						return global::Android.Runtime.JNIEnv.CallNonvirtualLongMethod (Handle, ThresholdClass, global::Android.Runtime.JNIEnv.GetMethodID (ThresholdClass, "GetAlgorithm", "()J"));
				} finally {
				}
			}
			[global::Android.Runtime.Register ("SetAlgorithm", "(J)V", "GetSetAlgorithm_JHandler")]
			set {
				if (id_SetAlgorithm_J == global::System.IntPtr.Zero)
					id_SetAlgorithm_J = global::Android.Runtime.JNIEnv.GetMethodID (class_ref, "SetAlgorithm", "(J)V");
				try {
					global::Android.Runtime.JValue[] __args = new global::Android.Runtime.JValue [1];
					// The value travels as the single JValue argument that the (J)V signature
					// expects.
					__args [0] = new global::Android.Runtime.JValue (value);
					// Same virtual/nonvirtual split as the getter, and for the same reason.
					if (GetType () == ThresholdType)
						global::Android.Runtime.JNIEnv.CallVoidMethod (Handle, id_SetAlgorithm_J, __args);
					else
						global::Android.Runtime.JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, global::Android.Runtime.JNIEnv.GetMethodID (ThresholdClass, "SetAlgorithm", "(J)V"), __args);
				} finally {
				}
			}
		}

		/// <summary>
		/// Connector for DecryptData. It builds and caches the delegate Java calls when a managed
		/// subclass overrides the method.
		/// </summary>
		static global::System.Delegate GetDecryptData_arrayBarrayBHandler ()
		{
			if (cb_DecryptData_arrayBarrayB == null)
				cb_DecryptData_arrayBarrayB = global::Android.Runtime.JNINativeWrapper.CreateDelegate ((global::System.Func<global::System.IntPtr, global::System.IntPtr, global::System.IntPtr, global::System.IntPtr, global::System.IntPtr>) n_DecryptData_arrayBarrayB);
			return cb_DecryptData_arrayBarrayB;
		}

		/// <summary>
		/// Java calls this when a managed override of DecryptData exists. The two Java byte arrays
		/// are copied into managed arrays without taking their references. The virtual DecryptData
		/// then runs, and its result is copied into a new Java array that becomes the call's return
		/// value.
		/// </summary>
		static global::System.IntPtr n_DecryptData_arrayBarrayB (global::System.IntPtr jnienv, global::System.IntPtr native__this, global::System.IntPtr native_p0, global::System.IntPtr native_p1)
		{
			CryptoRSA __this = global::Java.Lang.Object.GetObject<CryptoRSA> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			byte[] p0 = (byte[]) global::Android.Runtime.JNIEnv.GetArray (native_p0, global::Android.Runtime.JniHandleOwnership.DoNotTransfer, typeof (byte));
			byte[] p1 = (byte[]) global::Android.Runtime.JNIEnv.GetArray (native_p1, global::Android.Runtime.JniHandleOwnership.DoNotTransfer, typeof (byte));
			global::System.IntPtr __ret = global::Android.Runtime.JNIEnv.NewArray (__this.DecryptData (p0, p1));
			// The override may have changed its input arrays in place, so their contents are
			// copied back into the caller's Java arrays. A null managed array skips the copy.
			if (p0 != null)
				global::Android.Runtime.JNIEnv.CopyArray (p0, native_p0);
			if (p1 != null)
				global::Android.Runtime.JNIEnv.CopyArray (p1, native_p1);
			return __ret;
		}

		/// <summary>
		/// Calls Java DecryptData with two byte arrays and returns a new managed copy of the Java
		/// result.
		/// </summary>
		[global::Android.Runtime.Register ("DecryptData", "([B[B)[B", "GetDecryptData_arrayBarrayBHandler")]
		public virtual byte[] DecryptData (byte[] p0, byte[] p1)
		{
			if (id_DecryptData_arrayBarrayB == global::System.IntPtr.Zero)
				id_DecryptData_arrayBarrayB = global::Android.Runtime.JNIEnv.GetMethodID (class_ref, "DecryptData", "([B[B)[B");
			// Both inputs are copied into new Java arrays held as local references, which the
			// finally block handles.
			global::System.IntPtr native_p0 = global::Android.Runtime.JNIEnv.NewArray (p0);
			global::System.IntPtr native_p1 = global::Android.Runtime.JNIEnv.NewArray (p1);
			try {
				global::Android.Runtime.JValue[] __args = new global::Android.Runtime.JValue [2];
				__args [0] = new global::Android.Runtime.JValue (native_p0);
				__args [1] = new global::Android.Runtime.JValue (native_p1);
				byte[] __ret;
				// GetArray with TransferLocalRef copies the returned Java array into a managed
				// byte[] and takes over its local reference.
				if (GetType () == ThresholdType)
					__ret = (byte[]) global::Android.Runtime.JNIEnv.GetArray (global::Android.Runtime.JNIEnv.CallObjectMethod (Handle, id_DecryptData_arrayBarrayB, __args), global::Android.Runtime.JniHandleOwnership.TransferLocalRef, typeof (byte));
				else
					__ret = (byte[]) global::Android.Runtime.JNIEnv.GetArray (global::Android.Runtime.JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, global::Android.Runtime.JNIEnv.GetMethodID (ThresholdClass, "DecryptData", "([B[B)[B"), __args), global::Android.Runtime.JniHandleOwnership.TransferLocalRef, typeof (byte));
				return __ret;
			} finally {
				// The copy back keeps any in-place change Java made to an input visible in the
				// caller's managed array. The local reference is deleted only after that copy. A
				// null input skips both steps.
				if (p0 != null) {
					global::Android.Runtime.JNIEnv.CopyArray (native_p0, p0);
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
				}
				if (p1 != null) {
					global::Android.Runtime.JNIEnv.CopyArray (native_p1, p1);
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p1);
				}
			}
		}

		/// <summary>
		/// Connector for EncryptData. It builds and caches the delegate in the same way as the
		/// DecryptData connector.
		/// </summary>
		static global::System.Delegate GetEncryptData_arrayBarrayBHandler ()
		{
			if (cb_EncryptData_arrayBarrayB == null)
				cb_EncryptData_arrayBarrayB = global::Android.Runtime.JNINativeWrapper.CreateDelegate ((global::System.Func<global::System.IntPtr, global::System.IntPtr, global::System.IntPtr, global::System.IntPtr, global::System.IntPtr>) n_EncryptData_arrayBarrayB);
			return cb_EncryptData_arrayBarrayB;
		}

		/// <summary>
		/// Mirrors the DecryptData callback: the Java arrays are copied in, the virtual EncryptData
		/// runs, the result goes out as a new Java array, and the inputs are copied back.
		/// </summary>
		static global::System.IntPtr n_EncryptData_arrayBarrayB (global::System.IntPtr jnienv, global::System.IntPtr native__this, global::System.IntPtr native_p0, global::System.IntPtr native_p1)
		{
			CryptoRSA __this = global::Java.Lang.Object.GetObject<CryptoRSA> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			byte[] p0 = (byte[]) global::Android.Runtime.JNIEnv.GetArray (native_p0, global::Android.Runtime.JniHandleOwnership.DoNotTransfer, typeof (byte));
			byte[] p1 = (byte[]) global::Android.Runtime.JNIEnv.GetArray (native_p1, global::Android.Runtime.JniHandleOwnership.DoNotTransfer, typeof (byte));
			global::System.IntPtr __ret = global::Android.Runtime.JNIEnv.NewArray (__this.EncryptData (p0, p1));
			if (p0 != null)
				global::Android.Runtime.JNIEnv.CopyArray (p0, native_p0);
			if (p1 != null)
				global::Android.Runtime.JNIEnv.CopyArray (p1, native_p1);
			return __ret;
		}

		/// <summary>
		/// Calls Java EncryptData with two byte arrays and returns a managed copy of the result.
		/// The marshalling is the same as in DecryptData.
		/// </summary>
		[global::Android.Runtime.Register ("EncryptData", "([B[B)[B", "GetEncryptData_arrayBarrayBHandler")]
		public virtual byte[] EncryptData (byte[] p0, byte[] p1)
		{
			if (id_EncryptData_arrayBarrayB == global::System.IntPtr.Zero)
				id_EncryptData_arrayBarrayB = global::Android.Runtime.JNIEnv.GetMethodID (class_ref, "EncryptData", "([B[B)[B");
			// Input copies live as Java local references until the finally block.
			global::System.IntPtr native_p0 = global::Android.Runtime.JNIEnv.NewArray (p0);
			global::System.IntPtr native_p1 = global::Android.Runtime.JNIEnv.NewArray (p1);
			try {
				global::Android.Runtime.JValue[] __args = new global::Android.Runtime.JValue [2];
				__args [0] = new global::Android.Runtime.JValue (native_p0);
				__args [1] = new global::Android.Runtime.JValue (native_p1);
				byte[] __ret;
				// A managed subclass takes the nonvirtual branch, so base.EncryptData reaches the
				// Java implementation rather than the override.
				if (GetType () == ThresholdType)
					__ret = (byte[]) global::Android.Runtime.JNIEnv.GetArray (global::Android.Runtime.JNIEnv.CallObjectMethod (Handle, id_EncryptData_arrayBarrayB, __args), global::Android.Runtime.JniHandleOwnership.TransferLocalRef, typeof (byte));
				else
					__ret = (byte[]) global::Android.Runtime.JNIEnv.GetArray (global::Android.Runtime.JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, global::Android.Runtime.JNIEnv.GetMethodID (ThresholdClass, "EncryptData", "([B[B)[B"), __args), global::Android.Runtime.JniHandleOwnership.TransferLocalRef, typeof (byte));
				return __ret;
			} finally {
				// Copy back, then release. This order keeps Java's in-place edits, and a null
				// input skips both steps.
				if (p0 != null) {
					global::Android.Runtime.JNIEnv.CopyArray (native_p0, p0);
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
				}
				if (p1 != null) {
					global::Android.Runtime.JNIEnv.CopyArray (native_p1, p1);
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p1);
				}
			}
		}

		/// <summary>
		/// Connector for ExportPrivateKey, creating the callback delegate once.
		/// </summary>
		static global::System.Delegate GetExportPrivateKeyHandler ()
		{
			if (cb_ExportPrivateKey == null)
				cb_ExportPrivateKey = global::Android.Runtime.JNINativeWrapper.CreateDelegate ((global::System.Func<global::System.IntPtr, global::System.IntPtr, global::System.IntPtr>) n_ExportPrivateKey);
			return cb_ExportPrivateKey;
		}

		/// <summary>
		/// Return value only: the managed byte[] from the virtual ExportPrivateKey is copied into a
		/// new Java array for the Java caller.
		/// </summary>
		static global::System.IntPtr n_ExportPrivateKey (global::System.IntPtr jnienv, global::System.IntPtr native__this)
		{
			CryptoRSA __this = global::Java.Lang.Object.GetObject<CryptoRSA> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return global::Android.Runtime.JNIEnv.NewArray (__this.ExportPrivateKey ());
		}

		/// <summary>
		/// Fetches the private key bytes from the Java object as a fresh managed array. No
		/// arguments are sent, so there is nothing to copy back.
		/// </summary>
		[global::Android.Runtime.Register ("ExportPrivateKey", "()[B", "GetExportPrivateKeyHandler")]
		public virtual byte[] ExportPrivateKey ()
		{
			if (id_ExportPrivateKey == global::System.IntPtr.Zero)
				id_ExportPrivateKey = global::Android.Runtime.JNIEnv.GetMethodID (class_ref, "ExportPrivateKey", "()[B");
			try {
				if (GetType () == ThresholdType)
					return (byte[]) global::Android.Runtime.JNIEnv.GetArray (global::Android.Runtime.JNIEnv.CallObjectMethod (Handle, id_ExportPrivateKey), global::Android.Runtime.JniHandleOwnership.TransferLocalRef, typeof (byte));
				else
					return (byte[]) global::Android.Runtime.JNIEnv.GetArray (global::Android.Runtime.JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, global::Android.Runtime.JNIEnv.GetMethodID (ThresholdClass, "ExportPrivateKey", "()[B")), global::Android.Runtime.JniHandleOwnership.TransferLocalRef, typeof (byte));
			} finally {
			}
		}

		/// <summary>
		/// Connector for ExportPublicKey, creating the callback delegate once.
		/// </summary>
		static global::System.Delegate GetExportPublicKeyHandler ()
		{
			if (cb_ExportPublicKey == null)
				cb_ExportPublicKey = global::Android.Runtime.JNINativeWrapper.CreateDelegate ((global::System.Func<global::System.IntPtr, global::System.IntPtr, global::System.IntPtr>) n_ExportPublicKey);
			return cb_ExportPublicKey;
		}

		/// <summary>
		/// Return value only: the result of the virtual ExportPublicKey becomes a new Java array.
		/// </summary>
		static global::System.IntPtr n_ExportPublicKey (global::System.IntPtr jnienv, global::System.IntPtr native__this)
		{
			CryptoRSA __this = global::Java.Lang.Object.GetObject<CryptoRSA> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return global::Android.Runtime.JNIEnv.NewArray (__this.ExportPublicKey ());
		}

		/// <summary>
		/// Fetches the public key bytes from the Java object as a fresh managed array, using the
		/// same virtual/nonvirtual split as the other members.
		/// </summary>
		[global::Android.Runtime.Register ("ExportPublicKey", "()[B", "GetExportPublicKeyHandler")]
		public virtual byte[] ExportPublicKey ()
		{
			if (id_ExportPublicKey == global::System.IntPtr.Zero)
				id_ExportPublicKey = global::Android.Runtime.JNIEnv.GetMethodID (class_ref, "ExportPublicKey", "()[B");
			try {
				if (GetType () == ThresholdType)
					return (byte[]) global::Android.Runtime.JNIEnv.GetArray (global::Android.Runtime.JNIEnv.CallObjectMethod (Handle, id_ExportPublicKey), global::Android.Runtime.JniHandleOwnership.TransferLocalRef, typeof (byte));
				else
					return (byte[]) global::Android.Runtime.JNIEnv.GetArray (global::Android.Runtime.JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, global::Android.Runtime.JNIEnv.GetMethodID (ThresholdClass, "ExportPublicKey", "()[B")), global::Android.Runtime.JniHandleOwnership.TransferLocalRef, typeof (byte));
			} finally {
			}
		}

		/// <summary>
		/// Connector for PKIGenerateKeys, creating the callback delegate once.
		/// </summary>
		static global::System.Delegate GetPKIGenerateKeys_IHandler ()
		{
			if (cb_PKIGenerateKeys_I == null)
				cb_PKIGenerateKeys_I = global::Android.Runtime.JNINativeWrapper.CreateDelegate ((global::System.Action<global::System.IntPtr, global::System.IntPtr, int>) n_PKIGenerateKeys_I);
			return cb_PKIGenerateKeys_I;
		}

		/// <summary>
		/// Passes the Java int straight to the virtual PKIGenerateKeys. Nothing is returned to
		/// Java.
		/// </summary>
		static void n_PKIGenerateKeys_I (global::System.IntPtr jnienv, global::System.IntPtr native__this, int p0)
		{
			CryptoRSA __this = global::Java.Lang.Object.GetObject<CryptoRSA> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.PKIGenerateKeys (p0);
		}

		/// <summary>
		/// Forwards p0 as the single int that the (I)V signature expects. The Java method returns
		/// nothing, so no result comes back here.
		/// </summary>
		[global::Android.Runtime.Register ("PKIGenerateKeys", "(I)V", "GetPKIGenerateKeys_IHandler")]
		public virtual void PKIGenerateKeys (int p0)
		{
			if (id_PKIGenerateKeys_I == global::System.IntPtr.Zero)
				id_PKIGenerateKeys_I = global::Android.Runtime.JNIEnv.GetMethodID (class_ref, "PKIGenerateKeys", "(I)V");
			try {
				global::Android.Runtime.JValue[] __args = new global::Android.Runtime.JValue [1];
				__args [0] = new global::Android.Runtime.JValue (p0);
				if (GetType () == ThresholdType)
					global::Android.Runtime.JNIEnv.CallVoidMethod (Handle, id_PKIGenerateKeys_I, __args);
				else
					global::Android.Runtime.JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, global::Android.Runtime.JNIEnv.GetMethodID (ThresholdClass, "PKIGenerateKeys", "(I)V"), __args);
			} finally {
			}
		}
	}

	[global::Android.Runtime.Register ("dbkeyprot/droid/specific/PRNGFixes", DoNotGenerateAcw = true)]
	public sealed partial class PRNGFixes : global::Java.Lang.Object {
		/// <summary>
		/// Cached Java class reference for PRNGFixes, filled on the first read of class_ref.
		/// </summary>
		internal static global::System.IntPtr java_class_handle;
		static global::System.IntPtr id_apply;

		/// <summary>
		/// The only constructor is internal and wraps an existing Java object, so managed code
		/// reaches PRNGFixes through the static Apply. The class is sealed, so it has no handlers
		/// for overrides.
		/// </summary>
		internal PRNGFixes (global::System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		internal static global::System.IntPtr class_ref {
			get {
				return global::Android.Runtime.JNIEnv.FindClass ("dbkeyprot/droid/specific/PRNGFixes", ref java_class_handle);
			}
		}

		protected override global::System.IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (PRNGFixes); }
		}

		/// <summary>
		/// A static method cannot be overridden, so there is no connector and no virtual/nonvirtual
		/// split. The static method ID is cached and invoked on the class itself.
		/// </summary>
		[global::Android.Runtime.Register ("apply", "()V", "")]
		public static void Apply ()
		{
			if (id_apply == global::System.IntPtr.Zero)
				id_apply = global::Android.Runtime.JNIEnv.GetStaticMethodID (class_ref, "apply", "()V");
			try {
				global::Android.Runtime.JNIEnv.CallStaticVoidMethod (class_ref, id_apply);
			} finally {
			}
		}

		[global::Android.Runtime.Register ("dbkeyprot/droid/specific/PRNGFixes$LinuxPRNGSecureRandom", DoNotGenerateAcw = true)]
		public partial class LinuxPRNGSecureRandom : global::Java.Security.SecureRandomSpi {
			/// <summary>
			/// Cached class reference and method IDs for the nested Java class
			/// PRNGFixes$LinuxPRNGSecureRandom. The $ in the class name marks a nested class.
			/// </summary>
			internal static global::System.IntPtr java_class_handle;
			static global::System.IntPtr id_ctor;
			/// <summary>
			/// Callback delegates and method IDs for the three SecureRandomSpi engine methods this
			/// wrapper binds.
			/// </summary>
			static global::System.Delegate cb_engineGenerateSeed_I;
			static global::System.IntPtr id_engineGenerateSeed_I;
			static global::System.Delegate cb_engineNextBytes_arrayB;
			static global::System.IntPtr id_engineNextBytes_arrayB;
			static global::System.Delegate cb_engineSetSeed_arrayB;
			static global::System.IntPtr id_engineSetSeed_arrayB;

			/// <summary>
			/// Wraps an existing Java LinuxPRNGSecureRandom, with transfer deciding who owns the
			/// reference.
			/// </summary>
			protected LinuxPRNGSecureRandom (global::System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			[global::Android.Runtime.Register (".ctor", "()V", "")]
			public LinuxPRNGSecureRandom () : base (global::System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
			{
				// A handle that is already set means the Java object exists, so construction stops
				// here.
				if (Handle != global::System.IntPtr.Zero)
					return;

				try {
					// A managed subclass is created from its own Java type so that Java's engine
					// calls reach its overrides.
					if (GetType () != typeof (PRNGFixes.LinuxPRNGSecureRandom)) {
						SetHandle (
								global::Android.Runtime.JNIEnv.StartCreateInstance (GetType (), "()V", new global::Android.Runtime.JValue [0]),
								global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
						global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "()V", new global::Android.Runtime.JValue [0]);
						return;
					}

					// Plain LinuxPRNGSecureRandom path, with the constructor ID cached after the
					// first use.
					if (id_ctor == global::System.IntPtr.Zero)
						id_ctor = global::Android.Runtime.JNIEnv.GetMethodID (class_ref, "<init>", "()V");
					SetHandle (
							global::Android.Runtime.JNIEnv.StartCreateInstance (class_ref, id_ctor, new global::Android.Runtime.JValue [0]),
							global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
					global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor, new global::Android.Runtime.JValue [0]);
				} finally {
				}
			}

			/// <summary>
			/// Resolves the nested Java class by name only while java_class_handle is still zero.
			/// </summary>
			internal static global::System.IntPtr class_ref {
				get {
					return global::Android.Runtime.JNIEnv.FindClass ("dbkeyprot/droid/specific/PRNGFixes$LinuxPRNGSecureRandom", ref java_class_handle);
				}
			}

			protected override global::System.IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (PRNGFixes.LinuxPRNGSecureRandom); }
			}

			/// <summary>
			/// Connector for engineGenerateSeed, building and caching the callback delegate.
			/// </summary>
			static global::System.Delegate GetEngineGenerateSeed_IHandler ()
			{
				if (cb_engineGenerateSeed_I == null)
					cb_engineGenerateSeed_I = global::Android.Runtime.JNINativeWrapper.CreateDelegate ((global::System.Func<global::System.IntPtr, global::System.IntPtr, int, global::System.IntPtr>) n_EngineGenerateSeed_I);
				return cb_engineGenerateSeed_I;
			}

			/// <summary>
			/// Java asks a managed override for p0 seed bytes. The managed result is returned as a
			/// new Java array.
			/// </summary>
			static global::System.IntPtr n_EngineGenerateSeed_I (global::System.IntPtr jnienv, global::System.IntPtr native__this, int p0)
			{
				PRNGFixes.LinuxPRNGSecureRandom __this = global::Java.Lang.Object.GetObject<PRNGFixes.LinuxPRNGSecureRandom> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
				return global::Android.Runtime.JNIEnv.NewArray (__this.EngineGenerateSeed (p0));
			}

			/// <summary>
			/// Overrides the SecureRandomSpi hook by calling this class's Java engineGenerateSeed
			/// with p0, the number of seed bytes requested, and copying the returned Java array
			/// into managed memory.
			/// </summary>
			[global::Android.Runtime.Register ("engineGenerateSeed", "(I)[B", "GetEngineGenerateSeed_IHandler")]
			protected override byte[] EngineGenerateSeed (int p0)
			{
				if (id_engineGenerateSeed_I == global::System.IntPtr.Zero)
					id_engineGenerateSeed_I = global::Android.Runtime.JNIEnv.GetMethodID (class_ref, "engineGenerateSeed", "(I)[B");
				try {
					global::Android.Runtime.JValue[] __args = new global::Android.Runtime.JValue [1];
					__args [0] = new global::Android.Runtime.JValue (p0);
					byte[] __ret;
					if (GetType () == ThresholdType)
						__ret = (byte[]) global::Android.Runtime.JNIEnv.GetArray (global::Android.Runtime.JNIEnv.CallObjectMethod (Handle, id_engineGenerateSeed_I, __args), global::Android.Runtime.JniHandleOwnership.TransferLocalRef, typeof (byte));
					else
						__ret = (byte[]) global::Android.Runtime.JNIEnv.GetArray (global::Android.Runtime.JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, global::Android.Runtime.JNIEnv.GetMethodID (ThresholdClass, "engineGenerateSeed", "(I)[B"), __args), global::Android.Runtime.JniHandleOwnership.TransferLocalRef, typeof (byte));
					return __ret;
				} finally {
				}
			}

			/// <summary>
			/// Connector for engineNextBytes, building and caching the callback delegate.
			/// </summary>
			static global::System.Delegate GetEngineNextBytes_arrayBHandler ()
			{
				if (cb_engineNextBytes_arrayB == null)
					cb_engineNextBytes_arrayB = global::Android.Runtime.JNINativeWrapper.CreateDelegate ((global::System.Action<global::System.IntPtr, global::System.IntPtr, global::System.IntPtr>) n_EngineNextBytes_arrayB);
				return cb_engineNextBytes_arrayB;
			}

			/// <summary>
			/// The managed override fills p0 in place, so the copy back into native_p0 is what
			/// delivers the bytes to the Java caller. Without it, Java would see its array
			/// unchanged.
			/// </summary>
			static void n_EngineNextBytes_arrayB (global::System.IntPtr jnienv, global::System.IntPtr native__this, global::System.IntPtr native_p0)
			{
				PRNGFixes.LinuxPRNGSecureRandom __this = global::Java.Lang.Object.GetObject<PRNGFixes.LinuxPRNGSecureRandom> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
				byte[] p0 = (byte[]) global::Android.Runtime.JNIEnv.GetArray (native_p0, global::Android.Runtime.JniHandleOwnership.DoNotTransfer, typeof (byte));
				__this.EngineNextBytes (p0);
				if (p0 != null)
					global::Android.Runtime.JNIEnv.CopyArray (p0, native_p0);
			}

			/// <summary>
			/// Has Java's engineNextBytes fill p0, the array the caller supplied.
			/// </summary>
			[global::Android.Runtime.Register ("engineNextBytes", "([B)V", "GetEngineNextBytes_arrayBHandler")]
			protected override void EngineNextBytes (byte[] p0)
			{
				if (id_engineNextBytes_arrayB == global::System.IntPtr.Zero)
					id_engineNextBytes_arrayB = global::Android.Runtime.JNIEnv.GetMethodID (class_ref, "engineNextBytes", "([B)V");
				// The Java array starts as a copy of p0. The bytes Java writes into it reach p0
				// only through the CopyArray in the finally block.
				global::System.IntPtr native_p0 = global::Android.Runtime.JNIEnv.NewArray (p0);
				try {
					global::Android.Runtime.JValue[] __args = new global::Android.Runtime.JValue [1];
					__args [0] = new global::Android.Runtime.JValue (native_p0);
					if (GetType () == ThresholdType)
						global::Android.Runtime.JNIEnv.CallVoidMethod (Handle, id_engineNextBytes_arrayB, __args);
					else
						global::Android.Runtime.JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, global::Android.Runtime.JNIEnv.GetMethodID (ThresholdClass, "engineNextBytes", "([B)V"), __args);
				} finally {
					if (p0 != null) {
						global::Android.Runtime.JNIEnv.CopyArray (native_p0, p0);
						global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
					}
				}
			}

			/// <summary>
			/// Connector for engineSetSeed, building and caching the callback delegate.
			/// </summary>
			static global::System.Delegate GetEngineSetSeed_arrayBHandler ()
			{
				if (cb_engineSetSeed_arrayB == null)
					cb_engineSetSeed_arrayB = global::Android.Runtime.JNINativeWrapper.CreateDelegate ((global::System.Action<global::System.IntPtr, global::System.IntPtr, global::System.IntPtr>) n_EngineSetSeed_arrayB);
				return cb_engineSetSeed_arrayB;
			}

			/// <summary>
			/// Seed bytes go from Java to the managed override. The copy back follows the same
			/// pattern as the other array callbacks.
			/// </summary>
			static void n_EngineSetSeed_arrayB (global::System.IntPtr jnienv, global::System.IntPtr native__this, global::System.IntPtr native_p0)
			{
				PRNGFixes.LinuxPRNGSecureRandom __this = global::Java.Lang.Object.GetObject<PRNGFixes.LinuxPRNGSecureRandom> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
				byte[] p0 = (byte[]) global::Android.Runtime.JNIEnv.GetArray (native_p0, global::Android.Runtime.JniHandleOwnership.DoNotTransfer, typeof (byte));
				__this.EngineSetSeed (p0);
				if (p0 != null)
					global::Android.Runtime.JNIEnv.CopyArray (p0, native_p0);
			}

			/// <summary>
			/// Passes the seed bytes in p0 to Java engineSetSeed as a new Java array.
			/// </summary>
			[global::Android.Runtime.Register ("engineSetSeed", "([B)V", "GetEngineSetSeed_arrayBHandler")]
			protected override void EngineSetSeed (byte[] p0)
			{
				if (id_engineSetSeed_arrayB == global::System.IntPtr.Zero)
					id_engineSetSeed_arrayB = global::Android.Runtime.JNIEnv.GetMethodID (class_ref, "engineSetSeed", "([B)V");
				global::System.IntPtr native_p0 = global::Android.Runtime.JNIEnv.NewArray (p0);
				try {
					global::Android.Runtime.JValue[] __args = new global::Android.Runtime.JValue [1];
					__args [0] = new global::Android.Runtime.JValue (native_p0);
					if (GetType () == ThresholdType)
						global::Android.Runtime.JNIEnv.CallVoidMethod (Handle, id_engineSetSeed_arrayB, __args);
					else
						global::Android.Runtime.JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, global::Android.Runtime.JNIEnv.GetMethodID (ThresholdClass, "engineSetSeed", "([B)V"), __args);
				} finally {
					// Copies any change back into p0 before releasing the local reference. A null
					// seed skips both steps.
					if (p0 != null) {
						global::Android.Runtime.JNIEnv.CopyArray (native_p0, p0);
						global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
					}
				}
			}
		}

		/// <summary>
		/// Binds the nested Java provider class. Only constructors are bound, so this wrapper adds
		/// no methods of its own beyond those inherited from Provider.
		/// </summary>
		[global::Android.Runtime.Register ("dbkeyprot/droid/specific/PRNGFixes$LinuxPRNGSecureRandomProvider", DoNotGenerateAcw = true)]
		public class LinuxPRNGSecureRandomProvider : global::Java.Security.Provider {
			internal static global::System.IntPtr java_class_handle;
			static global::System.IntPtr id_ctor;

			/// <summary>
			/// Wraps an existing Java provider instance.
			/// </summary>
			protected LinuxPRNGSecureRandomProvider (global::System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			[global::Android.Runtime.Register (".ctor", "()V", "")]
			public LinuxPRNGSecureRandomProvider () : base (global::System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
			{
				// A handle that is already set means the Java object exists, so no new instance is
				// created.
				if (Handle != global::System.IntPtr.Zero)
					return;

				try {
					// A managed subclass is created from its own Java type, and a plain instance
					// from class_ref with the cached constructor ID.
					if (GetType () != typeof (PRNGFixes.LinuxPRNGSecureRandomProvider)) {
						SetHandle (
								global::Android.Runtime.JNIEnv.StartCreateInstance (GetType (), "()V", new global::Android.Runtime.JValue [0]),
								global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
						global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "()V", new global::Android.Runtime.JValue [0]);
						return;
					}

					if (id_ctor == global::System.IntPtr.Zero)
						id_ctor = global::Android.Runtime.JNIEnv.GetMethodID (class_ref, "<init>", "()V");
					SetHandle (
							global::Android.Runtime.JNIEnv.StartCreateInstance (class_ref, id_ctor, new global::Android.Runtime.JValue [0]),
							global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
					global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor, new global::Android.Runtime.JValue [0]);
				} finally {
				}
			}

			/// <summary>
			/// Resolves the nested provider class by name once, then reuses the stored reference.
			/// </summary>
			internal static global::System.IntPtr class_ref {
				get {
					return global::Android.Runtime.JNIEnv.FindClass ("dbkeyprot/droid/specific/PRNGFixes$LinuxPRNGSecureRandomProvider", ref java_class_handle);
				}
			}

			protected override global::System.IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (PRNGFixes.LinuxPRNGSecureRandomProvider); }
			}
		}
	}

	[global::Android.Runtime.Register ("dbkeyprot/droid/specific/PasswordCheck", DoNotGenerateAcw = true)]
	public partial class PasswordCheck : global::Java.Lang.Object {
		/// <summary>
		/// Cached class reference, constructor ID, and the callback delegate and method ID for
		/// IsPhoneLockSet.
		/// </summary>
		internal static global::System.IntPtr java_class_handle;
		static global::System.IntPtr id_ctor;
		static global::System.Delegate cb_IsPhoneLockSet_Landroid_content_Context_;
		static global::System.IntPtr id_IsPhoneLockSet_Landroid_content_Context_;

		/// <summary>
		/// Wraps an existing Java PasswordCheck, with transfer deciding who owns the reference.
		/// </summary>
		protected PasswordCheck (global::System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public PasswordCheck () : base (global::System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			// A handle that is already set means the Java object exists, so construction stops
			// here.
			if (Handle != global::System.IntPtr.Zero)
				return;

			try {
				// A managed subclass is created from its own Java type so that IsPhoneLockSet
				// overrides are reachable from Java.
				if (GetType () != typeof (PasswordCheck)) {
					SetHandle (
							global::Android.Runtime.JNIEnv.StartCreateInstance (GetType (), "()V", new global::Android.Runtime.JValue [0]),
							global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
					global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "()V", new global::Android.Runtime.JValue [0]);
					return;
				}

				if (id_ctor == global::System.IntPtr.Zero)
					id_ctor = global::Android.Runtime.JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				SetHandle (
						global::Android.Runtime.JNIEnv.StartCreateInstance (class_ref, id_ctor, new global::Android.Runtime.JValue [0]),
						global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor, new global::Android.Runtime.JValue [0]);
			} finally {
			}
		}

		/// <summary>
		/// Resolves the PasswordCheck class by name only while java_class_handle is still zero.
		/// </summary>
		internal static global::System.IntPtr class_ref {
			get {
				return global::Android.Runtime.JNIEnv.FindClass ("dbkeyprot/droid/specific/PasswordCheck", ref java_class_handle);
			}
		}

		protected override global::System.IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (PasswordCheck); }
		}

		/// <summary>
		/// Connector for IsPhoneLockSet, building and caching the callback delegate.
		/// </summary>
		static global::System.Delegate GetIsPhoneLockSet_Landroid_content_Context_Handler ()
		{
			if (cb_IsPhoneLockSet_Landroid_content_Context_ == null)
				cb_IsPhoneLockSet_Landroid_content_Context_ = global::Android.Runtime.JNINativeWrapper.CreateDelegate ((global::System.Func<global::System.IntPtr, global::System.IntPtr, global::System.IntPtr, bool>) n_IsPhoneLockSet_Landroid_content_Context_);
			return cb_IsPhoneLockSet_Landroid_content_Context_;
		}

		/// <summary>
		/// Java passes an android.content.Context. GetObject turns its handle into the matching
		/// managed Context wrapper, without taking the reference, before the virtual call runs.
		/// </summary>
		static bool n_IsPhoneLockSet_Landroid_content_Context_ (global::System.IntPtr jnienv, global::System.IntPtr native__this, global::System.IntPtr native_p0)
		{
			PasswordCheck __this = global::Java.Lang.Object.GetObject<PasswordCheck> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Android.Content.Context p0 = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_p0, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.IsPhoneLockSet (p0);
			return __ret;
		}

		/// <summary>
		/// Calls Java IsPhoneLockSet with the Context and returns its boolean result. Z in the
		/// signature is the JNI code for boolean.
		/// </summary>
		[global::Android.Runtime.Register ("IsPhoneLockSet", "(Landroid/content/Context;)Z", "GetIsPhoneLockSet_Landroid_content_Context_Handler")]
		public virtual bool IsPhoneLockSet (global::Android.Content.Context p0)
		{
			if (id_IsPhoneLockSet_Landroid_content_Context_ == global::System.IntPtr.Zero)
				id_IsPhoneLockSet_Landroid_content_Context_ = global::Android.Runtime.JNIEnv.GetMethodID (class_ref, "IsPhoneLockSet", "(Landroid/content/Context;)Z");
			try {
				global::Android.Runtime.JValue[] __args = new global::Android.Runtime.JValue [1];
				// The Context is passed as an object reference through its JValue, with no copy of
				// the object made.
				__args [0] = new global::Android.Runtime.JValue (p0);
				if (GetType () == ThresholdType)
					return global::Android.Runtime.JNIEnv.CallBooleanMethod (Handle, id_IsPhoneLockSet_Landroid_content_Context_, __args);
				else
					return global::Android.Runtime.JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, global::Android.Runtime.JNIEnv.GetMethodID (ThresholdClass, "IsPhoneLockSet", "(Landroid/content/Context;)Z"), __args);
			} finally {
			}
		}
	}
}
namespace Java.Interop {
	/// <summary>
	/// Entry point through which the type manager learns the Java-to-managed package mappings for
	/// this assembly.
	/// </summary>
	internal class __TypeRegistrations {
		public static void RegisterPackages ()
		{
			// Both arrays are empty, so this call registers no package names and no converters.
			global::Java.Interop.TypeManager.RegisterPackages (
					new string [0],
					new global::System.Converter<string, global::System.Type> [0]);
		}

		/// <summary>
		/// Turns a Java type name into a managed Type using the given mapping table. It returns
		/// null when the table has no entry, and Type.GetType also yields null when the mapped name
		/// cannot be loaded.
		/// </summary>
		static global::System.Type Lookup (string[] mappings, string javaType)
		{
			string managedType = global::Java.Interop.TypeManager.LookupTypeMapping (mappings, javaType);
			if (managedType == null)
				return null;
			return global::System.Type.GetType (managedType);
		}
	}
}
