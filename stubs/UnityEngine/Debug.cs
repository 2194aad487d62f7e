// Stand-in for UnityEngine.Debug (Unity engine): each log call prints one line to standard output.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// This is always true in this stub, whereas in Unity it is false in a non-development
        /// player build.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        static void Write(string line, LogType type = LogType.Log, object message = null)
        {
            string condition = message == null ? line : Str(message);
            line = line.Replace("\r", "").Replace("\n", "\\n");
            Engine.Log.Add(line);
            Console.WriteLine(line);
            Application.CallLogCallbacks(condition, type);
        }
        public static void Log(object message) { Write(Str(message)); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning: " + Str(message), LogType.Warning, Str(message)); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogError(object message) { Write("Error: " + Str(message), LogType.Error, Str(message)); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception exception) { Write("Exception: " + exception, LogType.Exception, exception.Message); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogError("Assertion failed: " + Str(message)); }
        /// <summary>
        /// The DrawLine, DrawRay and Break overloads do nothing in this stub; in Unity they draw
        /// debug lines in the Scene view or pause the Editor.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void Break() { }
        static string Str(object o) { return o == null ? "Null" : o.ToString(); }
    }
}
