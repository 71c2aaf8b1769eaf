// Stand-in for Unity's Transform (UnityEngine), for running the scripts outside the engine.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException here, where Unity throws a
        /// UnityException.
        /// </summary>
        public Transform GetChild(int index)
        {
            return children[index];
        }

        // Walks the children by index, as Unity's does: reparenting a child while iterating skips the next one.
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++)
                yield return children[i];
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent)
                return;
            for (Transform t = p; t != null; t = t.m_Parent)
                if (t == this)
                    return;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            SiblingList().Remove(this);
            m_Parent = p;
            SiblingList().Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Ratio(worldScale.x, parentScale.x), Ratio(worldScale.y, parentScale.y), Ratio(worldScale.z, parentScale.z));
            }
            Host.RefreshHierarchy(this);
        }

        internal List<Transform> SiblingList()
        {
            if (m_Parent != null)
                return m_Parent.children;
            return m_GameObject.isAsset ? new List<Transform> { this } : Host.roots;
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                    continue;
                Transform next = null;
                foreach (Transform c in t.children)
                    if (c.name == part)
                    {
                        next = c;
                        break;
                    }
                if (next == null)
                    return null;
                t = next;
            }
            return t;
        }

        public int GetSiblingIndex()
        {
            return SiblingList().IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            List<Transform> list = SiblingList();
            list.Remove(this);
            if (index < 0)
                index = 0;
            if (index > list.Count)
                index = list.Count;
            list.Insert(index, this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }
    }
}
