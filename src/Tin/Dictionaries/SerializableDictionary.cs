using System;
using System.Collections.Generic;

namespace Tin.Dictionaries
{
    /// <summary>
    /// A Dictionary that can sit in a serialised field.
    /// </summary>
    [Serializable]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }

    public static class SetKeys
    {
        /// <summary>
        /// The form keys are stored under in the sets: lower case.
        /// </summary>
        public static string ToKey(string key)
        {
            return key.ToLower();
        }
    }
}
