// Stand-in for Unity's Object (UnityEngine), for running the scripts outside the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Object
    {
        static int nextInstanceId;
        /// <summary>
        /// Every object here gets the next positive ID from one shared counter, starting at 1,
        /// while Unity gives objects created at runtime negative instance IDs.
        /// </summary>
        int instanceId = ++nextInstanceId;
        internal bool destroyed;
        string m_Name = "";

        public string name
        {
            get
            {
                Component c = this as Component;
                if ((object)c != null && (object)c.m_GameObject != null)
                    return c.m_GameObject.name;
                return m_Name;
            }
            set
            {
                Component c = this as Component;
                if ((object)c != null && (object)c.m_GameObject != null)
                    c.m_GameObject.name = value;
                else
                    m_Name = value ?? "";
            }
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object))
                return false;
            return CompareBaseObjects(this, o);
        }

        static bool CompareBaseObjects(Object lhs, Object rhs)
        {
            bool lhsNull = (object)lhs == null;
            bool rhsNull = (object)rhs == null;
            if (lhsNull && rhsNull)
                return true;
            if (rhsNull)
                return lhs.destroyed;
            if (lhsNull)
                return rhs.destroyed;
            return lhs.instanceId == rhs.instanceId;
        }

        public static bool operator ==(Object x, Object y)
        {
            return CompareBaseObjects(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !CompareBaseObjects(x, y);
        }

        public static implicit operator bool(Object exists)
        {
            return !CompareBaseObjects(exists, null);
        }

        public static void Destroy(Object obj)
        {
            if (obj == null)
                return;
            Host.DestroyLater(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj == null)
                return;
            Host.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            Host.KeepOnLoad(target);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Host.Clone(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Host.Clone(original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Host.Clone(original, parent, worldPositionStays);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Host.Clone(original, position, rotation, parent);
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Host.FindLive(type))
                return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (Object o in Host.FindLive(typeof(T)))
                found.Add((T)o);
            return found.ToArray();
        }
    }
}
