using System;

namespace Tin
{
    /// <summary>
    /// Tin's string: converts to and from a plain string both ways, and holds the null-safe string
    /// helpers.
    /// </summary>
    [Serializable]
    public struct String
    {
        public string Value;

        public String(string s)
        {
            Value = s;
        }

        public static implicit operator String(string s)
        {
            return new String(s);
        }

        public static implicit operator string(String s)
        {
            return s.Value;
        }

        public override string ToString()
        {
            return Value;
        }

        /// <summary>
        /// False for a null string.
        /// </summary>
        public static bool Contains(string s, char c)
        {
            return s != null && s.IndexOf(c) >= 0;
        }
    }
}
