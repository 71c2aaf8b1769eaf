// Stands in for UnityEngine.AssetBundleManifest. In the stand-in's format it is a text file named
// AssetBundleManifest.manifest inside a bundle, one line per bundle: "<bundle>: <dependency>, <dependency>"
// (the part from ':' on may be left out; blank lines and lines starting with '#' are skipped).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AssetBundleManifest : Object
    {
        readonly List<string> bundles = new List<string>();
        readonly Dictionary<string, string[]> dependencies = new Dictionary<string, string[]>();

        internal AssetBundleManifest(string text)
        {
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                int colon = line.IndexOf(':');
                string bundle = (colon < 0 ? line : line.Substring(0, colon)).Trim();
                var deps = new List<string>();
                if (colon >= 0)
                    foreach (string d in line.Substring(colon + 1).Split(','))
                        if (d.Trim().Length > 0)
                            deps.Add(d.Trim());
                bundles.Add(bundle);
                dependencies[bundle] = deps.ToArray();
            }
        }

        public string[] GetAllAssetBundles()
        {
            return bundles.ToArray();
        }

        public string[] GetAllDependencies(string assetBundleName)
        {
            var all = new List<string>();
            var pending = new Stack<string>();
            pending.Push(assetBundleName);
            while (pending.Count > 0)
            {
                string[] deps;
                if (!dependencies.TryGetValue(pending.Pop(), out deps))
                    continue;
                foreach (string d in deps)
                    if (d != assetBundleName && !all.Contains(d))
                    {
                        all.Add(d);
                        pending.Push(d);
                    }
            }
            return all.ToArray();
        }
    }
}
