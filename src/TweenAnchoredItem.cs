using UnityEngine;

/// <summary>
/// Tweens a RectTransform's anchored position between hiddenAnchor and shownAnchor.
/// </summary>
public class TweenAnchoredItem : TweenItem
{
    public Vector2 hiddenAnchor;
    public Vector2 shownAnchor;

    protected override void Apply(float t) {
        RectTransform rt = transform as RectTransform;
        if (rt) rt.anchoredPosition = Vector2.Lerp(hiddenAnchor, shownAnchor, t);
    }
}
