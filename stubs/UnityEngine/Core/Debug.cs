// Stand-in for Unity's Debug (UnityEngine): messages go to Host.Logs (and stderr unless the host silences it).
namespace UnityEngine
{
    internal enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        // The player runs as a release build.
        public static bool isDebugBuild
        {
            get { return false; }
        }

        public static void Log(object message)
        {
            Host.WriteLog(LogType.Log, message);
        }

        public static void Log(object message, Object context)
        {
            Host.WriteLog(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            Host.WriteLog(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Host.WriteLog(LogType.Error, message);
        }

        public static void LogError(object message, Object context)
        {
            Host.WriteLog(LogType.Error, message);
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }
    }
}
