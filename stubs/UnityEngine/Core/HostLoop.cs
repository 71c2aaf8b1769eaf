// Stand-in for the Unity player loop: frames, deferred destruction, DontDestroyOnLoad and assets.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Host
    {
        static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Object> assets = new List<Object>();
        static bool inFrame;

        public static bool QuitRequested { get; internal set; }

        // Clears the whole stand-in: objects, time, input, registrations and the quit flag.
        public static void Reset()
        {
            foreach (Transform t in roots.ToArray())
                DestroyNow(t.gameObject);
            roots.Clear();
            coroutines.Clear();
            invocations.Clear();
            destroyQueue.Clear();
            assets.Clear();
            exceptions.Clear();
            Logs.Clear();
            OpenedUrls.Clear();
            Time.Reset();
            ResetInput();
            ResetScenes();
            ResetResources();
            PlayerPrefs.Forget();
            ResetBilling();
            QuitRequested = false;
        }

        public static void Step(int frames = 1, float dt = 1f / 60f)
        {
            for (int i = 0; i < frames; i++)
                Frame(dt);
        }

        static void Frame(float dt)
        {
            inFrame = true;
            try
            {
                Time.Advance(dt);
                InputFrame();
                List<MonoBehaviour> behaviours = LiveBehaviours();
                foreach (MonoBehaviour mb in behaviours)
                    if (!mb.started && mb.onEnableCalled && !mb.destroyed)
                    {
                        mb.started = true;
                        System.Collections.IEnumerator routine = Call(mb, "Start") as System.Collections.IEnumerator;
                        if (routine != null)
                            StartCoroutine(mb, routine, null);
                    }
                // FixedUpdate runs exactly once per frame whatever dt is, unlike Unity, which runs
                // it zero or more times per frame to keep pace with Time.fixedDeltaTime.
                foreach (MonoBehaviour mb in behaviours)
                    if (mb.started && mb.onEnableCalled && !mb.destroyed)
                        Call(mb, "FixedUpdate");
                foreach (MonoBehaviour mb in behaviours)
                    if (mb.started && mb.onEnableCalled && !mb.destroyed)
                        Call(mb, "Update");
                RunInvokes();
                RunCoroutines();
                foreach (MonoBehaviour mb in behaviours)
                    if (mb.started && mb.onEnableCalled && !mb.destroyed)
                        Call(mb, "LateUpdate");
                GUIPass(behaviours);
                RunDestroys();
                RunSceneLoads();
            }
            finally
            {
                inFrame = false;
            }
        }

        static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in AllActive())
                foreach (Component c in go.components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null)
                        list.Add(mb);
                }
            return list;
        }

        // Destroy takes effect at the end of the frame, as in Unity.
        internal static void DestroyLater(Object obj)
        {
            destroyQueue.Add(obj);
        }

        static void RunDestroys()
        {
            Object[] queue = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (Object o in queue)
                if (o != null)
                    DestroyNow(o);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            GameObject owner = obj is Component ? ((Component)obj).gameObject : obj as GameObject;
            if (owner != null && IsAsset(owner))
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                List<GameObject> all = new List<GameObject>(Walk(go.transform, true));
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray())
                        Ending(c);
                Transform t = go.transform;
                t.SiblingList().Remove(t);
                t.m_Parent = null;
                foreach (GameObject g in all)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components)
                        c.destroyed = true;
                }
                return;
            }
            Component comp = obj as Component;
            if (comp != null)
            {
                if (comp is Transform)
                {
                    Debug.LogError("Destroying the transform component is not allowed.");
                    return;
                }
                Ending(comp);
                comp.m_GameObject.components.Remove(comp);
                comp.destroyed = true;
                return;
            }
            if (obj is ScriptableObject)
            {
                Call(obj, "OnDisable");
                Call(obj, "OnDestroy");
            }
            assets.Remove(obj);
            obj.destroyed = true;
        }

        static bool IsAsset(GameObject go)
        {
            Transform t = go.transform;
            while (t.m_Parent != null)
                t = t.m_Parent;
            return t.gameObject.isAsset;
        }

        static void Ending(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.destroyed)
                return;
            if (mb.onEnableCalled)
            {
                mb.onEnableCalled = false;
                Call(mb, "OnDisable");
            }
            StopCoroutines(mb, co => true);
            CancelInvokes(mb);
            if (mb.awoken)
                Call(mb, "OnDestroy");
        }

        internal static void KeepOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component)
                go = ((Component)target).gameObject;
            if (go == null)
                return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.keepOnLoad = true;
        }

        // Sends OnApplicationPause/OnApplicationFocus/OnApplicationQuit to every live script, as the player does.
        public static void ApplicationPause(bool paused)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
                Message(mb, "OnApplicationPause", paused);
        }

        public static void ApplicationFocus(bool focused)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
                Message(mb, "OnApplicationFocus", focused);
        }

        public static void ApplicationQuit()
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
                Message(mb, "OnApplicationQuit", null);
        }

        static void Message(MonoBehaviour mb, string methodName, object value)
        {
            if (mb.destroyed)
                return;
            System.Reflection.MethodInfo m = FindMethod(mb.GetType(), methodName, 1);
            if (m != null)
                Invoke(mb, m, m.GetParameters().Length == 1 ? new object[] { value } : null);
        }
    }
}
