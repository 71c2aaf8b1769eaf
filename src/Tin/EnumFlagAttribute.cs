using UnityEngine;

namespace Tin
{
    /// <summary>
    /// Makes fields enum-bound flags in the inspector.
    /// </summary>
    public class EnumFlagAttribute : PropertyAttribute
    {
        /// <summary>
        /// Optional name of the enum the flags are drawn from; the empty constructor leaves it
        /// null.
        /// </summary>
        public string enumName;

        public EnumFlagAttribute()
        {

        }

        public EnumFlagAttribute(string name)
        {
            enumName = name;
        }
    }
}
