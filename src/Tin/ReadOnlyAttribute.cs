/*
 * Marker attribute with no data, for inspector property drawers to detect.
 */
using UnityEngine;

namespace Tin
{
    public class ReadOnlyAttribute : PropertyAttribute
    {
        public ReadOnlyAttribute(){}
    }
}
