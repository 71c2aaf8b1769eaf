// Stands in for Unity's reading of assets out of an AssetBundle: the bundle part of Host, sharing the
// Resources loader's extension lists and its JSON-by-field-name filling of ScriptableObjects.
using System;
using System.Collections;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static partial class Host
    {
        // The type a bundle file of this extension loads as for a request of the given type (null when it can't be one).
        internal static Type BundleAssetType(string extension, byte[] data, Type requested)
        {
            string file = "asset" + extension;
            Type natural;
            if (extension == ".manifest")
                natural = typeof(AssetBundleManifest);
            else if (extension == ".asset")
                natural = ScriptType(data);
            else if (HasExtension(file, imageExtensions))
                natural = typeof(Texture2D);
            else if (HasExtension(file, audioExtensions))
                natural = typeof(AudioClip);
            else
                natural = typeof(TextAsset);
            if (natural != null && requested.IsAssignableFrom(natural))
                return natural;
            if (natural == typeof(Texture2D) && requested == typeof(Sprite))
                return requested;
            if (typeof(ScriptableObject).IsAssignableFrom(requested) && !requested.IsAbstract && (extension == ".asset" || extension == ".json"))
                return requested;
            return null;
        }

        internal static Object ReadBundleAsset(AssetBundle bundle, string name, byte[] data, Type type)
        {
            Object asset;
            if (type == typeof(TextAsset))
                asset = new TextAsset(data);
            else if (type == typeof(Texture2D) || type == typeof(Sprite))
            {
                Texture2D texture = new Texture2D(2, 2);
                texture.LoadImage(data);
                texture.name = name;
                // Each Sprite spans the whole image with a centred pivot, whatever import settings
                // Unity would have applied.
                asset = type == typeof(Texture2D) ? (Object)texture : Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            else if (type == typeof(AudioClip))
                asset = ReadWave(name, data);
            else if (type == typeof(AssetBundleManifest))
                asset = new AssetBundleManifest();
            else
            {
                ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
                using (JsonDocument doc = JsonDocument.Parse(data, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
                {
                    FillObject(so, doc.RootElement);
                    FillSerialized(so, 0);
                    LinkBundleReferences(so, doc.RootElement, bundle, 0);
                }
                so.name = name;
                AddAsset(so);
                return so;
            }
            asset.name = name;
            return asset;
        }

        // FillObject looks string references up in Resources; Unity finds a bundle asset's references in
        // its own bundle, so the references still empty after it are looked up in the bundle.
        static void LinkBundleReferences(object target, JsonElement json, AssetBundle bundle, int depth)
        {
            if (json.ValueKind != JsonValueKind.Object || depth > 8)
                return;
            foreach (FieldInfo f in SerializedFields(target))
            {
                JsonElement value;
                if (!json.TryGetProperty(f.Name, out value))
                    continue;
                object current = f.GetValue(target);
                object linked = LinkValue(current, value, f.FieldType, bundle, depth);
                if (linked != current || f.FieldType.IsValueType)
                    f.SetValue(target, linked);
            }
        }

        static object LinkValue(object current, JsonElement json, Type type, AssetBundle bundle, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type))
                return (current as Object) == null && json.ValueKind == JsonValueKind.String ? bundle.LoadAsset(json.GetString(), type) ?? current : current;
            IList list = current as IList;
            if (list != null && json.ValueKind == JsonValueKind.Array)
            {
                Type element = type.IsArray ? type.GetElementType() : type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
                int i = 0;
                foreach (JsonElement item in json.EnumerateArray())
                {
                    if (i >= list.Count)
                        break;
                    object linked = LinkValue(list[i], item, element, bundle, depth + 1);
                    if (linked != list[i] || element.IsValueType)
                        list[i] = linked;
                    i++;
                }
            }
            else if (current != null && !type.IsPrimitive && !type.IsEnum && type != typeof(string))
                LinkBundleReferences(current, json, bundle, depth + 1);
            return current;
        }

        // The ScriptableObject type named by a .asset file's top-level "m_Script" (full or short name).
        static Type ScriptType(byte[] data)
        {
            string script = null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(data, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
                {
                    JsonElement value;
                    if (doc.RootElement.ValueKind == JsonValueKind.Object && doc.RootElement.TryGetProperty("m_Script", out value) && value.ValueKind == JsonValueKind.String)
                        script = value.GetString();
                }
            }
            catch (JsonException)
            {
                return null;
            }
            if (string.IsNullOrEmpty(script))
                return null;
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                foreach (Type t in a.GetTypes())
                    if ((t.FullName == script || t.Name == script) && typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract)
                        return t;
            return null;
        }

        // A PCM .wav gives its length from the header; other audio is kept with no length.
        static AudioClip ReadWave(string name, byte[] d)
        {
            int channels = 1, frequency = 44100, bits = 16, samples = 0;
            if (d.Length >= 12 && d[0] == 'R' && d[1] == 'I' && d[2] == 'F' && d[3] == 'F' && d[8] == 'W' && d[9] == 'A' && d[10] == 'V' && d[11] == 'E')
            {
                int i = 12;
                while (i + 8 <= d.Length)
                {
                    int size = BitConverter.ToInt32(d, i + 4);
                    if (size < 0 || size > d.Length - i - 8)
                        size = d.Length - i - 8;
                    if (d[i] == 'f' && d[i + 1] == 'm' && d[i + 2] == 't' && i + 24 <= d.Length)
                    {
                        channels = Math.Max(1, (int)BitConverter.ToInt16(d, i + 10));
                        frequency = BitConverter.ToInt32(d, i + 12);
                        bits = Math.Max(8, (int)BitConverter.ToInt16(d, i + 22));
                    }
                    else if (d[i] == 'd' && d[i + 1] == 'a' && d[i + 2] == 't' && d[i + 3] == 'a')
                        samples = size / (channels * bits / 8);
                    i += 8 + size + (size & 1);
                }
            }
            // Only the length and format come from the file; no samples are decoded, so the clip
            // holds no sound data.
            return AudioClip.Create(name, samples, channels, frequency, false);
        }
    }
}
