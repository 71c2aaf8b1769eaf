using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tweens a Graphic's colour between hiddenColor and shownColor.
/// </summary>
public class TweenItemColor : TweenItem
{
    public Graphic target;
    public Color hiddenColor = Color.clear;
    public Color shownColor = Color.white;

    protected override void Apply(float t) {
        if (target == null) target = GetComponent<Graphic>();
        if (target) target.color = Color.Lerp(hiddenColor, shownColor, t);
    }
}
