// Stand-in for Unity's scene loading: scene builders and prefabs the host registers.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Host
    {
        class SceneEntry
        {
            public int index;
            public string name;
            public Action build;
        }

        class SceneLoad
        {
            public Scene scene;
            public AsyncOperation op;
            public int frame;
        }

        static readonly List<SceneEntry> scenes = new List<SceneEntry>();
        static readonly List<SceneLoad> sceneLoads = new List<SceneLoad>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        public static void RegisterScene(int index, string name, Action build)
        {
            scenes.RemoveAll(s => s.index == index);
            SceneEntry e = new SceneEntry();
            e.index = index;
            e.name = name;
            e.build = build;
            scenes.Add(e);
        }

        // Takes the object out of the scene and keeps it as the prefab at that Resources path (build it
        // inactive so no script wakes on it; it is stored active, as a saved prefab would be).
        public static void RegisterPrefab(string path, GameObject prefab)
        {
            Transform t = prefab.transform;
            t.SiblingList().Remove(t);
            t.m_Parent = null;
            prefab.isAsset = true;
            prefab.m_Active = true;
            prefabs[path] = prefab;
        }

        internal static Scene SceneAt(int index)
        {
            foreach (SceneEntry e in scenes)
                if (e.index == index)
                    return new Scene { m_Index = e.index, m_Name = e.name };
            Debug.LogError("Scene with build index: " + index + " couldn't be loaded because it has not been added to the build settings.");
            return new Scene { m_Index = -1 };
        }

        internal static Scene SceneNamed(string name)
        {
            foreach (SceneEntry e in scenes)
                if (e.name == name || e.name.EndsWith("/" + name))
                    return new Scene { m_Index = e.index, m_Name = e.name };
            Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            return new Scene { m_Index = -1 };
        }

        internal static void QueueScene(Scene scene, AsyncOperation op)
        {
            if (!scene.valid)
                return;
            SceneLoad load = new SceneLoad();
            load.scene = scene;
            load.op = op;
            load.frame = Time.frameCount;
            // A load with no AsyncOperation, asked for outside a frame, is applied at once before
            // this returns; Unity's SceneManager.LoadScene never completes within the call but in
            // the next frame.
            if (op == null && !inFrame)
            {
                LoadNow(load);
                return;
            }
            sceneLoads.Add(load);
        }

        static void RunSceneLoads()
        {
            foreach (SceneLoad load in sceneLoads.ToArray())
            {
                if (load.op != null)
                {
                    if (load.frame >= Time.frameCount)
                        continue;
                }
                sceneLoads.Remove(load);
                LoadNow(load);
                if (load.op != null)
                    load.op.SetDone();
            }
        }

        static void LoadNow(SceneLoad load)
        {
            foreach (Transform t in roots.ToArray())
                if (!t.gameObject.keepOnLoad)
                    DestroyNow(t.gameObject);
            SceneManager.active = load.scene;
            Time.levelLoadTime = Time.time;
            Build(scenes.Find(s => s.index == load.scene.m_Index).build);
        }

        static void ResetScenes()
        {
            scenes.Clear();
            sceneLoads.Clear();
            prefabs.Clear();
            SceneManager.active = new Scene { m_Index = -1 };
        }
    }
}
