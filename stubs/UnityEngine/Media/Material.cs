// Stand-in for Unity's Material (UnityEngine): colour and texture held as values.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        /// <summary>
        /// No shader is held here: properties are plain values kept by name, unlike Unity's
        /// shader-backed material.
        /// </summary>
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        internal Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            foreach (var p in source.properties)
                properties[p.Key] = p.Value;
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        void SetColor(string name, Color value) { properties[name] = value; }
        Color GetColor(string name) { object v; return properties.TryGetValue(name, out v) && v is Color ? (Color)v : Color.white; }
        void SetTexture(string name, Texture value) { properties[name] = value; }
        Texture GetTexture(string name) { object v; return properties.TryGetValue(name, out v) ? v as Texture : null; }
    }
}
