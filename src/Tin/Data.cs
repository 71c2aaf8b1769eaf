using System;
using System.Collections;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Tin
{
    /// <summary>
    /// The stored settings (one block of key/values, kept in memory and written to
    /// settings.dat in the data directory by SaveDataBlocks) and the file helpers around the
    /// persistent and streaming folders. Files written encrypted go through CryptBitwise with 129.
    /// </summary>
    public static class Data
    {
        public const string BlockFile = "settings.dat";
        const int CryptKey = 129;

        static Hashtable block;

        static Hashtable Block
        {
            get
            {
                // Read on first use, so settings touched before LoadDataBlocks come from disk.
                if (block == null) LoadDataBlocks();
                return block;
            }
        }

        // ---- SETTINGS ---- //

        /// <summary>
        /// A missing key, or a stored value that does not convert to T, gives def; log reports the
        /// miss under the "data" debug name.
        /// </summary>
        public static T Get<T>(string key, T def = default(T), bool log = true)
        {
            if (!Block.ContainsKey(key))
            {
                if (log) TIN.Bug("data", "No value for " + key + ", using " + def);
                return def;
            }

            object v = Block[key];
            if (v is T) return (T)v;

            try
            {
                if (typeof(T) == typeof(bool))
                {
                    string s = v as string;
                    if (s != null)
                        return (T)(object)(s.ToLower() == "true" || s == "1");
                    return (T)(object)(Convert.ToDouble(v, CultureInfo.InvariantCulture) != 0);
                }
                return (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return def;
            }
        }

        public static void Set(string key, object value)
        {
            Block[key] = value;
        }

        public static bool HasKey(string key)
        {
            return Block.ContainsKey(key);
        }

        /// <summary>
        /// Replaces what is in memory with what was last saved; nothing saved gives no settings.
        /// </summary>
        public static void LoadDataBlocks()
        {
            string path = DataDirectory() + BlockFile;
            block = null;
            if (File.Exists(path))
                block = BBJSONParser.JsonDecode(GetStringFromFile(path, true)) as Hashtable;
            if (block == null)
                block = new Hashtable();
        }

        public static void SaveDataBlocks()
        {
            WriteStringToFile(BBJSONParser.JsonEncode(Block), DataDirectory() + BlockFile, true, false);
        }

        // ---- FILES ---- //

        /// <summary>
        /// The persistent data folder, or a folder inside it, created if missing; ends in "/".
        /// </summary>
        public static string DataDirectory(string sub = "")
        {
            string dir = Application.persistentDataPath + "/";
            if (!string.IsNullOrEmpty(sub))
                dir += sub + "/";
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string StreamingDirectory()
        {
            return Application.streamingAssetsPath + "/";
        }

        /// <summary>
        /// XORs every character with key; the same call encodes and decodes.
        /// </summary>
        public static string CryptBitwise(string input, int key)
        {
            if (input == null) return null;

            char[] chars = new char[input.Length];
            for (int i = 0; i < input.Length; i++)
                chars[i] = (char)(input[i] ^ key);
            return new string(chars);
        }

        /// <summary>
        /// Null when there is no such file.
        /// </summary>
        public static string ReadFile(string path)
        {
            if (!File.Exists(path)) return null;
            return File.ReadAllText(path);
        }

        public static string ReadStreamingFile(string path)
        {
            return ReadFile(path);
        }

        public static string GetStringFromFile(string path, bool decrypt)
        {
            string s = ReadFile(path);
            return decrypt ? CryptBitwise(s, CryptKey) : s;
        }

        /// <summary>
        /// The file's bytes in data; null data when there is no such file.
        /// </summary>
        public static FileContent GetFile(string path)
        {
            FileContent f = new FileContent(Path.GetDirectoryName(path) + "/", Path.GetFileName(path));
            f.SaveToPath = false;
            if (File.Exists(path))
                f.data = File.ReadAllBytes(path);
            return f;
        }

        /// <summary>
        /// Creates the folder if needed; false (and a log line) when the write fails.
        /// </summary>
        public static bool WriteStringToFile(string content, string path, bool encrypt, bool append = false)
        {
            try
            {
                string dir = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(dir))
                    Directory.CreateDirectory(dir);
                if (encrypt)
                    content = CryptBitwise(content, CryptKey);
                if (append)
                    File.AppendAllText(path, content);
                else
                    File.WriteAllText(path, content);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("[Data] Could not write " + path + ": " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// False when the source is missing or the copy fails (e.g. the target exists and overwrite
        /// is off).
        /// </summary>
        public static bool CopyFile(string source, string target, bool overwrite)
        {
            if (!File.Exists(source)) return false;
            try
            {
                string dir = Path.GetDirectoryName(target);
                if (!string.IsNullOrEmpty(dir))
                    Directory.CreateDirectory(dir);
                File.Copy(source, target, overwrite);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("[Data] Could not copy " + source + " to " + target + ": " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Loads info's bundle from path, first copying it there from the streaming assets when
        /// it is missing; an empty path loads it from the streaming assets directly. Leaves the
        /// bundle MISSING when there is no file, and clears Downloader when done.
        /// </summary>
        public static IEnumerator StreamingAssetBundle(AssetBundleInfo info, string path)
        {
            // One frame first, so the caller has stored this routine in Downloader before it ends.
            yield return null;

            string source = StreamingDirectory() + info.BundleID;
            if (string.IsNullOrEmpty(path))
                path = source;
            else if (!File.Exists(path))
                CopyFile(source, path, true);

            if (File.Exists(path))
            {
                info.status = AssetStatus.CHECKING;
                AssetBundleCreateRequest req = AssetBundle.LoadFromFileAsync(path);
                while (!req.isDone)
                {
                    info.progress = req.progress;
                    yield return null;
                }
                info.asset = req.assetBundle;
                info.path = path;
            }

            info.Reset();
        }
    }
}
