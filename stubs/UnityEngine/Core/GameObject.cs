// Stand-in for Unity's GameObject (UnityEngine), for running the scripts outside the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool m_Active = true;
        internal bool isAsset;
        internal bool keepOnLoad;
        string m_Tag = "Untagged";

        /// <summary>
        /// Any int is accepted here; Unity rejects layers outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            Transform t = new Transform();
            t.m_GameObject = this;
            components.Add(t);
            Host.AddRoot(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components)
                AddComponent(type);
        }

        /// <summary>
        /// Copies only the name, active flag, tag and layer; it adds no Transform and skips
        /// Host.AddRoot, and CopyHierarchy supplies the components and parenting. isAsset and
        /// keepOnLoad are not copied, so a clone of an asset counts as a scene object, as with
        /// Unity's Instantiate.
        /// </summary>
        internal GameObject(GameObject original)
        {
            name = original.name;
            m_Active = original.m_Active;
            m_Tag = original.m_Tag;
            layer = original.layer;
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag
        {
            get { return m_Tag; }
            // Any string is stored; Unity throws when the tag is not defined in its tag list.
            set { m_Tag = value; }
        }

        public bool activeSelf
        {
            get { return m_Active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform t = transform;
                while (true)
                {
                    if (!t.gameObject.m_Active)
                        return false;
                    if (t.parent == null)
                        return !t.gameObject.isAsset && !t.gameObject.destroyed;
                    t = t.parent;
                }
            }
        }

        public void SetActive(bool value)
        {
            if (m_Active == value)
                return;
            m_Active = value;
            Host.RefreshHierarchy(transform);
        }

        public bool CompareTag(string tag)
        {
            return m_Tag == tag;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Host.AddComponent(this, componentType);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T)
                    return (T)(object)c;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            foreach (GameObject go in Host.Walk(transform, includeInactive))
            {
                T c = go.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Host.Walk(transform, includeInactive))
                foreach (Component c in go.components)
                    if (c is T)
                        found.Add((T)(object)c);
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy)
                    continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            return Host.FindByName(name);
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectWithTag(tag);
        }

        /// <summary>
        /// An unknown tag just gives null here, where Unity throws for a tag that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Host.AllActive())
                if (go.CompareTag(tag))
                    return go;
            return null;
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Host.Message(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName)
        {
            BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, object parameter)
        {
            BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            BroadcastMessage(methodName, null, options);
        }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool received = false;
            foreach (GameObject go in new List<GameObject>(Host.Walk(transform, false)))
                received |= Host.Message(go, methodName, parameter);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
    }
}
