// Stand-in for Unity's SceneManagement (UnityEngine.SceneManagement): scenes are builders the host registers.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal int m_Index;
        internal string m_Name;

        public string name
        {
            get { return m_Name; }
        }

        public int buildIndex
        {
            get { return m_Index; }
        }

        internal bool valid
        {
            get { return m_Name != null; }
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.m_Index == b.m_Index && a.m_Name == b.m_Name;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Scene && this == (Scene)other;
        }

        public override int GetHashCode()
        {
            return m_Index;
        }
    }

    public static class SceneManager
    {
        internal static Scene active = new Scene { m_Index = -1 };

#if UNITY_ACTION_2
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;
#else
        static Action<Scene, LoadSceneMode> sceneLoaded;
        static Action<Scene, Scene> activeSceneChanged;
#endif

        public static int sceneCountInBuildSettings
        {
            get { return Host.SceneCount; }
        }

        public static Scene GetActiveScene()
        {
            return active;
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            Host.QueueScene(Host.SceneAt(sceneBuildIndex), mode, null);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Host.QueueScene(Host.SceneNamed(sceneName), mode, null);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            Host.QueueScene(Host.SceneAt(sceneBuildIndex), mode, op);
            return op;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            Host.QueueScene(Host.SceneNamed(sceneName), mode, op);
            return op;
        }

        internal static void Loaded(Scene previous, Scene scene, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                active = scene;
                if (activeSceneChanged != null)
                    activeSceneChanged(previous, scene);
            }
            if (sceneLoaded != null)
                sceneLoaded(scene, mode);
        }

        internal static void Reset()
        {
            active = new Scene { m_Index = -1 };
            sceneLoaded = null;
            activeSceneChanged = null;
        }
    }
}
