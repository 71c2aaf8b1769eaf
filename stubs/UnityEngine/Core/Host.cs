// Stand-in for the Unity player loop and editor: the hooks the console player and the tests drive the scripts with.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static partial class Host
    {
        static string persistentDataPath;

        public static readonly List<string> Logs = new List<string>();
        public static bool LogToStderr = true;
        public static readonly List<string> OpenedUrls = new List<string>();
        public static RuntimePlatform Platform = RuntimePlatform.LinuxPlayer;
        public static SystemLanguage Language = SystemLanguage.English;
        public static string DeviceId = "0123456789abcdef0123456789abcdef";

        public static string PersistentDataPath
        {
            get
            {
                // Defaults to a temp folder named by the process id, created on each read, instead
                // of Unity's per-product folder.
                if (persistentDataPath == null)
                    persistentDataPath = Path.Combine(Path.GetTempPath(), "bbplayer-" + Environment.ProcessId);
                Directory.CreateDirectory(persistentDataPath);
                return persistentDataPath;
            }
            set { persistentDataPath = value; }
        }

        internal static void WriteLog(LogType type, object message)
        {
            string line = type == LogType.Log ? Convert.ToString(message) : type + ": " + message;
            Logs.Add(line);
            if (LogToStderr)
                Console.Error.WriteLine(line);
        }
    }
}
