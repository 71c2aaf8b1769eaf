using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Small coroutine timers run on the caller's behaviour. The shared instance (made on first use)
/// holds the stock curves and hosts waits that have no caller to run on.
/// </summary>
public class BBAnimationHelper : MonoBehaviour
{
    public AnimationCurve linear = AnimationCurve.Linear(0, 0, 1, 1);

    private static BBAnimationHelper sharedInstance;

    public static BBAnimationHelper instance
    {
        get
        {
            if (sharedInstance == null)
            {
                sharedInstance = (BBAnimationHelper)FindObjectOfType(typeof(BBAnimationHelper));
                if (sharedInstance == null)
                {
                    GameObject g = new GameObject("BBAnimationHelper");
                    DontDestroyOnLoad(g);
                    sharedInstance = g.AddComponent<BBAnimationHelper>();
                }
            }
            return sharedInstance;
        }
    }

    /// <summary>
    /// Calls lerp every frame with the time gone as a fraction of duration (through curve when
    /// given), ending with the value at 1, then calls done. unscaled runs on real time.
    /// </summary>
    public static Coroutine lerpMe(MonoBehaviour host, float duration, Action<float> lerp, Action done = null, AnimationCurve curve = null, bool unscaled = false)
    {
        return host.StartCoroutine(lerpRoutine(duration, lerp, done, curve, unscaled));
    }

    static IEnumerator lerpRoutine(float duration, Action<float> lerp, Action done, AnimationCurve curve, bool unscaled)
    {
        float t = 0;
        while (t < duration)
        {
            float x = t / duration;
            lerp(curve != null ? curve.Evaluate(x) : x);
            yield return null;
            t += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
        }
        lerp(curve != null ? curve.Evaluate(1f) : 1f);
        if (done != null)
            done();
    }

    public static Coroutine playAfterDelay(MonoBehaviour host, float delay, Action action)
    {
        return host.StartCoroutine(afterDelayRoutine(delay, action));
    }

    static IEnumerator afterDelayRoutine(float delay, Action action)
    {
        yield return new WaitForSeconds(delay);
        action();
    }

    public static Coroutine playOnNextFrame(MonoBehaviour host, Action action)
    {
        return host.StartCoroutine(nextFrameRoutine(action));
    }

    static IEnumerator nextFrameRoutine(Action action)
    {
        yield return null;
        action();
    }

    /// <summary>
    /// Runs the action on the first tap or click after this frame.
    /// </summary>
    public static void playOnNextInputEvent(Action action)
    {
        instance.StartCoroutine(nextInputRoutine(action));
    }

    static IEnumerator nextInputRoutine(Action action)
    {
        yield return null;
        while (!Input.GetMouseButtonDown(0) && !(Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
            yield return null;
        action();
    }
}
