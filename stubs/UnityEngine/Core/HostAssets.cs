// Stand-in for Unity's Instantiate: copies an object hierarchy the way Unity's serializer does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static partial class Host
    {
        internal static void AddAsset(Object o)
        {
            assets.Add(o);
            if (o is ScriptableObject)
            {
                Call(o, "Awake");
                Call(o, "OnEnable");
            }
        }

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject;
            if (source == null && original is Component)
                source = ((Component)original).gameObject;
            if (source == null)
            {
                Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                Object copy = (Object)NewInstance(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject)
                    AddAsset(copy);
                return copy;
            }
            Dictionary<object, object> objects = CopyHierarchy(source);
            GameObject root = (GameObject)objects[source];
            root.name = source.name + "(Clone)";
            Transform t = root.transform;
            Transform from = source.transform;
            if (parent == null)
                roots.Add(t);
            else
            {
                t.m_Parent = parent;
                parent.children.Add(t);
            }
            if (worldPositionStays || parent == null)
            {
                t.position = from.position;
                t.rotation = from.rotation;
            }
            RefreshHierarchy(t);
            return (Object)objects[original];
        }

        internal static Object Clone(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            Object copy = Clone(original, parent, false);
            GameObject go = copy as GameObject;
            if (go == null && copy is Component)
                go = ((Component)copy).gameObject;
            if (go != null)
            {
                go.transform.position = position;
                go.transform.rotation = rotation;
            }
            return copy;
        }

        static Dictionary<object, object> CopyHierarchy(GameObject source)
        {
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<GameObject> all = new List<GameObject>(Walk(source.transform, true));
            foreach (GameObject go in all)
            {
                GameObject copy = new GameObject(go);
                map[go] = copy;
                foreach (Component c in go.components)
                {
                    Component cc = (Component)NewInstance(c.GetType());
                    cc.m_GameObject = copy;
                    copy.components.Add(cc);
                    map[c] = cc;
                }
            }
            foreach (GameObject go in all)
            {
                Transform t = go.transform;
                Transform tc = (Transform)map[t];
                tc.CopySpace(t);
                if (go != source)
                {
                    tc.m_Parent = (Transform)map[t.m_Parent];
                    tc.m_Parent.children.Add(tc);
                }
                foreach (Component c in go.components)
                    if (!(c is Transform))
                        CopyFields(c, map[c], map);
            }
            return map;
        }

        static object NewInstance(Type type)
        {
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(type, true);
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        static bool EngineType(Type t)
        {
            return t.Assembly == typeof(Object).Assembly;
        }

        static bool SerializableClass(Type t)
        {
            if (EngineType(t))
                return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        static bool SerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t))
                return true;
            if (t.IsArray)
                return t.GetArrayRank() == 1 && SerializableElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return SerializableElement(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t))
                return false;
            return SerializableClass(t);
        }

        static bool SerializableElement(Type t)
        {
            return !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && SerializableType(t);
        }

        // Unity copies serialized fields; the stand-in's own engine types copy all their state.
        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Object) || t == typeof(Component) || t == typeof(MonoBehaviour) || t == typeof(GameObject) || t == typeof(Transform))
                    continue;
                bool engine = EngineType(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsNotSerialized)
                        continue;
                    // Script fields of any struct type pass SerializableType here, while Unity
                    // serializes a custom struct only if it carries [Serializable].
                    if (!engine && (f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || !SerializableType(f.FieldType)))
                        continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map, engine));
                }
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map, bool engine)
        {
            if (value == null)
                return null;
            object mapped;
            if (map.TryGetValue(value, out mapped))
                return mapped;
            Type t = value.GetType();
            if (value is Object || t.IsValueType || value is string)
                return value;
            Delegate d = value as Delegate;
            if (d != null)
            {
                Delegate result = null;
                foreach (Delegate part in d.GetInvocationList())
                {
                    Delegate piece = part;
                    object target;
                    if (part.Target is Object && map.TryGetValue(part.Target, out target))
                        piece = Delegate.CreateDelegate(part.GetType(), target, part.Method);
                    else if (part.Target != null && part.Target.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false))
                        piece = Delegate.CreateDelegate(part.GetType(), CopyClosure(part.Target, map), part.Method);
                    result = Delegate.Combine(result, piece);
                }
                return result;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                // Registering the copy before filling it lets a second reference to the same
                // array, list or class instance reuse this copy, so sharing and cycles survive;
                // Unity serializes these by value, so shared references come out as separate
                // copies.
                map[value] = copy;
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), map, engine), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                map[value] = copy;
                foreach (object item in (IList)value)
                    copy.Add(CopyValue(item, map, engine));
                return copy;
            }
            // Entries of engine dictionaries and of [Serializable] classes implementing
            // IDictionary are copied here, though Unity's serializer stores no dictionary
            // contents.
            if ((engine && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)) || (value is IDictionary && SerializableClass(t)))
            {
                IDictionary copy = (IDictionary)NewInstance(t);
                map[value] = copy;
                foreach (DictionaryEntry e in (IDictionary)value)
                    copy[CopyValue(e.Key, map, engine)] = CopyValue(e.Value, map, engine);
                return copy;
            }
            if (SerializableClass(t))
            {
                object copy = NewInstance(t);
                map[value] = copy;
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    
        // A lambda wired as a persistent call: its captured objects inside the copy point at the copies.
        static object CopyClosure(object closure, Dictionary<object, object> map)
        {
            object copy;
            if (map.TryGetValue(closure, out copy))
                return copy;
            copy = NewInstance(closure.GetType());
            map[closure] = copy;
            foreach (FieldInfo f in closure.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                f.SetValue(copy, CopyValue(f.GetValue(closure), map, false));
            return copy;
        }
    
        // Unity's serializer leaves no serialized field of a script null: strings, arrays, lists and
        // serializable classes start empty.
        static void FillSerialized(object o, int depth)
        {
            for (Type t = o.GetType(); t != null && !EngineType(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    Type ft = f.FieldType;
                    if (f.IsNotSerialized || f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || ft.IsValueType || f.GetValue(o) != null)
                        continue;
                    if (ft == typeof(string))
                        f.SetValue(o, string.Empty);
                    else if (ft.IsArray && SerializableType(ft))
                        f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (typeof(Object).IsAssignableFrom(ft) || typeof(Delegate).IsAssignableFrom(ft) || !SerializableType(ft) || depth > 6)
                        continue;
                    else
                    {
                        object v = NewInstance(ft);
                        f.SetValue(o, v);
                        FillSerialized(v, depth + 1);
                    }
                }
        }
    }
}
