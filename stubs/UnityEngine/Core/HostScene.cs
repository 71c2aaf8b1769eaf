// Stand-in for the Unity scene graph bookkeeping: roots, lifecycle messages, finding and messaging objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Host
    {
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<Exception> exceptions = new List<Exception>();
        static int buildDepth;
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

        // The live root objects of the scene, in hierarchy order.
        public static GameObject[] Roots
        {
            get
            {
                List<GameObject> list = new List<GameObject>();
                foreach (Transform t in roots)
                    if (!t.gameObject.destroyed)
                        list.Add(t.gameObject);
                return list.ToArray();
            }
        }

        // Exceptions thrown by script callbacks (Unity logs them and goes on; so does the stand-in).
        public static List<Exception> Exceptions
        {
            get { return exceptions; }
        }

        // Runs build as a scene load does: the objects it makes get Awake/OnEnable only after it returns.
        public static void Build(Action build)
        {
            buildDepth++;
            try
            {
                build();
            }
            finally
            {
                buildDepth--;
            }
            if (buildDepth == 0)
                foreach (Transform t in roots.ToArray())
                    RefreshHierarchy(t);
        }

        // True while a scene builder (or Host.Build) runs: what is wired then is the scene's saved state.
        internal static bool Building
        {
            get { return buildDepth > 0; }
        }

        internal static void AddRoot(GameObject go)
        {
            roots.Add(go.transform);
        }

        internal static IEnumerable<GameObject> Walk(Transform t, bool includeInactive)
        {
            if (t == null || t.gameObject.destroyed)
                yield break;
            if (!includeInactive && !t.gameObject.activeInHierarchy)
                yield break;
            yield return t.gameObject;
            foreach (Transform c in t.children.ToArray())
                foreach (GameObject go in Walk(c, includeInactive))
                    yield return go;
        }

        internal static IEnumerable<GameObject> AllActive()
        {
            foreach (Transform t in roots.ToArray())
                foreach (GameObject go in Walk(t, false))
                    yield return go;
        }

        internal static IEnumerable<GameObject> All()
        {
            foreach (Transform t in roots.ToArray())
                foreach (GameObject go in Walk(t, true))
                    yield return go;
        }

        internal static GameObject FindByName(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string first = slash < 0 ? path : path.Substring(0, slash);
                foreach (Transform t in roots.ToArray())
                {
                    if (t.name != first || !t.gameObject.activeInHierarchy)
                        continue;
                    Transform found = slash < 0 ? t : t.Find(path.Substring(slash + 1));
                    if (found != null && found.gameObject.activeInHierarchy)
                        return found.gameObject;
                }
                if (name.StartsWith("/"))
                    return null;
            }
            foreach (GameObject go in AllActive())
            {
                if (go.name == name)
                    return go;
                if (name.Contains("/"))
                {
                    Transform found = go.transform.Find(name);
                    if (found != null && found.gameObject.activeInHierarchy)
                        return found.gameObject;
                }
            }
            return null;
        }

        internal static IEnumerable<Object> FindLive(Type type)
        {
            foreach (GameObject go in AllActive())
            {
                if (type.IsInstanceOfType(go))
                    yield return go;
                foreach (Component c in go.components.ToArray())
                    if (type.IsInstanceOfType(c) && !c.destroyed)
                        yield return c;
            }
            foreach (Object o in assets.ToArray())
                if (type.IsInstanceOfType(o) && !o.destroyed)
                    yield return o;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(Transform))
                return go.transform;
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!type.IsInstanceOfType(go.transform))
                    ReplaceTransform(go, (Transform)Activator.CreateInstance(type, true));
                return go.transform;
            }
            if (type.IsAbstract)
            {
                Debug.LogError("Cannot add component of abstract type " + type.Name);
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (go.GetComponent(rc.m_Type0) == null && !rc.m_Type0.IsAbstract)
                    AddComponent(go, rc.m_Type0);
            // Nothing here checks DisallowMultipleComponent, so a second copy of such a component
            // is always added, whereas Unity refuses to add it and logs an error.
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                FillSerialized(mb, 0);
                Lifecycle(mb);
            }
            return c;
        }

        static void ReplaceTransform(GameObject go, Transform t)
        {
            Transform old = go.transform;
            t.m_GameObject = go;
            t.CopySpace(old);
            t.m_Parent = old.m_Parent;
            List<Transform> siblings = old.SiblingList();
            int index = siblings.IndexOf(old);
            if (index >= 0)
                siblings[index] = t;
            foreach (Transform c in old.children)
            {
                c.m_Parent = t;
                t.children.Add(c);
            }
            old.children.Clear();
            go.components[0] = t;
            old.destroyed = true;
        }

        internal static void RefreshBehaviour(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb != null)
                Lifecycle(mb);
        }

        internal static void RefreshHierarchy(Transform t)
        {
            foreach (GameObject go in new List<GameObject>(Walk(t, true)))
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb.destroyed)
                        Lifecycle(mb);
                }
        }

        static bool Live(MonoBehaviour mb)
        {
            return buildDepth == 0 && !mb.destroyed && mb.m_GameObject != null && mb.m_GameObject.activeInHierarchy;
        }

        internal static void Lifecycle(MonoBehaviour mb)
        {
            if (Live(mb) && !mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            bool live = Live(mb);
            if (live && mb.m_Enabled && !mb.onEnableCalled)
            {
                mb.onEnableCalled = true;
                Call(mb, "OnEnable");
            }
            else if ((!live || !mb.m_Enabled) && mb.onEnableCalled)
            {
                mb.onEnableCalled = false;
                Call(mb, "OnDisable");
            }
            if (mb.m_GameObject == null || mb.destroyed || !mb.m_GameObject.activeInHierarchy)
                StopCoroutines(mb, c => true);
        }

        internal static object Call(Object target, string methodName)
        {
            MethodInfo m = FindMethod(target.GetType(), methodName, 0);
            if (m == null)
                return null;
            return Invoke(target, m, null);
        }

        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                exceptions.Add(e.InnerException);
                WriteLog(LogType.Exception, e.InnerException);
                return null;
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int maxArgs)
        {
            var key = (type, name, maxArgs);
            MethodInfo found;
            if (methodCache.TryGetValue(key, out found))
                return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= maxArgs)
                    {
                        found = m;
                        break;
                    }
            methodCache[key] = found;
            return found;
        }

        internal static bool Message(GameObject go, string methodName, object value)
        {
            if (go == null || !go.activeInHierarchy)
                return false;
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed)
                    continue;
                MethodInfo m = FindMethod(mb.GetType(), methodName, 1);
                if (m == null)
                    continue;
                received = true;
                object[] args = null;
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1)
                {
                    object arg = value;
                    if (arg == null && ps[0].ParameterType.IsValueType)
                        arg = Activator.CreateInstance(ps[0].ParameterType);
                    args = new object[] { arg };
                }
                Invoke(mb, m, args);
            }
            return received;
        }
    }
}
