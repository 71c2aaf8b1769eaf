// Stand-in for Unity's Debug (UnityEngine), for running the scripts outside the engine.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { Host.WriteLog(LogType.Log, message); }
        public static void Log(object message, Object context) { Host.WriteLog(LogType.Log, message); }
        public static void LogWarning(object message) { Host.WriteLog(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Host.WriteLog(LogType.Warning, message); }
        public static void LogError(object message) { Host.WriteLog(LogType.Error, message); }
        public static void LogError(object message, Object context) { Host.WriteLog(LogType.Error, message); }
        public static void LogException(Exception exception) { Host.WriteLog(LogType.Exception, exception); }
        public static void LogException(Exception exception, Object context) { Host.WriteLog(LogType.Exception, exception); }
        public static void LogFormat(string format, params object[] args) { Host.WriteLog(LogType.Log, string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { Host.WriteLog(LogType.Warning, string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { Host.WriteLog(LogType.Error, string.Format(format, args)); }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }

        public static void Assert(bool condition) { if (!condition) Host.WriteLog(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Host.WriteLog(LogType.Assert, message); }
    }
}
