// Stand-in for UnityEngine.AndroidJavaClass/AndroidJavaObject (Unity engine): there is no Android VM here, so
// each call logs what it would call on the Java side and returns the default value.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; Debug.Log("AndroidJavaObject: new " + className); }
        public void Call(string methodName, params object[] args) { Debug.Log("AndroidJavaObject: " + className + "." + methodName + "(" + string.Join(", ", args) + ")"); }
        public T Call<T>(string methodName, params object[] args) { Call(methodName, args); return default(T); }
        public void CallStatic(string methodName, params object[] args) { Call(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { Call(methodName, args); return default(T); }
        public T Get<T>(string fieldName) { return GetStatic<T>(fieldName); }
        public void Set<T>(string fieldName, T value) { }
        public T GetStatic<T>(string fieldName)
        {
            Debug.Log("AndroidJavaObject: " + className + "." + fieldName);
            // Unity returns the Java field's value; this stub gives default(T), except when an
            // AndroidJavaObject is asked for, where it returns a new stub named after the field,
            // so chained calls keep logging.
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + fieldName) : default(T);
        }
        public void SetStatic<T>(string fieldName, T value) { }
        public IntPtr GetRawObject() { return IntPtr.Zero; }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public class AndroidJavaProxy
    {
        public readonly string javaInterface;
        public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }
    }
}
