// Stands in for DOTween (DG.Tweening): DOTween.To tweens a value over frames with DOTween's default OutQuad ease.
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    using DG.Tweening.Core;

    /// <summary>
    /// Tween and Tweener have no members in this stub, so a tween cannot be eased, killed, paused
    /// or chained as in DOTween.
    /// </summary>
    public abstract class Tween
    {
    }

    public abstract class Tweener : Tween
    {
    }

    sealed class FloatTweener : Tweener
    {
        DOGetter<float> getter;
        DOSetter<float> setter;
        float from, to, duration, elapsed;
        bool started;

        internal FloatTweener(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            this.getter = getter;
            this.setter = setter;
            to = endValue;
            this.duration = duration;
            PluginTweenRunner.Add(Step);
        }

        bool Step()
        {
            if (!started)
            {
                started = true;
                from = getter();
            }
            elapsed += Time.deltaTime;
            float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
            setter(from + (to - from) * t * (2f - t));
            return t < 1f;
        }
    }

    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new FloatTweener(getter, setter, endValue, duration);
        }
    }
}
