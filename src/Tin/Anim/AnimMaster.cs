using System.Collections.Generic;
using UnityEngine;
using Tin.Shape;

namespace Tin.Anim
{
    /// <summary>
    /// The named tween curves that chains look up.
    /// </summary>
    public class AnimMaster : ResourceSingleton<AnimMaster>
    {
        public List<TweenCurve> Curves = new List<TweenCurve>();

        /// <summary>
        /// Null (and an error in the log) when no curve has that name.
        /// </summary>
        public TweenCurve GetCurveByName(string name)
        {
            TweenCurve c = Curves.Find(x => x.Name == name);
            if (c == null)
                Debug.LogError("[AnimMaster] No curve named " + name);
            return c;
        }

        /// <summary>
        /// Stops a chain whose target is gone and empties it, so it never plays again.
        /// </summary>
        public static void DestroyChain(TweenChain chain)
        {
            chain.Clear();
        }
    }
}
