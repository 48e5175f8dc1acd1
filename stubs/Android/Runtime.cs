// Stand-in for the Android/JNI runtime (Android.Runtime) that the VALMEBEX.Audio binding runs on:
// a small Java VM in managed code. Classes are kept by JNI name, methods by name and signature,
// and objects, strings, arrays and classes by handle. A virtual call on an object whose managed
// peer overrides the bound member goes back through the binding's own n_* handler (named by the
// connector in its Register attribute); a call on an interface that a managed class implements
// reaches that method; static and nonvirtual calls, and virtual calls nothing overrides, run the
// Java-side body (see JavaSide.cs).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public RegisterAttribute(string name, string signature, string connector)
            : this(name)
        {
            Signature = signature;
            Connector = connector;
        }

        public string Name { get; private set; }
        public string Signature { get; private set; }
        public string Connector { get; private set; }
        public bool DoNotGenerateAcw { get; set; }
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        /// <summary>
        /// Only two ownership modes exist in this stub, while the real Android.Runtime enum also
        /// has TransferGlobalRef and DoNotRegister.
        /// </summary>
        TransferLocalRef = 1
    }

    public interface IJavaObject
    {
        IntPtr Handle { get; }
    }

    /// <summary>
    /// One JNI argument: an int or boolean, or an object's handle.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct JValue
    {
        /// <summary>
        /// Only int, bool and handle slots exist here, while the real JValue also carries byte,
        /// char, short, long, float and double values.
        /// </summary>
        [FieldOffset(0)] internal int i;
        [FieldOffset(0)] internal IntPtr l;

        public JValue(int value) : this() { i = value; }
        public JValue(bool value) : this() { i = value ? 1 : 0; }
        public JValue(IJavaObject value) : this() { l = value == null ? IntPtr.Zero : value.Handle; }
    }

    public static class JNINativeWrapper
    {
        /// <summary>
        /// The runtime calls handlers with DynamicInvoke, so the delegate is used as it is.
        /// </summary>
        public static Delegate CreateDelegate(Delegate dlg)
        {
            // This stub returns the delegate unchanged, so an exception thrown in a handler
            // propagates straight to the caller. The real CreateDelegate wraps it in a try/catch
            // that hands managed exceptions to AndroidEnvironment.UnhandledException.
            return dlg;
        }
    }

    internal sealed class JavaClass
    {
        private readonly Dictionary<string, JavaMethod> m_methods = new Dictionary<string, JavaMethod>();

        public JavaClass(string name, JavaClass super)
        {
            Name = name;
            Super = super;
            Statics = new ConcurrentDictionary<string, object>();
        }

        public string Name { get; private set; }
        public JavaClass Super { get; private set; }
        public ConcurrentDictionary<string, object> Statics { get; private set; }

        public void Define(string name, string signature, bool isStatic, Func<JavaObject, object[], object> body)
        {
            m_methods[name + signature] = new JavaMethod(this, name, signature, isStatic, body);
        }

        /// <summary>
        /// The method declared here or inherited; constructors and statics are not inherited.
        /// </summary>
        public JavaMethod Find(string name, string signature, bool isStatic)
        {
            for (JavaClass c = this; c != null; c = c.Super)
            {
                JavaMethod method;
                if (c.m_methods.TryGetValue(name + signature, out method) && method.IsStatic == isStatic)
                    return method;
                if (isStatic || name == "<init>")
                    break;
            }
            return null;
        }

        public bool Is(JavaClass other)
        {
            for (JavaClass c = this; c != null; c = c.Super)
                if (c == other)
                    return true;
            return false;
        }
    }

    internal sealed class JavaMethod
    {
        public JavaMethod(JavaClass declaringClass, string name, string signature, bool isStatic, Func<JavaObject, object[], object> body)
        {
            DeclaringClass = declaringClass;
            Name = name;
            Signature = signature;
            IsStatic = isStatic;
            Body = body;
        }

        public JavaClass DeclaringClass { get; private set; }
        public string Name { get; private set; }
        public string Signature { get; private set; }
        public bool IsStatic { get; private set; }
        public Func<JavaObject, object[], object> Body { get; private set; }
    }

    internal sealed class JavaObject
    {
        private readonly Dictionary<string, object> m_fields = new Dictionary<string, object>();

        public JavaObject(JavaClass javaClass)
        {
            Class = javaClass;
        }

        public JavaClass Class { get; private set; }

        /// <summary>
        /// The managed object that stands for this Java object, if any.
        /// </summary>
        public Java.Lang.Object Peer { get; set; }

        public object this[string field]
        {
            get { lock (m_fields) { object value; m_fields.TryGetValue(field, out value); return value; } }
            set { lock (m_fields) m_fields[field] = value; }
        }
    }

    public static unsafe class JNIEnv
    {
        private static readonly object s_lock = new object();
        private static readonly Dictionary<IntPtr, object> s_handles = new Dictionary<IntPtr, object>();
        private static readonly Dictionary<string, JavaClass> s_classes = new Dictionary<string, JavaClass>();
        private static readonly Dictionary<JavaMethod, IntPtr> s_methodIds = new Dictionary<JavaMethod, IntPtr>();
        private static readonly ConcurrentDictionary<string, Func<JavaObject, object[], object>> s_managedCalls = new ConcurrentDictionary<string, Func<JavaObject, object[], object>>();
        private static long s_nextHandle = 0x1000;

        static JNIEnv()
        {
            JavaClass objectClass = new JavaClass("java/lang/Object", null);
            objectClass.Define("<init>", "()V", false, (self, args) => null);
            // Only these four classes exist in this stub. FindClass of any other name throws
            // InvalidOperationException, and no further class can ever be loaded, unlike a real
            // VM.
            foreach (JavaClass c in new[] { objectClass, new JavaClass("android/content/Context", objectClass), new JavaClass("fm/audio/CaptureEvent", objectClass), JavaSide.DefineAndroidCapturer(objectClass) })
                s_classes[c.Name] = c;
        }

        #region Handles

        internal static IntPtr NewHandle(object target)
        {
            if (target == null)
                return IntPtr.Zero;
            lock (s_lock)
            {
                IntPtr handle = new IntPtr(s_nextHandle++);
                s_handles[handle] = target;
                return handle;
            }
        }

        internal static object Resolve(IntPtr handle)
        {
            if (handle == IntPtr.Zero)
                return null;
            lock (s_lock)
            {
                object target;
                if (!s_handles.TryGetValue(handle, out target))
                    throw new InvalidOperationException("JNI: no object has handle 0x" + handle.ToString("x") + ".");
                return target;
            }
        }

        private static object Take(IntPtr handle, JniHandleOwnership transfer)
        {
            object target = Resolve(handle);
            if (transfer == JniHandleOwnership.TransferLocalRef)
                lock (s_lock)
                    s_handles.Remove(handle);
            return target;
        }

        internal static JavaClass ClassNamed(string name)
        {
            JavaClass c;
            if (!s_classes.TryGetValue(name, out c))
                throw new InvalidOperationException("java.lang.NoClassDefFoundError: " + name);
            return c;
        }
        #endregion

        #region Classes and methods

        public static IntPtr FindClass(string classname, ref IntPtr cachedJniClassHandle)
        {
            if (cachedJniClassHandle == IntPtr.Zero)
                cachedJniClassHandle = NewHandle(ClassNamed(classname));
            return cachedJniClassHandle;
        }

        public static IntPtr GetMethodID(IntPtr jclass, string name, string signature)
        {
            return MethodId(jclass, name, signature, false);
        }

        public static IntPtr GetStaticMethodID(IntPtr jclass, string name, string signature)
        {
            return MethodId(jclass, name, signature, true);
        }

        private static IntPtr MethodId(IntPtr jclass, string name, string signature, bool isStatic)
        {
            JavaMethod method = ((JavaClass)Resolve(jclass)).Find(name, signature, isStatic);
            if (method == null)
                throw new InvalidOperationException("java.lang.NoSuchMethodError: " + name + signature);
            lock (s_lock)
            {
                IntPtr id;
                if (!s_methodIds.TryGetValue(method, out id))
                {
                    id = new IntPtr(s_nextHandle++);
                    s_methodIds[method] = id;
                    s_handles[id] = method;
                }
                return id;
            }
        }
        #endregion

        #region Calls

        public static int CallIntMethod(IntPtr jobject, IntPtr jmethod) { return (int)Virtual(jobject, jmethod, null); }
        public static bool CallBooleanMethod(IntPtr jobject, IntPtr jmethod) { return (bool)Virtual(jobject, jmethod, null); }
        public static IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod) { return NewHandle(Virtual(jobject, jmethod, null)); }
        public static void CallVoidMethod(IntPtr jobject, IntPtr jmethod) { Virtual(jobject, jmethod, null); }
        public static void CallVoidMethod(IntPtr jobject, IntPtr jmethod, JValue* parms) { Virtual(jobject, jmethod, parms); }

        public static int CallNonvirtualIntMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod) { return (int)Nonvirtual(jobject, jclass, jmethod, null); }
        public static bool CallNonvirtualBooleanMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod) { return (bool)Nonvirtual(jobject, jclass, jmethod, null); }
        public static IntPtr CallNonvirtualObjectMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod) { return NewHandle(Nonvirtual(jobject, jclass, jmethod, null)); }
        public static void CallNonvirtualVoidMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod) { Nonvirtual(jobject, jclass, jmethod, null); }
        public static void CallNonvirtualVoidMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, JValue* parms) { Nonvirtual(jobject, jclass, jmethod, parms); }

        public static int CallStaticIntMethod(IntPtr jclass, IntPtr jmethod) { return (int)Static(jclass, jmethod, null); }
        public static bool CallStaticBooleanMethod(IntPtr jclass, IntPtr jmethod) { return (bool)Static(jclass, jmethod, null); }
        public static void CallStaticVoidMethod(IntPtr jclass, IntPtr jmethod, JValue* parms) { Static(jclass, jmethod, parms); }

        private static object Virtual(IntPtr jobject, IntPtr jmethod, JValue* parms)
        {
            JavaMethod method = (JavaMethod)Resolve(jmethod);
            return CallVirtual(Target(jobject, method), method.Name, method.Signature, Arguments(method.Signature, parms));
        }

        private static object Nonvirtual(IntPtr jobject, IntPtr jclass, IntPtr jmethod, JValue* parms)
        {
            JavaMethod method = (JavaMethod)Resolve(jmethod);
            if (!((JavaClass)Resolve(jclass)).Is(method.DeclaringClass))
                throw new InvalidOperationException("JNI: the method is not in the class given.");
            return method.Body(Target(jobject, method), Arguments(method.Signature, parms));
        }

        private static object Static(IntPtr jclass, IntPtr jmethod, JValue* parms)
        {
            JavaMethod method = (JavaMethod)Resolve(jmethod);
            if (!method.IsStatic || !((JavaClass)Resolve(jclass)).Is(method.DeclaringClass))
                throw new InvalidOperationException("JNI: not a static method of the class given.");
            return method.Body(null, Arguments(method.Signature, parms));
        }

        private static JavaObject Target(IntPtr jobject, JavaMethod method)
        {
            JavaObject target = Resolve(jobject) as JavaObject;
            if (target == null)
                throw new NullReferenceException("JNI: call of " + method.Name + " on a null or non-object handle.");
            if (!target.Class.Is(method.DeclaringClass))
                throw new InvalidOperationException("JNI: " + target.Class.Name + " has no method " + method.Name + method.Signature + ".");
            return target;
        }

        /// <summary>
        /// A virtual call as Java makes it: the managed peer's override or interface method when
        /// there is one, else the Java body of the object's class.
        /// </summary>
        internal static object CallVirtual(JavaObject target, string name, string signature, object[] args)
        {
            if (target.Peer != null)
            {
                Func<JavaObject, object[], object> managed = s_managedCalls.GetOrAdd(target.Peer.GetType().AssemblyQualifiedName + "|" + name + signature, key => FindManagedCall(target.Peer.GetType(), name, signature));
                if (managed != null)
                    return managed(target, args);
            }

            JavaMethod method = target.Class.Find(name, signature, false);
            if (method == null)
                throw new InvalidOperationException("java.lang.AbstractMethodError: " + target.Class.Name + "." + name + signature);
            return method.Body(target, args);
        }

        /// <summary>
        /// How a managed peer answers name+signature, or null when the Java body does.
        /// </summary>
        private static Func<JavaObject, object[], object> FindManagedCall(Type peerType, string name, string signature)
        {
            for (Type bound = peerType; bound != null && bound != typeof(Java.Lang.Object); bound = bound.BaseType)
            {
                if (bound.GetCustomAttribute<RegisterAttribute>(false) == null)
                    continue;

                // A member the binding declares, overridden by a managed subclass: through the
                // binding's own n_* handler, which its connector hands out.
                foreach (MethodInfo member in bound.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    RegisterAttribute register = member.GetCustomAttribute<RegisterAttribute>(false);
                    if (register == null || register.Name != name || register.Signature != signature || string.IsNullOrEmpty(register.Connector))
                        continue;
                    MethodInfo implementation = peerType.GetMethod(member.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, member.GetParameters().Select(p => p.ParameterType).ToArray(), null);
                    if (implementation == null || implementation.DeclaringType == bound)
                        return null;

                    MethodInfo connector = bound.GetMethod(register.Connector.Split(':')[0], BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                    Delegate handler = (Delegate)connector.Invoke(null, null);
                    return (target, args) => FromJni(signature, handler.DynamicInvoke(new object[] { IntPtr.Zero, target.Peer.Handle }.Concat(args.Select(ToJni)).ToArray()));
                }
                break;
            }

            // An interface method that the managed class implements.
            foreach (Type iface in peerType.GetInterfaces().Where(i => i.GetCustomAttribute<RegisterAttribute>(false) != null))
            {
                foreach (MethodInfo method in iface.GetMethods())
                {
                    RegisterAttribute register = method.GetCustomAttribute<RegisterAttribute>(false);
                    if (register != null && register.Name == name && register.Signature == signature)
                        return (target, args) => method.Invoke(target.Peer, args);
                }
            }
            return null;
        }

        /// <summary>
        /// Kinds of the parameters of a JNI signature, e.g. "([BII)V" gives '[', 'I', 'I'.
        /// </summary>
        private static List<char> ParameterKinds(string signature)
        {
            List<char> kinds = new List<char>();
            for (int i = 1; signature[i] != ')'; i++)
            {
                char kind = signature[i];
                while (signature[i] == '[')
                    i++;
                if (signature[i] == 'L')
                    i = signature.IndexOf(';', i);
                kinds.Add(kind);
            }
            return kinds;
        }

        private static object[] Arguments(string signature, JValue* parms)
        {
            List<char> kinds = ParameterKinds(signature);
            object[] args = new object[kinds.Count];
            for (int i = 0; i < args.Length; i++)
            {
                switch (kinds[i])
                {
                    case 'I': args[i] = parms[i].i; break;
                    case 'Z': args[i] = parms[i].i != 0; break;
                    case 'L':
                    case '[': args[i] = Resolve(parms[i].l); break;
                    // Parameters of kind long, float, double, byte, char or short are refused in
                    // this stub, although JNI signatures and the real runtime allow them.
                    default: throw new NotSupportedException("JNI: the stand-in has no arguments of kind " + kinds[i] + ".");
                }
            }
            return args;
        }

        private static object ToJni(object value)
        {
            return value is int || value is bool ? value : NewHandle(value);
        }

        private static object FromJni(string signature, object value)
        {
            char kind = signature[signature.IndexOf(')') + 1];
            return kind == 'L' || kind == '[' ? Take((IntPtr)value, JniHandleOwnership.TransferLocalRef) : value;
        }
        #endregion

        #region Strings, arrays and new objects

        public static string GetString(IntPtr value, JniHandleOwnership transfer)
        {
            return (string)Take(value, transfer);
        }

        public static IntPtr NewString(string text)
        {
            return NewHandle(text);
        }

        public static Array GetArray(IntPtr array_ptr, JniHandleOwnership transfer, Type element_type)
        {
            Array array = (Array)Take(array_ptr, transfer);
            if (array == null)
                return null;
            Array copy = Array.CreateInstance(element_type, array.Length);
            Array.Copy(array, copy, array.Length);
            return copy;
        }

        public static IntPtr NewArray<T>(T[] array)
        {
            return array == null ? IntPtr.Zero : NewHandle(array.Clone());
        }

        /// <summary>
        /// Allocates an object of the class; FinishCreateInstance runs its constructor.
        /// </summary>
        public static IntPtr StartCreateInstance(IntPtr jclass, IntPtr constructorId, JValue* constructorParameters)
        {
            return NewHandle(new JavaObject((JavaClass)Resolve(jclass)));
        }

        public static void FinishCreateInstance(IntPtr instance, IntPtr jclass, IntPtr constructorId, JValue* constructorParameters)
        {
            JavaMethod constructor = (JavaMethod)Resolve(constructorId);
            constructor.Body((JavaObject)Resolve(instance), Arguments(constructor.Signature, constructorParameters));
        }

        /// <summary>
        /// For a managed subclass: an object of the nearest Java class its bases bind.
        /// </summary>
        public static IntPtr StartCreateInstance(Type type, string jniCtorSignature, JValue* constructorParameters)
        {
            return NewHandle(new JavaObject(BoundClass(type)));
        }

        public static void FinishCreateInstance(IntPtr instance, string jniCtorSignature, JValue* constructorParameters)
        {
            JavaObject target = (JavaObject)Resolve(instance);
            JavaMethod constructor = target.Class.Find("<init>", jniCtorSignature, false);
            if (constructor == null)
                throw new InvalidOperationException("java.lang.NoSuchMethodError: <init>" + jniCtorSignature);
            constructor.Body(target, Arguments(jniCtorSignature, constructorParameters));
        }

        internal static JavaClass BoundClass(Type type)
        {
            for (; type != null; type = type.BaseType)
            {
                RegisterAttribute register = type.GetCustomAttribute<RegisterAttribute>(false);
                if (register != null)
                    return ClassNamed(register.Name);
            }
            return ClassNamed("java/lang/Object");
        }
        #endregion
    }
}
