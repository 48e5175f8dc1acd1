/*
 * Lets managed code create, configure and drive the Java class fm/audio/AndroidCapturer: its
 * properties, Initialize, Start, Stop, Destroy and GetDeviceNames. Each instance member looks up
 * its JNI method ID once, caches it in a static field, and calls the Java method on this object's
 * Handle. The call is virtual when the runtime type is exactly AndroidCapturer and nonvirtual
 * otherwise. Each cb_ delegate and n_ method pair carries calls the other way: Java calls a
 * registered native stub, which finds the managed peer and forwards to the same managed member, so
 * a managed override is reached from Java. The static Default* properties call static Java methods
 * on the class reference, and every lookup goes through class_ref.
 */
using System;
using Android.Runtime;
using Java.Lang;
namespace VALMEBEX.Audio {
	[global::Android.Runtime.Register ("fm/audio/AndroidCapturer", DoNotGenerateAcw=true)]
	public partial class AndroidCapturer : global::Java.Lang.Object {
		/// <summary>
		/// JNI class reference that FindClass fills in through the ref argument; it stays
		/// IntPtr.Zero until class_ref is first read, and every instance and static member then
		/// shares it.
		/// </summary>
		internal static IntPtr java_class_handle;

		/// <summary>
		/// Used by the runtime to wrap a Java object that already exists, so no Java constructor
		/// runs; transfer says whether this wrapper takes over the JNI reference it is given or
		/// leaves it with the caller.
		/// </summary>
		protected AndroidCapturer (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// FindClass searches for the class only while java_class_handle is zero and returns the
		/// cached reference afterwards, so every method ID lookup and static call below pays for
		/// the class search at most once.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				// If the Java class cannot be found at run time, this lookup fails, and so does
				// every member below, since they all start from class_ref.
				return JNIEnv.FindClass ("fm/audio/AndroidCapturer", ref java_class_handle);
			}
		}

		/// <summary>
		/// The Java class whose own implementation the nonvirtual branches call when the managed
		/// object is a subclass; it is the same class reference that class_ref returns.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Each instance member compares GetType() with this value; equality means the object is
		/// exactly AndroidCapturer, so a plain virtual Java call cannot come back into a managed
		/// override.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (AndroidCapturer); }
		}

		/// <summary>
		/// Callback delegate for Java's getAudioSource; it is built on first request and then
		/// reused, so native registration always receives the same delegate object.
		/// </summary>
		static Delegate cb_getAudioSource;
#pragma warning disable 0169
		/// <summary>
		/// The Register attribute on the AudioSource getter names this method, so the runtime calls
		/// it when it binds Java's getAudioSource to managed code for a Java subclass;
		/// CreateDelegate wraps n_GetAudioSource so it can be called from native code.
		/// </summary>
		static Delegate GetGetAudioSourceHandler ()
		{
			if (cb_getAudioSource == null)
				cb_getAudioSource = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetAudioSource);
			return cb_getAudioSource;
		}

		/// <summary>
		/// Entry point when Java calls getAudioSource on a peer of a managed subclass; jnienv and
		/// native__this are raw JNI pointers supplied by that call.
		/// </summary>
		static int n_GetAudioSource (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer finds the managed peer without taking ownership of native__this,
			// because that local reference belongs to the JNI call frame and is released when the
			// call returns.
			global::VALMEBEX.Audio.AndroidCapturer __this = global::Java.Lang.Object.GetObject<global::VALMEBEX.Audio.AndroidCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Reading the virtual property here lets a managed override supply the value that Java
			// receives.
			return __this.AudioSource;
		}
#pragma warning restore 0169

		static Delegate cb_setAudioSource_I;
#pragma warning disable 0169
		/// <summary>
		/// Named by the Register attribute on the AudioSource setter; it creates the delegate once,
		/// in the same way as the getter handler above.
		/// </summary>
		static Delegate GetSetAudioSource_IHandler ()
		{
			if (cb_setAudioSource_I == null)
				cb_setAudioSource_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetAudioSource_I);
			return cb_setAudioSource_I;
		}

		/// <summary>
		/// Java passes the new value as p0, a jint that arrives here as a C# int; the stub hands it
		/// to the managed setter unchanged.
		/// </summary>
		static void n_SetAudioSource_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::VALMEBEX.Audio.AndroidCapturer __this = global::Java.Lang.Object.GetObject<global::VALMEBEX.Audio.AndroidCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.AudioSource = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID of the instance method getAudioSource; IntPtr.Zero means it has not been
		/// looked up yet.
		/// </summary>
		static IntPtr id_getAudioSource;
		public virtual unsafe int AudioSource {
			// Metadata.xml XPath method reference: path="/api/package[@name='fm.audio']/class[@name='AndroidCapturer']/method[@name='getAudioSource' and count(parameter)=0]"
			[Register ("getAudioSource", "()I", "GetGetAudioSourceHandler")]
			get {
				// The lookup runs only on first use; later reads reuse the cached ID, which stays
				// valid while the class stays loaded.
				if (id_getAudioSource == IntPtr.Zero)
					id_getAudioSource = JNIEnv.GetMethodID (class_ref, "getAudioSource", "()I");

				try {
					// Example: a subclass overrides AudioSource and calls base.AudioSource.
					// GetType() is the subclass, so this test fails and the nonvirtual branch runs
					// Java's own getAudioSource. A virtual call would let Java dispatch back
					// through n_GetAudioSource into the override, and that would recurse without
					// end. The nonvirtual branch looks up its method ID on every call instead of
					// using the cached one.
					if (GetType () == ThresholdType)
						return JNIEnv.CallIntMethod (Handle, id_getAudioSource);
					else
						return JNIEnv.CallNonvirtualIntMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getAudioSource", "()I"));
				} finally {
				}
			}
			// The setter caches its ID in id_setAudioSource_I, which is declared after the
			// property; the position of a static field has no effect on its use.
			[Register ("setAudioSource", "(I)V", "GetSetAudioSource_IHandler")]
			set {
				if (id_setAudioSource_I == IntPtr.Zero)
					id_setAudioSource_I = JNIEnv.GetMethodID (class_ref, "setAudioSource", "(I)V");

				try {
					// One JValue on the stack holds the single int argument; it lives only until
					// the setter returns, which is long enough because the Java call completes
					// before then.
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (value);
					// The same exact-type test as the getter, so base.AudioSource = x in a
					// subclass reaches Java's setter and does not loop back into the override.
					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod (Handle, id_setAudioSource_I, __args);
					else
						JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setAudioSource", "(I)V"), __args);
				} finally {
				}
			}
		}

		/// <summary>
		/// Cached method ID of setAudioSource(int); zero until the setter first runs.
		/// </summary>
		static IntPtr id_setAudioSource_I;

		/// <summary>
		/// Callback delegate for Java's getChannels; Channels has a getter only, so there is no
		/// matching setter delegate.
		/// </summary>
		static Delegate cb_getChannels;
#pragma warning disable 0169
		static Delegate GetGetChannelsHandler ()
		{
			if (cb_getChannels == null)
				cb_getChannels = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetChannels);
			return cb_getChannels;
		}

		/// <summary>
		/// Forwards Java's getChannels to the managed Channels getter, so an override decides what
		/// Java sees.
		/// </summary>
		static int n_GetChannels (IntPtr jnienv, IntPtr native__this)
		{
			global::VALMEBEX.Audio.AndroidCapturer __this = global::Java.Lang.Object.GetObject<global::VALMEBEX.Audio.AndroidCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.Channels;
		}
#pragma warning restore 0169

		static IntPtr id_getChannels;
		/// <summary>
		/// Read-only here: Channels binds only getChannels, unlike DesiredChannels further down,
		/// which binds both a getter and a setter.
		/// </summary>
		public virtual unsafe int Channels {
			// Metadata.xml XPath method reference: path="/api/package[@name='fm.audio']/class[@name='AndroidCapturer']/method[@name='getChannels' and count(parameter)=0]"
			[Register ("getChannels", "()I", "GetGetChannelsHandler")]
			get {
				if (id_getChannels == IntPtr.Zero)
					id_getChannels = JNIEnv.GetMethodID (class_ref, "getChannels", "()I");

				try {
					// A virtual call for exact instances and a nonvirtual call to the Java base
					// for subclasses, for the reason traced on AudioSource.
					if (GetType () == ThresholdType)
						return JNIEnv.CallIntMethod (Handle, id_getChannels);
					else
						return JNIEnv.CallNonvirtualIntMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getChannels", "()I"));
				} finally {
				}
			}
		}

		/// <summary>
		/// Callback delegate for getClockRate, built lazily in the same way as the others.
		/// </summary>
		static Delegate cb_getClockRate;
#pragma warning disable 0169
		static Delegate GetGetClockRateHandler ()
		{
			if (cb_getClockRate == null)
				cb_getClockRate = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetClockRate);
			return cb_getClockRate;
		}

		/// <summary>
		/// Returns the managed ClockRate to Java as a jint.
		/// </summary>
		static int n_GetClockRate (IntPtr jnienv, IntPtr native__this)
		{
			global::VALMEBEX.Audio.AndroidCapturer __this = global::Java.Lang.Object.GetObject<global::VALMEBEX.Audio.AndroidCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.ClockRate;
		}
#pragma warning restore 0169

		static IntPtr id_getClockRate;
		/// <summary>
		/// A getter-only int property, bound to getClockRate with the signature ()I.
		/// </summary>
		public virtual unsafe int ClockRate {
			// Metadata.xml XPath method reference: path="/api/package[@name='fm.audio']/class[@name='AndroidCapturer']/method[@name='getClockRate' and count(parameter)=0]"
			[Register ("getClockRate", "()I", "GetGetClockRateHandler")]
			get {
				// The ID is cached in id_getClockRate after the first lookup.
				if (id_getClockRate == IntPtr.Zero)
					id_getClockRate = JNIEnv.GetMethodID (class_ref, "getClockRate", "()I");

				try {
					if (GetType () == ThresholdType)
						return JNIEnv.CallIntMethod (Handle, id_getClockRate);
					else
						return JNIEnv.CallNonvirtualIntMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getClockRate", "()I"));
				} finally {
				}
			}
		}

		/// <summary>
		/// Static method IDs come from GetStaticMethodID; an ID from GetMethodID cannot be used
		/// with the CallStatic* functions.
		/// </summary>
		static IntPtr id_getDefaultAudioSource;
		/// <summary>
		/// Static property: no instance or Handle is involved, so its value does not belong to any
		/// one AndroidCapturer object.
		/// </summary>
		public static unsafe int DefaultAudioSource {
			// Metadata.xml XPath method reference: path="/api/package[@name='fm.audio']/class[@name='AndroidCapturer']/method[@name='getDefaultAudioSource' and count(parameter)=0]"
			[Register ("getDefaultAudioSource", "()I", "GetGetDefaultAudioSourceHandler")]
			get {
				if (id_getDefaultAudioSource == IntPtr.Zero)
					id_getDefaultAudioSource = JNIEnv.GetStaticMethodID (class_ref, "getDefaultAudioSource", "()I");

				try {
					// Called on class_ref with no exact-type test, because static Java methods are
					// not dispatched by instance and managed subclasses cannot override them.
					return JNIEnv.CallStaticIntMethod (class_ref, id_getDefaultAudioSource);
				} finally {
				}
			}
			// The setter passes the int to Java's static setDefaultAudioSource(int).
			[Register ("setDefaultAudioSource", "(I)V", "GetSetDefaultAudioSource_IHandler")]
			set {
				if (id_setDefaultAudioSource_I == IntPtr.Zero)
					id_setDefaultAudioSource_I = JNIEnv.GetStaticMethodID (class_ref, "setDefaultAudioSource", "(I)V");

				try {
					// A single stack JValue carries the int for the duration of the static call.
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (value);
					JNIEnv.CallStaticVoidMethod (class_ref, id_setDefaultAudioSource_I, __args);
				} finally {
				}
			}
		}

		/// <summary>
		/// Cached static method ID for setDefaultAudioSource; zero until the setter first runs.
		/// </summary>
		static IntPtr id_setDefaultAudioSource_I;

		static IntPtr id_getDefaultUseAcousticEchoCanceler;
		/// <summary>
		/// Static bool property bound to Java's getDefaultUseAcousticEchoCanceler and
		/// setDefaultUseAcousticEchoCanceler with the signatures ()Z and (Z)V.
		/// </summary>
		public static unsafe bool DefaultUseAcousticEchoCanceler {
			// Metadata.xml XPath method reference: path="/api/package[@name='fm.audio']/class[@name='AndroidCapturer']/method[@name='getDefaultUseAcousticEchoCanceler' and count(parameter)=0]"
			[Register ("getDefaultUseAcousticEchoCanceler", "()Z", "GetGetDefaultUseAcousticEchoCancelerHandler")]
			get {
				if (id_getDefaultUseAcousticEchoCanceler == IntPtr.Zero)
					id_getDefaultUseAcousticEchoCanceler = JNIEnv.GetStaticMethodID (class_ref, "getDefaultUseAcousticEchoCanceler", "()Z");

				try {
					// CallStaticBooleanMethod turns the Java jboolean result into a C# bool.
					return JNIEnv.CallStaticBooleanMethod (class_ref, id_getDefaultUseAcousticEchoCanceler);
				} finally {
				}
			}
			[Register ("setDefaultUseAcousticEchoCanceler", "(Z)V", "GetSetDefaultUseAcousticEchoCanceler_ZHandler")]
			set {
				if (id_setDefaultUseAcousticEchoCanceler_Z == IntPtr.Zero)
					id_setDefaultUseAcousticEchoCanceler_Z = JNIEnv.GetStaticMethodID (class_ref, "setDefaultUseAcousticEchoCanceler", "(Z)V");

				try {
					JValue* __args = stackalloc JValue [1];
					// JValue(bool) passes the value to Java as a jboolean.
					__args [0] = new JValue (value);
					JNIEnv.CallStaticVoidMethod (class_ref, id_setDefaultUseAcousticEchoCanceler_Z, __args);
				} finally {
				}
			}
		}

		static IntPtr id_setDefaultUseAcousticEchoCanceler_Z;

		static IntPtr id_getDefaultUseAutomaticGainControl;
		/// <summary>
		/// Static bool property for automatic gain control, with the same pattern as the echo
		/// canceler default: the ID is looked up lazily, then the static method is called on
		/// class_ref.
		/// </summary>
		public static unsafe bool DefaultUseAutomaticGainControl {
			// Metadata.xml XPath method reference: path="/api/package[@name='fm.audio']/class[@name='AndroidCapturer']/method[@name='getDefaultUseAutomaticGainControl' and count(parameter)=0]"
			[Register ("getDefaultUseAutomaticGainControl", "()Z", "GetGetDefaultUseAutomaticGainControlHandler")]
			get {
				if (id_getDefaultUseAutomaticGainControl == IntPtr.Zero)
					id_getDefaultUseAutomaticGainControl = JNIEnv.GetStaticMethodID (class_ref, "getDefaultUseAutomaticGainControl", "()Z");

				try {
					return JNIEnv.CallStaticBooleanMethod (class_ref, id_getDefaultUseAutomaticGainControl);
				} finally {
				}
			}
			[Register ("setDefaultUseAutomaticGainControl", "(Z)V", "GetSetDefaultUseAutomaticGainControl_ZHandler")]
			set {
				if (id_setDefaultUseAutomaticGainControl_Z == IntPtr.Zero)
					id_setDefaultUseAutomaticGainControl_Z = JNIEnv.GetStaticMethodID (class_ref, "setDefaultUseAutomaticGainControl", "(Z)V");

				try {
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (value);
					// The setter sends the flag to Java's static
					// setDefaultUseAutomaticGainControl.
					JNIEnv.CallStaticVoidMethod (class_ref, id_setDefaultUseAutomaticGainControl_Z, __args);
				} finally {
				}
			}
		}

		static IntPtr id_setDefaultUseAutomaticGainControl_Z;

		static IntPtr id_getDefaultUseNoiseSuppressor;
		/// <summary>
		/// Static bool property for noise suppression, read and written through static Java methods
		/// on the class.
		/// </summary>
		public static unsafe bool DefaultUseNoiseSuppressor {
			// Metadata.xml XPath method reference: path="/api/package[@name='fm.audio']/class[@name='AndroidCapturer']/method[@name='getDefaultUseNoiseSuppressor' and count(parameter)=0]"
			[Register ("getDefaultUseNoiseSuppressor", "()Z", "GetGetDefaultUseNoiseSuppressorHandler")]
			get {
				if (id_getDefaultUseNoiseSuppressor == IntPtr.Zero)
					id_getDefaultUseNoiseSuppressor = JNIEnv.GetStaticMethodID (class_ref, "getDefaultUseNoiseSuppressor", "()Z");

				try {
					return JNIEnv.CallStaticBooleanMethod (class_ref, id_getDefaultUseNoiseSuppressor);
				} finally {
				}
			}
			[Register ("setDefaultUseNoiseSuppressor", "(Z)V", "GetSetDefaultUseNoiseSuppressor_ZHandler")]
			set {
				if (id_setDefaultUseNoiseSuppressor_Z == IntPtr.Zero)
					id_setDefaultUseNoiseSuppressor_Z = JNIEnv.GetStaticMethodID (class_ref, "setDefaultUseNoiseSuppressor", "(Z)V");

				try {
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (value);
					// The flag is written through the static setter; the ID was looked up once
					// into id_setDefaultUseNoiseSuppressor_Z.
					JNIEnv.CallStaticVoidMethod (class_ref, id_setDefaultUseNoiseSuppressor_Z, __args);
				} finally {
				}
			}
		}

		static IntPtr id_setDefaultUseNoiseSuppressor_Z;

		/// <summary>
		/// Callback delegate for getDesiredChannels; together with the setter delegate below, it
		/// lets Java reach both accessors of a managed override.
		/// </summary>
		static Delegate cb_getDesiredChannels;
#pragma warning disable 0169
		static Delegate GetGetDesiredChannelsHandler ()
		{
			if (cb_getDesiredChannels == null)
				cb_getDesiredChannels = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetDesiredChannels);
			return cb_getDesiredChannels;
		}

		/// <summary>
		/// Forwards Java's getDesiredChannels to the managed getter.
		/// </summary>
		static int n_GetDesiredChannels (IntPtr jnienv, IntPtr native__this)
		{
			global::VALMEBEX.Audio.AndroidCapturer __this = global::Java.Lang.Object.GetObject<global::VALMEBEX.Audio.AndroidCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.DesiredChannels;
		}
#pragma warning restore 0169

		static Delegate cb_setDesiredChannels_I;
#pragma warning disable 0169
		static Delegate GetSetDesiredChannels_IHandler ()
		{
			if (cb_setDesiredChannels_I == null)
				cb_setDesiredChannels_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetDesiredChannels_I);
			return cb_setDesiredChannels_I;
		}

		/// <summary>
		/// Forwards Java's setDesiredChannels(int) to the managed setter, so a subclass can
		/// intercept values written from Java.
		/// </summary>
		static void n_SetDesiredChannels_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::VALMEBEX.Audio.AndroidCapturer __this = global::Java.Lang.Object.GetObject<global::VALMEBEX.Audio.AndroidCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.DesiredChannels = p0;
		}
#pragma warning restore 0169

		static IntPtr id_getDesiredChannels;
		/// <summary>
		/// Read-write int property; the getter and the setter each cache their own method ID,
		/// because the two Java methods have different names and signatures.
		/// </summary>
		public virtual unsafe int DesiredChannels {
			// Metadata.xml XPath method reference: path="/api/package[@name='fm.audio']/class[@name='AndroidCapturer']/method[@name='getDesiredChannels' and count(parameter)=0]"
			[Register ("getDesiredChannels", "()I", "GetGetDesiredChannelsHandler")]
			get {
				if (id_getDesiredChannels == IntPtr.Zero)
					id_getDesiredChannels = JNIEnv.GetMethodID (class_ref, "getDesiredChannels", "()I");

				try {
					// The exact-type test keeps base.DesiredChannels in a subclass from recursing
					// through Java back into the override.
					if (GetType () == ThresholdType)
						return JNIEnv.CallIntMethod (Handle, id_getDesiredChannels);
					else
						return JNIEnv.CallNonvirtualIntMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getDesiredChannels", "()I"));
				} finally {
				}
			}
			[Register ("setDesiredChannels", "(I)V", "GetSetDesiredChannels_IHandler")]
			set {
				if (id_setDesiredChannels_I == IntPtr.Zero)
					id_setDesiredChannels_I = JNIEnv.GetMethodID (class_ref, "setDesiredChannels", "(I)V");

				try {
					// The int goes to Java in a single JValue on the stack.
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (value);
					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod (Handle, id_setDesiredChannels_I, __args);
					else
						JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setDesiredChannels", "(I)V"), __args);
				} finally {
				}
			}
		}

		static IntPtr id_setDesiredChannels_I;

		/// <summary>
		/// Callback delegate for getDesiredClockRate.
		/// </summary>
		static Delegate cb_getDesiredClockRate;
#pragma warning disable 0169
		static Delegate GetGetDesiredClockRateHandler ()
		{
			if (cb_getDesiredClockRate == null)
				cb_getDesiredClockRate = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetDesiredClockRate);
			return cb_getDesiredClockRate;
		}

		/// <summary>
		/// Returns the managed DesiredClockRate to a Java caller.
		/// </summary>
		static int n_GetDesiredClockRate (IntPtr jnienv, IntPtr native__this)
		{
			global::VALMEBEX.Audio.AndroidCapturer __this = global::Java.Lang.Object.GetObject<global::VALMEBEX.Audio.AndroidCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.DesiredClockRate;
		}
#pragma warning restore 0169

		static Delegate cb_setDesiredClockRate_I;
#pragma warning disable 0169
		static Delegate GetSetDesiredClockRate_IHandler ()
		{
			if (cb_setDesiredClockRate_I == null)
				cb_setDesiredClockRate_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetDesiredClockRate_I);
			return cb_setDesiredClockRate_I;
		}

		/// <summary>
		/// Stores the value Java passes into the managed DesiredClockRate, so a managed override
		/// can intercept it.
		/// </summary>
		static void n_SetDesiredClockRate_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::VALMEBEX.Audio.AndroidCapturer __this = global::Java.Lang.Object.GetObject<global::VALMEBEX.Audio.AndroidCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.DesiredClockRate = p0;
		}
#pragma warning restore 0169

		static IntPtr id_getDesiredClockRate;
		/// <summary>
		/// Read-write int property bound to getDesiredClockRate and setDesiredClockRate.
		/// </summary>
		public virtual unsafe int DesiredClockRate {
			// Metadata.xml XPath method reference: path="/api/package[@name='fm.audio']/class[@name='AndroidCapturer']/method[@name='getDesiredClockRate' and count(parameter)=0]"
			[Register ("getDesiredClockRate", "()I", "GetGetDesiredClockRateHandler")]
			get {
				if (id_getDesiredClockRate == IntPtr.Zero)
					id_getDesiredClockRate = JNIEnv.GetMethodID (class_ref, "getDesiredClockRate", "()I");

				try {
					// Java's implementation is reached through a virtual call for exact instances
					// and a nonvirtual call for subclasses.
					if (GetType () == ThresholdType)
						return JNIEnv.CallIntMethod (Handle, id_getDesiredClockRate);
					else
						return JNIEnv.CallNonvirtualIntMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getDesiredClockRate", "()I"));
				} finally {
				}
			}
			[Register ("setDesiredClockRate", "(I)V", "GetSetDesiredClockRate_IHandler")]
			set {
				if (id_setDesiredClockRate_I == IntPtr.Zero)
					id_setDesiredClockRate_I = JNIEnv.GetMethodID (class_ref, "setDesiredClockRate", "(I)V");

				try {
					// Example: setting DesiredClockRate = 48000 puts 48000 into the JValue, and
					// Java's setDesiredClockRate receives 48000 as a jint.
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (value);
					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod (Handle, id_setDesiredClockRate_I, __args);
					else
						JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setDesiredClockRate", "(I)V"), __args);
				} finally {
				}
			}
		}

		static IntPtr id_setDesiredClockRate_I;

		/// <summary>
		/// Callback delegate for getDesiredDeviceNumber.
		/// </summary>
		static Delegate cb_getDesiredDeviceNumber;
#pragma warning disable 0169
		static Delegate GetGetDesiredDeviceNumberHandler ()
		{
			if (cb_getDesiredDeviceNumber == null)
				cb_getDesiredDeviceNumber = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetDesiredDeviceNumber);
			return cb_getDesiredDeviceNumber;
		}

		/// <summary>
		/// Forwards Java's getDesiredDeviceNumber to the managed getter.
		/// </summary>
		static int n_GetDesiredDeviceNumber (IntPtr jnienv, IntPtr native__this)
		{
			global::VALMEBEX.Audio.AndroidCapturer __this = global::Java.Lang.Object.GetObject<global::VALMEBEX.Audio.AndroidCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.DesiredDeviceNumber;
		}
#pragma warning restore 0169

		static Delegate cb_setDesiredDeviceNumber_I;
#pragma warning disable 0169
		static Delegate GetSetDesiredDeviceNumber_IHandler ()
		{
			if (cb_setDesiredDeviceNumber_I == null)
				cb_setDesiredDeviceNumber_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetDesiredDeviceNumber_I);
			return cb_setDesiredDeviceNumber_I;
		}

		/// <summary>
		/// Forwards Java's setDesiredDeviceNumber(int) to the managed setter.
		/// </summary>
		static void n_SetDesiredDeviceNumber_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::VALMEBEX.Audio.AndroidCapturer __this = global::Java.Lang.Object.GetObject<global::VALMEBEX.Audio.AndroidCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.DesiredDeviceNumber = p0;
		}
#pragma warning restore 0169

		static IntPtr id_getDesiredDeviceNumber;
		/// <summary>
		/// Read-write int property; this wrapper applies no range check, so whatever value is
		/// passed goes to Java unchanged.
		/// </summary>
		public virtual unsafe int DesiredDeviceNumber {
			// Metadata.xml XPath method reference: path="/api/package[@name='fm.audio']/class[@name='AndroidCapturer']/method[@name='getDesiredDeviceNumber' and count(parameter)=0]"
			[Register ("getDesiredDeviceNumber", "()I", "GetGetDesiredDeviceNumberHandler")]
			get {
				if (id_getDesiredDeviceNumber == IntPtr.Zero)
					id_getDesiredDeviceNumber = JNIEnv.GetMethodID (class_ref, "getDesiredDeviceNumber", "()I");

				try {
					// The same dispatch rule as the other instance members, which prevents
					// recursion when a subclass calls the base getter.
					if (GetType () == ThresholdType)
						return JNIEnv.CallIntMethod (Handle, id_getDesiredDeviceNumber);
					else
						return JNIEnv.CallNonvirtualIntMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getDesiredDeviceNumber", "()I"));
				} finally {
				}
			}
			[Register ("setDesiredDeviceNumber", "(I)V", "GetSetDesiredDeviceNumber_IHandler")]
			set {
				if (id_setDesiredDeviceNumber_I == IntPtr.Zero)
					id_setDesiredDeviceNumber_I = JNIEnv.GetMethodID (class_ref, "setDesiredDeviceNumber", "(I)V");

				try {
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (value);
					// The same dispatch rule for the write path.
					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod (Handle, id_setDesiredDeviceNumber_I, __args);
					else
						JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setDesiredDeviceNumber", "(I)V"), __args);
				} finally {
				}
			}
		}

		static IntPtr id_setDesiredDeviceNumber_I;

		/// <summary>
		/// Callback delegate for getDeviceNumber, which has a getter only.
		/// </summary>
		static Delegate cb_getDeviceNumber;
#pragma warning disable 0169
		static Delegate GetGetDeviceNumberHandler ()
		{
			if (cb_getDeviceNumber == null)
				cb_getDeviceNumber = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetDeviceNumber);
			return cb_getDeviceNumber;
		}

		/// <summary>
		/// Returns the managed DeviceNumber to Java.
		/// </summary>
		static int n_GetDeviceNumber (IntPtr jnienv, IntPtr native__this)
		{
			global::VALMEBEX.Audio.AndroidCapturer __this = global::Java.Lang.Object.GetObject<global::VALMEBEX.Audio.AndroidCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.DeviceNumber;
		}
#pragma warning restore 0169

		static IntPtr id_getDeviceNumber;
		/// <summary>
		/// Read-only int property, separate from the writable DesiredDeviceNumber.
		/// </summary>
		public virtual unsafe int DeviceNumber {
			// Metadata.xml XPath method reference: path="/api/package[@name='fm.audio']/class[@name='AndroidCapturer']/method[@name='getDeviceNumber' and count(parameter)=0]"
			[Register ("getDeviceNumber", "()I", "GetGetDeviceNumberHandler")]
			get {
				if (id_getDeviceNumber == IntPtr.Zero)
					id_getDeviceNumber = JNIEnv.GetMethodID (class_ref, "getDeviceNumber", "()I");

				try {
					if (GetType () == ThresholdType)
						return JNIEnv.CallIntMethod (Handle, id_getDeviceNumber);
					else
						return JNIEnv.CallNonvirtualIntMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getDeviceNumber", "()I"));
				} finally {
				}
			}
		}

		/// <summary>
		/// Callback delegate for getLabel, whose JNI return value is a jstring handle and not a
		/// primitive.
		/// </summary>
		static Delegate cb_getLabel;
#pragma warning disable 0169
		static Delegate GetGetLabelHandler ()
		{
			if (cb_getLabel == null)
				cb_getLabel = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetLabel);
			return cb_getLabel;
		}

		/// <summary>
		/// The managed string must become a Java string before it can go back through JNI;
		/// NewString builds a new Java string and returns its handle to the caller.
		/// </summary>
		static IntPtr n_GetLabel (IntPtr jnienv, IntPtr native__this)
		{
			global::VALMEBEX.Audio.AndroidCapturer __this = global::Java.Lang.Object.GetObject<global::VALMEBEX.Audio.AndroidCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.Label);
		}
#pragma warning restore 0169

		static IntPtr id_getLabel;
		/// <summary>
		/// String property read through getLabel with the signature ()Ljava/lang/String;.
		/// </summary>
		public virtual unsafe string Label {
			// Metadata.xml XPath method reference: path="/api/package[@name='fm.audio']/class[@name='AndroidCapturer']/method[@name='getLabel' and count(parameter)=0]"
			[Register ("getLabel", "()Ljava/lang/String;", "GetGetLabelHandler")]
			get {
				if (id_getLabel == IntPtr.Zero)
					id_getLabel = JNIEnv.GetMethodID (class_ref, "getLabel", "()Ljava/lang/String;");

				try {
					// CallObjectMethod returns a local reference; GetString with TransferLocalRef
					// copies the text into a managed string and releases that reference, so
					// repeated reads do not build up local references.
					if (GetType () == ThresholdType)
						return JNIEnv.GetString (JNIEnv.CallObjectMethod (Handle, id_getLabel), JniHandleOwnership.TransferLocalRef);
					else
						return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getLabel", "()Ljava/lang/String;")), JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Callback delegate for getUseAcousticEchoCanceler, returning a bool.
		/// </summary>
		static Delegate cb_getUseAcousticEchoCanceler;
#pragma warning disable 0169
		static Delegate GetGetUseAcousticEchoCancelerHandler ()
		{
			if (cb_getUseAcousticEchoCanceler == null)
				cb_getUseAcousticEchoCanceler = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_GetUseAcousticEchoCanceler);
			return cb_getUseAcousticEchoCanceler;
		}

		/// <summary>
		/// Reads the managed UseAcousticEchoCanceler, so a managed override decides what Java sees.
		/// </summary>
		static bool n_GetUseAcousticEchoCanceler (IntPtr jnienv, IntPtr native__this)
		{
			global::VALMEBEX.Audio.AndroidCapturer __this = global::Java.Lang.Object.GetObject<global::VALMEBEX.Audio.AndroidCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.UseAcousticEchoCanceler;
		}
#pragma warning restore 0169

		static Delegate cb_setUseAcousticEchoCanceler_Z;
#pragma warning disable 0169
		static Delegate GetSetUseAcousticEchoCanceler_ZHandler ()
		{
			if (cb_setUseAcousticEchoCanceler_Z == null)
				cb_setUseAcousticEchoCanceler_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetUseAcousticEchoCanceler_Z);
			return cb_setUseAcousticEchoCanceler_Z;
		}

		/// <summary>
		/// Passes the jboolean from Java, already a C# bool, to the managed setter.
		/// </summary>
		static void n_SetUseAcousticEchoCanceler_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::VALMEBEX.Audio.AndroidCapturer __this = global::Java.Lang.Object.GetObject<global::VALMEBEX.Audio.AndroidCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.UseAcousticEchoCanceler = p0;
		}
#pragma warning restore 0169

		static IntPtr id_getUseAcousticEchoCanceler;
		/// <summary>
		/// Per-instance bool property, separate from the static DefaultUseAcousticEchoCanceler,
		/// which no instance reads or writes in this wrapper.
		/// </summary>
		public virtual unsafe bool UseAcousticEchoCanceler {
			// Metadata.xml XPath method reference: path="/api/package[@name='fm.audio']/class[@name='AndroidCapturer']/method[@name='getUseAcousticEchoCanceler' and count(parameter)=0]"
			[Register ("getUseAcousticEchoCanceler", "()Z", "GetGetUseAcousticEchoCancelerHandler")]
			get {
				if (id_getUseAcousticEchoCanceler == IntPtr.Zero)
					id_getUseAcousticEchoCanceler = JNIEnv.GetMethodID (class_ref, "getUseAcousticEchoCanceler", "()Z");

				try {
					// CallBooleanMethod converts the jboolean result into a bool.
					if (GetType () == ThresholdType)
						return JNIEnv.CallBooleanMethod (Handle, id_getUseAcousticEchoCanceler);
					else
						return JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getUseAcousticEchoCanceler", "()Z"));
				} finally {
				}
			}
			[Register ("setUseAcousticEchoCanceler", "(Z)V", "GetSetUseAcousticEchoCanceler_ZHandler")]
			set {
				if (id_setUseAcousticEchoCanceler_Z == IntPtr.Zero)
					id_setUseAcousticEchoCanceler_Z = JNIEnv.GetMethodID (class_ref, "setUseAcousticEchoCanceler", "(Z)V");

				try {
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (value);
					// The same virtual or nonvirtual choice as the getter.
					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod (Handle, id_setUseAcousticEchoCanceler_Z, __args);
					else
						JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setUseAcousticEchoCanceler", "(Z)V"), __args);
				} finally {
				}
			}
		}

		static IntPtr id_setUseAcousticEchoCanceler_Z;

		/// <summary>
		/// Callback delegate for getUseAutomaticGainControl.
		/// </summary>
		static Delegate cb_getUseAutomaticGainControl;
#pragma warning disable 0169
		static Delegate GetGetUseAutomaticGainControlHandler ()
		{
			if (cb_getUseAutomaticGainControl == null)
				cb_getUseAutomaticGainControl = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_GetUseAutomaticGainControl);
			return cb_getUseAutomaticGainControl;
		}

		/// <summary>
		/// Forwards Java's getter call to the managed property.
		/// </summary>
		static bool n_GetUseAutomaticGainControl (IntPtr jnienv, IntPtr native__this)
		{
			global::VALMEBEX.Audio.AndroidCapturer __this = global::Java.Lang.Object.GetObject<global::VALMEBEX.Audio.AndroidCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.UseAutomaticGainControl;
		}
#pragma warning restore 0169

		static Delegate cb_setUseAutomaticGainControl_Z;
#pragma warning disable 0169
		static Delegate GetSetUseAutomaticGainControl_ZHandler ()
		{
			if (cb_setUseAutomaticGainControl_Z == null)
				cb_setUseAutomaticGainControl_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetUseAutomaticGainControl_Z);
			return cb_setUseAutomaticGainControl_Z;
		}

		/// <summary>
		/// Forwards Java's setter call to the managed property.
		/// </summary>
		static void n_SetUseAutomaticGainControl_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::VALMEBEX.Audio.AndroidCapturer __this = global::Java.Lang.Object.GetObject<global::VALMEBEX.Audio.AndroidCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.UseAutomaticGainControl = p0;
		}
#pragma warning restore 0169

		static IntPtr id_getUseAutomaticGainControl;
		/// <summary>
		/// Per-instance bool property for automatic gain control, with lazily cached IDs for the
		/// getter and setter.
		/// </summary>
		public virtual unsafe bool UseAutomaticGainControl {
			// Metadata.xml XPath method reference: path="/api/package[@name='fm.audio']/class[@name='AndroidCapturer']/method[@name='getUseAutomaticGainControl' and count(parameter)=0]"
			[Register ("getUseAutomaticGainControl", "()Z", "GetGetUseAutomaticGainControlHandler")]
			get {
				if (id_getUseAutomaticGainControl == IntPtr.Zero)
					id_getUseAutomaticGainControl = JNIEnv.GetMethodID (class_ref, "getUseAutomaticGainControl", "()Z");

				try {
					if (GetType () == ThresholdType)
						return JNIEnv.CallBooleanMethod (Handle, id_getUseAutomaticGainControl);
					else
						return JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getUseAutomaticGainControl", "()Z"));
				} finally {
				}
			}
			[Register ("setUseAutomaticGainControl", "(Z)V", "GetSetUseAutomaticGainControl_ZHandler")]
			set {
				if (id_setUseAutomaticGainControl_Z == IntPtr.Zero)
					id_setUseAutomaticGainControl_Z = JNIEnv.GetMethodID (class_ref, "setUseAutomaticGainControl", "(Z)V");

				try {
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (value);
					// The nonvirtual branch looks up its method ID on every call rather than using
					// id_setUseAutomaticGainControl_Z.
					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod (Handle, id_setUseAutomaticGainControl_Z, __args);
					else
						JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setUseAutomaticGainControl", "(Z)V"), __args);
				} finally {
				}
			}
		}

		static IntPtr id_setUseAutomaticGainControl_Z;

		/// <summary>
		/// Callback delegate for getUseNoiseSuppressor.
		/// </summary>
		static Delegate cb_getUseNoiseSuppressor;
#pragma warning disable 0169
		static Delegate GetGetUseNoiseSuppressorHandler ()
		{
			if (cb_getUseNoiseSuppressor == null)
				cb_getUseNoiseSuppressor = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_GetUseNoiseSuppressor);
			return cb_getUseNoiseSuppressor;
		}

		/// <summary>
		/// Returns the managed UseNoiseSuppressor value to Java.
		/// </summary>
		static bool n_GetUseNoiseSuppressor (IntPtr jnienv, IntPtr native__this)
		{
			global::VALMEBEX.Audio.AndroidCapturer __this = global::Java.Lang.Object.GetObject<global::VALMEBEX.Audio.AndroidCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.UseNoiseSuppressor;
		}
#pragma warning restore 0169

		static Delegate cb_setUseNoiseSuppressor_Z;
#pragma warning disable 0169
		static Delegate GetSetUseNoiseSuppressor_ZHandler ()
		{
			if (cb_setUseNoiseSuppressor_Z == null)
				cb_setUseNoiseSuppressor_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetUseNoiseSuppressor_Z);
			return cb_setUseNoiseSuppressor_Z;
		}

		/// <summary>
		/// Applies the value Java passes to the managed setter.
		/// </summary>
		static void n_SetUseNoiseSuppressor_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::VALMEBEX.Audio.AndroidCapturer __this = global::Java.Lang.Object.GetObject<global::VALMEBEX.Audio.AndroidCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.UseNoiseSuppressor = p0;
		}
#pragma warning restore 0169

		static IntPtr id_getUseNoiseSuppressor;
		/// <summary>
		/// Per-instance bool property bound to getUseNoiseSuppressor and setUseNoiseSuppressor.
		/// </summary>
		public virtual unsafe bool UseNoiseSuppressor {
			// Metadata.xml XPath method reference: path="/api/package[@name='fm.audio']/class[@name='AndroidCapturer']/method[@name='getUseNoiseSuppressor' and count(parameter)=0]"
			[Register ("getUseNoiseSuppressor", "()Z", "GetGetUseNoiseSuppressorHandler")]
			get {
				if (id_getUseNoiseSuppressor == IntPtr.Zero)
					id_getUseNoiseSuppressor = JNIEnv.GetMethodID (class_ref, "getUseNoiseSuppressor", "()Z");

				try {
					if (GetType () == ThresholdType)
						return JNIEnv.CallBooleanMethod (Handle, id_getUseNoiseSuppressor);
					else
						return JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getUseNoiseSuppressor", "()Z"));
				} finally {
				}
			}
			[Register ("setUseNoiseSuppressor", "(Z)V", "GetSetUseNoiseSuppressor_ZHandler")]
			set {
				if (id_setUseNoiseSuppressor_Z == IntPtr.Zero)
					id_setUseNoiseSuppressor_Z = JNIEnv.GetMethodID (class_ref, "setUseNoiseSuppressor", "(Z)V");

				try {
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (value);
					// The flag is written through the exact-type dispatch rule used elsewhere.
					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod (Handle, id_setUseNoiseSuppressor_Z, __args);
					else
						JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setUseNoiseSuppressor", "(Z)V"), __args);
				} finally {
				}
			}
		}

		static IntPtr id_setUseNoiseSuppressor_Z;

		/// <summary>
		/// Callback delegate that lets Java's destroy reach a managed override of Destroy.
		/// </summary>
		static Delegate cb_destroy;
#pragma warning disable 0169
		static Delegate GetDestroyHandler ()
		{
			if (cb_destroy == null)
				cb_destroy = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Destroy);
			return cb_destroy;
		}

		/// <summary>
		/// Forwards Java's destroy to the virtual managed Destroy.
		/// </summary>
		static void n_Destroy (IntPtr jnienv, IntPtr native__this)
		{
			global::VALMEBEX.Audio.AndroidCapturer __this = global::Java.Lang.Object.GetObject<global::VALMEBEX.Audio.AndroidCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Destroy ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached method ID of destroy with the signature ()V.
		/// </summary>
		static IntPtr id_destroy;
		// Metadata.xml XPath method reference: path="/api/package[@name='fm.audio']/class[@name='AndroidCapturer']/method[@name='destroy' and count(parameter)=0]"
		[Register ("destroy", "()V", "GetDestroyHandler")]
		public virtual unsafe void Destroy ()
		{
			if (id_destroy == IntPtr.Zero)
				id_destroy = JNIEnv.GetMethodID (class_ref, "destroy", "()V");

			try {
				// Calls Java's destroy on this object's peer; this method does not release the
				// managed wrapper or its Handle.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_destroy);
				else
					JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "destroy", "()V"));
			} finally {
			}
		}

		/// <summary>
		/// Callback delegate for getDeviceNames, whose JNI return value is an array handle.
		/// </summary>
		static Delegate cb_getDeviceNames;
#pragma warning disable 0169
		static Delegate GetGetDeviceNamesHandler ()
		{
			if (cb_getDeviceNames == null)
				cb_getDeviceNames = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetDeviceNames);
			return cb_getDeviceNames;
		}

		/// <summary>
		/// The managed string[] from GetDeviceNames is turned into a new Java String[] by NewArray,
		/// and that handle goes back to the Java caller.
		/// </summary>
		static IntPtr n_GetDeviceNames (IntPtr jnienv, IntPtr native__this)
		{
			global::VALMEBEX.Audio.AndroidCapturer __this = global::Java.Lang.Object.GetObject<global::VALMEBEX.Audio.AndroidCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewArray (__this.GetDeviceNames ());
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached method ID of getDeviceNames with the signature ()[Ljava/lang/String;.
		/// </summary>
		static IntPtr id_getDeviceNames;
		// Metadata.xml XPath method reference: path="/api/package[@name='fm.audio']/class[@name='AndroidCapturer']/method[@name='getDeviceNames' and count(parameter)=0]"
		[Register ("getDeviceNames", "()[Ljava/lang/String;", "GetGetDeviceNamesHandler")]
		public virtual unsafe global::System.String[] GetDeviceNames ()
		{
			if (id_getDeviceNames == IntPtr.Zero)
				id_getDeviceNames = JNIEnv.GetMethodID (class_ref, "getDeviceNames", "()[Ljava/lang/String;");

			try {
				// GetArray copies the Java String[] into a new managed string[], and
				// TransferLocalRef releases the array's local reference afterwards, so each call
				// returns a new array.
				if (GetType () == ThresholdType)
					return (string[]) JNIEnv.GetArray (JNIEnv.CallObjectMethod  (Handle, id_getDeviceNames), JniHandleOwnership.TransferLocalRef, typeof (string));
				else
					return (string[]) JNIEnv.GetArray (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getDeviceNames", "()[Ljava/lang/String;")), JniHandleOwnership.TransferLocalRef, typeof (string));
			} finally {
			}
		}

		/// <summary>
		/// Callback delegate for initialize(CaptureEvent), which takes one object argument.
		/// </summary>
		static Delegate cb_initialize_Lfm_audio_CaptureEvent_;
#pragma warning disable 0169
		static Delegate GetInitialize_Lfm_audio_CaptureEvent_Handler ()
		{
			if (cb_initialize_Lfm_audio_CaptureEvent_ == null)
				cb_initialize_Lfm_audio_CaptureEvent_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_Initialize_Lfm_audio_CaptureEvent_);
			return cb_initialize_Lfm_audio_CaptureEvent_;
		}

		/// <summary>
		/// native_p0 is the Java CaptureEvent handle passed by the caller.
		/// </summary>
		static void n_Initialize_Lfm_audio_CaptureEvent_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::VALMEBEX.Audio.AndroidCapturer __this = global::Java.Lang.Object.GetObject<global::VALMEBEX.Audio.AndroidCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Wraps the Java CaptureEvent as ICaptureEvent without taking ownership of its
			// reference, which stays with the JNI call frame.
			global::VALMEBEX.Audio.ICaptureEvent p0 = global::Java.Lang.Object.GetObject<global::VALMEBEX.Audio.ICaptureEvent> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.Initialize (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached method ID of initialize, keyed by its full signature (Lfm/audio/CaptureEvent;)V.
		/// </summary>
		static IntPtr id_initialize_Lfm_audio_CaptureEvent_;
		// Metadata.xml XPath method reference: path="/api/package[@name='fm.audio']/class[@name='AndroidCapturer']/method[@name='initialize' and count(parameter)=1 and parameter[1][@type='fm.audio.CaptureEvent']]"
		[Register ("initialize", "(Lfm/audio/CaptureEvent;)V", "GetInitialize_Lfm_audio_CaptureEvent_Handler")]
		public virtual unsafe void Initialize (global::VALMEBEX.Audio.ICaptureEvent p0)
		{
			if (id_initialize_Lfm_audio_CaptureEvent_ == IntPtr.Zero)
				id_initialize_Lfm_audio_CaptureEvent_ = JNIEnv.GetMethodID (class_ref, "initialize", "(Lfm/audio/CaptureEvent;)V");

			try {
				JValue* __args = stackalloc JValue [1];
				// JValue built from p0 passes the JNI handle of the event object's Java peer as
				// the single argument.
				__args [0] = new JValue (p0);
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_initialize_Lfm_audio_CaptureEvent_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "initialize", "(Lfm/audio/CaptureEvent;)V"), __args);
			} finally {
			}
		}

		/// <summary>
		/// Callback delegate for start, which returns a bool to Java.
		/// </summary>
		static Delegate cb_start;
#pragma warning disable 0169
		static Delegate GetStartHandler ()
		{
			if (cb_start == null)
				cb_start = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_Start);
			return cb_start;
		}

		/// <summary>
		/// Forwards Java's start to the managed Start and returns its result.
		/// </summary>
		static bool n_Start (IntPtr jnienv, IntPtr native__this)
		{
			global::VALMEBEX.Audio.AndroidCapturer __this = global::Java.Lang.Object.GetObject<global::VALMEBEX.Audio.AndroidCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.Start ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached method ID of start with the signature ()Z.
		/// </summary>
		static IntPtr id_start;
		// Metadata.xml XPath method reference: path="/api/package[@name='fm.audio']/class[@name='AndroidCapturer']/method[@name='start' and count(parameter)=0]"
		[Register ("start", "()Z", "GetStartHandler")]
		public virtual unsafe bool Start ()
		{
			if (id_start == IntPtr.Zero)
				id_start = JNIEnv.GetMethodID (class_ref, "start", "()Z");

			try {
				// Returns the bool that Java's start gives back; this wrapper does not interpret
				// it.
				if (GetType () == ThresholdType)
					return JNIEnv.CallBooleanMethod (Handle, id_start);
				else
					return JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "start", "()Z"));
			} finally {
			}
		}

		/// <summary>
		/// Callback delegate for stop.
		/// </summary>
		static Delegate cb_stop;
#pragma warning disable 0169
		static Delegate GetStopHandler ()
		{
			if (cb_stop == null)
				cb_stop = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Stop);
			return cb_stop;
		}

		/// <summary>
		/// Forwards Java's stop to the managed Stop.
		/// </summary>
		static void n_Stop (IntPtr jnienv, IntPtr native__this)
		{
			global::VALMEBEX.Audio.AndroidCapturer __this = global::Java.Lang.Object.GetObject<global::VALMEBEX.Audio.AndroidCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Stop ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached method ID of stop with the signature ()V.
		/// </summary>
		static IntPtr id_stop;
		// Metadata.xml XPath method reference: path="/api/package[@name='fm.audio']/class[@name='AndroidCapturer']/method[@name='stop' and count(parameter)=0]"
		[Register ("stop", "()V", "GetStopHandler")]
		public virtual unsafe void Stop ()
		{
			if (id_stop == IntPtr.Zero)
				id_stop = JNIEnv.GetMethodID (class_ref, "stop", "()V");

			try {
				// Calls Java's stop on this object's peer, with the same dispatch rule as Start.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_stop);
				else
					JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "stop", "()V"));
			} finally {
			}
		}

		/// <summary>
		/// Method ID of the Java constructor that takes an android.content.Context; it is cached
		/// after the first construction of an exact AndroidCapturer.
		/// </summary>
		static IntPtr id_ctor_Landroid_content_Context_;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='fm.audio']/class[@name='AndroidCapturer']/constructor[@name='AndroidCapturer' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register ("<init>", "(Landroid/content/Context;)V", "")]
		public unsafe AndroidCapturer (global::Android.Content.Context p0)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero Handle at this point means a Java peer is already attached, so creating a
			// second Java object would orphan one of them; the constructor returns early.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// The Context goes to the Java constructor as a single JValue holding its peer
				// handle.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);
				// A managed subclass gets a Java peer of its own type, so Java's virtual calls on it
				// come back to the subclass's overrides.
				if (GetType () != typeof (AndroidCapturer)) {
					// For a subclass, StartCreateInstance works from the managed type, so the Java
					// object is an instance of the Java class mapped to that subclass;
					// TransferLocalRef makes this wrapper the owner of the returned reference.
					SetHandle (
							global::Android.Runtime.JNIEnv.StartCreateInstance (GetType (), "(Landroid/content/Context;)V", __args),
							JniHandleOwnership.TransferLocalRef);
					// Construction takes two steps: allocate, bind the Handle, then run the
					// constructor, so a callback from the Java constructor into an overridden
					// member can already find this managed object.
					global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "(Landroid/content/Context;)V", __args);
					return;
				}

				// For an exact AndroidCapturer, the constructor ID is looked up once and cached.
				if (id_ctor_Landroid_content_Context_ == IntPtr.Zero)
					id_ctor_Landroid_content_Context_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/content/Context;)V");
				// Allocates the Java object and binds it to this wrapper before the constructor
				// runs, in the same order as the subclass path.
				SetHandle (
						global::Android.Runtime.JNIEnv.StartCreateInstance (class_ref, id_ctor_Landroid_content_Context_, __args),
						JniHandleOwnership.TransferLocalRef);
				// Runs the Java constructor on the allocated object with the Context argument.
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Landroid_content_Context_, __args);
			} finally {
			}
		}
	}
}
