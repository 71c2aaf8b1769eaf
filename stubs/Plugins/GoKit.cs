// Stands in for GoKit's Transform tween extensions: localPositionTo and localEularAnglesTo over frames (linear, GoKit's default).
using System;
using UnityEngine;

public static class GoKitTweenExtensions
{
    public static void localPositionTo(this Transform self, float duration, Vector3 endValue)
    {
        Vector3 start = Vector3.zero;
        Run(self, duration, () => start = self.localPosition, t => self.localPosition = Vector3.LerpUnclamped(start, endValue, t));
    }

    public static void localEularAnglesTo(this Transform self, float duration, Vector3 endValue)
    {
        Vector3 start = Vector3.zero;
        Run(self, duration, () => start = self.localEulerAngles, t => self.localEulerAngles = Vector3.LerpUnclamped(start, endValue, t));
    }

    // The start value is read when the tween first runs, as GoKit does.
    static void Run(Transform self, float duration, Action begin, Action<float> apply)
    {
        float elapsed = -1f;
        PluginTweenRunner.Add(() =>
        {
            if (self == null)
                return false;
            if (elapsed < 0f)
            {
                begin();
                elapsed = 0f;
            }
            elapsed += Time.deltaTime;
            float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
            apply(t);
            return t < 1f;
        });
    }
}
