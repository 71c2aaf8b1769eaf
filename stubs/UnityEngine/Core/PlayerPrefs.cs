// Stand-in for Unity's PlayerPrefs (UnityEngine): kept in a file under the persistent data path.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string[]> prefs;

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        static Dictionary<string, string[]> Prefs
        {
            get
            {
                if (prefs == null)
                    prefs = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath)) : new Dictionary<string, string[]>();
                return prefs;
            }
        }

        internal static void Forget()
        {
            prefs = null;
        }

        static string Get(string key, string type)
        {
            string[] entry;
            if (Prefs.TryGetValue(key, out entry) && entry[0] == type)
                return entry[1];
            return null;
        }

        static void Set(string key, string type, string value)
        {
            // Every set and every DeleteAll rewrites the whole JSON file at once, where Unity
            // keeps changes in memory until PlayerPrefs.Save is called or the application quits.
            Prefs[key] = new string[] { type, value };
            Write();
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            string v = Get(key, "int");
            return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
        }

        public static void SetInt(string key, int value)
        {
            Set(key, "int", value.ToString(CultureInfo.InvariantCulture));
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            return Get(key, "string") ?? defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, "string", value);
        }

        public static bool HasKey(string key)
        {
            return Prefs.ContainsKey(key);
        }

        public static void DeleteAll()
        {
            Prefs.Clear();
            Write();
        }

        static void Write()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
        }
    }
}
