/*
 * Stores a name, a lock flag, a count field and a list of values; the constructor sets the list's
 * initial capacity, not its length.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Tin.Editor
{
    [Serializable]
    public class QuickList
    {
        public string Name;
        public List<object> Values = new List<object>();
        public bool locked;
        public int Vals;
        private Type _type;

        public QuickList(Type T, int num = 0)
        {
            _type = T;
            Values = new List<object>(num);
        }

        public void Add(object t)
        {
            Values.Add(t);
        }
    }
}
