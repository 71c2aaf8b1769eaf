using System.Collections;
using UnityEngine;

/// <summary>
/// Tweens between a hidden and a shown state over tweenTime, starting hidden. The base moves the
/// local position; subclasses tween other values through Apply.
/// </summary>
public class TweenItem : MonoBehaviour
{
    public float tweenTime = 0.3f;
    [Tooltip("Above zero, the item hides itself this many seconds after it is fully shown.")]
    public float showDuration;

    public Vector3 hiddenPosition;
    public Vector3 shownPosition;

    protected float progress;
    Coroutine routine;

    public void Show() {
        TweenTo(1);
    }

    public void Hide() {
        TweenTo(0);
    }

    void TweenTo(float target) {
        if (routine != null) StopCoroutine(routine);
        routine = null;
        // Coroutines do not run on an inactive object, so it takes the end state at once.
        if (!gameObject.activeInHierarchy || tweenTime <= 0) {
            progress = target;
            Apply(progress);
            return;
        }
        routine = StartCoroutine(Tween(target));
    }

    IEnumerator Tween(float target) {
        yield return Move(target);
        if (target == 1 && showDuration > 0) {
            yield return new WaitForSeconds(showDuration);
            yield return Move(0);
        }
        routine = null;
    }

    IEnumerator Move(float target) {
        while (progress != target) {
            progress = Mathf.MoveTowards(progress, target, Time.deltaTime / tweenTime);
            Apply(progress);
            yield return null;
        }
    }

    /// <summary>
    /// t runs from 0 (hidden) to 1 (shown).
    /// </summary>
    protected virtual void Apply(float t) {
        transform.localPosition = Vector3.Lerp(hiddenPosition, shownPosition, t);
    }
}
