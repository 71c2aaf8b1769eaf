// Stands in for UnityEngine.AssetBundle in the stand-in's own plain format.
// A bundle is a zip file or a folder of files; an asset's name is its file name without extension,
// or its path inside the bundle (with or without extension), matched case-insensitively.
// By extension (lists shared with Resources): images -> Texture2D (or Sprite when asked), audio -> AudioClip
// (a PCM .wav gives its length), .manifest -> AssetBundleManifest (see AssetBundleManifest.cs), .asset -> a
// ScriptableObject read from JSON by field name, of the type named by its top-level "m_Script" (short or
// full class name) or else of the asked type, any other file -> TextAsset (a .json file also gives a
// ScriptableObject when one is asked for).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly List<string> paths = new List<string>();
        readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        AssetBundle()
        {
        }

        public static AssetBundle LoadFromFile(string path)
        {
            var bundle = new AssetBundle();
            bundle.name = Path.GetFileName((path ?? string.Empty).TrimEnd('/', '\\'));
            if (Directory.Exists(path))
            {
                foreach (string file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
                    bundle.Add(Path.GetRelativePath(path, file), File.ReadAllBytes(file));
                return bundle;
            }
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return bundle.ReadZip(File.ReadAllBytes(path)) ? bundle : null;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            // Unlike Unity, the bundle is read in full before this returns, and the request only
            // carries the result.
            return new AssetBundleCreateRequest(LoadFromFile(path));
        }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            var bundle = new AssetBundle();
            return bundle.ReadZip(binary) ? bundle : null;
        }

        bool ReadZip(byte[] binary)
        {
            try
            {
                using (var zip = new ZipArchive(new MemoryStream(binary ?? new byte[0]), ZipArchiveMode.Read))
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        if (entry.FullName.EndsWith("/"))
                            continue;
                        var ms = new MemoryStream();
                        using (Stream s = entry.Open())
                            s.CopyTo(ms);
                        Add(entry.FullName, ms.ToArray());
                    }
                return true;
            }
            catch (InvalidDataException)
            {
                Debug.LogError("Failed to read data for the AssetBundle '" + name + "'.");
                return false;
            }
        }

        void Add(string path, byte[] data)
        {
            path = path.Replace('\\', '/');
            paths.Add(path);
            files[path.ToLowerInvariant()] = data;
        }

        public string[] GetAllAssetNames()
        {
            var names = new string[paths.Count];
            for (int i = 0; i < paths.Count; i++)
                names[i] = paths[i].ToLowerInvariant();
            return names;
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset(name, typeof(Object));
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return (T)LoadAsset(name, typeof(T));
        }

        public Object LoadAsset(string name, Type type)
        {
            // A null name gives null here, while Unity throws for a null or empty name.
            if (name == null)
                return null;
            string key = name.Replace('\\', '/').ToLowerInvariant();
            foreach (string path in paths)
            {
                string p = path.ToLowerInvariant();
                string file = Path.GetFileName(p);
                if (p != key && StripExtension(p) != key && file != key && StripExtension(file) != key)
                    continue;
                Object asset = Load(path, type);
                if (asset != null)
                    return asset;
            }
            return null;
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            // The asset is loaded before this returns, unlike Unity, where the request completes
            // later.
            return new AssetBundleRequest(LoadAsset(name, type));
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (Object o in loaded.Values)
                    DestroyImmediate(o);
            loaded.Clear();
            files.Clear();
            paths.Clear();
            DestroyImmediate(this);
        }

        static string StripExtension(string path)
        {
            int dot = path.LastIndexOf('.');
            return dot > path.LastIndexOf('/') ? path.Substring(0, dot) : path;
        }

        Object Load(string path, Type type)
        {
            byte[] data = files[path.ToLowerInvariant()];
            Type concrete = Host.BundleAssetType(Path.GetExtension(path).ToLowerInvariant(), data, type);
            if (concrete == null)
                return null;
            string cacheKey = path.ToLowerInvariant() + "|" + concrete.FullName;
            Object asset;
            if (loaded.TryGetValue(cacheKey, out asset) && asset != null)
                return asset;
            asset = Host.ReadBundleAsset(this, StripExtension(Path.GetFileName(path)), data, concrete);
            if (asset != null)
                loaded[cacheKey] = asset;
            return asset;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest(AssetBundle bundle)
        {
            assetBundle = bundle;
            SetDone();
        }

        public AssetBundle assetBundle { get; private set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object loaded)
        {
            asset = loaded;
            SetDone();
        }

        public Object asset { get; private set; }
    }
}
