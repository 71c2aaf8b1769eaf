/*
 * Maps string keys to strings, booleans, objects, Unity objects, colours, string dictionaries,
 * MonoBehaviours, audio clips or any type, with keys normalised by SetKeys.ToKey. Each class hides
 * the base Add, Remove, ContainsKey and indexer with new members that call SetKeys.ToKey before
 * reaching the base dictionary; StringSet's indexer is the one member that passes the key through
 * unchanged. The AddEntries methods copy from a Dictionary, a Hashtable or another set,
 * lower-casing each key and then writing through this class's indexer. ConfigForKey lower-cases a
 * key and returns its value, or null or false when it is absent.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace Tin.Dictionaries
{
    /// <summary>
    /// String-to-string map whose keys pass through SetKeys.ToKey; lookups must use the same
    /// normalisation to match.
    /// </summary>
    [System.Serializable]
    public class StringSet : SerializableDictionary<string, string>
    {
        public StringSet() { }

        public StringSet(string rawJSON)
        {
        }

        /// <summary>
        /// Reads and writes the base entry under the key exactly as given, without SetKeys.ToKey,
        /// so the lower-cased keys written by the AddEntries methods and read by ConfigForKey are
        /// used as they are.
        /// </summary>
        public new string this[string key]
        {
            get
            {
                return base[key];
            }
            set
            {
                base[key] = value;
            }
        }

        /// <summary>
        /// Stores the value under SetKeys.ToKey(key), the same form that Remove and ContainsKey
        /// look up.
        /// </summary>
        public new void Add(string key, string value)
        {
            base.Add(SetKeys.ToKey(key), value);
        }

        public new void Remove(string key)
        {
            base.Remove(SetKeys.ToKey(key));
        }

        public new bool ContainsKey(string key)
        {
            return base.ContainsKey(SetKeys.ToKey(key));
        }

        /// <summary>
        /// Copies each entry with its key lower-cased, turning values into text with ToString and
        /// keeping null values as null. Keys that differ only in case, such as "Speed" and "speed",
        /// are written to the same key.
        /// </summary>
        public void AddEntriesFromDictionary(Dictionary<string, object> otherSet)
        {
            //Assuming this generic set is equivalent to the level of the curent set
            
            foreach (var key in otherSet.Keys)
            {
                // Each non-null value is written to the Unity console before it is stored.
                if (otherSet[key] != null)
                    Debug.Log("OBJECT KEY:: " + otherSet[key]);
                this[key.ToLower()] = otherSet[key] != null ? otherSet[key].ToString() : null;
            }
        }

        /// <summary>
        /// String values are stored as they are; only the keys are lower-cased on the way.
        /// </summary>
        public void AddEntriesFromDictionary(Dictionary<string, string> otherSet)
        {
            //Assuming this generic set is equivalent to the level of the curent set
            foreach (var key in otherSet.Keys)
            {
                this[key.ToLower()] = otherSet[key];
            }
        }
        /// <summary>
        /// The foreach casts each key to string, so a Hashtable key of any other type throws
        /// InvalidCastException when it is reached, after the earlier keys are already stored.
        /// </summary>
        public void AddEntriesFromHashTable(Hashtable otherset)
        {
            //Assuming this generic set is equivalent to the level of the curent set
            foreach (string key in otherset.Keys)
            {
                // Null values are stored as null; any other value is stored as its ToString text.
                this[key.ToLower()] = otherset[key] != null ? otherset[key].ToString() : null;
            }
        }

        /// <summary>
        /// Accepts any SerializableDictionary, but only when its key type is string; the check runs
        /// before the loop, so a mismatched set changes nothing and throws
        /// InvalidOperationException naming the key type and this set.
        /// </summary>
        public void AddEntriesFromSet<TK, TV>(SerializableDictionary<TK, TV> otherset)
        {
            if (typeof(TK) != typeof(string))
                throw new InvalidOperationException(typeof(TK) + " not valid key for " + this);

            foreach (TK key in otherset.Keys)
            {
                var k = key as string;
                // Values are stored as their ToString text, so an int 5 becomes "5".
                this[k.ToLower()] = otherset[key].ToString();
            }
        }

        /// <summary>
        /// Returns null for a missing key, so callers cannot tell a missing key from one stored
        /// with a null value.
        /// </summary>
        public string ConfigForKey(string key)
        {
            if (this.ContainsKey(key.ToLower()))
            {
                return this[key.ToLower()];
            }
            else return null;
        }
    }

    /// <summary>
    /// Boolean counterpart of StringSet; here every member, the indexer included, routes keys
    /// through SetKeys.ToKey.
    /// </summary>
    [Serializable]
    public class BoolSet : SerializableDictionary<string, bool>
    {
        public BoolSet(){}

        public BoolSet(string rawJSON)
        {
        }

        public new bool this[string key]
        {
            get
            {
                return base[SetKeys.ToKey(key)];
            }
            set
            {
                base[SetKeys.ToKey(key)] = value;
            }
        }

        public new void Add(string key, bool value)
        {
            base.Add(SetKeys.ToKey(key), value);
        }

        public new void Remove(string key)
        {
            base.Remove(SetKeys.ToKey(key));
        }

        public new bool ContainsKey(string key)
        {
            return base.ContainsKey(SetKeys.ToKey(key));
        }

        public void AddEntriesFromDictionary(Dictionary<string, bool> otherSet)
        {
            //Assuming this generic set is equivalent to the level of the curent set
            foreach (var key in otherSet.Keys)
            {
                this[key.ToLower()] = otherSet[key];
            }
        }

        public void AddEntriesFromHashTable(Hashtable otherset)
        {
            foreach (string key in otherset.Keys)
            {
                // Only the text "true", in any case, yields true; "1" becomes false.
                this[key.ToLower()] = otherset[key].ToString().ToLower().Equals("true");
            }
        }

        /// <summary>
        /// Works on any value type by comparing its text form, so an int 1 or the string "yes"
        /// becomes false.
        /// </summary>
        public void AddEntriesFromSet<TK, TV>(SerializableDictionary<TK, TV> otherset)
        {
            if (typeof(TK) != typeof(string))
                throw new InvalidOperationException(typeof(TK) + " not valid key for " + this);

            foreach (TK key in otherset.Keys)
            {
                var k = key as string;
                // Values are compared as text in any case, so a stored bool true ("True") maps to
                // true.
                this[k.ToLower()] = otherset[key].ToString().ToLower().Equals("true");
            }
        }

        /// <summary>
        /// Returns false both for a missing key and for a key stored as false, so the two cannot be
        /// told apart here.
        /// </summary>
        public bool ConfigForKey(string key)
        {
            if (this.ContainsKey(key.ToLower()))
            {
                return this[key.ToLower()];
            }
            else return false;
        }
    }

    /// <summary>
    /// Object-valued counterpart of StringSet with the same key handling; ConfigForKey returns null
    /// for a missing key.
    /// </summary>
    [Serializable]
    public class ObjectSet : SerializableDictionary<string, object>
    {
        public ObjectSet() { }

        public ObjectSet(string rawJSON)
        {

        }

        public new object this[string key]
        {
            get
            {
                return base[SetKeys.ToKey(key)];
            }
            set
            {
                base[SetKeys.ToKey(key)] = value;
            }
        }

        public new void Add(string key, object value)
        {
            base.Add(SetKeys.ToKey(key), value);
        }

        public new void Remove(string key)
        {
            base.Remove(SetKeys.ToKey(key));
        }

        public new bool ContainsKey(string key)
        {
            return base.ContainsKey(SetKeys.ToKey(key));
        }


        public void AddEntriesFromDictionary(Dictionary<string, object> otherSet)
        {
            //Assuming this generic set is equivalent to the level of the curent set

            foreach (var key in otherSet.Keys)
            {
                // Logs each non-null value to the console before storing it, as StringSet does.
                if (otherSet[key] != null)
                    Debug.Log("OBJECT KEY:: " + otherSet[key]);
                this[key.ToLower()] = otherSet[key];
            }
        }

        /// <summary>
        /// Strings are stored as objects under the lower-cased keys.
        /// </summary>
        public void AddEntriesFromDictionary(Dictionary<string, string> otherSet)
        {
            //Assuming this generic set is equivalent to the level of the curent set
            foreach (var key in otherSet.Keys)
            {
                this[key.ToLower()] = otherSet[key];
            }
        }
        /// <summary>
        /// Keys must be strings, since the foreach casts each one; values are stored with no
        /// conversion.
        /// </summary>
        public void AddEntriesFromHashTable(Hashtable otherset)
        {
            //Assuming this generic set is equivalent to the level of the curent set
            foreach (string key in otherset.Keys)
            {
                this[key.ToLower()] = otherset[key];
            }
        }

        public void AddEntriesFromSet<TK, TV>(SerializableDictionary<TK, TV> otherset)
        {
            if (typeof(TK) != typeof(string))
                throw new InvalidOperationException(typeof(TK) + " not valid key for " + this);

            foreach (TK key in otherset.Keys)
            {
                var k = key as string;
                // Values from another set are stored as the original objects, as in the
                // dictionary overloads.
                this[k.ToLower()] = otherset[key];
            }
        }

        public object ConfigForKey(string key)
        {
            if (this.ContainsKey(key.ToLower()))
            {
                return this[key.ToLower()];
            }
            else return null;
        }
    }

    [Serializable]
    public class UnityObjectSet : SerializableDictionary<string, UnityEngine.Object > {

        public UnityObjectSet() { }

        public UnityObjectSet(string rawJSON)
        {

        }

        public new UnityEngine.Object this[string key]
        {
            get
            {
                return base[SetKeys.ToKey(key)];
            }
            set
            {
                base[SetKeys.ToKey(key)] = value;
            }
        }

        public new void Add(string key, UnityEngine.Object value)
        {
            base.Add(SetKeys.ToKey(key), value);
        }

        public new void Remove(string key)
        {
            base.Remove(SetKeys.ToKey(key));
        }

        public new bool ContainsKey(string key)
        {
            return base.ContainsKey(SetKeys.ToKey(key));
        }


        public void AddEntriesFromDictionary(Dictionary<string, UnityEngine.Object> otherSet)
        {
            //Assuming this generic set is equivalent to the level of the curent set

            foreach (var key in otherSet.Keys)
            {
                // ReferenceEquals tests for a real null reference and bypasses
                // UnityEngine.Object's overloaded equality, so an object that has been destroyed
                // but is still referenced is still logged.
                if (!ReferenceEquals(otherSet[key], null))
                    Debug.Log("OBJECT KEY:: " + otherSet[key]);
                this[key.ToLower()] = otherSet[key];
            }
        }

        public void AddEntriesFromDictionary(Dictionary<string, string> otherSet)
        {
            foreach (var key in otherSet.Keys)
            {
            }
        }
        public void AddEntriesFromHashTable(Hashtable otherset)
        {
            foreach (string key in otherset.Keys)
            {
            }
        }

        public void AddEntriesFromSet<TK, TV>(SerializableDictionary<TK, TV> otherset)
        {
            if (typeof(TK) != typeof(string))
                throw new InvalidOperationException(typeof(TK) + " not valid key for " + this);

            foreach (TK key in otherset.Keys)
            {
                var k = key as string;
            }
        }

        /// <summary>
        /// Returns the Unity object typed as object, or null when the key is absent.
        /// </summary>
        public object ConfigForKey(string key)
        {
            if (this.ContainsKey(key.ToLower()))
            {
                return this[key.ToLower()];
            }
            else return null;
        }
    }

    [Serializable]
    public class ColorSet : SerializableDictionary<string, Color>
    {
        public ColorSet() { }

        public ColorSet(string rawJSON)
        {

        }

        public new Color this[string key]
        {
            get
            {
                return base[SetKeys.ToKey(key)];
            }
            set
            {
                base[SetKeys.ToKey(key)] = value;
            }
        }

        public new void Add(string key, Color value)
        {
            base.Add(SetKeys.ToKey(key), value);
        }

        public new void Remove(string key)
        {
            base.Remove(SetKeys.ToKey(key));
        }

        public new bool ContainsKey(string key)
        {
            return base.ContainsKey(SetKeys.ToKey(key));
        }


        public void AddEntriesFromDictionary(Dictionary<string, Color> otherSet)
        {
            //Assuming this generic set is equivalent to the level of the curent set

            foreach (var key in otherSet.Keys)
            {
                var c = otherSet[key];
                this[key.ToLower()] = otherSet[key];
            }
        }

        public void AddEntriesFromDictionary(Dictionary<string, string> otherSet)
        {
            foreach (var key in otherSet.Keys)
            {
            }
        }
        public void AddEntriesFromHashTable(Hashtable otherset)
        {
            foreach (string key in otherset.Keys)
            {
            }
        }

        public void AddEntriesFromSet<TK, TV>(SerializableDictionary<TK, TV> otherset)
        {
            if (typeof(TK) != typeof(string))
                throw new InvalidOperationException(typeof(TK) + " not valid key for " + this);

            foreach (TK key in otherset.Keys)
            {
                var k = key as string;
            }
        }

        /// <summary>
        /// Boxes the found Color into an object; a missing key yields null rather than a default
        /// colour, so callers must test for null before unboxing.
        /// </summary>
        public object ConfigForKey(string key)
        {
            if (this.ContainsKey(key.ToLower()))
            {
                return this[key.ToLower()];
            }
            else return null;
        }
    }

    /// <summary>
    /// Maps each key to a nested string dictionary; the nested dictionaries' own keys are not
    /// normalised by this class.
    /// </summary>
    [Serializable]
    public class DictSet : SerializableDictionary<string, Dictionary<string, string>>
    {
        public DictSet() { }

        public DictSet(string rawJSON)
        {

        }

        public new Dictionary<string, string> this[string key]
        {
            get
            {
                return base[SetKeys.ToKey(key)];
            }
            set
            {
                base[SetKeys.ToKey(key)] = value;
            }
        }

        public new void Add(string key, Dictionary<string, string> value)
        {
            base.Add(SetKeys.ToKey(key), value);
        }

        public new void Remove(string key)
        {
            base.Remove(SetKeys.ToKey(key));
        }

        public new bool ContainsKey(string key)
        {
            return base.ContainsKey(SetKeys.ToKey(key));
        }


        /// <summary>
        /// The parameter's key type is already string, so no runtime type check is needed here,
        /// unlike the generic copy methods of the other sets.
        /// </summary>
        public void AddEntriesFromSet(SerializableDictionary<string, Dictionary<string, string>> otherset)
        {

            foreach (string key in otherset.Keys)
            {
                this[key.ToLower()] = otherset[key];
            }
        }

        public object ConfigForKey(string key)
        {
            if (this.ContainsKey(key.ToLower()))
            {
                return this[key.ToLower()];
            }
            else return null;
        }
    }

    [Serializable]
    public class MonoSet : SerializableDictionary<string,MonoBehaviour>
    {
        public MonoSet() { }

        public MonoSet(string rawJSON)
        {
            
        }

        /// <summary>
        /// Copies the old dictionary through this class's indexer, so every key is normalised by
        /// SetKeys.ToKey; two old keys that normalise alike end up as one entry.
        /// </summary>
        public MonoSet(Dictionary<string, MonoBehaviour> old)
        {
            foreach(var s in old.Keys)
            {
                this[s] = old[s];
            }
        }

        public new MonoBehaviour this[string key]
        {
            get
            {
                return base[SetKeys.ToKey(key)];
            }
            set
            {
                base[SetKeys.ToKey(key)] = value;
            }
        }

        public new void Add(string key, MonoBehaviour value)
        {
            base.Add(SetKeys.ToKey(key), value);
        }

        public new void Remove(string key)
        {
            base.Remove(SetKeys.ToKey(key));
        }

        public new bool ContainsKey(string key)
        {
            return base.ContainsKey(SetKeys.ToKey(key));
        }
    }

    [Serializable]
    public class AudioSet : SerializableDictionary<string, AudioClip>
    {

        public AudioSet() { }

        public AudioSet(string rawJSON)
        {

        }

        /// <summary>
        /// Same copy as MonoSet's, with each key normalised through the indexer.
        /// </summary>
        public AudioSet(Dictionary<string,AudioClip> old)
        {
            foreach(var k in old.Keys)
            {
                this[k] = old[k];
            }
        }

        public new AudioClip this[string key]
        {
            get
            {
                return base[SetKeys.ToKey(key)];
            }
            set
            {
                base[SetKeys.ToKey(key)] = value;
            }
        }

        public new void Add(string key, AudioClip value)
        {
            base.Add(SetKeys.ToKey(key), value);
        }

        public new void Remove(string key)
        {
            base.Remove(SetKeys.ToKey(key));
        }

        public new bool ContainsKey(string key)
        {
            return base.ContainsKey(SetKeys.ToKey(key));
        }


    }

    /// <summary>
    /// Unlike the other sets, derives from Dictionary directly rather than from
    /// SerializableDictionary. Its new members hide rather than override the Dictionary ones, so
    /// code holding it as a Dictionary&lt;string, T&gt; works on the raw keys without
    /// SetKeys.ToKey.
    /// </summary>
    public class Set<T> : Dictionary<string, T>
    {
        public Set() { }

        public Set(string rawJSON) { }
        public Set(Dictionary<string, T> old)
        {
            foreach(var s in old.Keys)
            {
                this[s] = old[s];
            }
        }

        /// <summary>
        /// Reading a missing key inserts default(T) under the normalised key and returns it, so
        /// such a read does not throw but does grow the set. Example: on an empty Set&lt;int&gt;,
        /// s["Lives"] returns 0, Count becomes 1, and ContainsKey("Lives") is then true.
        /// </summary>
        public new T this[string key]
        {
            get
            {
                if (!base.ContainsKey(SetKeys.ToKey(key)))
                    base.Add(SetKeys.ToKey(key), default(T));
                return base[SetKeys.ToKey(key)];
            }
            set
            {
                base[SetKeys.ToKey(key)] = value;
            }
        }

        /// <summary>
        /// Goes through Dictionary.Add, which throws ArgumentException if the normalised key is
        /// already present; use the indexer to overwrite.
        /// </summary>
        public new void Add(string key, T value)
        {
            base.Add(SetKeys.ToKey(key), value);
        }

        public new void Remove(string key)
        {
            base.Remove(SetKeys.ToKey(key));
        }

        public new bool ContainsKey(string key)
        {
            return base.ContainsKey(SetKeys.ToKey(key));
        }
    }
}
