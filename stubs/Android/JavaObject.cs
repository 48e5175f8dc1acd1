// Stand-in for Java.Lang.Object and Android.Content.Context of the Android runtime: managed peers
// of objects in the stand-in Java VM (Runtime.cs).
using System;
using Android.Runtime;

namespace Java.Lang
{
    [Register("java/lang/Object", DoNotGenerateAcw = true)]
    public class Object : IJavaObject
    {
        private static IntPtr s_objectClass;
        private IntPtr m_handle;

        /// <summary>
        /// A managed class gets a Java object of the nearest Java class that it or its bases bind.
        /// </summary>
        public Object()
        {
            SetHandle(JNIEnv.NewHandle(new JavaObject(JNIEnv.BoundClass(GetType()))), JniHandleOwnership.TransferLocalRef);
        }

        protected Object(IntPtr javaReference, JniHandleOwnership transfer)
        {
            SetHandle(javaReference, transfer);
        }

        public IntPtr Handle { get { return m_handle; } }

        protected virtual IntPtr ThresholdClass
        {
            get { return JNIEnv.FindClass("java/lang/Object", ref s_objectClass); }
        }

        protected virtual Type ThresholdType
        {
            get { return typeof(Object); }
        }

        /// <summary>
        /// This object becomes the Java object's managed peer. Without a transfer it keeps a handle
        /// of its own, since the caller may release the one it gave.
        /// </summary>
        protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
        {
            if (value == IntPtr.Zero)
            {
                m_handle = IntPtr.Zero;
                return;
            }

            JavaObject target = (JavaObject)JNIEnv.Resolve(value);
            m_handle = transfer == JniHandleOwnership.DoNotTransfer ? JNIEnv.NewHandle(target) : value;
            target.Peer = this;
        }

        public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
        {
            return GetObject<T>(handle, transfer);
        }

        /// <summary>
        /// The managed peer of the Java object, or a new wrapper of type T when it has none.
        /// </summary>
        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
        {
            JavaObject target = (JavaObject)JNIEnv.Resolve(handle);
            if (target == null)
                return null;
            if (target.Peer != null)
                return (T)(object)target.Peer;
            if (typeof(T).IsInterface)
                throw new NotSupportedException("The stand-in runtime cannot wrap a Java-only object as " + typeof(T).Name + ".");
            return (T)Activator.CreateInstance(typeof(T), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new object[] { handle, transfer }, null);
        }
    }
}

namespace Android.Content
{
    /// <summary>
    /// The app's context; here a plain Java object of class android/content/Context.
    /// </summary>
    [Register("android/content/Context", DoNotGenerateAcw = true)]
    public class Context : Java.Lang.Object
    {
    }
}
