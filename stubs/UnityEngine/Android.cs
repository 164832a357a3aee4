// Stand-in for the Unity engine (UnityEngine.AndroidJavaObject/AndroidJavaClass, the bridge to the device's Java
// side). There is no Java here: calls go to the handler registered for the Java class name (ExtendClass,
// stand-in only), which answers from this machine. A class with no handler, or a member its handler throws
// MissingMemberException for, logs and answers default(T).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class AndroidJavaObject : IDisposable
    {
        // Stand-in only. self is null for a static member; member is "<init>" for the constructor, a method
        // name, or "get:" and a field name.
        public delegate object JavaHandler(AndroidJavaObject self, string member, object[] args);

        static readonly Dictionary<string, JavaHandler> handlers = new Dictionary<string, JavaHandler>();

        public static void ClearClasses()
        {
            handlers.Clear();
        }

        // Stand-in only: the Java class name, and what the class's handler keeps for this object.
        public string ClassName { get; private set; }
        public object State;

        public AndroidJavaObject(string className, params object[] args) : this(className, false)
        {
            Dispatch(this, "<init>", args);
        }

        protected AndroidJavaObject(string className, bool forClass)
        {
            ClassName = className;
        }

        object Dispatch(AndroidJavaObject self, string member, object[] args)
        {
            JavaHandler h;
            try
            {
                if (handlers.TryGetValue(ClassName, out h))
                {
                    return h(self, member, args ?? new object[] { null });
                }
            }
            catch (MissingMemberException)
            {
            }
            Debug.Log("AndroidJavaObject: " + ClassName + "." + member + " is not answered here.");
            return null;
        }

        static T As<T>(object value)
        {
            if (value == null)
            {
                return default(T);
            }
            return value is T ? (T)value : (T)Convert.ChangeType(value, typeof(T));
        }

        public void Call(string methodName, params object[] args) { Dispatch(this, methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return As<T>(Dispatch(this, methodName, args)); }
        public T CallStatic<T>(string methodName, params object[] args) { return As<T>(Dispatch(null, methodName, args)); }
        public T GetStatic<T>(string fieldName) { return As<T>(Dispatch(null, "get:" + fieldName, new object[0])); }

        public void Dispose()
        {
        }
    }

    public partial class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true)
        {
        }
    }
}
