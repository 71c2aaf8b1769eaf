// Stand-in for Unity's asset loading: src/Resources files as TextAssets, media objects or JSON-filled ScriptableObjects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static partial class Host
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt", ".md", ".gaml" };
        static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".gif", ".bmp", ".exr", ".tif", ".tiff" };
        static readonly string[] audioExtensions = { ".wav", ".mp3", ".ogg", ".aif", ".aiff" };
        static readonly string[] fontExtensions = { ".ttf", ".otf" };

        static void ResetResources()
        {
            loaded.Clear();
        }

        internal static Object LoadResource(string path, Type type)
        {
            GameObject prefab;
            if (prefabs.TryGetValue(path, out prefab))
            {
                if (type.IsInstanceOfType(prefab))
                    return prefab;
                if (typeof(Component).IsAssignableFrom(type))
                    return prefab.GetComponent(type);
                return null;
            }
            string file = ResourceFile(path, type);
            if (file == null)
                return null;
            Type concrete = AssetType(file, type);
            if (concrete == null)
                return null;
            string key = file + "|" + concrete.FullName;
            Object asset;
            if (loaded.TryGetValue(key, out asset) && !asset.destroyed)
                return asset;
            asset = ReadAsset(file, concrete);
            if (asset == null)
                return null;
            asset.name = Path.GetFileNameWithoutExtension(file);
            loaded[key] = asset;
            if (asset is ScriptableObject)
                AddAsset(asset);
            return asset;
        }

        // Unity's asset paths ignore case; so does the lookup here.
        static string ResourceFile(string path, Type type)
        {
            // Only the one Resources folder directly under Application.dataPath is searched,
            // unlike Unity, which merges every folder named Resources in the project.
            string dir = Path.Combine(Application.dataPath, "Resources");
            string[] parts = path.Replace('\\', '/').Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return null;
            for (int i = 0; i < parts.Length - 1; i++)
            {
                if (!Directory.Exists(dir))
                    return null;
                string next = null;
                foreach (string d in Directory.GetDirectories(dir))
                    if (string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase) && (next == null || Path.GetFileName(d) == parts[i]))
                        next = d;
                if (next == null)
                    return null;
                dir = next;
            }
            if (!Directory.Exists(dir))
                return null;
            string baseName = parts[parts.Length - 1];
            List<string> candidates = new List<string>();
            foreach (string f in Directory.GetFiles(dir))
                if (string.Equals(Path.GetFileNameWithoutExtension(f), baseName, StringComparison.OrdinalIgnoreCase) && !f.EndsWith(".meta"))
                    candidates.Add(f);
            candidates.Sort(StringComparer.Ordinal);
            foreach (string f in candidates)
                if (AssetType(f, type) != null)
                    return f;
            return null;
        }

        static bool HasExtension(string file, string[] extensions)
        {
            return Array.IndexOf(extensions, Path.GetExtension(file).ToLowerInvariant()) >= 0;
        }

        // The type of object the file loads as, for a request of the given type (null when it can't be one).
        static Type AssetType(string file, Type type)
        {
            Type natural = null;
            if (HasExtension(file, textExtensions))
                natural = typeof(TextAsset);
            else if (HasExtension(file, imageExtensions))
                natural = typeof(Texture2D);
            else if (HasExtension(file, audioExtensions))
                natural = typeof(AudioClip);
            else if (HasExtension(file, fontExtensions))
                natural = typeof(Font);
            if (natural != null && type.IsAssignableFrom(natural))
                return natural;
            if (natural == typeof(Texture2D) && type == typeof(Sprite))
                return type;
            if (natural != null && natural != typeof(TextAsset))
                return null;
            if (type.IsAbstract || type == typeof(Object) || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) || type == typeof(TextAsset))
                return null;
            if (natural == typeof(TextAsset) && !typeof(ScriptableObject).IsAssignableFrom(type))
                return null;
            return type;
        }

        static Object ReadAsset(string file, Type type)
        {
            if (type == typeof(TextAsset))
                return new TextAsset(File.ReadAllBytes(file));
            // ScriptableObjects load from JSON text files, filled field by field by name, unlike
            // Unity, which reads them from its own serialized asset files and loads a .json file
            // only as a TextAsset.
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
                    FillObject(so, doc.RootElement);
                FillSerialized(so, 0);
                return so;
            }
            if (type == typeof(Texture2D) || type == typeof(Sprite))
            {
                Texture2D texture = new Texture2D(0, 0);
                texture.LoadImage(File.ReadAllBytes(file));
                texture.name = Path.GetFileNameWithoutExtension(file);
                if (type == typeof(Texture2D))
                    return texture;
                // Any image can load as a Sprite spanning the whole texture with a centred pivot,
                // unlike Unity, which gives a Sprite only for a texture imported as one, using its
                // import settings.
                return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            if (type == typeof(AudioClip))
                return AudioClip.Create(Path.GetFileNameWithoutExtension(file), 0, 1, 44100, false);
            return (Object)Activator.CreateInstance(type, true);
        }

        // The fields an asset's JSON fills: public or [SerializeField] ones (every field of a struct).
        static IEnumerable<FieldInfo> SerializedFields(object target)
        {
            for (Type t = target.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsNotSerialized || f.IsInitOnly)
                        continue;
                    // Non-public struct fields are filled even without [SerializeField], unlike
                    // Unity, which serializes only public or [SerializeField] fields in structs
                    // too.
                    if (!f.IsPublic && f.GetCustomAttribute(typeof(SerializeField)) == null && !target.GetType().IsValueType)
                        continue;
                    yield return f;
                }
        }

        static void FillObject(object target, JsonElement json)
        {
            if (json.ValueKind != JsonValueKind.Object)
                return;
            foreach (FieldInfo f in SerializedFields(target))
            {
                JsonElement value;
                if (json.TryGetProperty(f.Name, out value))
                    f.SetValue(target, ReadValue(value, f.FieldType));
            }
        }

        static object ReadValue(JsonElement json, Type type)
        {
            if (json.ValueKind == JsonValueKind.Null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string))
                return json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText();
            if (type.IsEnum)
                return json.ValueKind == JsonValueKind.String ? Enum.Parse(type, json.GetString().Replace('|', ','), true) : Enum.ToObject(type, json.GetInt64());
            if (type == typeof(bool))
                return json.ValueKind == JsonValueKind.True || (json.ValueKind == JsonValueKind.Number && json.GetDouble() != 0);
            if (type.IsPrimitive || type == typeof(decimal))
                return Convert.ChangeType(json.GetDouble(), type, System.Globalization.CultureInfo.InvariantCulture);
            if (typeof(Object).IsAssignableFrom(type))
                return json.ValueKind == JsonValueKind.String ? LoadResource(json.GetString(), type) : null;
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                List<object> items = ReadList(json, element);
                Array array = Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++)
                    array.SetValue(items[i], i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in ReadList(json, type.GetGenericArguments()[0]))
                    list.Add(item);
                return list;
            }
            // Any class or struct is created and filled here, unlike Unity, which only serializes
            // custom types marked [Serializable].
            object result = NewInstance(type);
            IDictionary dict = result as IDictionary;
            // Dictionaries here and public writable properties below are filled from JSON, which
            // Unity's serializer does for neither.
            if (dict != null && json.ValueKind == JsonValueKind.Object)
            {
                Type[] kv = DictionaryTypes(type);
                foreach (JsonProperty e in json.EnumerateObject())
                    dict.Add(Convert.ChangeType(e.Name, kv[0]), ReadValue(e.Value, kv[1]));
                return result;
            }
            FillObject(result, json);
            if (json.ValueKind == JsonValueKind.Object)
                foreach (PropertyInfo p in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
                {
                    JsonElement value;
                    if (p.CanWrite && p.GetIndexParameters().Length == 0 && type.GetField(p.Name) == null && json.TryGetProperty(p.Name, out value))
                        p.SetValue(result, ReadValue(value, p.PropertyType));
                }
            return result;
        }

        static Type[] DictionaryTypes(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
                    return t.GetGenericArguments();
            return new Type[] { typeof(string), typeof(object) };
        }

        static List<object> ReadList(JsonElement json, Type element)
        {
            List<object> items = new List<object>();
            if (json.ValueKind == JsonValueKind.Array)
                foreach (JsonElement item in json.EnumerateArray())
                    items.Add(ReadValue(item, element));
            return items;
        }
    }
}
