using System.Collections.Generic;
using UnityEngine;

namespace Tin
{
    /// <summary>
    /// An always-active object to run coroutines on for objects that can't (inactive ones, static
    /// code). Created on first use and kept across scenes.
    /// </summary>
    public class TinSingletonManager : MonoBehaviour
    {
        internal Dictionary<string, Extensions.RunInfo> groups = new Dictionary<string, Extensions.RunInfo>();

        private static TinSingletonManager _instance;

        public static TinSingletonManager instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject g = new GameObject("TinSingletonManager");
                    DontDestroyOnLoad(g);
                    _instance = g.AddComponent<TinSingletonManager>();
                }
                return _instance;
            }
        }
    }
}
