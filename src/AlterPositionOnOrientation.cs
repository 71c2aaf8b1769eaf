/*
 * Stretches a RectTransform to fill one of two anchor boxes, portrait or landscape, chosen from
 * the current orientation. While playing, the choice comes from OrientationController.instance,
 * and anchors are re-applied on each OnOrientationChange; the handler is added in Start and
 * removed in OnDestroy, both only in play mode. Because of ExecuteInEditMode, Update also runs in
 * the editor, where it compares Screen.width with Screen.height and re-applies anchors only when
 * that comparison flips.
 */
using UnityEngine;
[ExecuteInEditMode]
public class AlterPositionOnOrientation : MonoBehaviour
{
	public RectTransform rectTransform;
	public Vector2 portraitAnchorMin;
	public Vector2 portraitAnchorMax;
	public Vector2 landscapeAnchorMin;
	public Vector2 landscapeAnchorMax;
	public bool executeInEditor;
	/// <summary>
	/// Read only outside play mode. It starts as Portrait, so the editor uses the portrait anchors
	/// until Update sees a screen wider than it is tall.
	/// </summary>
	DeviceOrientation currentOrientation = DeviceOrientation.Portrait;
	void Awake() {}
	void Start ()
	{
		UpdatePosition();
		if (Application.isPlaying)
		{
			OrientationController.instance.OnOrientationChange += OnOrientationChange;
		}
	}
		
	void UpdatePosition()
	{
		rectTransform.anchorMin = GetAnchorMin();
		rectTransform.anchorMax = GetAnchorMax();
		// Zeroing the offset and size makes the rect match its anchor box exactly, so anchors
		// (0,0.5)-(1,1) fill the top half of the parent.
		rectTransform.anchoredPosition = Vector2.zero;
		rectTransform.sizeDelta = Vector2.zero;
	}
	
	void Update() {
		if (!Application.isPlaying)
		{
			if (executeInEditor)
			{
				if (Screen.width > Screen.height && currentOrientation == DeviceOrientation.Portrait)
				{
					currentOrientation = DeviceOrientation.LandscapeLeft;
					UpdatePosition();
				}
				else if (Screen.width < Screen.height && currentOrientation == DeviceOrientation.LandscapeLeft)
				{
					currentOrientation = DeviceOrientation.Portrait;
					UpdatePosition();
				}
			}
		}
	}
	
	Vector2 GetAnchorMin()
	{
		if (Application.isPlaying)
		{
			return (OrientationController.instance.IsLandscape()) ? landscapeAnchorMin : portraitAnchorMin;
		}
		else
		{
			return (IsLandscape()) ? landscapeAnchorMin : portraitAnchorMin;
		}
	}
	
	bool IsLandscape()
	{
		return currentOrientation == DeviceOrientation.LandscapeLeft;
	}
	
	Vector2 GetAnchorMax()
	{
		if (Application.isPlaying)
		{
			return (OrientationController.instance.IsLandscape()) ? landscapeAnchorMax : portraitAnchorMax;
		}
		else
		{
			return (IsLandscape()) ? landscapeAnchorMax : portraitAnchorMax;
		}
	}
	
	void OnDestroy()
	{
		if (Application.isPlaying)
		{
			OrientationController.instance.OnOrientationChange -= OnOrientationChange;
		}
	}
	
	void OnOrientationChange(DeviceOrientation orientation)
	{
		UpdatePosition();
	}
}
