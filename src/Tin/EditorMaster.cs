/*
 * Keeps a serialisable list of asset guid and name pairs on the EditorMaster resource singleton,
 * exposed through the static pinned_guids property, which returns the singleton's own list rather
 * than a copy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Tin 
{
    [System.Serializable]
    public class AssetData
    {
        public string guid;
        public string name;

        public AssetData (string _guid, string _name) {
            guid = _guid;
            name = _name;
        }
    }

    public class EditorMaster : ResourceSingleton<EditorMaster>
    {   
        public static List<AssetData> pinned_guids {get {return instance._pinnedguids; } }
        public List<AssetData> _pinnedguids = new List<AssetData>();

    }
}
