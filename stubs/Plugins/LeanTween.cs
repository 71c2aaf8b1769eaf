// Stands in for LeanTween: LeanTween.value tweens a float over frames (linear, LeanTween's default) for a GameObject.
using System;
using UnityEngine;

/// <summary>
/// Only onUpdate and onComplete can be set here, while LeanTween's LTDescr also offers ease, delay
/// and loop settings.
/// </summary>
public class LTDescr
{
    GameObject target;
    float from, to, time, passed;
    Action<float> onUpdate;
    Action onComplete;
    bool cancelled;

    internal LTDescr(GameObject gameObject, float from, float to, float time)
    {
        target = gameObject;
        this.from = from;
        this.to = to;
        this.time = time;
        PluginTweenRunner.Add(Step);
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        this.onUpdate = onUpdate;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public void cancel(GameObject gameObject)
    {
        if (gameObject == target)
            cancelled = true;
    }

    bool Step()
    {
        if (cancelled || target == null)
            return false;
        passed += Time.deltaTime;
        float ratio = time > 0f ? Mathf.Clamp01(passed / time) : 1f;
        if (onUpdate != null)
            onUpdate(from + (to - from) * ratio);
        if (ratio < 1f)
            return true;
        if (onComplete != null)
            onComplete();
        return false;
    }
}

public static class LeanTween
{
    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        return new LTDescr(gameObject, from, to, time);
    }
}
