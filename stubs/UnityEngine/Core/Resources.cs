// Stand-in for Unity's Resources (UnityEngine): reads src/Resources and the prefabs the host registers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path)
        {
            return Host.LoadResource(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            return Host.LoadResource(path, systemTypeInstance);
        }

        public static T Load<T>(string path) where T : Object
        {
            return Host.LoadResource(path, typeof(T)) as T;
        }

        /// <summary>
        /// Unloads nothing and returns an already finished operation, while Unity's unloading runs
        /// asynchronously.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.SetDone();
            return op;
        }
    }
}
