using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif
using System;

namespace Tin.Editor
{
    public static class Utils
    {
        /// <summary>
        /// Find an instance of type T in the selection, whether directly or as a child:
        /// Allow user to select an asset in one context, and handle that asset in a different context
        /// </summary>
        public static T GetSelectionComponent<T>()
        {
#if UNITY_EDITOR
            Transform t = Selection.activeTransform;

            // Find in root of selected asset
            if (t != null)
            {
                T go = t.gameObject.GetComponent<T>();
                if (go != null) return go;
            }

            foreach (UnityEngine.Object o in Selection.objects)
            {
                GameObject g = o as GameObject;

                if (g != null)
                {
                    T go = g.GetComponent<T>();
                    if (go != null) return go;
                }
            }
#endif

            return default(T);
        }
    }
}
