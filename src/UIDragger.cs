using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Drags a panel within its anchored position limits: from zero up to PortraitMax or LandscapeMax,
/// whichever fits the orientation.
/// </summary>
public class UIDragger : MonoBehaviour, IDragHandler
{
    public Vector2 PortraitMax;
    public Vector2 LandscapeMax;

    public void OnDrag(PointerEventData eventData) {
        RectTransform rt = transform as RectTransform;
        Vector2 max = OrientationController.instance.IsLandscape() ? LandscapeMax : PortraitMax;
        Vector2 p = rt.anchoredPosition + eventData.delta;
        rt.anchoredPosition = new Vector2(Mathf.Clamp(p.x, 0, max.x), Mathf.Clamp(p.y, 0, max.y));
    }
}
